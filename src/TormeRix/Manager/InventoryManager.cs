/*
 * Keeps the equipment inventory as a saved dictionary keyed by random integers, plus a per-hero
 * index built from it. SetData fills both structures, so it must run before the add, discard,
 * equip and lookup calls. AddEquipment, DiscardItem and EquipItem keep the two dictionaries in
 * step, then update hero state and raise OnEquipmentUpdated. GenerateEquipment rolls a rarity, a
 * hero, a template and weighted effects, and returns a new item without storing it. The manager
 * registers itself with the save system as mandatory data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalraLia;
using Firebase.Analytics;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

using TormeRix.Config;
using TormeRix.Gameplay;
using TormeRix.Item;
using TormeRix.UI;
using UnityEngine;

namespace TormeRix.Manager
{
    public class InventoryManager : SingletonMono<InventoryManager>, ISaveData
    {
        /// <summary>
        /// Saved inventory state. It stays null until SetData runs.
        /// </summary>
        private InventoryData mData;
        private bool mInited;

        /// <summary>
        /// Maps a hero id to a dictionary of save key and item. It mirrors mData.Equipments,
        /// grouped by each item's first character requirement.
        /// </summary>
        private Dictionary<int, Dictionary<int, EquipmentData>> mHeroEquipments;

        /// <summary>
        /// Static cache that all instances share. Entries are never removed.
        /// </summary>
        private static Dictionary<string, Sprite> mSpriteCache = new Dictionary<string, Sprite>();


        public event CustomDelegate.void_None OnEquipmentUpdated;

        public void ForceOnEquipmentUpdated()
        {
            if (OnEquipmentUpdated != null)
            {
                OnEquipmentUpdated();
            }
        }

        public void Init()
        {
            // A GameObject named "Manager" must exist, because Find returns null otherwise and
            // reading .transform then throws.
            transform.parent = GameObject.Find("Manager").transform;
            mInited = true;
        }

        public InventoryData.EquipmentsDictionary GetEquipmentList()
        {
            return mData.Equipments;
        }

        public Dictionary<int, EquipmentData> GetHeroEquipments(int heroId)
        {
            // Throws KeyNotFoundException for a hero id that SetData did not create a bucket for.
            return mHeroEquipments[heroId];
        }

        public void AddEquipment(EquipmentData item)
        {
            //Random number to avoid situation when save num is overwiten before saving
            var key = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            // Draws again until the key is unused. Range excludes its integer maximum, so
            // int.MaxValue is never produced.
            while (mData.Equipments.ContainsKey(key))
            {
                key = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            }
            mData.Equipments[key] = item;

            // The bucket for the item's first required hero must exist. Otherwise the indexer
            // throws.
            mHeroEquipments[item.CharacterRequirement[0]][key] = item;

            Singleton<HeroesManager>.instance.UpdateNewNotify();

            if (OnEquipmentUpdated != null)
            {
                OnEquipmentUpdated();
            }

            Singleton<AchievementManager>.instance.AchievementAdd(9, 1L);
        }

        /// <summary>
        /// Scans the whole inventory rather than the per-hero index. It returns true as soon as one
        /// item for this hero is unviewed.
        /// </summary>
        public bool IsHeroHasNewItem(int heroId)
        {
            foreach (var item in mData.Equipments.Values)
            {
                if (item.CharacterRequirement[0] != heroId)
                {
                    continue;
                }

                if (!item.IsViewed)
                {
                    return true;
                }
            }
            return false;
        }

        public void DiscardItem(EquipmentData item)
        {
            // Finds the save key by reference equality. The key stays -1 if the item is not in the
            // inventory.
            var key = -1;
            foreach (var e in mData.Equipments)
            {
                if (e.Value == item)
                {
                    key = e.Key;
                    break;
                }
            }

            var hero = Singleton < HeroesManager >.instance.GetHero(item.CharacterRequirement[0]);
            var heroStat = hero.CharacterStat as HeroStat;
            // Unequips before removing, so the hero stat does not keep the key of a deleted item.
            if (heroStat.IsEquiped(key))
            {
                heroStat.UnEquip(key);
            }

            mData.Equipments.Remove(key);
            mHeroEquipments[item.CharacterRequirement[0]].Remove(key);

            // Refreshes the hero's UI, then saves the change.
            hero.UpdateUIHeroInfo();
            SingletonMono<GameDataManager>.instance.TriggerSave();

            if (OnEquipmentUpdated != null)
            {
                OnEquipmentUpdated();
            }
        }

        public void EquipItem(EquipmentData item)
        {
            var key = -1;
            foreach (var e in mData.Equipments)
            {
                if (e.Value == item)
                {
                    key = e.Key;
                    break;
                }
            }

            var hero = Singleton< HeroesManager >.instance.GetHero( item.CharacterRequirement[0] );
            var heroStat = hero.CharacterStat as HeroStat;
            // Toggles the item: an equipped key is unequipped, any other key is equipped.
            if (heroStat.IsEquiped(key))
            {
                heroStat.UnEquip(key);
            }
            else
            {
                heroStat.Equip(key);
            }

            hero.UpdateUIHeroInfo();
            SingletonMono<GameDataManager>.instance.TriggerSave();

            if (OnEquipmentUpdated != null)
            {
                OnEquipmentUpdated();
            }
        }

        /// <summary>
        /// A negative itemRarity means the rarity is rolled. A negative forceHeroId means the hero
        /// is picked at random.
        /// </summary>
        public EquipmentData GenerateEquipment(int itemRarity = -1, int forceHeroId = -1)
        {
            if (itemRarity < 0)
            {
                // 0-599 gives rarity 0 (60%), 600-899 rarity 1 (30%), 900-998 rarity 2 (9.9%) and
                // 999 rarity 3 (0.1%).
                var roll = Random.Range(0, 1000);
                if (roll < 600)
                {
                    itemRarity = 0;
                }
                else if (roll < 900)
                {
                    itemRarity = 1;
                }
                else if (roll < 999)
                {
                    itemRarity = 2;
                }
                else
                {
                    itemRarity = 3;
                }
            }

            // With an empty inventory the item always goes to hero 0, which overrides any
            // forceHeroId passed in.
            if (mData.Equipments.Count <= 0)
            {
                forceHeroId = 0;
            }

            var configs = Singleton<ConfigManager>.instance.mConfigEquipmentTemplate.GetConfigByType(itemRarity);

            var heroes = new List<HeroLogic>(Singleton<HeroesManager>.instance.Heroes.Values);
            // A random hero is drawn even when forceHeroId later replaces it.
            var heroId = (heroes[Random.Range(0, heroes.Count)].CharacterStat as HeroStat).HeroID;

            if (forceHeroId >= 0)
            {
                heroId = forceHeroId;
            }

            var filteredConfigs = new List<EquipmentTemplate>();
            foreach (var c in configs)
            {
                if (c.HeroRequire == heroId)
                {
                    filteredConfigs.Add(c);
                }
            }
            // At least one template of this rarity must target the hero. With none, Range(0, 0)
            // returns 0 and indexing the empty list throws.
            var template = filteredConfigs[Random.Range(0, filteredConfigs.Count)];

            var item = new EquipmentData();

            item.Effects = new List<ItemEffectData>();
            item.TemplateId = template.id;
            item.CharacterRequirement = new int[] { heroId };

            var allEffects = new List<EquipmentEffectTemplate>();

            foreach (var effect in template.Effects)
            {
                allEffects.Add(effect);
            }

            // Draws up to Type + 1 effects with no repeats. The loop runs only while more than one
            // candidate is left, so Type 1 with four effects yields two.
            for (int i = template.Type + 1; i > 0 && allEffects.Count > 1; --i)
            {
                var totalWeight = 0;
                for (var j = 0; j < allEffects.Count; ++j)
                {
                    totalWeight += allEffects[j].DropRate;
                }

                // Produces a value in 1..totalWeight. The walk below subtracts each weight in
                // turn. With weights 5, 3, 2, values 6..10 pick the first effect, 3..5 the second
                // and 1..2 the third, so each effect's chance is its weight over the total.
                var random = Random.Range(0, totalWeight) + 1;

                for (var j = 0; j < allEffects.Count; ++j)
                {
                    totalWeight -= allEffects[j].DropRate;

                    if (random > totalWeight)
                    {
                        var data = new ItemEffectData();
                        var conf = allEffects[j];

                        data.Name = conf.Name;

                        if (conf.Amount != null)
                        {
                            // Integer Range excludes its maximum, so the +1 lets the configured
                            // maximum be rolled.
                            data.Amount = Random.Range(conf.Amount[0], conf.Amount[1] + 1);
                        }
                        if (conf.Percentage != null)
                        {
                            data.Percentage = Random.Range(conf.Percentage[0], conf.Percentage[1] + 1);
                            // align by beauty
                            data.Percentage -= data.Percentage % conf.Beauty;
                        }
                        if (conf.Duration != null)
                        {
                            // Float Range includes its top, so the configured maximum is reachable
                            // as it is.
                            data.Duration = Random.Range(conf.Duration[0], conf.Duration[1]);
                        }

                        item.Effects.Add(data);
                        // Removing the chosen effect keeps it from being drawn again and shrinks
                        // the total weight for the next draw.
                        allEffects.RemoveAt(j);
                        break;
                    }
                }
            }

            // The item is only returned. Storing it takes a separate AddEquipment call.
            return item;
        }

        public static Sprite GetCacheSprite(string path)
        {
            // Whatever Load returns is cached, so later calls with the same path skip loading.
            if (!mSpriteCache.ContainsKey(path))
            {
                mSpriteCache[path] = ResourceManager.Load<Sprite>(path);
            }

            return mSpriteCache[path];
        }

        public object GetData()
        {
            // Returns the live inventory object for the save system to serialize.
            return mData;
        }

        public void SetData(string data)
        {
            if (data == string.Empty)
            {
                mData = new InventoryData();                
            }
            else
            {
                mData = JsonUtility.FromJson<InventoryData>(data);
            }

            // JSON that has no Equipments field leaves the dictionary null, so an empty one is
            // created.
            if (mData.Equipments == null)
            {
                mData.Equipments = new InventoryData.EquipmentsDictionary();
            }

            mHeroEquipments = new Dictionary<int, Dictionary<int, EquipmentData>>();
            // Creates buckets for hero ids 0 to count-1. An item whose first requirement falls
            // outside that range makes the loop below throw.
            for (int i = 0, length = Singleton<ConfigManager>.instance.mConfigHeroes.GetConfigHeroes().Count; i < length; ++i)
            {
                mHeroEquipments[i] = new Dictionary<int, EquipmentData>();
            }

            foreach (var key in mData.Equipments.Keys)
            {
                mHeroEquipments[mData.Equipments[key].CharacterRequirement[0]][key] = mData.Equipments[key];
            }
        }

        public void RegisterSaveData()
        {
            // Registers under the key "InventoryData" as mandatory save data.
            Singleton<SaveGameManager>.instance.RegisterMandatoryData("InventoryData", this);
        }
    }
}
