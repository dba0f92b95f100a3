/*
 * Defines the serialized player save. GameData holds currencies, per-mode and per-hero progress,
 * buff timers, free-use counters, bundle states and shop items, with nested serializable
 * dictionaries for the keyed parts. Its constructor fills in the values for a brand-new save.
 * GameRewardType supplies string keys for reward kinds, while BundleItemData and GameModeData are
 * the per-entry records inside the dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;
using com.spacepuppy.Collections;
using System;
using RalraLia;

namespace TormeRix.Manager
{
    /// <summary>
    /// String keys for reward kinds. Note that Diamond's value is "gem", not its name.
    /// </summary>
    public class GameRewardType
    {
        public const string GoldMultiplier = "gold_multiplier";

        public const string DamageBuff = "DamageBuff";
        public const string CritDamBuff = "CritDamBuff";
        public const string CritRateBuff = "CritRateBuff";
        public const string HpBuff = "HpBuff";
        public const string SkillDamBuff = "SkillDamBuff";
        public const string SkillTimeBuff = "SkillTimeBuff";
        public const string GoldBossBuff = "GoldBossBuff";
        public const string GoldEnemyBuff = "GoldEnemyBuff";
        public const string SpeedBuff = "SpeedBuff";
        public const string DiamondDropRateBuff = "DiamondDropRateBuff";
        public const string SplashDamBuff = "SplashDamBuff";
        public const string OfflineGoldBuff = "OfflineGoldBuff";
        public const string FairyRewardBuff = "FairyRewardBuff";
        public const string OfflineRawDiamondBuff = "OfflineRawDiamondBuff";

        public const string UnlockMermaid = "UnlockMermaid";
        public const string UnlockJack = "UnlockJack";
        public const string UnlockCat = "UnlockCat";
        public const string UnlockAlad = "UnlockAlad";

        public const string UnlockAutoTap = "UnlockAutoTap";
        public const string UnlockGoldBooster = "UnlockGoldBooster";

        public const string BeastPiece = "BeastPiece";
        public const string MermaidPiece = "MermaidPiece";
        public const string JackPiece = "JackPiece";
        public const string CatPiece = "CatPiece";
        public const string AladPiece = "AladPiece";

        public const string CommonEquip = "CommonEquip";
        public const string RareEquip = "RareEquip";
        public const string EpicEquip = "EpicEquip";
        public const string LegendEquip = "LegendEquip";

        public const string WoodenChest = "WoodenChest";
        public const string GoldenChest = "GoldenChest";
        public const string LegendChest = "LegendChest";

        public const string Diamond = "gem";
    }

    [Serializable]
    public class BundleItemData
    {
        public enum eBundleState
        {
            NOT_AVAILABLE,
            CAN_ACTIVE,
            ACTIVATED,
            BOUGHT,
            EXPIRED
        }

        /// <summary>
        /// A new entry defaults to TimeRemain 1 and IsViewed true.
        /// </summary>
        public eBundleState State;
        public string TimeExpired;
        public int TimeRemain = 1;
        public bool IsViewed = true;
    }

    [Serializable]
    public class GameData
    {
        [Serializable]
        public class GameModeDataDictionary : SerializableDictionaryBase<int, GameModeData> { }

        [Serializable]
        public class ModeProgressDictionary : SerializableDictionaryBase<int, GameModeDataDictionary> { }

        [Serializable]
        public class BundleItemDictionary : SerializableDictionaryBase<string, BundleItemData> { }

        /// <summary>
        /// The field initializer sets this to 3 for every new GameData, and it is serialized with
        /// the rest of the data.
        /// </summary>
        public int SAVE_VERSION = 3;

        public BigInteger Gold;

        public BigInteger Gem;

        public int Level;
        public int Wave;
        public float OfflineDiamond;
        public int CloudSaveRandom;

        public int Difficult;

        /// <summary>
        /// The outer key is a game mode index and the inner key a hero type.
        /// </summary>
        public ModeProgressDictionary ModeProgress;

        public float AutoSkillTime = 0;
        public float GodSpeedSkillTime = 0;
        /// <summary>
        /// The constructor sizes this to four flags.
        /// </summary>
        public bool[] DiamondSkillHelp;
        /// <summary>
        /// Set to the current UTC time in ticks when a new save is built.
        /// </summary>
        public long DiamondBuffLastTicks;

        public float DoubleGoldBuffTime = 0;
        public float AutoBuffTime = 0;
        public bool AutoPermanent = false;
        public bool DoubleGoldPermanent = false;
        public int FreeGoldRain = 1;
        public int FreeAuto = 1;
        public int FreeInstantKill = 1;
        public int FreeGodSpeed = 1;

        public int NumFairy;

        public string NextFreeGacha;
        public string NextFreeCasino;
        /// <summary>
        /// The constructor sizes this to three entries.
        /// </summary>
        public int[] FreeChest;

        public string StarterPack1Time;
        public List<string> ClaimedGiftList;
        public BundleItemDictionary BundleData;

        public int BoosterGoldUpgrade = 0;
        public int BoosterFairyUpgrade = 0;

        public bool NerverPurchase = true;

        public List<UI.PopupAllShop_DailyItemTab.DailyItem> DailyItems;
        public int CurrentDay;
        public List<int> MapProgressClaimed;

        public GameData()
        {
            Gold = 0;
            Gem = 0;
            Level = 1;
            Wave = 0;
            OfflineDiamond = 0;
            Difficult = 1;

            ModeProgress = new ModeProgressDictionary();
            // Creates an empty inner dictionary for each mode below COUNT, so a lookup by mode
            // finds a dictionary.
            for (int i = 0; i < (int)StagesManager.GameModeType.COUNT; i++)
            {
                ModeProgress[i] = new GameModeDataDictionary();
            }

            GameModeData defaultModeData = new GameModeData();
            defaultModeData.Level = 1;
            defaultModeData.Wave = 0;

            // Only the classic mode's main hero gets a starting record, at level 1, wave 0.
            ModeProgress[GameMode.CLASSIC][HeroType.Main] = defaultModeData;

            AutoSkillTime = 0;
            GodSpeedSkillTime = 0;
            DiamondSkillHelp = new bool[4];
            FreeChest = new int[3];

            // Both times are stored in sortable form, set 99 days before creation.
            NextFreeGacha = DateTime.UtcNow.AddDays(-99).ToString("s");
            NextFreeCasino = DateTime.UtcNow.AddDays(-99).ToString("s");
            StarterPack1Time = string.Empty;

            DiamondBuffLastTicks = DateTime.UtcNow.Ticks;

            DoubleGoldBuffTime = 0;
            AutoBuffTime = 0;
            AutoPermanent = false;
            DoubleGoldPermanent = false;

            ClaimedGiftList = new List<string>();
            BundleData = new BundleItemDictionary();

            NerverPurchase = true;

            BoosterGoldUpgrade = 0;
            BoosterFairyUpgrade = 0;

            DailyItems = new List<UI.PopupAllShop_DailyItemTab.DailyItem>();
            CurrentDay = 0;
        }


    }

    [Serializable]
    public class GameModeData
    {
        public int Level;
        public int Wave;

        public long StartTime;
        public int DataId;

        /// <summary>
        /// A new mode record starts as not completed.
        /// </summary>
        public bool Completed = false;
    }

}
