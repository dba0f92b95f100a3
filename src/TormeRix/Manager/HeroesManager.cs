/*
 * Keeps the player's heroes: a serialized list of HeroStat entries is the saved state, and Init
 * turns it into HeroLogic instances keyed by hero id, seeding required entries, picking a leader,
 * assigning UI slots and passing shop bundles to GameDataManager according to each hero's
 * evolution level. Heroes not yet unlocked are instantiated inactive into a queue in config order
 * by UpdateBuyNext; BuyNextHero unlocks from the head of that queue while the price fits, and
 * BuyHero unlocks a named one. SetData or ForceUseCloudData must fill the save list before Init,
 * which dereferences it directly. The other members answer combat, economy and UI queries over the
 * unlocked set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using RalraLia;
using TormeRix;
using TormeRix.UI;
using TormeRix.Gameplay;
using TormeRix.Config;
using CharacterInfo = TormeRix.Gameplay.CharacterInfo;

namespace TormeRix.Manager
{
    public class HeroesManager : Singleton<HeroesManager>, ISaveData
    {
        /// <summary>
        /// Save payload handed to SaveGameManager through GetData and rebuilt by SetData with
        /// JsonUtility, which reads and writes these public fields.
        /// </summary>
        [Serializable]
        public class HeroData
        {
            /// <summary>
            /// One entry per hero the save knows about, unlocked or not; an entry with
            /// EvolutionLevel below 0 can be present without being an unlocked hero.
            /// </summary>
            public List<HeroStat> HeroDataList;

            public int SAVE_VERSION = 1;
        }

        /// <summary>
        /// Unlocked heroes only, keyed by CharacterInfo.id; locked instances live in
        /// mNextHero2Unlock until bought.
        /// </summary>
        Dictionary<int, HeroLogic> mHeroes = new Dictionary<int, HeroLogic>();

        /// <summary>
        /// Number of heroes in config; while mHeroes holds fewer, the unlock queue is kept up to
        /// date.
        /// </summary>
        int mNumHero;
        HeroData mData = new HeroData();

        /// <summary>
        /// Built once on demand by UpdateBuyNext and null before that; element 0 is the hero
        /// BuyNextHero tests next.
        /// </summary>
        List<HeroLogic> mNextHero2Unlock;
        int mCurrentLeaderHeroID;

        public Dictionary<int, HeroLogic> Heroes
        {
            get { return mHeroes; }
        }

        public int LeaderId
        {
            get { return mCurrentLeaderHeroID; }
        }

        /// <summary>
        /// Rebuilds mHeroes from the saved list, then fills the unlock queue, auto-unlocks
        /// affordable heroes and pushes hero totals to achievements; call after SetData has loaded
        /// mData.
        /// </summary>
        public void Init()
        {
            // Only the dictionary is emptied; the list entries from earlier runs are reused below,
            // not recreated.
            mHeroes.Clear();

            mNumHero = Singleton<ConfigManager>.instance.mConfigHeroes.GetConfigHeroes().Count;
            // Starts at 0, so entries with level -1 never lower it; the achievement below reports
            // it plus one.
            var maxEvolutionLevel = 0;
            bool bAddFirst = false;

            // Guarantees an entry for hero id 0; bAddFirst records that it was just created, which
            // marks a first run.
            foreach (int heroId in new[]{ 
				0//barbaros
			})
            {
                if (mData.HeroDataList.Find(x => x.HeroID == heroId) == null)
                {
                    HeroStat heroStat = new HeroStat();
                    heroStat.HeroID = heroId;

                    mData.HeroDataList.Add(heroStat);

                    bAddFirst = true;
                }
            }

            // If no saved entry is flagged leader, the first list entry takes the role; that is at
            // least the id 0 entry, since it was guaranteed above.
            bool bHasLeader = false;
            foreach (HeroStat heroData in mData.HeroDataList)
            {
                if (heroData.IsLeader)
                {
                    bHasLeader = true;
                    break;
                }
            }

            if (!bHasLeader)
            {
                mData.HeroDataList[0].IsLeader = true;
                mCurrentLeaderHeroID = mData.HeroDataList[0].HeroID;
            }

            // Seeds id 5 at evolution level -1 so it has a save entry without being unlocked.
            if (!mData.HeroDataList.Exists(x => x.HeroID == 5))
            {
                HeroStat heroLogic = new HeroStat();
                heroLogic.HeroID = 5;
                heroLogic.EvolutionLevel = -1;

                mData.HeroDataList.Add(heroLogic);
            }

            int heroSlot = 0;
            // Walks the save list in order, so non-Santa UI slots follow list order: three such
            // entries get slots 0, 1, 2.
            foreach (HeroStat heroData in mData.HeroDataList)
            {
                maxEvolutionLevel = heroData.EvolutionLevel > maxEvolutionLevel ? heroData.EvolutionLevel : maxEvolutionLevel;

                // A Santa entry below level 0 is not instantiated; only its first pack name is
                // passed on, and it stays out of mHeroes.
                if (heroData.HeroID == (int)SpecialHeroes.Santa && heroData.EvolutionLevel < 0)
                {
                    BundleInfo bi = PopupAllShop_PackageTab.GetBundlePack("legacygrimm.grimm.santa_pack_1");
                    SingletonMono<GameDataManager>.instance.BundleSetAvailable(bi.PackName, false);

                    continue;
                }

                CharacterInfo heroInfo = Singleton<ConfigManager>.instance.mConfigHeroes.GetConfigHero(heroData.HeroID);

                // Loads the hero prefab from the config path and takes its HeroLogic component.
                HeroLogic heroLogic = GameObject.Instantiate(ResourceManager.Load<GameObject>(TapGlobalConfig.AssetHeroPath + heroInfo.PrefabPath)).GetComponent<HeroLogic>();

                if (heroData.IsLeader)
                    mCurrentLeaderHeroID = heroInfo.id;

                // Santa always takes the slot equal to its enum value and does not advance
                // heroSlot, so the others stay contiguous.
                if (heroInfo.id == (int)SpecialHeroes.Santa)
                    heroLogic.HeroUISlot = (int)SpecialHeroes.Santa;
                else
                    heroLogic.HeroUISlot = heroSlot++;

                mHeroes[heroInfo.id] = heroLogic;

                // Equipped items and the notice info are set up before heroLogic.Init receives the
                // stat.
                heroData.InitEquipedItems();

                heroLogic.mHeroNotice = SingletonMono<SettingManager>.instance.GetHeroNoticeInfo(heroInfo.id);

                heroLogic.Init(heroInfo, heroData);

                //re-special init
                if (heroData.EvolutionLevel == 0)
                {
                    // Barbaros gets its evolution pack only once the current stage level is 7 or
                    // more; below that nothing is passed for it.
                    if (heroData.HeroID == (int)SpecialHeroes.Barbaros && Singleton<StagesManager>.instance.GetCurrentLevel() >= 7)
                    {
                        BundleInfo bi = PopupAllShop_PackageTab.GetBundlePack("idlegames.grimm.beast_evolution");
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable(bi.PackName, false);
                    }
                    else if (heroData.HeroID == (int)SpecialHeroes.Mermaid)
                    {
                        BundleInfo bi = PopupAllShop_PackageTab.GetBundlePack("legacygrimm.grimm.legacy.starter_pack");
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable(bi.PackName, false);
                    }
                    else if (heroData.HeroID == (int)SpecialHeroes.Jack)
                    {
                        BundleInfo bi = PopupAllShop_PackageTab.GetBundlePack("legacygrimm.grimm.jack_evolution");
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable(bi.PackName, false);
                    }
                    else if (heroData.HeroID == (int)SpecialHeroes.Kitty)
                    {
                        BundleInfo bi = PopupAllShop_PackageTab.GetBundlePack("legacygrimm.grimm.cat_evolution");
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable(bi.PackName, false);
                    }
                    else if (heroData.HeroID == (int)SpecialHeroes.Aladdin)
                    {
                        BundleInfo bi = PopupAllShop_PackageTab.GetBundlePack("legacygrimm.grimm.alad_evolution");
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable(bi.PackName, false);
                    }
                    else if (heroData.HeroID == (int)SpecialHeroes.Santa)
                    {
                        BundleInfo bi = PopupAllShop_PackageTab.GetBundlePack("legacygrimm.grimm.santa_pack_2");
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable(bi.PackName, false);
                    }
                }
                else if (heroData.EvolutionLevel == 1)
                {
                    if (heroData.HeroID == (int)SpecialHeroes.Barbaros)
                    {
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable("legacygrimm.grimm.beast_ultimate", false);
                        SingletonMono<GameDataManager>.instance.BundleForceExpire("idlegames.grimm.beast_evolution");

                    }
                    else if (heroData.HeroID == (int)SpecialHeroes.Mermaid)
                    {
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable("legacygrimm.grimm.mermaid_ultimate", false);
                        SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.legacy.starter_pack");
                    }
                    else if (heroData.HeroID == (int)SpecialHeroes.Jack)
                    {
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable("legacygrimm.grimm.jack_ultimate", false);
                        SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.jack_evolution");

                    }
                    else if (heroData.HeroID == (int)SpecialHeroes.Kitty)
                    {
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable("legacygrimm.grimm.cat_ultimate", false);
                        SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.cat_evolution");

                    }
                    else if (heroData.HeroID == (int)SpecialHeroes.Aladdin)
                    {
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable("legacygrimm.grimm.alad_ultimate", false);
                        SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.alad_evolution");
                    }
                    else if (heroData.HeroID == (int)SpecialHeroes.Santa)
                    {
                        SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.santa_pack_2");
                    }
                }
                else if (heroData.EvolutionLevel >= 2)
                {
                    if (heroData.HeroID == (int)SpecialHeroes.Barbaros)
                    {
                        SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.beast_ultimate");
                    }
                    else if (heroData.HeroID == (int)SpecialHeroes.Mermaid)
                    {
                        SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.mermaid_ultimate");
                    }
                    else if (heroData.HeroID == (int)SpecialHeroes.Jack)
                    {
                        SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.jack_ultimate");
                    }
                    else if (heroData.HeroID == (int)SpecialHeroes.Kitty)
                    {
                        SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.cat_ultimate");
                    }
                    else if (heroData.HeroID == (int)SpecialHeroes.Aladdin)
                    {
                        SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.alad_ultimate");
                    }
                }
            }

            // Only on a first run where the seeded hero is the sole unlocked one does key 0 get
            // the evolution notice.
            if (bAddFirst && mHeroes.Count == 1)
            {
                mHeroes[0].NewNotice("EvolNotice");
            }

            // While heroes remain locked, build or refresh the queue and unlock every head whose
            // price fits the classic-mode main hero level, with skipEvent true so no effect is
            // spawned.
            if (mHeroes.Count < mNumHero)
            {
                UpdateBuyNext();

                BuyNextHero(new object[] { SingletonMono<GameDataManager>.instance.GetModeData(GameMode.CLASSIC)[HeroType.Main].Level }, true);

            }

            // Once two or more heroes are unlocked, an empty StarterPack1Time becomes "-1"; a
            // non-empty value is left as it is.
            if (mHeroes.Count >= 2 && SingletonMono<GameDataManager>.instance.StarterPack1Time == string.Empty)
                SingletonMono<GameDataManager>.instance.StarterPack1Time = "-1";

            UpdateNewNotify();

            // Hero-level achievement gets the sum of levels, the evolved one the highest level
            // plus one, and the copies one the sum of evolution levels plus one per unlocked hero.
            Singleton<AchievementManager>.instance.AchievementSet(AchievementType.AT_HERO_LEVEL, HeroesManager.instance.AllHeroesLevel());
            Singleton<AchievementManager>.instance.AchievementSet(AchievementType.AT_HERO_EVOLVED, maxEvolutionLevel + 1);
            Singleton<AchievementManager>.instance.AchievementSet(AchievementType.AT_BEROSE_COPIES, HeroesManager.instance.GetAllHeroesEvolutionLevel());
            BattleHUD_Hero.RegisterHeroHUDEvent();
        }

        /// <summary>
        /// Returns null for an id that is not unlocked, even if it sits in the unlock queue.
        /// </summary>
        public HeroLogic GetHero(int heroID)
        {
            return mHeroes.ContainsKey(heroID) ? mHeroes[heroID] : null;
        }

        /// <summary>
        /// Sums CharacterStat.Level over unlocked heroes only; same result as AllHeroesLevel.
        /// </summary>
        public int GetTotalHeroLevel()
        {
            int totalLevel = 0;

            foreach (KeyValuePair<int, HeroLogic> kvp in mHeroes)
            {
                totalLevel += kvp.Value.CharacterStat.Level;
            }

            return totalLevel;
        }

        /// <summary>
        /// Looks up the leader through each HeroLogic's own flag, not mCurrentLeaderHeroID; null
        /// when no unlocked hero reports it.
        /// </summary>
        public HeroLogic GetLeaderHero()
        {
            foreach (KeyValuePair<int, HeroLogic> kvpHero in mHeroes)
            {
                if (kvpHero.Value != null && kvpHero.Value.IsLeader())
                {
                    return kvpHero.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike GetHero, also finds instances still waiting in the unlock queue.
        /// </summary>
        public HeroLogic GetCreatedHero(int heroID)
        {
            if (mHeroes.ContainsKey(heroID))
            {
                var hero = mHeroes[heroID];

                return hero;
            }

            if (mNextHero2Unlock != null)
                return mNextHero2Unlock.Find(x => x.CharacterInfo.id == heroID);

            return null;
        }

        public bool IsHeroUnlocked(int heroID)
        {
            return mHeroes.ContainsKey(heroID);
        }

        /// <summary>
        /// The hero id is read from args[1], which must be a boxed int; args[0] is not used.
        /// </summary>
        public void SetLeaderHero(params object[] args)
        {
            int newLeaderHeroID = (int)args[1];

            // Ignored when the id is not unlocked, already leader, or negative; otherwise the
            // current leader id must be a key of mHeroes, or the next line throws.
            if (!mHeroes.ContainsKey(newLeaderHeroID) || newLeaderHeroID == mCurrentLeaderHeroID || newLeaderHeroID < 0)
                return;

            mHeroes[mCurrentLeaderHeroID].SetLeader(false);

            mCurrentLeaderHeroID = newLeaderHeroID;

            mHeroes[mCurrentLeaderHeroID].SetLeader(true);

        }

        /// <summary>
        /// Unlocks the queued hero with this id from any queue position; needs the queue built by
        /// UpdateBuyNext.
        /// </summary>
        public void BuyHero(int heroID)
        {
            HeroLogic heroLogic = mNextHero2Unlock.Find(x => x.CharacterInfo.id == heroID);
            if (heroLogic != null)
            {
                mHeroes[heroID] = heroLogic;

                // Any existing save entry for the id is dropped and replaced by the hero's live
                // stat, with EvolveCost taken from collected pieces (30 collected, cost 20 leaves
                // 10) and level set to 0.
                mData.HeroDataList.RemoveAll(x => x.HeroID == heroID);
                (heroLogic.CharacterStat as HeroStat).EvolutionPieceCollected -= heroLogic.EvolveCost;
                (heroLogic.CharacterStat as HeroStat).EvolutionLevel = 0;
                mData.HeroDataList.Add(heroLogic.CharacterStat as HeroStat);

                heroLogic.gameObject.SetActive(true);

                heroLogic.UpdatePassiveSkill();
                heroLogic.UpdateUIHeroInfo();

                mNextHero2Unlock.Remove(heroLogic);

                // Buying Santa force-expires its first pack and passes its second pack name.
                if (heroID == (int)SpecialHeroes.Santa)
                {
                    BundleInfo bi = PopupAllShop_PackageTab.GetBundlePack("legacygrimm.grimm.santa_pack_2");
                    SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.santa_pack_1");
                    SingletonMono<GameDataManager>.instance.BundleSetAvailable(bi.PackName, false);
                }
            }
        }

        /// <summary>
        /// Unlocks from the head of the queue while the head's UnlockPrice lies in 0..args[0];
        /// args[0] must be a boxed int, and Init passes the main hero level.
        /// </summary>
        public void BuyNextHero(object[] args, bool skipEvent = false)
        {
            bool isBought = false;
            
            // Repeats after each unlock so several heroes can open at once: prices 5, 12, -1 with
            // value 15 unlock the first two and stop at -1, which also holds back any hero behind
            // it.
            do
            {
                isBought = false;

                if (mNextHero2Unlock != null && mNextHero2Unlock.Count > 0 && mNextHero2Unlock[0].CharacterInfo.UnlockPrice >= 0
                && mNextHero2Unlock[0].CharacterInfo.UnlockPrice <= (int)args[0])
                {
                    HeroLogic heroLogic = mNextHero2Unlock[0];
                    mHeroes[heroLogic.CharacterInfo.id] = heroLogic;
                    // Adds the hero's live stat to the save list as it is, without removing an
                    // earlier entry for the same id.
                    mData.HeroDataList.Add(heroLogic.CharacterStat as HeroStat);

                    heroLogic.gameObject.SetActive(true);

                    SingletonMono<CutSceneManager>.instance.StartIntro(heroLogic.gameObject, new Vector3(0, -1), heroLogic.transform.position);

                    // The evolution effect is spawned as a child of the hero only when skipEvent
                    // is false; the intro cutscene always runs.
                    if (!skipEvent)
                    {
                        GameObject vfx = GameObject.Instantiate(ResourceManager.Load<GameObject>("Assets/Resources_Asset/Common/Prefabs/Effects/FX_Evolution.prefab"));
                        vfx.transform.SetParent(heroLogic.transform, false);
                        vfx.transform.localPosition = new Vector3(0, 0, -0.1f);
                    }

                    heroLogic.UpdateUIHeroInfo();

                    mNextHero2Unlock.Remove(heroLogic);

                    // Notice info is refreshed before the unlock and evolution notices are raised
                    // on it.
                    heroLogic.mHeroNotice = SingletonMono<SettingManager>.instance.GetHeroNoticeInfo(heroLogic.CharacterInfo.id);
                    heroLogic.NewNotice("UnlockNotice");
                    heroLogic.NewNotice("EvolNotice");

                    // A newly unlocked hero passes its evolution pack name, as Init does for level
                    // 0 but with no stage-level condition for Barbaros.
                    if (heroLogic.CharacterInfo.id == (int)SpecialHeroes.Barbaros)
                    {
                        BundleInfo bi = PopupAllShop_PackageTab.GetBundlePack("idlegames.grimm.beast_evolution");
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable(bi.PackName, false);
                    }
                    else if (heroLogic.CharacterInfo.id == (int)SpecialHeroes.Mermaid)
                    {
                        BundleInfo bi = PopupAllShop_PackageTab.GetBundlePack("legacygrimm.grimm.legacy.starter_pack");
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable(bi.PackName, false);
                    }
                    else if (heroLogic.CharacterInfo.id == (int)SpecialHeroes.Jack)
                    {
                        BundleInfo bi = PopupAllShop_PackageTab.GetBundlePack("legacygrimm.grimm.jack_evolution");
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable(bi.PackName, false);
                    }
                    else if (heroLogic.CharacterInfo.id == (int)SpecialHeroes.Kitty)
                    {
                        BundleInfo bi = PopupAllShop_PackageTab.GetBundlePack("legacygrimm.grimm.cat_evolution");
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable(bi.PackName, false);
                    }
                    else if (heroLogic.CharacterInfo.id == (int)SpecialHeroes.Aladdin)
                    {
                        BundleInfo bi = PopupAllShop_PackageTab.GetBundlePack("legacygrimm.grimm.alad_evolution");
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable(bi.PackName, false);
                    }

                    // With the queue already built, UpdateBuyNext just refreshes the new head.
                    if (mHeroes.Count < mNumHero)
                    {
                        UpdateBuyNext();
                    }

                    // Saves after each unlock, not once after the loop.
                    SingletonMono<GameDataManager>.instance.TriggerSave();

                    isBought = true;
                }

            } while (isBought);
        }

        /// <summary>
        /// First call creates inactive instances for every config hero not in mHeroes; later calls
        /// only call ForceOnHeroUpdate on the head.
        /// </summary>
        private void UpdateBuyNext()
        {
            if (mNextHero2Unlock != null)
            {
                mNextHero2Unlock[0].ForceOnHeroUpdate();
                return;
            }

            mNextHero2Unlock = new List<HeroLogic>();
            // Locked heroes get UI slots after the unlocked count, in config order: with 3
            // unlocked, the queue gets 3, 4, 5 and so on.
            int heroUISlot = mHeroes.Count;
            List<CharacterInfo> heroInfos = Singleton<ConfigManager>.instance.mConfigHeroes.GetConfigHeroes();

            foreach (CharacterInfo heroInfo in heroInfos)
            {
                if (mHeroes.ContainsKey(heroInfo.id))
                    continue;

                HeroLogic heroLogic = GameObject.Instantiate(ResourceManager.Load<GameObject>(TapGlobalConfig.AssetHeroPath + heroInfo.PrefabPath)).GetComponent<HeroLogic>();
                heroLogic.HeroUISlot = heroUISlot;
                mNextHero2Unlock.Add(heroLogic);
                HeroStat heroData = new HeroStat();
                heroData.HeroID = heroInfo.id;
                // An existing save entry (such as one seeded at level -1) is reused so its
                // progress carries into the locked instance; otherwise a fresh stat is used.
                if (mData.HeroDataList.Exists(x => x.HeroID == heroInfo.id))
                {
                    heroData = mData.HeroDataList.Find(x => x.HeroID == heroInfo.id);
                }

                heroLogic.mHeroNotice = SingletonMono<SettingManager>.instance.GetHeroNoticeInfo(heroInfo.id);

                heroLogic.Init(heroInfo, heroData);
                heroLogic.gameObject.SetActive(false);

                heroUISlot++;
            }
        }

        /// <summary>
        /// Picks uniformly among unlocked heroes that can be attacked, optionally skipping the
        /// leader; Random.Range with ints excludes the upper bound. Returns null when none qualify.
        /// </summary>
        public CharacterLogic GetEnemyTarget(bool withoutLeader = false)
        {
            List<HeroLogic> candidate = new List<HeroLogic>();

            foreach (KeyValuePair<int, HeroLogic> kvp in mHeroes)
            {
                if (kvp.Value != null && kvp.Value.CanBeAttacked() && !(withoutLeader && kvp.Value.IsLeader()))
                {
                    candidate.Add(kvp.Value);
                }
            }

            if (candidate.Count > 0)
            {
                return candidate[UnityEngine.Random.Range(0, candidate.Count)];
            }

            return null;
        }

        /// <summary>
        /// Replaces only the saved list; mHeroes keeps its instances until Init runs again.
        /// </summary>
        public void ForceUseCloudData(List<HeroStat> newData)
        {
            mData.HeroDataList = newData;
        }

        public object GetData()
        {
            return mData;
        }

        /// <summary>
        /// An empty string yields fresh data with an empty list, so Init can seed it.
        /// </summary>
        public void SetData(string data)
        {
            if (data == string.Empty)
            {
                mData = new HeroData();
                mData.HeroDataList = new List<HeroStat>();
                return;
            }

            mData = JsonUtility.FromJson<HeroData>(data);
        }

        public void RegisterSaveData()
        {
            // Registered under "heroesdata", the key the save manager pairs with GetData and
            // SetData.
            Singleton<SaveGameManager>.instance.RegisterMandatoryData("heroesdata", this);
        }

        /// <summary>
        /// Chooses among saved entries below the max evolution level, including entries that are
        /// not unlocked.
        /// </summary>
        public HeroStat GetRandomHeroForCreateMirror()
        {
            List<HeroStat> candidate = new List<HeroStat>();

            foreach (HeroStat heroData in mData.HeroDataList)
            {
                if (heroData.EvolutionLevel < HeroLogic.sMaxEvolutionLevel)
                {
                    //special handle for Santa
                    if (heroData.HeroID == (int)SpecialHeroes.Santa)
                    {
                        // Range(0, 100) > 50 holds for 51..99, 49 of 100 draws; then Santa is
                        // returned at once, ignoring later entries, and otherwise it is skipped
                        // and never joins the uniform pool.
                        if (UnityEngine.Random.Range(0, 100) > 50)
                            return heroData;

                        continue;
                    }

                    candidate.Add(heroData);
                }
            }

            if (candidate.Count == 0)
                return null;

            return candidate[UnityEngine.Random.Range(0, candidate.Count)];
        }

        public int AllHeroesLevel()
        {
            int level = 0;
            foreach (KeyValuePair<int, HeroLogic> kvp in mHeroes)
            {
                level += kvp.Value.CharacterStat.Level;
            }

            return level;
        }

        /// <summary>
        /// Each unlocked hero counts its level plus one, so levels 0, 1 and 2 give 1 + 2 + 3 = 6.
        /// </summary>
        public int GetAllHeroesEvolutionLevel()
        {
            int totalHeroEvoluationLevel = 0;
            foreach (KeyValuePair<int, HeroLogic> kvp in mHeroes)
            {
                totalHeroEvoluationLevel += kvp.Value.CharacterStat.EvolutionLevel + 1;
            }

            return totalHeroEvoluationLevel;
        }

        /// <summary>
        /// Same filter as GetEnemyTarget without the leader option or null check, returning every
        /// match.
        /// </summary>
        public List<CharacterLogic> GetCanBeHitHeroes()
        {
            List<CharacterLogic> candidate = new List<CharacterLogic>();

            foreach (KeyValuePair<int, HeroLogic> kvp in HeroesManager.instance.Heroes)
            {
                if (kvp.Value.CanBeAttacked())
                {
                    candidate.Add(kvp.Value);
                }
            }

            return candidate;
        }

        /// <summary>
        /// Forwards gold changes to every unlocked hero and only the queue head, the one hero whose
        /// unlock is next.
        /// </summary>
        public void OnUpdateGold()
        {
            foreach (var hero in mHeroes)
            {
                hero.Value.OnUpdateGold();
            }

            if (mNextHero2Unlock != null && mNextHero2Unlock.Count > 0)
            {
                mNextHero2Unlock[0].OnUpdateGold();
            }
        }

        public void UpdateNewNotify()
        {
        }

        /// <summary>
        /// Sets DeadTime to 0.01 on each dead unlocked hero; living heroes are left alone.
        /// </summary>
        public void ReviveAllHero()
        {
            foreach (var hero in mHeroes)
            {
                if (hero.Value.IsDead())
                {
                    (hero.Value.CharacterStat as HeroStat).DeadTime = 0.01f;
                }
            }
        }

        /// <summary>
        /// Stops at the first hero reporting leader, dead or not.
        /// </summary>
        public void ReviveLeader()
        {
            foreach (var hero in mHeroes)
            {
                if (hero.Value.IsLeader())
                {
                    if (hero.Value.IsDead())
                        (hero.Value.CharacterStat as HeroStat).DeadTime = 0.01f;

                    break;
                }
            }

        }

        /// <summary>
        /// Sums team DPS as a BigInteger: the leader contributes GetLeaderDPS, every other hero
        /// GetCurrentDPS.
        /// </summary>
        public BigInteger AllHeroDPS()
        {
            BigInteger dps = 0;

            foreach (var hero in mHeroes)
            {
                if(!hero.Value.IsLeader())
                {
                    dps += hero.Value.GetCurrentDPS();
                }
                else
                {
                    dps += hero.Value.GetLeaderDPS();
                }
            }

            return dps;
        }
    }
}
