/*
 * Runs the chest (gacha) tab of the shop. There are three chest tiers, and each has a price, an
 * item count, guaranteed equipment by rarity and weighted odds for item type and equipment rarity,
 * all held in parallel static arrays indexed by chest id 0 to 2. The Unity lifecycle methods wire
 * up the buy and free buttons, keep a free-chest countdown text, and refresh button states
 * whenever GameDataManager raises a diamond or free-chest event. Every button press goes to the
 * static OpenChest. It rolls rewards into a shared static list, tops that list up with guaranteed
 * equipment, shows it through PopupOpenChest and clears it. It then uses a free chest or charges
 * gems, and records tracking, an achievement and a cloud save.
 */
namespace TormeRix.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using TormeRix.Manager;
    using TormeRix.IAP;
    using TormeRix.Gameplay;
    using RalraLia;

    public class PopupAllShop_GachaTab : PopupAllShop_BaseTab
    {
        /// <summary>
        /// The numeric value of each rarity is its index in needEquipments, in each
        /// GuaranteedEquipments row and in each GachaEquipmentRarityPercent row, and it is passed
        /// as an int to InventoryManager.GenerateEquipment. NUM is the member count, not a rarity.
        /// </summary>
        public enum GachaRarity
        {
            Normal,
            Rare,
            Epic,
            Legend,
            NUM
        }

        /// <summary>
        /// The numeric value of each type is its column in GachaTypePercent, so reordering the
        /// members changes the odds. NUM is the member count.
        /// </summary>
        public enum GachaType
        {
            Gold,
            Piece,
            Equipment,
            IntanstKill,
            NUM
        }
        /// <summary>
        /// One rolled reward. What Data holds depends on Type: an int gold amount, an int hero id,
        /// or the object returned by InventoryManager.GenerateEquipment. For IntanstKill,
        /// GenerateItem leaves it null.
        /// </summary>
        public struct GachaItem
        {
            public GachaRarity Rariry;
            public GachaType Type;
            public object Data;
        }

        /// <summary>
        /// Chest names sent as the ChestType tracking parameter, indexed by chest id.
        /// </summary>
        private static string[] ChestTypeList =
        {
            "Wooden_Chest", "Gold_Chest", "Legendary_Chest",
        };
        /// <summary>
        /// Number of rolls per chest id. For example, chest 1 yields 10 rewards and chest 2 yields
        /// 50.
        /// </summary>
        private static int[] ChestItemNum =
        {
            1, 10, 50
        };
        /// <summary>
        /// Gem price per chest id, also written onto each buy button's label in Start.
        /// </summary>
        private static int[] ChestPrices =
        {
            35, 300, 1500
        };
        /// <summary>
        /// For each chest id, the number of equipment items of each rarity (Normal, Rare, Epic,
        /// Legend) that the chest must contain. Chest 1 guarantees one Epic and chest 2 one Legend.
        /// </summary>
        private static int[][] GuaranteedEquipments =
        {
            new int[] { 0, 0, 0, 0 },
            new int[] { 0, 0, 1, 0 },
            new int[] { 0, 0, 0, 1 },
        };
        /// <summary>
        /// For each chest id, weights out of 100 for the GachaType columns. Chest 0 gives Gold 50,
        /// Piece 15, Equipment 30, IntanstKill 5.
        /// </summary>
        private static int[][] GachaTypePercent =  
        {
            new int[] {50,15,30,5},
            new int[] {55,15,25,5},
            new int[] {60,15,20,5},
        };

        /// <summary>
        /// For each chest id, equipment rarity weights out of 1000, read by RandomRariryEquipment.
        /// Rows 1 and 2 sum to 991, so draws from 991 to 999 pass every column and return Normal.
        /// </summary>
        private static int[][] GachaEquipmentRarityPercent =
        {
            new int[] { 900, 94, 5, 1 },
            new int[] { 790, 150, 50, 1 },
            new int[] { 790, 150, 50, 1 },
        };

        public static int[] GachaPieceNum =
        {
            1, 2, 4, 8
        };

        public Text FreeTimeText;
        public Button[] BuyButtons;
        public Button[] FreeButtons;
        public Text[] FreeCounts;
        /// <summary>
        /// chest must be 0 to 2, or the array index throws.
        /// </summary>
        public static int GetChestPrices(int chest)
        {
            return ChestPrices[chest];
        }

        static System.Predicate<GachaItem> act;
        /// <summary>
        /// Shared list filled and then cleared by OpenChest. mRewardList[i] in the roll loop is the
        /// i-th reward only because the list starts each call empty.
        /// </summary>
        static List<GachaItem> mRewardList = new List<GachaItem>();
        // Use this for initialization
        void Start()
        {
            // Uses BuyButtons' length to index FreeButtons and ChestPrices too, so all three must
            // line up by chest id.
            for (int i = 0; i < BuyButtons.Length; i++)
            {
                BuyButtons[i].GetComponentInChildren<Text>().text = ChestPrices[i].ToString();
                BuyButtons[i].onClick.RemoveAllListeners();
                // Copies i so that each lambda captures its own chest id instead of the loop
                // variable's final value.
                var chestId = i;
                BuyButtons[i].onClick.AddListener(() => { OpenChest(chestId, false); UpdateUI(); });
                // The free button calls the same method as the buy button. OpenChest itself
                // decides whether to use a free chest or charge gems.
                FreeButtons[i].onClick.AddListener(() => { OpenChest(chestId, false); UpdateUI(); });
            }
        }

        void OnEnable()
        {
            // These subscriptions are removed in OnDisable. The immediate UpdateUI covers changes
            // made while the tab was hidden.
            SingletonMono<GameDataManager>.instance.OnDiamondUpdated += OnDiamondUpdated;
            SingletonMono<GameDataManager>.instance.OnFreeGacha += UpdateUI;
            UpdateUI();
        }

        void OnDisable()
        {
            SingletonMono<GameDataManager>.instance.OnDiamondUpdated -= OnDiamondUpdated;
            SingletonMono<GameDataManager>.instance.OnFreeGacha -= UpdateUI;
        }

        void Update()
        {
            // The countdown shows only while chest 0 has no free opens left and the server clock
            // is available. NextFreeGacha is parsed on every frame.
            if (SingletonMono<GameDataManager>.instance.GetFreeChest(0) == 0
                && SingletonMono<TimeServer>.instance.IsServerTime)
            {
                var time = (System.DateTime.Parse(SingletonMono<GameDataManager>.instance.NextFreeGacha) - SingletonMono<TimeServer>.instance.CurrentDateTime).TotalSeconds;
                // Example: 3725.8 seconds shows as 01:02:05. Each part is rounded down.
                FreeTimeText.text = string.Format("Free after {0:00}:{1:00}:{2:00}", Mathf.FloorToInt((float)(time / 3600)), Mathf.FloorToInt((float)(time % 3600) / 60), Mathf.FloorToInt((float)(time % 60)));
            }
            else
            {
                FreeTimeText.text = string.Empty;
            }
        }

        void OnDiamondUpdated()
        {
            UpdateUI();
        }

        void UpdateUI()
        {
            var gem = SingletonMono<GameDataManager>.instance.GetCurrentGem();
            {
                for (int i = 0; i < BuyButtons.Length; i++)
                {
                    var freeChestCount = SingletonMono<GameDataManager>.instance.GetFreeChest(i);

                    // With no free opens, the buy button is shown. It is greyed and disabled when
                    // gems fall short, for example 200 gems against the price of 300.
                    if (freeChestCount <= 0)
                    {
                        var interact = gem >= ChestPrices[i];
                        BuyButtons[i].image.material = interact ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
                        BuyButtons[i].interactable = interact;
                        BuyButtons[i].gameObject.SetActive(true);
                        FreeButtons[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        // With free opens left, the buy button is made non-interactive and the
                        // free button is shown with its count.
                        FreeCounts[i].text = "Free x" + freeChestCount;
                        BuyButtons[i].interactable = false;
                        FreeButtons[i].gameObject.SetActive(true);
                    }

                    
                }
            }
        }

        /// <summary>
        /// chestType must be 0 to 2. When mapReward is true, no free chest or gems are taken.
        /// </summary>
        public static void OpenChest(int chestType, bool mapReward = false)
        {
            int itemCount = ChestItemNum[chestType];
            // An empty inventory forces the first roll to Equipment.
            bool mustSpawnEquipment = SingletonMono<InventoryManager>.instance.GetEquipmentList().Count <= 0;
            // Remaining guaranteed equipment per rarity. It is copied from GuaranteedEquipments
            // and decremented as equipment is rolled.
            int[] needEquipments = new int[GachaRarity.NUM.GetHashCode()];
            int totalNeed = 0;//All number that need to genrate equipments
            for (int i = 0; i < GuaranteedEquipments[chestType].Length; i++)
            {
                needEquipments[i] = GuaranteedEquipments[chestType][i];
                totalNeed += GuaranteedEquipments[chestType][i];
            }
            for (int i = 0; i < itemCount; i++)
            {
                GachaType type = GachaType.Gold;
                // Weighted pick: subtract each weight in turn until the value falls under one. For
                // chest 0 with value 70: 70-50=20, then 20-15=5, and 5<30 gives Equipment.
                int value = Random.Range(0, 100);
                for (int j = 0; j < GachaTypePercent[chestType].Length; j++)
                {
                    // The forced case exits on the first column and clears the flag, so it affects
                    // only one roll.
                    if (mustSpawnEquipment)
                    {
                        type = GachaType.Equipment;
                        mustSpawnEquipment = false;
                        break;
                    }
                    else
                    {
                        if (value < GachaTypePercent[chestType][j])
                        {
                            type = (GachaType)j;
                            break;
                        }
                        else
                        {
                            value -= GachaTypePercent[chestType][j];
                        }
                    }
                }
                mRewardList.Add(GenerateItem(type, chestType));
                // Rolled equipment counts toward the guarantee. A count can go below zero, which
                // just means nothing is added for that rarity.
                if (mRewardList[i].Type == GachaType.Equipment)
                {
                    needEquipments[(int)mRewardList[i].Rariry]--;
                }
            }
            //add more equipments
            for (int i = 0; i < needEquipments.Length; i++)
            {
                if (needEquipments[i] > 0)
                {
                    for (int j = 0; j < needEquipments[i]; j++)
                    {
                        // Each missing guarantee replaces the earliest non-equipment reward and
                        // appends equipment of that rarity, so the item count stays the same. If
                        // every reward is already equipment, that guarantee is skipped.
                        var idx = mRewardList.FindIndex((x) => x.Type != GachaType.Equipment);
                        if (idx >= 0)
                        {
                            mRewardList.RemoveAt(idx);
                            mRewardList.Add(GenerateEquipment((GachaRarity)i));
                        }
                    }
                }
            }

            // The popup receives the shared list, which is cleared as soon as Open returns.
            PopupOpenChest.Open(mRewardList);
            mRewardList.Clear();
            Singleton<AchievementManager>.instance.AchievementAdd(AchievementManager.AchievementTag.OPEN_CHEST, 1);
            // Payment comes after rolling. Map rewards cost nothing; otherwise a free chest is
            // used before any gems are charged.
            if (mapReward)
            {
            }
            else if (SingletonMono<GameDataManager>.instance.GetFreeChest(chestType) > 0)
            {
                SingletonMono<GameDataManager>.instance.UseFreeChest(chestType);
            }
            else
            {
                SingletonMono<GameDataManager>.instance.UseGem(ChestPrices[chestType]);
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", string.Format("ChestPrices_{0}", chestType));
            }
            Dictionary<string, object> param = new Dictionary<string, object>();
            param["ChestType"] = ChestTypeList[chestType];
            param["MapLevel"] = Singleton<StagesManager>.instance.GetCurrentLevel().ToString();
            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.OPEN_CHEST.ToString(), param);

            //Save cloud
            SingletonMono<SettingManager>.instance.TriggerSaveToCloud();
        }

        private static GachaItem GenerateItem(GachaType type, int chestType)
        {
            GachaItem item = new GachaItem();
            item.Type = type;
            switch (type)
            {
                case GachaType.Gold:
                    // Random.Range with int arguments excludes the upper bound, so the gold is
                    // EnemyGold times 100 to 200.
                    item.Data = Singleton<StagesManager>.instance.EnemyGold * Random.Range(100, 201);
                    item.Rariry = GachaRarity.Normal;
                    break;
                case GachaType.IntanstKill:
                    item.Rariry = GachaRarity.Rare;
                    break;
                case GachaType.Piece:
                    // Only heroes that are not at max evolution can give a piece.
                    var heroes = Singleton<HeroesManager>.instance.Heroes.Values;
                    List<int> ids = new List<int>();
                    foreach (var hero in heroes)
                    {
                        if (hero.IsMaxEvol())
                        {
                            continue;
                        }
                        ids.Add(hero.CharacterInfo.id);
                    }
                    if (ids.Count > 0)
                    {
                        item.Data = ids[Random.Range(0, ids.Count)];
                        item.Rariry = GachaRarity.Rare;
                        // The Christmas hero (id 5) is tagged Legend rarity. Other hero pieces are Rare.
                        if ((int)item.Data == eHeroId.CHRISTMAS)
                        {
                            item.Rariry = GachaRarity.Legend;
                        }
                    }
                    else
                    {
                        // When no hero is eligible, the reward becomes equipment. Type is updated
                        // so that OpenChest counts it toward the guarantees.
                        item.Type = GachaType.Equipment;
                        goto case GachaType.Equipment;
                    }

                    break;
                case GachaType.Equipment:
                    item.Rariry = RandomRariryEquipment(chestType);
                    item.Data = SingletonMono<InventoryManager>.instance.GenerateEquipment((int)item.Rariry);
                    break;
            }
            return item;
        }

        /// <summary>
        /// Builds equipment of a fixed rarity for the guarantee top-ups, skipping the rarity roll.
        /// </summary>
        private static GachaItem GenerateEquipment(GachaRarity rarity)
        {
            GachaItem item = new GachaItem();
            item.Type = GachaType.Equipment;
            item.Rariry = rarity;
            item.Data = SingletonMono<InventoryManager>.instance.GenerateEquipment((int)item.Rariry);
            return item;
        }

        private static GachaRarity RandomRariryEquipment(int chestType)
        {
            // Same subtraction walk, with weights out of 1000. For chest 0 with 950: 950-900=50,
            // and 50<94 gives Rare.
            int value = Random.Range(0, 1000);
            for (int i = 0; i < GachaEquipmentRarityPercent[chestType].Length; i++)
            {
                if (value < GachaEquipmentRarityPercent[chestType][i])
                {
                    return (GachaRarity)i;
                }
                else
                {
                    value -= GachaEquipmentRarityPercent[chestType][i];
                }
            }
            return GachaRarity.Normal;
        }

        /// <summary>
        /// Type roll without the forced-equipment case. It uses the same walk as the inline loop in
        /// OpenChest and returns Gold if no column matches.
        /// </summary>
        private static GachaType GenerateItemType(int chestType)
        {
            int value = Random.Range(0, 100);
            for (int i = 0; i < GachaType.NUM.GetHashCode(); i++)
            {
                if (value < GachaTypePercent[chestType][i])
                {
                    return (GachaType)i;
                }
                else
                {
                    value -= GachaTypePercent[chestType][i];
                }
            }
            return GachaType.Gold;
        }
    }
}
