/*
 * Holds the player's save data (one GameData object) and runs the per-frame timers that depend on
 * it: the autosave countdown, the diamond skill and buff timers, the wooden free-chest timer, and
 * the daily reset. Currency and reward calls change that shared data and raise events so the UI
 * and heroes refresh. SetData loads and upgrades the saved JSON, then activates timed shop bundles
 * once server time is known. Init and SetData must both have run before Update does any work.
 * Diamond skills use free charges before gems, and the first use of each skill only shows a help
 * popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RalraLia;
using DateTime = System.DateTime;
using Random = UnityEngine.Random;
using TormeRix.Config;

using BundleItemData = TormeRix.Manager.BundleItemData;
using TormeRix.Gameplay;
using TormeRix.UI;

namespace TormeRix.Manager
{
    /// <summary>
    /// Acts as an ISaveData source. RegisterSaveData registers it under "gamedata", GetData hands
    /// mData to SaveGameManager, and SetData receives the stored JSON text back.
    /// </summary>
    public class GameDataManager : SingletonMono<GameDataManager>, ISaveData
    {
        /// <summary>
        /// Diamonds earned per eight hours offline. EarnReward sets it and UpdateOfflineDiamond
        /// reads it. It lives on the manager rather than in mData, so it only holds what EarnReward
        /// set during this run.
        /// </summary>
        private float OfflineDiamondBonus = 0;
        /// <summary>
        /// Autosave interval in seconds. mSaveTime counts down from it in Update, and TriggerSave
        /// resets it, so any manual save also delays the next autosave by the full 300 seconds.
        /// </summary>
        private const float AUTO_SAVE = 5 * 60f;
        private float mSaveTime = 0f;
        private GameData mData = null;
        /// <summary>
        /// Set only by Init. Update and IsReady need it together with a loaded mData.
        /// </summary>
        private bool mInited = false;
        private const int InitialD = 0;

        /// <summary>
        /// Prices are in gems. The *_Cooldown values are used as effect durations in seconds:
        /// DiamondSkill_Auto sets AutoSkillTime to 120, and DiamondBuff_DoubleGold adds 600 to the
        /// buff time.
        /// </summary>
        public const int GoldRain_Price = 20;
        public const int GoldRain_Cooldown = 0;
        public const int Auto_Price = 30;
        public const int Auto_Cooldown = 120;
        public const int Auto_UnlockLevel = 0;
        public const int InstantKill_Price = 40;
        public const int InstantKill_Cooldown = 0;
        public const int GodSpeed_Price = 50;
        public const int GodSpeed_Cooldown = 180;
        public const int GodSpeed_UnlockLevel = 0;
        /// <summary>
        /// Last message sent through OnDiamondSkillTrigger, rebuilt by each skill before it raises
        /// the event.
        /// </summary>
        private string mDiamondSkillText;
        public const int DoubleGoldBuff_Price = 50;
        public const int DoubleGoldBuff_Cooldown = 600;
        public const int AutoBuff_Price = 30;
        public const int AutoBuff_Cooldown = 180;
        /// <summary>
        /// Compared with the day of the month in December, inclusive at both ends, by
        /// CheckNoelEventAvailable.
        /// </summary>
        private const int NOEL_START_DAY = 1;
        private const int NOEL_END_DAY = 30;
        /// <summary>
        /// Per-run usage counters. They start at 1, are sent as "Count" with tracking events, and
        /// go up after each use. They are not part of GameData, so they start over on every launch.
        /// </summary>
        private int GoldRainClickCount = 1;
        private int InstantSkillCount = 1;

        public static string GG_SaveGame_FileName = "elleBex_IdleGrimm";
        /// <summary>
        /// Raised with a null first argument and the padded skill message as the second.
        /// </summary>
        public event CustomDelegate.void_ObjectArray OnDiamondSkillTrigger;
        public event CustomDelegate.void_None OnGoldUpdated;
        public event CustomDelegate.void_None OnDiamondUpdated;
        public event CustomDelegate.void_None OnFreeGacha;
        public event CustomDelegate.void_String OnIAPBundleUpdated;
        public event CustomDelegate.void_None OnDiamondSkillFreeAdded;
        public event CustomDelegate.void_None OnNewDay;

        /// <summary>
        /// Must be called before Update does anything. It also starts the first five-minute
        /// autosave countdown.
        /// </summary>
        public void Init()
        {
            mSaveTime = AUTO_SAVE;
            mInited = true;
        }

        /// <summary>
        /// Runs each frame only after Init and SetData. Skill timers use frame time, and the gem
        /// buffs use wall-clock UTC ticks.
        /// </summary>
        private void Update()
        {
            if (!mInited || mData == null)
                return;
            float dt = Time.deltaTime;
            mSaveTime -= dt;
            // TriggerSave resets mSaveTime to AUTO_SAVE, so this fires once per interval rather
            // than on every frame after it goes below zero.
            if (mSaveTime < 0)
            {
                TriggerSave();
            }
            // Skill and buff timers only run down while a stage is being played, so time spent
            // outside gameplay leaves the skill timers unchanged.
            if (Singleton<StagesManager>.instance.IsGameStarted())
            {
                // The timers can end slightly below zero. IsAuto and IsGodSpeed test for > 0, so a
                // negative value reads as finished.
                if (mData.AutoSkillTime > 0)
                {
                    mData.AutoSkillTime -= dt;
                }
                if (mData.GodSpeedSkillTime > 0)
                {
                    mData.GodSpeedSkillTime -= dt;
                }
               
                // The buffs are charged by real elapsed time from the saved DiamondBuffLastTicks
                // stamp. The stamp moves only inside this branch, so a gap while the game was not
                // started or the app was closed is deducted all at once. Example: a 600 s buff
                // stamped ten minutes before the next played frame drops to 0 on that frame.
                if (mData.DoubleGoldBuffTime >0 || mData.AutoBuffTime > 0)
                {
                    var now = DateTime.UtcNow.Ticks;
                    double delta = now - mData.DiamondBuffLastTicks;
                    // If the clock reads earlier than the stamp, nothing is deducted, but the
                    // stamp is still moved to now below.
                    if (delta > 0)
                    {
                        // DateTime ticks are 100 ns, so 10,000,000 ticks make one second. Example:
                        // 25,000,000 ticks become 2.5 s.
                        delta = delta / 10000000.0f;
                        
                        // When the permanent flag is set, the stored time is left unchanged.
                        // IsDoubleGoldBuff already returns true because of the flag.
                        if (mData.DoubleGoldBuffTime > 0 && !mData.DoubleGoldPermanent)
                        {
                            mData.DoubleGoldBuffTime -= (float)delta;
                           
                        }
                        if (mData.AutoBuffTime > 0 && ! mData.AutoPermanent)
                        {
                            mData.AutoBuffTime -= (float)delta;
                           
                        }
                    }
                    // The stamp is shared by both buffs, so each frame deducts only the time since
                    // the previous frame's stamp.
                    mData.DiamondBuffLastTicks = now;
                }
            }
            // FreeChest[0] works as a small state value: -1 means a wooden chest was just used up
            // and no timer is running, 0 means waiting for NextFreeGacha, and a positive number is
            // how many are ready. Both branches need server time, so the timer neither starts nor
            // finishes without it.
            if (mData.FreeChest[0] < 0 && TimeServer.instance.IsServerTime)
            {
                mData.FreeChest[0] = 0;
                // The time is stored as text and parsed back with DateTime.Parse in the branch
                // below. Whatever is written here has to stay parseable: the sortable form reads
                // the same in every culture.
                mData.NextFreeGacha = TimeServer.instance.CurrentDateTime.AddMinutes(TapGlobalConfig.NEXT_FREE_GACHA).ToString("s");
                if (OnFreeGacha != null)
                    OnFreeGacha();
            }
            else if (mData.FreeChest[0] == 0 && TimeServer.instance.IsServerTime)
            {
               
                // NextFreeGacha here reads mData.NextFreeGacha through the property. Once server
                // time passes it, exactly one wooden chest becomes ready.
                if ((TimeServer.instance.CurrentDateTime - DateTime.Parse(instance.NextFreeGacha)).TotalMilliseconds > 0)
                {
                    mData.FreeChest[0] = 1;
                    if (OnFreeGacha != null)
                        OnFreeGacha();
                }
            }

            // UTC day of the year is compared with the saved CurrentDay. The first played frame
            // after loading on a new day therefore regenerates the daily shop items before
            // OnNewDay fires, and the step from day 365/366 to day 1 counts as a new day.
            if (DateTime.UtcNow.DayOfYear != mData.CurrentDay)
            {
                ForceGenerateDailyItem();
                mData.CurrentDay = DateTime.UtcNow.DayOfYear;
                if (OnNewDay != null)
                    OnNewDay();
            }
        }

        #region Game Data
        /// <summary>
        /// Saves immediately through SaveGameManager and restarts the autosave countdown.
        /// </summary>
        public void TriggerSave()
        {
            mSaveTime = AUTO_SAVE;
            Singleton<SaveGameManager>.instance.Save();
        }

        /// <summary>
        /// There is no bounds check. Heroes are told about the new gold before the OnGoldUpdated
        /// listeners run.
        /// </summary>
        public void AddGold(BigInteger value)
        {
            mData.Gold += value;

            Singleton<HeroesManager>.instance.OnUpdateGold();

            if (OnGoldUpdated != null)
                OnGoldUpdated();
        }

        /// <summary>
        /// There is no balance check here, so callers must compare against GetCurrentGold first or
        /// gold can go below zero.
        /// </summary>
        public void UseGold(BigInteger value)
        {
            mData.Gold -= value;

            Singleton<HeroesManager>.instance.OnUpdateGold();

            if (OnGoldUpdated != null)
                OnGoldUpdated();
        }

        /// <summary>
        /// Only raises OnDiamondUpdated. Unlike gold changes, HeroesManager is not notified.
        /// </summary>
        public void AddGem(BigInteger value)
        {
            mData.Gem += value;

            if (OnDiamondUpdated != null)
                OnDiamondUpdated();
        }

        /// <summary>
        /// Callers check the balance first, as the diamond skills and buffs do with Gem &gt;=
        /// price. SetData sets any negative gem count back to 0 on the next load.
        /// </summary>
        public void UseGem(BigInteger value)
        {
            mData.Gem -= value;
            if (OnDiamondUpdated != null)
                OnDiamondUpdated();
        }

        /// <summary>
        /// Turns a reward entry into an amount. Gold rewards scale with the current stage's
        /// BossGold. Every other type returns the value converted to BigInteger.
        /// </summary>
        public static BigInteger GetReward(string type, float value)
        {
            switch (type)
            {
                case "gold_multiplier":
                    return (BigInteger)value * (
                        Singleton<StagesManager>.instance.BossGold);

                default:
                    return (BigInteger)value;
            }
        }

        /// <summary>
        /// Builds the display label for a reward key, with the float formatted in its default form.
        /// An unknown key logs an error and returns the key itself as the label.
        /// </summary>
        public static string GetRewardText(string rewardName, float value)
        {
            switch (rewardName)
            {
                case "DamageBuff":
                    return string.Format("+{0}% Damage", value);

                case "CritDamBuff":
                    return string.Format("+{0}% Critical Damage", value);

                case "CritRateBuff":
                    return string.Format("+{0}% Critical Rate", value);

                case "HpBuff":
                    return string.Format("+{0}% HP", value);

                case "SkillDamBuff":
                    return string.Format("+{0}% Skill Damage", value);

                case "SkillTimeBuff":
                    return string.Format("-{0}% Skill Cooldown Time", value);

                case "GoldBossBuff":
                    return string.Format("+{0}% Boss Gold", value);//Gold obtained from bosses"

                case "GoldEnemyBuff":
                    return string.Format("+{0}% Enemy Gold", value); ;//Gold obtained from enemies

                case "SpeedBuff":
                    return string.Format("+{0}% Attack Speed", value);

                case "DiamondDropRateBuff":
                    // The stored value is ten times the shown percentage. Example: 25 displays as
                    // "+2.5% Diamond Drop Rate".
                    return string.Format("+{0}% Diamond Drop Rate", value / 10f);//Chance for a hero to drop Diamonds after defeating an enemy

                case "SplashDamBuff":
                    return string.Format("+{0}% AOE Damage", value);//Multiplies how much power all splash skills does

                case "OfflineGoldBuff":
                    return string.Format("+{0}% Offline Gold", value);//Multiplies how much gold char make while you are away

                case "FairyRewardBuff":
                    return string.Format("+{0}% Fairy Reward", value);

                case "OfflineRawDiamondBuff":
                    // The eight hours match the divisor in UpdateOfflineDiamond.
                    return string.Format("+{0} Diamond/8h", value);

                case "UnlockMermaid":
                    return "Unlock Mermaid";

                case "UnlockJack":
                    return "Unlock Jack";

                case "UnlockCat":
                    return "Unlock Cat";

                case "UnlockAlad":
                    return "Unlock Alad";

                case "BeastPiece":
                    return string.Format("{0} Beast Piece", value);

                case "MermaidPiece":
                    return string.Format("{0} Mermaid Piece", value);

                case "JackPiece":
                    return string.Format("{0} Jack Piece", value);

                case "CatPiece":
                    return string.Format("{0} Cat Piece", value);

                case "AladPiece":
                    return string.Format("{0} Alad Piece", value);

                case "CommonEquip":
                    return string.Format("{0} Common Equipment", value);

                case "RareEquip":
                    return string.Format("{0} Rare Equipment", value);

                case "EpicEquip":
                    return string.Format("{0} Epic Equipment", value);

                case "LegendEquip":
                    return string.Format("{0} Legendary Equipment", value);

                case "WoodenChest":
                    return string.Format("{0} Wooden Chest", value);

                case "GoldenChest":
                    return string.Format("{0} Golden Chest", value);

                case "LegendChest":
                    return string.Format("{0} Legendary Chest", value);

                case "gold_multiplier":
                    // Shows the actual gold amount, so the text changes with the current stage's
                    // BossGold.
                    return GetReward(rewardName, value).ToDisplayString() + " Gold";

                case "gem":
                    return string.Format("{0} Diamonds", value);

                case "UnlockAutoTap":
                    return "Unlock Auto Tap";

                case "UnlockGoldBooster":
                    return "Unlock Gold Booster";

                default:
                    Debug.LogError("GameDataManager - GetRewardText - Unknow reward name " + rewardName);
                    break;
            }
            return rewardName;
        }

        /// <summary>
        /// EarnMapProgresss lets these three types run again for a chapter id that was already
        /// claimed. Their effects are set on fields or modifiers outside the claimed list.
        /// </summary>
        public bool IsPermanentReward(string type)
        {
            switch (type)
            {
                case "FairyRewardBuff":
                    return true;

                case "OfflineGoldBuff":
                    return true;

                case "OfflineRawDiamondBuff":
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Applies one reward by its string key. An unknown key only logs an error, and nothing is
        /// granted.
        /// </summary>
        public void EarnReward(string type, BigInteger value)
        {
            switch (type)
            {
                case "gold_multiplier":
                    // Gold is priced at the stage current when the reward is earned, not when it
                    // was offered.
                    AddGold(value * Singleton<StagesManager>.instance.BossGold);
                    break;

                case "gem":
                    AddGem(value);
                    break;

                // Purchase keys only set the permanent flag. If the flag is already set, nothing
                // changes and nothing is raised.
                case "legacygrimm.grimm.finger_pack":
                    if (!mData.AutoPermanent)
                    {
                        mData.AutoPermanent = true;
                    }
                    break;

                case "legacygrimm.grimm.golden_pack":
                    if (!mData.DoubleGoldPermanent)
                    {
                        mData.DoubleGoldPermanent = true;
                    }
                    break;

                case "FairyRewardBuff":
                    // Assigns rather than adds, so the latest chapter reward replaces the previous
                    // bonus.
                    FairyController.ChapterFairyBonus = Mathf.RoundToInt(value.ToFloat());
                    break;

                case "OfflineGoldBuff":
                    // Turns a percentage into a fraction and adds it to the modifier, so each call
                    // (including repeated permanent claims) stacks on top of the previous ones.
                    SingletonMono<OfflineGold>.instance.OfflineGoldModifier += (value / (BigInteger)100).ToFloat();
                    break;

                case "OfflineRawDiamondBuff":
                    // Assigns the per-session bonus that UpdateOfflineDiamond multiplies by
                    // offline time.
                    OfflineDiamondBonus = value.ToFloat();
                    break;

                case "BeastPiece":
                    // Piece rewards go to fixed special heroes as relic pieces, rounded to a whole
                    // number.
                    Singleton<HeroesManager>.instance.GetCreatedHero((int)SpecialHeroes.Barbaros).GainRelic(Mathf.RoundToInt(value.ToFloat()));
                    break;

                case "MermaidPiece":
                    Singleton<HeroesManager>.instance.GetCreatedHero((int)SpecialHeroes.Mermaid).GainRelic(Mathf.RoundToInt(value.ToFloat()));
                    break;

                case "JackPiece":
                    Singleton<HeroesManager>.instance.GetCreatedHero((int)SpecialHeroes.Jack).GainRelic(Mathf.RoundToInt(value.ToFloat()));
                    break;

                case "CatPiece":
                    Singleton<HeroesManager>.instance.GetCreatedHero((int)SpecialHeroes.Kitty).GainRelic(Mathf.RoundToInt(value.ToFloat()));
                    break;

                case "AladPiece":
                    Singleton<HeroesManager>.instance.GetCreatedHero((int)SpecialHeroes.Aladdin).GainRelic(Mathf.RoundToInt(value.ToFloat()));
                    break;

                case "CommonEquip":
                    // Equipment rewards pass tier 0 to 3 in the order common, rare, epic,
                    // legendary. The value is ignored, so each call adds exactly one item.
                    SingletonMono<InventoryManager>.instance.AddEquipment(
                        SingletonMono<InventoryManager>.instance.GenerateEquipment(0));
                    break;

                case "RareEquip":
                    SingletonMono<InventoryManager>.instance.AddEquipment(
                        SingletonMono<InventoryManager>.instance.GenerateEquipment(1));
                    break;

                case "EpicEquip":
                    SingletonMono<InventoryManager>.instance.AddEquipment(
                        SingletonMono<InventoryManager>.instance.GenerateEquipment(2));
                    break;

                case "LegendEquip":
                    SingletonMono<InventoryManager>.instance.AddEquipment(
                        SingletonMono<InventoryManager>.instance.GenerateEquipment(3));
                    break;

                case "WoodenChest":
                    // Chest ids follow the 0 wooden, 1 golden, 2 legendary mapping used by the
                    // free-chest methods.
                    AddFreeChest(0, Mathf.RoundToInt(value.ToFloat()));
                    break;

                case "GoldenChest":
                    AddFreeChest(1, Mathf.RoundToInt(value.ToFloat()));
                    break;

                case "LegendChest":
                    AddFreeChest(2, Mathf.RoundToInt(value.ToFloat()));
                    break;

                // Unlock rewards are accepted here without effect or error log.
                case "UnlockMermaid":
                case "UnlockJack":
                case "UnlockCat":
                case "UnlockAlad":
                case "UnlockAutoTap":
                case "UnlockGoldBooster":
                    break;

                default:
                    Debug.LogError("Unhandle reward type " + type);
                    break;
            }
        }

        public BigInteger GetCurrentGold()
        {
            return mData.Gold;
        }

        public BigInteger GetCurrentGem()
        {
            return mData.Gem;
        }

        /// <summary>
        /// Swaps in a whole GameData object without the version upgrade, gem check or bundle
        /// activation that SetData performs.
        /// </summary>
        public void ForceUseCloudData(GameData newData)
        {
            mData = newData;
        }

        public int GetCurrentLevel()
        {
            return mData.Level;
        }

        public int GetCurrentWave()
        {
            return mData.Wave;
        }

        public void SetLevel(int level)
        {
            mData.Level = level;
        }

        public void SetWave(int wave)
        {
            mData.Wave = wave;
        }

        public bool IsReady()
        {
            return mInited && mData != null;
        }

        /// <summary>
        /// Indexes ModeProgress directly by mode number.
        /// </summary>
        public GameData.GameModeDataDictionary GetModeData(int mode)
        {
            return mData.ModeProgress[mode];
        }
        #endregion

        #region Save/Load
        public object GetData()
        {
            return mData;
        }

        /// <summary>
        /// An empty string starts a new GameData. Anything else is parsed by JsonUtility, and if
        /// that yields null a new GameData is created as well.
        /// </summary>
        public void SetData(string data)
        {
            if (data == string.Empty)
                mData = null;
            else
                mData = JsonUtility.FromJson<GameData>(data);

            if (mData == null)
            {
                mData = new GameData();
                // A new save starts with zero gems.
                mData.Gem = 0;
            }
            else if (mData.SAVE_VERSION == 1)
            {
                mData.SAVE_VERSION = 2;
            }
            else if (mData.SAVE_VERSION < 3)
            {
                mData.SAVE_VERSION = 3;

                // Replaces any existing bundle table with exactly two entries, which are then
                // filled from the older fields.
                mData.BundleData = new GameData.BundleItemDictionary();
                mData.BundleData["legacygrimm.grimm.legacy.starter_pack"] = new BundleItemData();
                mData.BundleData["legacygrimm.grimm.finger_pack"] = new BundleItemData();

                //Migrate data
                mData.NerverPurchase = true; //If player already has save data => never purchase any iap pack

                // The older StarterPack1Time text maps to bundle states: empty is NOT_AVAILABLE,
                // "-1" is CAN_ACTIVE, "1" is BOUGHT, and any other text is taken as the expiry
                // time of an active pack.
                if (mData.StarterPack1Time == string.Empty)
                {
                    mData.BundleData["legacygrimm.grimm.legacy.starter_pack"].State = BundleItemData.eBundleState.NOT_AVAILABLE;
                }
                else if (mData.StarterPack1Time == "-1")
                {
                    mData.BundleData["legacygrimm.grimm.legacy.starter_pack"].State = BundleItemData.eBundleState.CAN_ACTIVE;
                }
                else if (mData.StarterPack1Time == "1")
                {
                    mData.BundleData["legacygrimm.grimm.legacy.starter_pack"].State = BundleItemData.eBundleState.BOUGHT;
                }
                else
                {
                    mData.BundleData["legacygrimm.grimm.legacy.starter_pack"].State = BundleItemData.eBundleState.ACTIVATED;
                    mData.BundleData["legacygrimm.grimm.legacy.starter_pack"].TimeExpired = mData.StarterPack1Time;
                }

                // Players who already own permanent auto tap get the finger pack marked BOUGHT.
                // BundleTryTriggerAll only activates CAN_ACTIVE entries, so it is not offered
                // again.
                if (mData.AutoPermanent)
                {
                    mData.BundleData["legacygrimm.grimm.finger_pack"].State = BundleItemData.eBundleState.BOUGHT;
                }
            }
            // Runs on every load and sets any negative gem balance back to zero.
            if (mData.Gem < 0)
            {
                mData.Gem = 0;
            }

            // Bundle timers need server time. Without it, BundleTryTriggerAll is attached to
            // TimeServer.OnTimeAvailale instead, and every such call adds another handler.
            if (TimeServer.instance.IsServerTime)
            {
                BundleTryTriggerAll();
            }
            else
            {
                TimeServer.OnTimeAvailale += BundleTryTriggerAll;
            }
        }

        /// <summary>
        /// Registers this manager as mandatory save data under the "gamedata" key.
        /// </summary>
        public void RegisterSaveData()
        {
            Singleton<SaveGameManager>.instance.RegisterMandatoryData("gamedata", this);
        }

        public void ClearSave()
        {
            Singleton<SaveGameManager>.instance.DeleteAll();
        }

        public void OpenCheat()
        {
            SingletonMono<PopUpManager>.instance.PushPopup("PopUpCheat", null);
        }

        /// <summary>
        /// Unity's integer Random.Range excludes its upper bound, so the value is 1 to 99999.
        /// </summary>
        public void RenerateCloudRandom()
        {
            mData.CloudSaveRandom = UnityEngine.Random.Range(1, 100000);
        }

        public void SetCloudRandom(int rnd)
        {
            mData.CloudSaveRandom = rnd;
        }

        public int GetCloudRandom()
        {
            return mData.CloudSaveRandom;
        }

        /// <summary>
        /// Saves game and settings when the app goes to the background. The mData check skips the
        /// save when nothing has been loaded yet.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if(pauseStatus)
            {
                if (mData != null)
                {
                    TriggerSave();
                    SingletonMono<SettingManager>.instance.TriggerSave();
                }
            }
        }

        /// <summary>
        /// Losing focus also saves. On platforms that raise both pause and focus events, the data
        /// is written twice.
        /// </summary>
        void OnApplicationFocus(bool focusStatus)
        {
            if (!focusStatus)
            {
                if (mData != null)
                {
                    TriggerSave();
                    SingletonMono<SettingManager>.instance.TriggerSave();

                }
            }
        }

        void OnApplicationQuit()
        {
            TriggerSave();
            SingletonMono<SettingManager>.instance.TriggerSave();

        }

        #endregion

        #region Gameplay Variables
        /// <summary>
        /// Backed by the NumFairy counter. Setting true counts one more fairy, and setting false
        /// resets the count. Without data, it reads false and writes are ignored.
        /// </summary>
        public bool HaveSeenFairy
        {
            get
            {
                return mData != null && mData.NumFairy > 0;
            }
            set
            {
                if (mData != null)
                {
                    if (value)
                    {
                        mData.NumFairy = mData.NumFairy + 1 ;
                    }
                    else
                    {
                        mData.NumFairy = 0;
                    }
                }
            }
        }




        //Diamond Skill
        public void DiamondSkill_GoldRain(CustomDelegate.void_None callback)
        {
            if (mData.FreeGoldRain > 0
                || mData.Gem >= GoldRain_Price)
            {
                if (!mData.DiamondSkillHelp[0])
                {
                    mData.DiamondSkillHelp[0] = true;
                    var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupDiamondSkill", null);
                    (popup as PopupDiamondSkill).Init("Rain of Gold", ((Singleton<StagesManager>.instance.EnemyGold * 10 + Singleton<StagesManager>.instance.mDifficultLevel) * GoldRain_Price).ToDisplayString() + " Golds will be rain on you. Shiny!", GoldRain_Price.ToString(), DiamondSkill_GoldRain, callback);
                    return;
                }

                if (mData.FreeGoldRain > 0)
                {
                    mData.FreeGoldRain--;
                }
                else
                {
                    SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", "GoldRain");
                    UseGem(GoldRain_Price);
                }

                
            }
            else
            {
                PopupAllShop all = SingletonMono<PopUpManager>.instance.PushPopup("PopupAllShop", null) as PopupAllShop;
                all.OnTabSelected(PopupAllShop.eShopType.Diamond);
                return;
            }

            // 4 rows of 10 columns, so 40 coins share the total.
            int vertical = 4;
            int horizontal = 10;
            int coinCount = horizontal * vertical;

            // Worked example: EnemyGold 50 and difficulty 3 give 503 × 20 = 10060 gold. Divided
            // over 40 coins, that is 251.5 each. Each coin below is created with 252.5, and the
            // message reports 251.5 × 40 = 10060.
            BigInteger gold = Singleton<StagesManager>.instance.EnemyGold * 10 + Singleton<StagesManager>.instance.mDifficultLevel;
            gold = gold * GoldRain_Price;
            
            // The gold booster only adds its bonus percentage from booster level 3 upward.
            if (GetBoosterGoldLevel() >= 3)
            {
                float gainAmount = BoosterUpgradeTemplate.GetBoosterGoldBonus(GetBoosterGoldLevel());
                gold *= (BigInteger)(1 + (gainAmount / 100f));
            }

            gold = gold / coinCount;

            // mGoldArea[0] and mGoldArea[1] are taken as the lower and upper corners of the spawn
            // area.
            float widthGoldArea = Singleton<StagesManager>.instance.mGoldArea[1].x - Singleton<StagesManager>.instance.mGoldArea[0].x;
            float heightGoldArea = Singleton<StagesManager>.instance.mGoldArea[1].y - Singleton<StagesManager>.instance.mGoldArea[0].y;

            Vector3 pos = Vector3.zero;

            for (int i = 0; i < coinCount; i++)
            {
                // Coins sit on an evenly spaced grid inside the area with ±1 jitter: the x step is
                // width/11 and the y step is height/5. Example: coin 23 is column 3 and row 2,
                // placed at 4/11 of the width and 3/5 of the height.
                pos.x = Singleton<StagesManager>.instance.mGoldArea[0].x + (widthGoldArea / (horizontal + 1)) * (i % horizontal + 1) + Random.Range(-1f, 1f);
                pos.y = Singleton<StagesManager>.instance.mGoldArea[0].y + (heightGoldArea / (vertical + 1)) * (i / horizontal + 1) + Random.Range(-1f, 1f);
                // z copies y, so coins lower in the area get a smaller z.
                pos.z = pos.y;

                CoinLogic.CreateCoin("Assets/Resources_Asset/Common/Image/Item/coin_drop.png", gold + 1, pos + new Vector3(0, 10f), pos, -1);
            }

            // The message reports the per-coin amount times 40. Each coin is created with one more
            // gold than that.
            mDiamondSkillText = (gold * coinCount).ToDisplayString() + " Golds rain on you!";
            OnDiamondSkillTrigger(null, "  " + mDiamondSkillText + "  ");
            callback();
            
            //// Track Event
            Dictionary<string, object> items = new Dictionary<string, object>();
            items["Map_Level"] = Singleton<StagesManager>.instance.GetCurrentLevel();
            items["Count"] = this.GoldRainClickCount;
            SingletonMono<TrackingManager>.instance.TrackEvent("USE_CONVERT_GOLD", items);
            this.GoldRainClickCount++;
        }

        /// <summary>
        /// Gold rain has no timer, so the remaining and full times are always zero.
        /// </summary>
        public float GetDiamondSkill_GoldRainRemainTime()
        {
            return 0;
        }

        public float GetDiamondSkill_GoldRainFullTime()
        {
            return 0;
        }
        public int GetDiamondSkill_GoldRainFreeTime()
        {
            return mData.FreeGoldRain;
        }

        /// <summary>
        /// A negative stored count is set to 0 before adding. Example: -2 followed by adding 3
        /// gives 3.
        /// </summary>
        public void AddDiamondSkill_GoldRain(int amount)
        {
            if (mData.FreeGoldRain < 0)
            {
                mData.FreeGoldRain = 0;
            }
            mData.FreeGoldRain += amount;

            if (OnDiamondSkillFreeAdded != null)
                OnDiamondSkillFreeAdded();
        }

        /// <summary>
        /// Also needs the main hero's classic-mode level to reach Auto_UnlockLevel. Unlike gold
        /// rain, a gem shortage returns silently, and only a level shortfall shows a popup.
        /// </summary>
        public void DiamondSkill_Auto(CustomDelegate.void_None callback)
        {
            if (GetModeData(GameMode.CLASSIC)[HeroType.Main].Level >= Auto_UnlockLevel
                && (mData.FreeAuto > 0
                    || mData.Gem >= Auto_Price))
            {
                if (!mData.DiamondSkillHelp[1])
                {
                    mData.DiamondSkillHelp[1] = true;
                    var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupDiamondSkill", null);
                    (popup as PopupDiamondSkill).Init("Auto tap", "The game will be auto tap for you in " + Auto_Cooldown + "s.", Auto_Price.ToString(), DiamondSkill_Auto, callback);
                    return;
                }

                if (mData.FreeAuto > 0)
                {
                    mData.FreeAuto--;
                }
                else
                {
                    SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", "Boost_Auto");
                    UseGem(Auto_Price);
                }
            }
            else
            {
                if (GetModeData(GameMode.CLASSIC)[HeroType.Main].Level < Auto_UnlockLevel)
                {
                    var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupOk", null);
                    (popup as PopupYesNo).Init("This skill will unlock at level " + Auto_UnlockLevel, null);
                }
                return;
            }

            // Sets the timer instead of adding to it, so using the skill while it is running
            // restarts it at 120 s.
            mData.AutoSkillTime = Auto_Cooldown;
            mDiamondSkillText = "Auto tap!";
            OnDiamondSkillTrigger(null, "  " + mDiamondSkillText + "  ");
            callback();

            //// Track Event
            SingletonMono<TrackingManager>.instance.TrackEvent("DiamondSkill_Auto");
        }

        /// <summary>
        /// Auto tap is on while the skill timer, the gem buff timer or the permanent purchase is
        /// active.
        /// </summary>
        public bool IsAuto()
        {
            return mData.AutoSkillTime > 0
                || mData.AutoBuffTime > 0
                || mData.AutoPermanent;
        }

        public bool IsAutoPerrmanent()
        {
            return mData.AutoPermanent;
        }

        public float GetDiamondSkill_AutoRemainTime()
        {
            return mData.AutoSkillTime;
        }

        public float GetDiamondSkill_AutoFullTime()
        {
            return Auto_Cooldown;
        }

        public int GetDiamondSkill_AutoFreeTime()
        {
            return mData.FreeAuto;
        }

        /// <summary>
        /// Follows the same free-charge, gem and help-popup flow as gold rain. If
        /// WavesManager.InstantKill returns false, it returns before anything is spent.
        /// </summary>
        public void DiamondSkill_InstantKill(CustomDelegate.void_None callback)
        {
            if (mData.FreeInstantKill > 0
                || mData.Gem >= InstantKill_Price)
            {
                if (!mData.DiamondSkillHelp[2])
                {
                    mData.DiamondSkillHelp[2] = true;
                    var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupDiamondSkill", null);
                    (popup as PopupDiamondSkill).Init("God's Punishment", "Instanly kill all enemies, including Boss.\nFeel the Wrath of God!", InstantKill_Price.ToString(), DiamondSkill_InstantKill, callback);
                    return;
                }

                if (!Singleton<WavesManager>.instance.InstantKill())
                    return;

                if (mData.FreeInstantKill > 0)
                {
                    mData.FreeInstantKill--;
                }
                else
                {
                    UseGem(InstantKill_Price);
                    SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", "Kill_All");
                }
            }
            else
            {
                var all = SingletonMono<PopUpManager>.instance.PushPopup("PopupAllShop", null) as PopupAllShop;
                all.OnTabSelected(PopupAllShop.eShopType.Diamond);
                return;
            }

            mDiamondSkillText = "Instant kills all enemies!";
            OnDiamondSkillTrigger(null, "  " + mDiamondSkillText + "  ");
            callback();
            // Track Event
            Dictionary<string, object> items = new Dictionary<string, object>();
            items["Map_Level"] = Singleton<StagesManager>.instance.GetCurrentLevel();
            items["Count"] = this.InstantSkillCount;
            SingletonMono<TrackingManager>.instance.TrackEvent("USE_KILL_ALL", items);

            this.InstantSkillCount++;
        }

        public float GetDiamondSkill_InstantKillRemainTime()
        {
            return 0;
        }

        public float GetDiamondSkill_InstantKillFullTime()
        {
            return 0;
        }
        public int GetDiamondSkill_InstantKillFreeTime()
        {
            return mData.FreeInstantKill;
        }

        /// <summary>
        /// A negative stored count is set to 0 before the amount is added, and
        /// OnDiamondSkillFreeAdded is raised.
        /// </summary>
        public void AddDiamondSkill_InstantKill(int amount)
        {
            if (mData.FreeInstantKill < 0)
            {
                mData.FreeInstantKill = 0;
            }
            mData.FreeInstantKill += amount;

            if (OnDiamondSkillFreeAdded != null)
                OnDiamondSkillFreeAdded();
        }

        /// <summary>
        /// Same level gate and silent gem shortage as DiamondSkill_Auto. Each use resets
        /// GodSpeedSkillTime to 180 s rather than adding to it.
        /// </summary>
        public void DiamondSkill_GodSpeed(CustomDelegate.void_None callback)
        {
            if (GetModeData(GameMode.CLASSIC)[HeroType.Main].Level >= GodSpeed_UnlockLevel
                && (mData.FreeGodSpeed > 0
                    || mData.Gem >= GodSpeed_Price))
            {
                if (!mData.DiamondSkillHelp[3])
                {
                    mData.DiamondSkillHelp[3] = true;
                    var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupDiamondSkill", null);
                    (popup as PopupDiamondSkill).Init("X3", "Speed up x3 the game's time in " + GodSpeed_Cooldown + "s", GodSpeed_Price.ToString(), DiamondSkill_GodSpeed, callback);
                    return;
                }

                if (mData.FreeGodSpeed > 0)
                {
                    mData.FreeGodSpeed--;
                }
                else
                {
                    UseGem(GodSpeed_Price);
                    SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", "GodSpeed");
                }
            }
            else
            {
                if (GetModeData(GameMode.CLASSIC)[HeroType.Main].Level < GodSpeed_UnlockLevel)
                {
                    var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupOk", null);
                    (popup as PopupYesNo).Init("This skill will unlock at level " + GodSpeed_UnlockLevel, null);
                }
                return;
            }

            mData.GodSpeedSkillTime = GodSpeed_Cooldown;
            mDiamondSkillText = "Increases x3 battle speed!";
            OnDiamondSkillTrigger(null, "  " + mDiamondSkillText + "  ");
            callback();
            // Track Event
            SingletonMono<TrackingManager>.instance.TrackEvent("DiamondSkill_GodSpeed");
        }

        public bool IsGodSpeed()
        {
            return mData.GodSpeedSkillTime > 0;
        }

        public float GetDiamondSkill_GodSpeedRemainTime()
        {
            return mData.GodSpeedSkillTime;
        }

        public float GetDiamondSkill_GodSpeedFullTime()
        {
            return GodSpeed_Cooldown;
        }
        public int GetDiamondSkill_GodSpeedFreeTime()
        {
            return mData.FreeGodSpeed;
        }
        
        /// <summary>
        /// Passing viewAds true skips payment. Without it, a gem shortage returns silently. Time
        /// stacks on what remains. Example: 150 s left plus 600 gives 750 s.
        /// </summary>
        public void DiamondBuff_DoubleGold(bool viewAds = false)
        {
            if (!viewAds)
            {
                if (mData.Gem < DoubleGoldBuff_Price)
                {
                    return;
                }else
                {
                    UseGem(DoubleGoldBuff_Price);
                    SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", "Boost_ x2Gold");
                }
            }
            if (mData.DoubleGoldBuffTime < 0)
            {
                mData.DoubleGoldBuffTime = 0;
            }
            mData.DoubleGoldBuffTime += DoubleGoldBuff_Cooldown;
            // Moving the shared stamp to now means Update deducts only time from here on, for both
            // buffs.
            mData.DiamondBuffLastTicks = DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// Same flow as DiamondBuff_DoubleGold with a 180 s increment. This also moves the shared
        /// stamp that the double gold buff uses.
        /// </summary>
        public void DiamondBuff_Auto(bool viewAds = false)
        {
            if (!viewAds)
            {
                if (mData.Gem < AutoBuff_Price)
                {
                    return;
                }
                else
                {
                    UseGem(AutoBuff_Price);
                    SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", "Boost_Auto");
                }
            }

            if (mData.AutoBuffTime < 0)
            {
                mData.AutoBuffTime = 0;
            }
            mData.AutoBuffTime += AutoBuff_Cooldown;
            mData.DiamondBuffLastTicks = DateTime.UtcNow.Ticks;
        }

        public bool IsDoubleGoldBuff()
        {
            return mData.DoubleGoldPermanent || mData.DoubleGoldBuffTime > 0;
        }

        public bool IsDoubleGoldPermanent()
        {
            return mData.DoubleGoldPermanent;
        }

        /// <summary>
        /// When the permanent flag is set, a fixed constant replaces the timer value.
        /// </summary>
        public float GetDiamondBuff_DoubleGoldRemainTime()
        {
            return mData.DoubleGoldPermanent ? 88888888f : mData.DoubleGoldBuffTime;
        }

        public float GetDiamondBuff_AutoRemainTime()
        {
            return mData.AutoPermanent ? 88888888f : mData.AutoBuffTime;
        }

        /// <summary>
        /// These times are stored as text in GameData and passed through unchanged.
        /// </summary>
        public string NextFreeCasino
        {
            get { return mData.NextFreeCasino; }
            set { mData.NextFreeCasino = value; }
        }

        public string NextFreeGacha
        {
            get { return mData.NextFreeGacha; }
            set { mData.NextFreeGacha = value; }
        }

        public string StarterPack1Time
        {
            get { return mData.StarterPack1Time; }
            set { mData.StarterPack1Time = value; }
        }

        //0 = Wooden
        //1 = Gold
        //2 = Legend
        public bool HasFreeChest()
        {
            if (mData == null)
                return false;

            for (int i = 0; i < mData.FreeChest.Length; i++)
            {
                if (mData.FreeChest[i] > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the raw count, which can be -1 for the wooden chest.
        /// </summary>
        public int GetFreeChest(int chestId)
        {
            return mData.FreeChest[chestId];
        }

        /// <summary>
        /// When the wooden chest count reaches 0, it is changed to -1 so Update starts a fresh
        /// timer. Example: 1 becomes 0, then -1, and the next server-time frame sets it to 0 with a
        /// new NextFreeGacha.
        /// </summary>
        public void UseFreeChest(int chestId)
        {
            mData.FreeChest[chestId]--;
            if (chestId == 0 && mData.FreeChest[0] == 0)
            {
                mData.FreeChest[0] = -1;
            }
            if (OnFreeGacha != null)
                OnFreeGacha();
        }
        
        /// <summary>
        /// A -1 count is set to 0 before adding. While the wooden count is above zero, neither
        /// timer branch in Update runs.
        /// </summary>
        public void AddFreeChest(int chestID, int amount)
        {
            if (mData.FreeChest[chestID] < 0)
            {
                mData.FreeChest[chestID] = 0;
            }
            
            mData.FreeChest[chestID] += amount;
            if (OnFreeGacha != null)
                OnFreeGacha();
        }

        /// <summary>
        /// A save without the list reports every gift as claimed.
        /// </summary>
        public bool IsGiftClaimed(string giftName)
        {
            if (mData.ClaimedGiftList == null)
                return true;

            return mData.ClaimedGiftList.Contains(giftName);
        }

        /// <summary>
        /// Creates the list when needed and ignores a name that is already recorded.
        /// </summary>
        public void ClaimGift(string giftName)
        {
            if (mData.ClaimedGiftList == null)
                mData.ClaimedGiftList = new List<string>();

            if (mData.ClaimedGiftList.Contains(giftName))
                return;

            mData.ClaimedGiftList.Add(giftName);
        }

        //Noel event
        public static bool CheckNoelEventAvailable()
        {
            if (!TimeServer.instance.IsServerTime)
                return false;

            System.DateTime now = TimeServer.instance.CurrentDateTime;
            if (now.Month == 12)
            {
                if (now.Day >= NOEL_START_DAY
                    && now.Day <= NOEL_END_DAY)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fetching the data creates a default entry for an unknown pack. Packs that are already
        /// EXPIRED or BOUGHT are left as they are, with no event raised.
        /// </summary>
        public void BundleForceExpire(string packname)
        {
            var data = BundleGetData(packname);
            if (data.State == BundleItemData.eBundleState.EXPIRED ||
                data.State == BundleItemData.eBundleState.BOUGHT)
                return;

            data.State = BundleItemData.eBundleState.EXPIRED;

            if (OnIAPBundleUpdated != null) OnIAPBundleUpdated(packname);
        }

        /// <summary>
        /// Purchases left before the pack counts as BOUGHT. The entry is created if it is missing.
        /// </summary>
        public int GetRemain(string packname)
        {
            var data = BundleGetData(packname);
            return data.TimeRemain;
        }

        /// <summary>
        /// Each purchase uses one of TimeRemain. BundleSetAvailable sets it to 1, so one purchase
        /// moves the pack to BOUGHT.
        /// </summary>
        public void BundleSetBought(string packname)
        {
            var data = BundleGetData(packname);
            if (data.State == BundleItemData.eBundleState.BOUGHT)
                return;

            data.TimeRemain--;
            
            if (data.TimeRemain <= 0)
            {
                data.State = BundleItemData.eBundleState.BOUGHT;
            }

            if (OnIAPBundleUpdated != null) OnIAPBundleUpdated(packname);
        }

        /// <summary>
        /// Without force, only a NOT_AVAILABLE pack can be opened. Both branches set TimeRemain to
        /// 1, and all packs except daily_boost are also marked unviewed so the shop notice appears.
        /// </summary>
        public void BundleSetAvailable(string packname, bool force = false)
        {
            var data = BundleGetData(packname);
            if (!force && data.State != BundleItemData.eBundleState.NOT_AVAILABLE)
                return;

            mData.BundleData[packname].State = BundleItemData.eBundleState.CAN_ACTIVE;
            if (packname == "legacygrimm.grimm.daily_boost")
            {
                mData.BundleData[packname].TimeRemain = 1;
            }
            else
            {
                mData.BundleData[packname].TimeRemain = 1;
                mData.BundleData[packname].IsViewed = false;
            }

            // With server time, the pack is activated at once using its HourLimit. Otherwise it
            // stays CAN_ACTIVE until BundleTryTriggerAll runs.
            if (TimeServer.instance.IsServerTime)
            {
                var BundlePack = PopupAllShop_PackageTab.GetBundlePack(packname);
                BundleTryTrigger(packname, BundlePack.HourLimit);
            }
            else
            {
                if (OnIAPBundleUpdated != null) OnIAPBundleUpdated(packname);
            }
        }

        /// <summary>
        /// Only a CAN_ACTIVE pack becomes ACTIVATED. It returns false in every other state.
        /// </summary>
        public bool BundleTryTrigger(string packname, int hour)
        {
            var data = BundleGetData(packname);
            if (data.State != BundleItemData.eBundleState.CAN_ACTIVE)
                return false;

            data.State = BundleItemData.eBundleState.ACTIVATED;
           
            if (packname == "legacygrimm.grimm.daily_boost" || packname == "legacygrimm.grimm.noel_pack")
            {
                // The daily and noel packs end at the last tick of the current UTC day,
                // 23:59:59.9999999. The default DateTime.ToString follows the current culture, and
                // BundleCheckDaily reads the value back with DateTime.Parse.
                data.TimeExpired = DateTime.UtcNow.Date.AddDays(1).AddTicks(-1).ToString();
            }
            else
            {
                // Other packs run for HourLimit hours from now.
                data.TimeExpired = DateTime.UtcNow.AddHours(hour).ToString();
            }

            if (OnIAPBundleUpdated != null)
                OnIAPBundleUpdated(packname);

            //Show Popup
            if (Singleton<StagesManager>.instance.GetCurrentLevel() > 5) //Start appear when user stage larger than 5
                StartCoroutine(CRShowBundlePopup(packname));

            return true;
        }

        /// <summary>
        /// Waits 10 s of scaled game time and then until no popup is open. It skips the popup if a
        /// tutorial is running at that moment.
        /// </summary>
        IEnumerator CRShowBundlePopup(string packname)
        {
            yield return new WaitForSeconds(10); //Wait 10s
            yield return new WaitUntil(() =>
            {
                return SingletonMono<PopUpManager>.instance.GetCurrentPopup() == null;
            });
            if (!SingletonMono<TutorialManager>.instance.OnTutorial)
            {
                var info = SingletonMono<PopUpManager>.instance.PushPopup("PopupBundleInfo", null).GetComponent<PopupBundleInfo>();
                info.LoadData(packname, PopupAllShop_PackageTab.GetBundlePack(packname).Data);
            }
        }

        /// <summary>
        /// Creates a default entry for any name not yet stored, so lookups can add entries to the
        /// save. An empty name is logged, but processing continues.
        /// </summary>
        public BundleItemData BundleGetData(string packname)
        {
            if (string.IsNullOrEmpty(packname))
            {
                Debug.LogError("BundleGetData");
            }
            if (!mData.BundleData.ContainsKey(packname))
            {
                mData.BundleData[packname] = new BundleItemData();
            }
            return mData.BundleData[packname];
        }

        /// <summary>
        /// Needs server time. Noel opens after tutorial 13 in December and daily boost after
        /// tutorial 14, and then every CAN_ACTIVE entry is activated. The final event with an empty
        /// name signals that all packs may have changed.
        /// </summary>
        public void BundleTryTriggerAll()
        {
            if (!TimeServer.instance.IsServerTime)
                return;

            DateTime now = DateTime.UtcNow;

            if (SingletonMono<TutorialManager>.instance.IsCompleteTutorial(13) && CheckNoelEventAvailable())
            {
                BundleCheckDaily("legacygrimm.grimm.noel_pack");
            }
            if (SingletonMono<TutorialManager>.instance.IsCompleteTutorial(14))
            {
                BundleCheckDaily("legacygrimm.grimm.daily_boost");
            }

            if (mData != null && mData.BundleData != null && mData.BundleData.Count > 0)
            {
                foreach (var item in mData.BundleData)
                {
                    if (item.Value.State == BundleItemData.eBundleState.CAN_ACTIVE)
                    {
                        var BundlePack = PopupAllShop_PackageTab.GetBundlePack(item.Key);
                        BundleTryTrigger(item.Key, BundlePack.HourLimit);
                    }
                }

                if (OnIAPBundleUpdated != null) OnIAPBundleUpdated(string.Empty);
            }
        }

        /// <summary>
        /// Reopens a pack that was never offered, or an EXPIRED or BOUGHT pack whose stored expiry
        /// is missing or falls on a different day of the month than today in UTC. Example: expired
        /// on the 5th and checked on the 6th means it is offered again. Active packs are left
        /// alone.
        /// </summary>
        public void BundleCheckDaily(string packname)
        {
            var data = BundleGetData(packname);
            if (data.State == BundleItemData.eBundleState.NOT_AVAILABLE
                || ((data.State == BundleItemData.eBundleState.EXPIRED || data.State == BundleItemData.eBundleState.BOUGHT)
                    && (string.IsNullOrEmpty(data.TimeExpired) || DateTime.Parse(data.TimeExpired).Day != DateTime.UtcNow.Day)))
            {
                BundleSetAvailable(packname, true);
            }
        }

        /// <summary>
        /// Needs server time. It returns true if any pack is ACTIVATED or CAN_ACTIVE.
        /// </summary>
        public bool IsAnyBundleAvaialbe()
        {
            if (!TimeServer.instance.IsServerTime)
                return false;

            foreach (var item in mData.BundleData.Values)
            {
                if (item.State == BundleItemData.eBundleState.ACTIVATED
                    || item.State == BundleItemData.eBundleState.CAN_ACTIVE)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Passing internetRequire false skips the server-time check. Unlike BundleGetData, an
        /// unknown name returns false without creating an entry.
        /// </summary>
        public bool IsBundleAvaialbe(string bundleName, bool internetRequire = true)
        {

            if (internetRequire && !TimeServer.instance.IsServerTime)
                return false;

            if (mData == null || mData.BundleData == null || !mData.BundleData.ContainsKey(bundleName))
            {
                return false;
            }

            var state = mData.BundleData[bundleName].State;
            if (state == BundleItemData.eBundleState.ACTIVATED ||
                state == BundleItemData.eBundleState.CAN_ACTIVE)
                return true;

            return false;
        }

        /// <summary>
        /// Any unviewed pack counts, whatever its state.
        /// </summary>
        public bool IsBundleNoticeAvailable()
        {
            foreach (var item in mData.BundleData.Values)
            {
                if (!item.IsViewed)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null, unknown or already viewed name changes nothing. Otherwise the pack is marked
        /// viewed and listeners are told.
        /// </summary>
        public void ViewBundle(string bundleName)
        {
            if (bundleName == null)
                return;
            if (!mData.BundleData.ContainsKey(bundleName))
                return;
            if (mData.BundleData[bundleName].IsViewed)
                return;

            mData.BundleData[bundleName].IsViewed = true;

            OnIAPBundleUpdated(bundleName);
        }

        public bool NerverPuschase
        {
            get
            {
                return mData.NerverPurchase;
            }
            set
            {
                mData.NerverPurchase = value;
            }
        }

        public int GetBoosterGoldLevel()
        {
            return mData.BoosterGoldUpgrade;
        }

        public int GetBoosterFairyLevel()
        {
            return mData.BoosterFairyUpgrade;
        }

        /// <summary>
        /// Raises the booster level by one and saves at once, which also restarts the autosave
        /// countdown. Other booster types change nothing.
        /// </summary>
        public void UpgradeBooster(BoosterUpgradeTemplate.eBoosterType type)
        {
            switch (type)
            {
                case BoosterUpgradeTemplate.eBoosterType.Gold:
                    mData.BoosterGoldUpgrade++;
                    TriggerSave();
                    break;
                case BoosterUpgradeTemplate.eBoosterType.Fairy:
                    mData.BoosterFairyUpgrade++;
                    TriggerSave();
                    break;
            }
        }

        /// <summary>
        /// Replaces the whole daily list with freshly generated items. Update calls it on each new
        /// UTC day.
        /// </summary>
        public void ForceGenerateDailyItem()
        {
            var list = PopupAllShop_DailyItemTab.GenerateNewItems();
            mData.DailyItems.Clear();
            mData.DailyItems.AddRange(list);
        }

        public PopupAllShop_DailyItemTab.DailyItem[] GetDailyItems()
        {
            return mData.DailyItems.ToArray();
        }

        /// <summary>
        /// The first claim of a chapter id records it and grants the reward. Later claims of the
        /// same id return false unless the reward type is permanent, in which case it is granted
        /// again and true is returned.
        /// </summary>
        public bool EarnMapProgresss(int id)
        {
            if (mData.MapProgressClaimed == null)
            {
                mData.MapProgressClaimed = new List<int>();
            }

            var reward = Singleton<ConfigManager>.instance.mConfigChapterReward.GetConfig(id);
            if (mData.MapProgressClaimed.Contains(id))
            {
                if (!IsPermanentReward(reward.RewardType))
                    return false;
            }
            else
            {
                mData.MapProgressClaimed.Add(id);
            }

            EarnReward(reward.RewardType, (BigInteger)reward.RewardValue);

            return true;
        }

        /// <summary>
        /// Accrues the bonus at its rate per eight hours, keeping fractions. Example: a bonus of 4
        /// and 7200 s offline adds 4 × 0.25 = 1 diamond.
        /// </summary>
        public void UpdateOfflineDiamond(float seconds)
        {
            mData.OfflineDiamond += OfflineDiamondBonus * (seconds / 60f / 60f / 8f);
        }

        /// <summary>
        /// Pays out only whole diamonds and keeps the fraction for later. Example: 2.6 stored
        /// returns 2 and leaves 0.6.
        /// </summary>
        public int EarnOfflineDiamond()
        {
            int value = Mathf.FloorToInt(mData.OfflineDiamond);
            if (value > 0)
            {
                mData.OfflineDiamond -= value;
            }
            return value;
        }
        #endregion
    }
}
