/*
 * Runs the shop's five-slot daily offer. Awake makes sure GameDataManager holds an item list. It
 * wires each buy button to pay in gems or scaled gold and grant hero fragments or equipment, and
 * it wires the reset button to pay gems for a fresh list. UpdateUI always rereads the stored list,
 * so the slots show whatever GameDataManager currently holds; new-day, gold and diamond events
 * only set a flag that Update turns into a redraw on the next frame. Update also shows the time
 * left until the next midnight of the TimeServer clock. The static generators build a new
 * five-item list by fixed per-slot rarity rules.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RalraLia;
using TormeRix.Const;
using TormeRix.Manager;
using TormeRix.Config;
using TormeRix.Item;
using TormeRix.Gameplay;

namespace TormeRix.UI
{
    public class PopupAllShop_DailyItemTab : PopupAllShop_BaseTab
    {
        /// <summary>
        /// One offer. A positive DiamondPrice means it is sold for gems; otherwise GoldPrice is
        /// multiplied by the stage's EnemyGold. MaxBuy counts purchases left, and the slot shows as
        /// sold out at 0.
        /// </summary>
        [Serializable]
        public class DailyItem
        {
            public eDailyItemRarity Rarity;
            public eDailyType Type;
            public EquipmentData Equipment;
            public int HeroId;
            public int DiamondPrice;
            public int GoldPrice;
            public int MaxBuy = 1;
        }

        /// <summary>
        /// Rank order D to S; the value indexes DailyPowers and PieceNum.
        /// </summary>
        public enum eDailyItemRarity
        {
            D = 0,
            C = 1,
            B = 2,
            A = 3,
            S = 4,
            NUM
        }
        
        public enum eDailyType
        {
            Piece = 0,
            Equipment = 1,
            NUM
        }
        
        /// <summary>
        /// Roll weights per rarity, D to S, summing to 100.
        /// </summary>
        private readonly static int[] DailyPowers = new int[] { 40, 30, 15, 10, 5 };
        /// <summary>
        /// Fragments granted by one Piece purchase, by rarity.
        /// </summary>
        private readonly static int[] PieceNum = new int[] { 1, 1, 5, 5, 10 };
        /// <summary>
        /// Indexed by slot, not rarity: slots 3 and 4 stay locked until stage 50 and stage 100.
        /// </summary>
        private readonly static int[] UnlockLevels = new int[] { 0, 0, 0, 50, 100 };
        
        /// <summary>
        /// Slot count; ItemList and the stored item array must hold at least this many entries.
        /// </summary>
        private const int ItemSlot = 5;
        public PopupAllShop_DailyItemTab_Item[] ItemList;

        public Text TimeText;
        public Button ResetButton;
        public Text ResetPriceText;
        static int sResetPrice = 20;
        /// <summary>
        /// Set by the event handlers and cleared in UpdateUI, so a burst of events costs one
        /// redraw.
        /// </summary>
        bool mForceUpdateUI = false;

        void Awake()
        {
            DailyItem[] dailyItems = SingletonMono<GameDataManager>.instance.GetDailyItems();
            // With no stored list, one is generated so every slot has data before the first
            // redraw.
            if (dailyItems == null || dailyItems.Length <= 0)
            {
                SingletonMono<GameDataManager>.instance.ForceGenerateDailyItem();
                dailyItems = SingletonMono<GameDataManager>.instance.GetDailyItems();
            }
            
            for (int i = 0; i < ItemSlot; i++)
            {
                // Own copy of i for the closure; the loop variable itself would give every button
                // the value 5.
                int id = i;

                ItemList[i].BuyButton.onClick.RemoveAllListeners();
                ItemList[i].BuyButton.onClick.AddListener(() =>
                {
                    // Read at click time rather than captured in Awake, so a list replaced by a
                    // reset or a new day is the one bought from.
                    DailyItem item = SingletonMono<GameDataManager>.instance.GetDailyItems()[id];
                    if (item.DiamondPrice > 0)
                    {
                        // Affordability is checked before spending; an unaffordable click returns
                        // with nothing changed.
                        if ((BigInteger)item.DiamondPrice > SingletonMono<GameDataManager>.instance.GetCurrentGem())
                        {
                            return;
                        }
                        
                        SingletonMono<GameDataManager>.instance.UseGem(item.DiamondPrice);
                    }
                    else
                    {
                        // Gold prices scale with progress: GoldPrice 100 with EnemyGold 40 costs
                        // 4000.
                        BigInteger actualPrice = item.GoldPrice * Singleton<StagesManager>.instance.EnemyGold;
                        if (actualPrice > SingletonMono<GameDataManager>.instance.GetCurrentGold())
                        {
                            return;
                        }
                        
                        SingletonMono<GameDataManager>.instance.UseGold(actualPrice);
                    }

                    if (item.Type == eDailyType.Piece)
                    {
                        // Grants PieceNum for the item's rarity, for example 5 fragments for a
                        // B-rank piece.
                        Singleton<HeroesManager>.instance.GetCreatedHero(item.HeroId).GainRelic(PieceNum[(int)item.Rarity]);
                    }
                    else if (item.Type == eDailyType.Equipment)
                    {
                        SingletonMono<InventoryManager>.instance.AddEquipment(item.Equipment);
                    }

                    // DailyItem is a class, so this changes the entry inside the array
                    // GetDailyItems returned, which UpdateUI rereads.
                    --item.MaxBuy;
                    UpdateUI();
                });
            }
            
            // All three events only mark the UI dirty; OnDestroy removes the same three handlers,
            // so the two lists must stay paired.
            SingletonMono<GameDataManager>.instance.OnNewDay += OnCurrencyUpdated;
            SingletonMono<GameDataManager>.instance.OnGoldUpdated += OnCurrencyUpdated;
            SingletonMono<GameDataManager>.instance.OnDiamondUpdated += OnCurrencyUpdated;
            
            ResetPriceText.text = sResetPrice.ToString();
            // Reset refuses when gems are below the price; otherwise it pays, regenerates the list
            // and redraws.
            ResetButton.onClick.AddListener(() =>
            {
                if (SingletonMono<GameDataManager>.instance.GetCurrentGem() < sResetPrice)
                {
                    return;
                }
                
                SingletonMono<GameDataManager>.instance.UseGem(sResetPrice);
                SingletonMono<GameDataManager>.instance.ForceGenerateDailyItem();
                UpdateUI();
            });
        }

        /// <summary>
        /// Awake has already run on the first enable, so the list and button wiring exist when this
        /// redraws.
        /// </summary>
        void OnEnable()
        {
            UpdateUI();
        }

        void OnDestroy()
        {
            SingletonMono<GameDataManager>.instance.OnNewDay -= OnCurrencyUpdated;
            SingletonMono<GameDataManager>.instance.OnGoldUpdated -= OnCurrencyUpdated;
            SingletonMono<GameDataManager>.instance.OnDiamondUpdated -= OnCurrencyUpdated;
        }

        /// <summary>
        /// Slot rules: slot 0 is always D and slot 2 always S. Slots 1, 3 and 4 roll with
        /// DailyPowers over D–S, C–S and B–S. For slot 3 the weights 30+15+10+5 give sum 60. A roll
        /// of 35 is not below 30 and becomes 5 after subtracting. It is below 15, so the item is
        /// rank B.
        /// </summary>
        public static DailyItem[] GenerateNewItems()
        {
            DailyItem[] newItems = new DailyItem[ItemSlot];

            for (int i = 0; i < ItemSlot; i++)
            {
                switch (i)
                {
                    case 0:
                        newItems[i] = GenerateItemRankD();
                        break;
                    case 1:
                    {
                        int lowestRank = 0, sum = 0;
                        for (int j = lowestRank; j < DailyPowers.Length; j++)
                        {
                            sum += DailyPowers[j];
                        }

                        // Integer Random.Range excludes its maximum, so rand is at most sum minus
                        // 1 and the walk below always stops on some rarity.
                        int rand = UnityEngine.Random.Range(0, sum);
                        for (int j = lowestRank; j < DailyPowers.Length; j++)
                        {
                            if (rand < DailyPowers[j])
                            {
                                newItems[i] = GenerateItemRank((eDailyItemRarity)j);
                                break;
                            }
                            
                            rand -= DailyPowers[j];
                        }
                        break;
                    }
                    case 2:
                        newItems[i] = GenerateItemRank(eDailyItemRarity.S);
                        break;
                    case 3:
                    {
                        int lowestRank = 1, sum = 0;
                        for (int j = lowestRank; j < DailyPowers.Length; j++)
                        {
                            sum += DailyPowers[j];
                        }

                        int rand = UnityEngine.Random.Range(0, sum);
                        for (int j = lowestRank; j < DailyPowers.Length; j++)
                        {
                            if (rand < DailyPowers[j])
                            {
                                newItems[i] = GenerateItemRank((eDailyItemRarity)j);
                                break;
                            }
                            
                            rand -= DailyPowers[j];
                        }
                        break;
                    }
                    case 4:
                    {
                        int lowestRank = 2, sum = 0;
                        for (int j = lowestRank; j < DailyPowers.Length; j++)
                        {
                            sum += DailyPowers[j];
                        }

                        int rand = UnityEngine.Random.Range(0, sum);
                        for (int j = lowestRank; j < DailyPowers.Length; j++)
                        {
                            if (rand < DailyPowers[j])
                            {
                                newItems[i] = GenerateItemRank((eDailyItemRarity)j);
                                break;
                            }
                            
                            rand -= DailyPowers[j];
                        }
                        break;
                    }
                    default:
                        // Reached only if ItemSlot grows beyond the five cases; that slot is then
                        // left null.
                        Debug.LogError("GenerateNewItems       Whyyyyyyyyyyyy");
                        break;
                }
            }
            
            return newItems;
        }

        /// <summary>
        /// Picks uniformly among the ids of all heroes in HeroesManager.Heroes, or returns -1 when
        /// there are none.
        /// </summary>
        static int GetRandomHeroId()
        {
            Dictionary<int, HeroLogic>.ValueCollection heroesManagerHeroes = Singleton<HeroesManager>.instance.Heroes.Values;
            List<int> heroIdsList = new List<int>();
            foreach (HeroLogic hero in heroesManagerHeroes)
            {
                heroIdsList.Add(hero.CharacterInfo.id);
            }

            if (heroIdsList.Count > 0)
            {
                return heroIdsList[UnityEngine.Random.Range(0, heroIdsList.Count)];
            }

            return -1;
        }

        /// <summary>
        /// Dispatches to the per-rank generator, passing forcePiece through; values outside D–S
        /// give null.
        /// </summary>
        static DailyItem GenerateItemRank(eDailyItemRarity rarity, bool forcePiece = false)
        {
            switch (rarity)
            {
                case eDailyItemRarity.D:
                    return GenerateItemRankD(forcePiece);
                case eDailyItemRarity.C:
                    return GenerateItemRankC(forcePiece);
                case eDailyItemRarity.B:
                    return GenerateItemRankB(forcePiece);
                case eDailyItemRarity.A:
                    return GenerateItemRankA(forcePiece);
                case eDailyItemRarity.S:
                    return GenerateItemRankS(forcePiece);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each rank generator follows one pattern. A coin flip (values 50–99 of 0–99) or
        /// forcePiece chooses Piece. A Piece with no hero to take a fragment from turns into
        /// Equipment, and the second if, being separate, then fills that fallback like a rolled
        /// equipment item. Rank D costs 100 gold either way.
        /// </summary>
        static DailyItem GenerateItemRankD(bool forcePiece = false)
        {
            DailyItem ret = new DailyItem();
            ret.Type = forcePiece || UnityEngine.Random.Range(0, 100) >= 50 ? eDailyType.Piece : eDailyType.Equipment;
            ret.Rarity = eDailyItemRarity.D;

            if (ret.Type == eDailyType.Piece)
            {
                ret.HeroId = GetRandomHeroId();
                if (ret.HeroId == -1)
                {
                    ret.Type = eDailyType.Equipment;
                }

                ret.GoldPrice = 100;
            }
                
            if (ret.Type == eDailyType.Equipment)
            {
                // The argument passed to GenerateEquipment rises with rank: 0 here, 1 for C, 2 for
                // B and 3 for both A and S.
                ret.Equipment = SingletonMono<InventoryManager>.instance.GenerateEquipment(0);
                ret.GoldPrice = 100;
            }
            
            return ret;
        }

        static DailyItem GenerateItemRankC(bool forcePiece = false)
        {
            DailyItem ret = new DailyItem();
            ret.Type = forcePiece || UnityEngine.Random.Range(0, 100) >= 50 ? eDailyType.Piece : eDailyType.Equipment;
            ret.Rarity = eDailyItemRarity.C;

            if (ret.Type == eDailyType.Piece)
            {
                ret.HeroId = GetRandomHeroId();
                if (ret.HeroId == -1)
                {
                    ret.Type = eDailyType.Equipment;
                }

                // C-rank fragments are sold for gems.
                ret.DiamondPrice = 50;
            }
                
            if (ret.Type == eDailyType.Equipment)
            {
                ret.Equipment = SingletonMono<InventoryManager>.instance.GenerateEquipment(1);
                // Cleared because the fallback path may have set the gem price above; otherwise a
                // fallback equipment would be sold for 50 gems instead of 1000 gold.
                ret.DiamondPrice = 0;
                ret.GoldPrice = 1000;
            }
            
            return ret;
        }

        static DailyItem GenerateItemRankB(bool forcePiece = false)
        {
            DailyItem ret = new DailyItem();
            ret.Type = forcePiece || UnityEngine.Random.Range(0, 100) >= 50 ? eDailyType.Piece : eDailyType.Equipment;
            ret.Rarity = eDailyItemRarity.B;

            if (ret.Type == eDailyType.Piece)
            {
                ret.HeroId = GetRandomHeroId();
                if (ret.HeroId == -1)
                {
                    ret.Type = eDailyType.Equipment;
                }

                // Rank B is sold for gold, 2000 in both branches, so no gem price needs clearing.
                ret.GoldPrice = 2000;
            }
                
            if (ret.Type == eDailyType.Equipment)
            {
                ret.Equipment = SingletonMono<InventoryManager>.instance.GenerateEquipment(2);
                ret.GoldPrice = 2000;
            }
            
            return ret;
        }

        static DailyItem GenerateItemRankA(bool forcePiece = false)
        {
            DailyItem ret = new DailyItem();
            ret.Type = forcePiece || UnityEngine.Random.Range(0, 100) >= 50 ? eDailyType.Piece : eDailyType.Equipment;
            ret.Rarity = eDailyItemRarity.A;

            if (ret.Type == eDailyType.Piece)
            {
                ret.HeroId = GetRandomHeroId();
                if (ret.HeroId == -1)
                {
                    ret.Type = eDailyType.Equipment;
                }

                // Rank A costs 150 gems for fragments and 5000 gold for equipment.
                ret.DiamondPrice = 150;
            }
                
            if (ret.Type == eDailyType.Equipment)
            {
                ret.Equipment = SingletonMono<InventoryManager>.instance.GenerateEquipment(3);
                ret.DiamondPrice = 0;
                ret.GoldPrice = 5000;
            }
            
            return ret;
        }

        static DailyItem GenerateItemRankS(bool forcePiece = false)
        {
            DailyItem ret = new DailyItem();
            ret.Type = forcePiece || UnityEngine.Random.Range(0, 100) >= 50 ? eDailyType.Piece : eDailyType.Equipment;
            ret.Rarity = eDailyItemRarity.S;

            if (ret.Type == eDailyType.Piece)
            {
                ret.HeroId = GetRandomHeroId();
                if (ret.HeroId == -1)
                {
                    ret.Type = eDailyType.Equipment;
                }

                // Rank S costs 250 gems for fragments; its equipment uses the same generator
                // argument and gold price as rank A.
                ret.DiamondPrice = 250;
            }
                
            if (ret.Type == eDailyType.Equipment)
            {
                ret.Equipment = SingletonMono<InventoryManager>.instance.GenerateEquipment(3);
                ret.DiamondPrice = 0;
                ret.GoldPrice = 5000;
            }
            
            return ret;
        }

        /// <summary>
        /// Redraws the reset button and every slot from the stored list. activeSelf checks only
        /// this object's own flag, so the early return covers calls while the tab itself is
        /// switched off.
        /// </summary>
        void UpdateUI()
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            
            // Greyed and disabled while gems are below the reset price.
            if (SingletonMono<GameDataManager>.instance.GetCurrentGem() < sResetPrice)
            {
                ResetButton.interactable = false;
                ResetButton.image.material = SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            }
            else
            {
                ResetButton.interactable = true;
                ResetButton.image.material = null;
            }

            // Cleared here rather than in Update, so any redraw, including one from OnEnable or a
            // purchase, satisfies a pending request.
            mForceUpdateUI = false;

            DailyItem[] dailyItems = SingletonMono<GameDataManager>.instance.GetDailyItems();
            for (int i = 0; i < ItemSlot; i++)
            {
                DailyItem item = dailyItems[i];
                PopupAllShop_DailyItemTab_Item itemUI = ItemList[i];

                if (item.Type == eDailyType.Piece)
                {
                    HeroLogic hero = Singleton<HeroesManager>.instance.GetHero(item.HeroId);
                    itemUI.ItemName.text = hero.CharacterInfo.Name + " Fragment";
                    itemUI.ItemName.color = Color.white;
                    // The fragment sprite path is the hero's avatar path with "1_Piece.png"
                    // appended.
                    itemUI.ItemImage.sprite = ResourceManager.Load<Sprite>(hero.CharacterInfo.HeroAvatarPath + "1_Piece.png");
                    itemUI.AmountText.text = "x" + PieceNum[(int)item.Rarity];
                }
                else
                {
                    EquipmentTemplate eqTemplate = Singleton<ConfigManager>.instance.mConfigEquipmentTemplate.GetConfig(item.Equipment.TemplateId);
                    itemUI.ItemName.text = eqTemplate.Description;
                    itemUI.ItemImage.sprite = ResourceManager.Load<Sprite>(eqTemplate.ImagePath);
                    itemUI.AmountText.text = string.Empty;
                    
                    Color nameColor = new Color();
                    // Name color follows the number of equipment effects, 1 to 4; any other count
                    // logs an error and leaves new Color(), which is fully transparent black.
                    switch (item.Equipment.Effects.Count)
                    {
                        case 1:
                            nameColor = Color.white;
                            break;
                        case 2:
                            ColorUtility.TryParseHtmlString("#FDC70C", out nameColor);
                            break;
                        case 3:
                            ColorUtility.TryParseHtmlString("#0E18E7", out nameColor);
                            break;
                        case 4:
                            ColorUtility.TryParseHtmlString("#FF00F1", out nameColor);
                            break;
                        default:
                            Debug.LogError("Error Whyyyyyyyyyyy");
                            break;
                    }
                    
                    itemUI.ItemName.color = nameColor;
                }

                // Unlocked slots show either the buy object or the sold-out object, depending on
                // MaxBuy; locked slots show only the required stage.
                if (Singleton<StagesManager>.instance.GetCurrentLevel() >= UnlockLevels[i])
                {
                    itemUI.BuyObject.SetActive(item.MaxBuy > 0);
                    itemUI.SelloutObject.SetActive(item.MaxBuy <= 0);
                    itemUI.UnlockObject.SetActive(false);

                    if (item.DiamondPrice > 0)
                    {
                        itemUI.CurrencyImage.sprite = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/diamon.png");
                        itemUI.PriceText.text = item.DiamondPrice.ToString();
                        // The grey material only signals that the price is out of reach; the
                        // button stays clickable and the buy handler repeats the check.
                        itemUI.BuyButton.image.material = SingletonMono<GameDataManager>.instance.GetCurrentGem() >= item.DiamondPrice ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
                    }
                    else
                    {
                        itemUI.CurrencyImage.sprite = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/coin.png");
                        // Same scaling as in the buy handler, so the shown price and the charged
                        // price agree.
                        BigInteger actualPrice = item.GoldPrice * Singleton<StagesManager>.instance.EnemyGold;
                        itemUI.PriceText.text = actualPrice.ToDisplayString();
                        itemUI.BuyButton.image.material = SingletonMono<GameDataManager>.instance.GetCurrentGold() >= actualPrice ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
                    }
                }
                else
                {
                    itemUI.BuyObject.SetActive(false);
                    itemUI.SelloutObject.SetActive(false);
                    itemUI.UnlockObject.SetActive(true);
                    itemUI.UnlockText.text = string.Format("Unlock at Stage {0}", UnlockLevels[i]);
                }
            }
        }

        void Update()
        {
            if (mForceUpdateUI)
            {
                UpdateUI();
            }

            // Time until the next midnight: at 21:15:30 this is 2:44:30, shown as 02:44:30.
            TimeSpan delta = (SingletonMono<TimeServer>.instance.CurrentDateTime.Date.AddDays(1) - SingletonMono<TimeServer>.instance.CurrentDateTime);
            TimeText.text = string.Format("{0}:{1}:{2}",
                delta.Hours.ToString("00"),
                delta.Minutes.ToString("00"),
                delta.Seconds.ToString("00"));
        }

        /// <summary>
        /// Defers the redraw to the next Update rather than drawing inside the event.
        /// </summary>
        void OnCurrencyUpdated()
        {
            mForceUpdateUI = true;
        }
    }
}
