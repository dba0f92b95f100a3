/*
 * Drives stage progression by turning a game mode and level into stage data (map, enemy and boss
 * ids, prefabs to preload) and stepping waves forward each frame. Load fills the pending mode and
 * stage and hands asset lists to LoadingState. Update then promotes pending into current state,
 * spawns waves through WavesManager, raises the level after a naturally finished boss wave, and
 * fires map, wave and boss events. The boss buttons only set flags (mRandomWave, mForceEndWave,
 * mForceFightBoss), which Update reads on its next pass, so every wave change happens inside
 * Update. UpdateLevelStat copies the stats for mDifficultLevel whenever a new stage becomes
 * current.
 */
using System.Collections.Generic;
using RalraLia;
using TormeRix.Config;
using TormeRix.Gameplay;
using TormeRix.GameState;
using TormeRix.UI;
using UnityEngine;
using AssetBundles;
using Object = UnityEngine.Object;
using System.Collections;

namespace TormeRix.Manager
{
    /// <summary>
    /// Stage state is kept as current and pending slots for both mode and level info. Pending
    /// values become current only inside Update, and several getters fall back from the current
    /// slot to the pending one.
    /// </summary>
    public class StagesManager : Singleton<StagesManager>
    {
        /// <summary>
        /// GetLevelInfo builds data only for NORMAL; for any other type it logs an error and
        /// returns null.
        /// </summary>
        public enum GameModeType
        {
            NORMAL,
            REPLAY_STORY,
            DUNGEON,

            COUNT,
        }

        public class GameModeInfo
        {
            public GameModeType Type;
            public GameModeData Data;
        }

        /// <summary>
        /// Built by GetLevelInfo. EnemyList and BossList hold enemy config ids, and a slot whose
        /// name was not found in config keeps 0. PrefabRequirement collects the prefab path of
        /// every resolved enemy and boss so they can be preloaded.
        /// </summary>
        public class InfoStage
        {
            public string MapName;
            public int[] EnemyList;
            public int[] BossList;
            public eCharacterElement[] MiniBossElements;
            public List<string> PrefabRequirement;
            public int ChapterID;
        }

        /// <summary>
        /// mNextMode is set by Load and waits until Update promotes it, which only happens while
        /// mCurrentMode is null.
        /// </summary>
        private GameModeInfo mCurrentMode;
        private GameModeInfo mNextMode;

        /// <summary>
        /// Keyed by map name. Each array holds the world positions read from that map's _POS
        /// prefab, at the index given by the child's number minus one.
        /// </summary>
        private Dictionary<string, Vector3[]> mPosList;

        /// <summary>
        /// Two corners of the gold area: index 0 is the renderer bounds minimum and index 1 the
        /// maximum, both taken once from the forest gold area prefab.
        /// </summary>
        public Vector3[] mGoldArea;
        /// <summary>
        /// Seconds left in a map change or boss intro transition. While this is above zero, Update
        /// runs no wave logic; -1 means no transition has started yet.
        /// </summary>
        private float mInTransition = -1;
        /// <summary>
        /// mNextLevelInfo holds a pending stage until Update moves it into mCurrentLevelInfo and
        /// calls UpdateLevelStat.
        /// </summary>
        private InfoStage mCurrentLevelInfo;
        private InfoStage mNextLevelInfo;
        private string mLastMapName = string.Empty;

        private const float TransitionTime = 1f;

        /// <summary>
        /// mRandomWave marks the state entered after leaving a boss, or after loading on the boss
        /// wave: waves stop advancing and no boss spawns. mForceEndWave makes the next wave pass
        /// end the running wave at once. mForceFightBoss goes to the spawner on the spawn that
        /// follows the fight boss button.
        /// </summary>
        private bool mRandomWave;
        private bool mForceEndWave;
        private bool mRequestChangeMapName;
        private bool mForceFightBoss;
        private bool mBossIsDead;
        private bool mGameStarted;

        /// <summary>
        /// Stats of the current stage, refreshed by UpdateLevelStat each time a pending stage
        /// becomes current. The properties below expose them read-only.
        /// </summary>
        private BigInteger mBossDamage;
        private BigInteger mEnemyDamage;
        private BigInteger mBossHp;
        private BigInteger mEnemyHp;
        private BigInteger mBossGold;
        private BigInteger mEnemyGold;
        private int mEnemyNum;
        private float mBossSpeed;
        private float mEnemySpeed;
        /// <summary>
        /// Maps a map name to background image paths without extension; ".png" is appended where
        /// the paths are used. A map name from chapter config must be one of these keys, since
        /// RequestLoadData and OnMapChangedCallback index the dictionary directly.
        /// </summary>
        private Dictionary<string, string[]> mMapDataMapping;
        private Dictionary<string, string[]> mMapIconDataMapping;

        /// <summary>
        /// Level used for stat lookup and background choice. Load copies it from the mode, and
        /// Update and ChangeStage move it together with the mode's Level.
        /// </summary>
        public int mDifficultLevel = -1;

        // Pre-Load Prefab
        private List<string> mCurrentPrefabList = new List<string>();
        /// <summary>
        /// UpdateDataCacheList fills mNextPrefabList, which then goes to RequestLoadData and
        /// becomes mCurrentPrefabList. A fresh empty list takes its place, and the old current list
        /// is cleared first.
        /// </summary>
        private List<string> mNextPrefabList = new List<string>();

        /// <summary>
        /// Loaded in Load. From level 12, Update creates one fairy for every 60 seconds of time
        /// spent outside tutorials.
        /// </summary>
        private GameObject FairyPrefab;
        private float fFairyTime;

        /// <summary>
        /// Prefabs are cached in blocks of this many levels; UpdateDataCacheList gathers every
        /// level in the block that contains the target level.
        /// </summary>
        private const int LEVEL_CACHE_SESSION = 20;

        /// <summary>
        /// Set by RequestLoadData so that the next Update fires OnMapChanged and OnWaveInfoChange
        /// once.
        /// </summary>
        private bool mOnResumeFromLoading = false;
        public event CustomDelegate.void_None OnMapChanged;
        public event CustomDelegate.void_None OnMapNameChanged;
        public event CustomDelegate.void_None OnBossAppeared;
        public event CustomDelegate.void_None OnWaveInfoChange;
        public event CustomDelegate.void_ObjectArray OnUnlockDiamondSkill;

        /// <summary>
        /// Starts true so that the first Update with no active transition runs the offline gold and
        /// bundle checks. OnApplicationFocus sets it again when focus returns.
        /// </summary>
        private bool mOnResume = true;

        /// <summary>
        /// Reads the current mode first and the pending one only when none is current. With neither
        /// set it returns false.
        /// </summary>
        public bool IsNormalMode()
        {
            if (mCurrentMode != null)
            {
                return mCurrentMode.Type == GameModeType.NORMAL;
            }
            if (mNextMode != null)
            {
                return mNextMode.Type == GameModeType.NORMAL;
            }

            return false;
        }

        /// <summary>
        /// Uses the same fallback as IsNormalMode and returns -1 when no mode is set. While an
        /// earlier mode is still current, Load's calls here report that mode's level, not the level
        /// being loaded.
        /// </summary>
        public int GetCurrentLevel()
        {
            if (mCurrentMode != null)
            {
                return mCurrentMode.Data.Level;
            }
            if (mNextMode != null)
            {
                return mNextMode.Data.Level;
            }

            return -1;
        }

        /// <summary>
        /// id is zero-based: the _POS child named "1" is stored at index 0. The positions come from
        /// mLastMapName, which only OnMapChangedCallback sets.
        /// </summary>
        public Vector3 GetMapPos(int id)
        {
            return mPosList[mLastMapName][id];
        }

        /// <summary>
        /// Both lists read mCurrentLevelInfo, which stays null until the first Update after Load
        /// has moved the pending stage in.
        /// </summary>
        public int[] GetCurrentLevelEnemyList()
        {
            return mCurrentLevelInfo.EnemyList;
        }

        public int[] GetCurrentLevelBossList()
        {
            return mCurrentLevelInfo.BossList;
        }

        /// <summary>
        /// Update clears this flag at every wave end. While it is set, OnLeaveBossButton does
        /// nothing beyond hiding the warning.
        /// </summary>
        public void OnBossDead()
        {
            mBossIsDead = true;
        }

        /// <summary>
        /// Becomes true on the first frame of a map transition, at the same moment OnMapNameChanged
        /// fires.
        /// </summary>
        public bool IsGameStarted()
        {
            return mGameStarted;
        }

        public BigInteger BossDamage { get { return mBossDamage; } }
        public BigInteger EnemyDamage { get { return mEnemyDamage; } }
        public BigInteger BossHp { get { return mBossHp; } }
        public BigInteger EnemyHp { get { return mEnemyHp; } }
        public BigInteger BossGold { get { return mBossGold; } }
        public BigInteger EnemyGold { get { return mEnemyGold; } }
        public int EnemyNum { get { return mEnemyNum; } }
        public float BossSpeed { get { return mBossSpeed; } }
        public float EnemySpeed { get { return mEnemySpeed; } }

        public string GetMapName()
        {
            return mLastMapName;
        }

        /// <summary>
        /// Subscribes the map change handler and fills the map-to-background table; Load calls this
        /// itself when the table is missing. MOUNTAIN and DESERT share the Sky images. FOREST lists
        /// its images as 1, 3, 2, so mDifficultLevel % 3 picks them in that order.
        /// </summary>
        void Awake()
        {
            OnMapChanged += OnMapChangedCallback;

            mMapDataMapping = new Dictionary<string, string[]>();

            mMapDataMapping["MOUNTAIN"] = new[]
            {
                "Assets/Resources_Asset/BG/Sky/1",
                "Assets/Resources_Asset/BG/Sky/2",
                "Assets/Resources_Asset/BG/Sky/3"
            };

            mMapDataMapping["SEA"] = new[]
            {
                "Assets/Resources_Asset/BG/Sea/1",
                "Assets/Resources_Asset/BG/Sea/2",
                "Assets/Resources_Asset/BG/Sea/3"
            };

            mMapDataMapping["DESERT"] = new[]
            {
                "Assets/Resources_Asset/BG/Sky/1",
                "Assets/Resources_Asset/BG/Sky/2",
                "Assets/Resources_Asset/BG/Sky/3"
            };

            mMapDataMapping["CASTLE"] = new[]
            {
                "Assets/Resources_Asset/BG/Tower/1",
                "Assets/Resources_Asset/BG/Tower/2",
                "Assets/Resources_Asset/BG/Tower/3"
            };

            mMapDataMapping["FOREST"] = new[]
            {
                "Assets/Resources_Asset/BG/Forest/1",
                "Assets/Resources_Asset/BG/Forest/3",
                "Assets/Resources_Asset/BG/Forest/2"
            };
        }


        /// <summary>
        /// Enemy and mini boss names for each map. GetLevelInfo trims their leading spaces and
        /// matches them against enemy config. GetUnchangeRandomMiniBoss indexes the mini boss
        /// arrays by level modulo their length.
        /// </summary>
        private static readonly string[] mMapEnemyFOREST = {"RAT SOLDIER", "IMP", "ANGRY VILLAGER", "OGRE", "OGRE 2", "OGRE 3", "WOLF"};
        private static readonly string[] mMapEnemySEA = {"RAT SOLDIER", "IMP","ANGRY VILLAGER","SHARK PIRATES","SHARK PIRATES 2","SHARK PIRATES 3"};
        private static readonly string[] mMapEnemyMOUNTAIN = {"RAT SOLDIER","IMP","ANGRY VILLAGER","OGRE","OGRE 2","OGRE 3"};
        private static readonly string[] mMapEnemyCASTLE = {"RAT SOLDIER","IMP","ANGRY VILLAGER","GOLEM","GOLEM 2","GOLEM 3","MUMMY"};
        private static readonly string[] mMapEnemyDESERT = {"RAT SOLDIER","IMP","ANGRY VILLAGER","GOLEM","GOLEM 2","GOLEM 3"};
        private static readonly string[] mMapMiniBossFOREST = {"MUTANT OGRE","MUTANT OGRE 2","MUTANT OGRE 3","MUTANT WOLF"};
        private static readonly string[] mMapMiniBossSEA = {"MUTANT SHARK PIRATES","MUTANT SHARK PIRATES 2","MUTANT SHARK PIRATES 3"};
        private static readonly string[] mMapMiniBossMOUNTAIN = {"MUTANT OGRE","MUTANT OGRE 2","MUTANT OGRE 3"};
        private static readonly string[] mMapMiniBossCASTLE = {"MUTANT GOLEM","MUTANT GOLEM 2","MUTANT GOLEM 3","MUTANT MUMMY"};
        private static readonly string[] mMapMiniBossDESERT = {"MUTANT GOLEM","MUTANT GOLEM 2","MUTANT GOLEM 3"};
        
        /// <summary>
        /// Prepares a mode for play. It stores the mode as pending, takes the level from
        /// mode.Data.Level, and builds the pending stage and its 20-level prefab cache. It then
        /// updates the loader's custom list without opening a new loading state. Finally it sets
        /// mForceEndWave, so the first wave pass after promotion ends at once and spawns a wave.
        /// </summary>
        public void Load(GameModeInfo mode, int difficultLevel)
        {
            if (mMapDataMapping == null)
                Awake();

            mNextMode = mode;
            mDifficultLevel = mode.Data.Level;

            // Position and gold area data are built only when missing, so later Load calls keep
            // them.
            if (mPosList == null || mGoldArea == null)
            {
                mPosList = new Dictionary<string, Vector3[]>();
                foreach (var mapName in mMapDataMapping.Keys)
                {
                    // Each _POS prefab is instantiated only so its child positions can be read,
                    // then destroyed.
                    var posParent = Object.Instantiate(ResourceManager.Load<GameObject>
                        ("Assets/Resources_Asset/Common/Prefabs/Map/" + mapName + "_POS.prefab"));

                    var len = posParent.transform.childCount;
                    mPosList[mapName] = new Vector3[len];
                    for (var i = 0; i < len; i++)
                    {
                        // Child names must parse as numbers from 1 to childCount. For example, a
                        // child named "3" lands at index 2. A non-numeric name makes short.Parse
                        // throw, and an out-of-range number overruns the array.
                        mPosList[mapName][short.Parse(posParent.transform.GetChild(i).name) - 1] =
                            posParent.transform.GetChild(i).transform.position;
                    }
                    Object.Destroy(posParent);
                }

                var goldParent = Object.Instantiate(ResourceManager.Load<GameObject>
                    ("Assets/Resources_Asset/Common/Prefabs/Map/forest_goldarea.prefab"));
                mGoldArea = new Vector3[2];
                // Only the renderer's world bounds are kept, so the area is an axis-aligned box.
                var bound = goldParent.GetComponent<Renderer>().bounds;
                mGoldArea[0] = bound.min;
                mGoldArea[1] = bound.max;
                Object.Destroy(goldParent);
            }

            mNextLevelInfo = GetLevelInfo(mode.Type, mDifficultLevel);
            
            UpdateDataCacheList( mDifficultLevel );
            // With startLoading false, the prefab list reaches the loader through
            // ForceUpdateCustomList. mOnResumeFromLoading is still set, so the next Update fires
            // the map and wave events.
            RequestLoadData(mNextLevelInfo.MapName, mNextPrefabList, false);
            // Clearing the old list does not affect the loader, because RequestLoadData has
            // already copied the new list into an array.
            mCurrentPrefabList.Clear();
            mCurrentPrefabList = mNextPrefabList;
            mNextPrefabList = new List<string>();

            // GetLevelLenth() - 1 is 9, the boss wave. A NORMAL mode saved on the boss wave
            // resumes in random-wave mode, with normal waves and no boss, until the fight boss
            // button is pressed.
            if (mode.Type == GameModeType.NORMAL &&
                    mode.Data.Wave == GetLevelLenth() - 1)
            {
                mRandomWave = true;
            }
            mForceEndWave = true;

            UpdateLevelStat();

            FairyPrefab = ResourceManager.Load<GameObject>("Assets/Resources_Asset/Common/Prefabs/Fairy.prefab");

            // At level 25 or more, and at level 35 or more, the two named bundles are marked
            // unavailable.
            if (GetCurrentLevel() >= 25) {
              SingletonMono<GameDataManager>.instance.BundleSetAvailable("legacygrimm.grimm.finger_pack", false);
            }

            if (GetCurrentLevel() >= 35) {
              SingletonMono<GameDataManager>.instance.BundleSetAvailable("legacygrimm.grimm.golden_pack", false);
            }

            // Reports the level to achievement 2 and to the leaderboard. Update and ChangeStage
            // repeat this on every level change.
            AchievementManager.instance.AchievementSet( 2 , GetCurrentLevel());
            Singleton<GooglePlayServiceManager>.instance.ReportScore("YOUR_LEADERBOARD_ID", GetCurrentLevel());
        }

        /// <summary>
        /// Builds the loader's custom list: the enemy bundle gets the given prefab paths, and the
        /// map's background bundle gets its three image paths with ".png" added. The switch sends
        /// unknown names to the forest bundle, but the image lookup below still needs nextmap to be
        /// a key of mMapDataMapping. With startLoading true it saves to cloud and opens a loading
        /// state over all five bundles; otherwise it only updates the existing custom list.
        /// </summary>
        void RequestLoadData(string nextmap, List<string> enemylist, bool startLoading = true)
        {
            string mapPackName = "";
            switch (nextmap)
            {
                case "FOREST":
                default:
                    mapPackName = TapGlobalConfig.AssetBundles_BG_Forest;
                    break;
                case "SEA":
                    mapPackName = TapGlobalConfig.AssetBundles_BG_Sea;
                    break;
                case "MOUNTAIN":
                case "DESERT":
                    mapPackName = TapGlobalConfig.AssetBundles_BG_Sky;
                    break;
                case "CASTLE":
                    mapPackName = TapGlobalConfig.AssetBundles_BG_Tower;
                    break;
            }
            var customList = new Dictionary<string, string[]>()
            {
              { TapGlobalConfig.AssetBundles_Common_Enemy, enemylist.ToArray() },
            };
            var mapImagePaths = new string[mMapDataMapping[nextmap].Length];
            for (int i = 0; i < mapImagePaths.Length; i++)
            {
              mapImagePaths[i] = mMapDataMapping[nextmap][i] + ".png";
            }
            customList[mapPackName] = mapImagePaths;
            if (startLoading)
            {
                SingletonMono<SettingManager>.instance.TriggerSaveToCloud();
                LoadingState.StartLoadingState(new[]{
                    TapGlobalConfig.AssetBundles_Common_Enemy,
                    TapGlobalConfig.AssetBundles_BG_Forest,
                    TapGlobalConfig.AssetBundles_BG_Sea,
                    TapGlobalConfig.AssetBundles_BG_Sky,
                    TapGlobalConfig.AssetBundles_BG_Tower
                }, null, customList);
            }
            else
            {
                LoadingState.ForceUpdateCustomList(customList);
            }
            // Set on both paths, so the events fire on the next Update after any call.
            mOnResumeFromLoading = true;
        }

        /// <summary>
        /// Called each frame with its delta time. First, events queued by a load fire. During a
        /// transition only the map-name event and the countdown run. Otherwise the pending mode is
        /// promoted, the tutorial and fairy checks run, and a finished or forced wave leads to a
        /// level up, a boss intro or the next spawn.
        /// </summary>
        public void Update(float dt)
        {
            if (mOnResumeFromLoading)
            {
              // Dispatch event
              mOnResumeFromLoading = false;
              OnMapChanged();
              OnWaveInfoChange();
            }

            // A transition from OnMapChangedCallback or the boss intro holds back wave handling
            // for TransitionTime, one second of summed dt.
            if (mInTransition > 0)
            {
                // Fires once per map change: the first transition frame reports the new map name
                // and marks the game as started.
                if (mRequestChangeMapName)
                {
                    mGameStarted = true;
                    mRequestChangeMapName = false;
                    OnMapNameChanged();
                }

                mInTransition -= dt;
            }
            else
            {
                // Runs at most once per focus gain, and only when no transition is active. Without
                // internet the checks are skipped until focus returns again.
                if (mOnResume)
                {
                    mOnResume = false;
                    if (Utility.HasInternet())
                    {
                        SingletonMono<OfflineGold>.instance.CheckOfflineGold();
                        SingletonMono<GameDataManager>.instance.BundleTryTriggerAll();
                    }
                }

                // A pending mode is promoted only when no mode is current. While both exist,
                // Update returns here and nothing below runs.
                if (mNextMode != null)
                {
                    if (mCurrentMode != null)
                    {
                        return;
                    }

                    mCurrentMode = mNextMode;
                    mNextMode = null;
                }

                if (mCurrentMode != null)
                {
                    // While a tutorial is active, the triggers and fairy timer below are skipped,
                    // and wave handling runs only when mForceEndWave is set.
                    if (SingletonMono<TutorialManager>.instance.OnTutorial)
                    {
                        if (!mForceEndWave)
                        {
                            return;
                        }
                    }
                    else {
                        // Each check below is evaluated every frame, gated by a minimum level,
                        // until TutorialManager reports that tutorial complete.
                        if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(TutorialManager.T13_FREE_CHEST) && GetCurrentLevel() >= 9) {
                            SingletonMono<TutorialManager>.instance.TriggerTutorial(TutorialManager.T13_FREE_CHEST,
                                    () => {
                                        // Guarantees exactly one type 0 free chest when the count
                                        // is 0 or below: adding 1 - c to a count c gives 1, so 0
                                        // gets 1 and -2 gets 3.
                                        if (SingletonMono<GameDataManager>.instance.GetFreeChest(0) <= 0) {
                                            SingletonMono<GameDataManager>.instance.AddFreeChest(0, 1 - SingletonMono<GameDataManager>.instance.GetFreeChest(0));
                                        }
                                    },
                                    () => {
                                        if (GameDataManager.CheckNoelEventAvailable())
                                            SingletonMono<GameDataManager>.instance.BundleCheckDaily("legacygrimm.grimm.noel_pack");
                                    }
                                    );
                        }

                        if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(TutorialManager.T4_FREE_ENHANCE) && GetCurrentLevel() >= 5 && SingletonMono<CasinoManager>.instance.IsFreeSpinAvailable())
                        {
                            // Not triggered while the enhance reward ads popup is on top.
                            if (SingletonMono<PopUpManager>.instance.GetCurrentPopup() == null || SingletonMono<PopUpManager>.instance.GetCurrentPopup().GetComponent<PopupEnhanceRewardAds>() == null)
                                SingletonMono<TutorialManager>.instance.TriggerTutorial(TutorialManager.T4_FREE_ENHANCE);
                        }
                        
                        if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(TutorialManager.T7_UNLOCK_FREE_GACHA) && GetCurrentLevel() >= 25)
                        {
                            // Not triggered while the gacha shop tab or the chest opening popup is
                            // on top.
                            if (SingletonMono<PopUpManager>.instance.GetCurrentPopup() == null || 
                                (SingletonMono<PopUpManager>.instance.GetCurrentPopup().GetComponent<PopupAllShop_GachaTab>() == null && 
                                SingletonMono<PopUpManager>.instance.GetCurrentPopup().GetComponent<PopupOpenChest>() == null    
                            ))
                                SingletonMono<TutorialManager>.instance.TriggerTutorial(TutorialManager.T7_UNLOCK_FREE_GACHA, () =>
                                {SingletonMono<PopUpManager>.instance.PushPopup("PopupHeroInfo"); });
                        }
                        
                        if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(TutorialManager.T10_UPGRADE_SUCCESS_RATE) && GetCurrentLevel() >= 31)
                        {
                            SingletonMono<TutorialManager>.instance.TriggerTutorial(TutorialManager.T10_UPGRADE_SUCCESS_RATE, 
                                () => { SingletonMono<PopUpManager>.instance.PushPopup("PopupHeroInfo");
                                    var hero = Singleton<HeroesManager>.instance.GetHero(0);
                                    var price = hero.CharacterStat.GetCurrentSkillPrice();
                                    // Tops gold up to exactly the skill price when short. For
                                    // example, gold 300 and price 500 adds 200.
                                    bool bEnough = SingletonMono<GameDataManager>.instance.GetCurrentGold() >=
                                                   price;
                                    if (!bEnough)
                                    {
                                        SingletonMono<GameDataManager>.instance.AddGold(price - SingletonMono<GameDataManager>.instance.GetCurrentGold());
                                    }
                                }
                            );
                        }

                        if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(TutorialManager.T15_GET_FINGERPACK) && GetCurrentLevel() >= 21)
                        {
                          SingletonMono<TutorialManager>.instance.TriggerTutorial(TutorialManager.T15_GET_FINGERPACK);
                          // The level 21 and level 41 triggers also mark the finger and golden
                          // packs unavailable.
                          SingletonMono<GameDataManager>.instance.BundleSetAvailable("legacygrimm.grimm.finger_pack", false);
                        }

                        if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(TutorialManager.T16_GET_GOLDENPACK) && GetCurrentLevel() >= 41)
                      {
                          SingletonMono<TutorialManager>.instance.TriggerTutorial(TutorialManager.T16_GET_GOLDENPACK);
                          SingletonMono<GameDataManager>.instance.BundleSetAvailable("legacygrimm.grimm.golden_pack", false);
                      }

                      // Runs on every frame spent at level 25.
                      if (GetCurrentLevel() == 25) {
                        var bundleinfo = PopupAllShop_PackageTab.GetBundlePack("idlegames.grimm.beast_evolution");
                        SingletonMono<GameDataManager>.instance.BundleSetAvailable(bundleinfo.PackName, false);
                      }

                        // The first time the level is 12 or above, the timer starts at 57, so the
                        // first fairy appears about 3 seconds later; after that, one appears every
                        // 60 seconds.
                        if (mCurrentMode.Data.Level >= 12) {
                            if (!SingletonMono<GameDataManager>.instance.HaveSeenFairy) {
                                SingletonMono<GameDataManager>.instance.HaveSeenFairy = true;
                                fFairyTime = 57;
                            }
                            fFairyTime += dt;
                            if (fFairyTime >= 60) 
                            {
                                fFairyTime = 0;
                                if (FairyPrefab != null)
                                {
                                    Object.Instantiate(FairyPrefab);
                                }
                            }
                        }
                    }


                    // A forced end always reaches the else branch below without advancing the
                    // wave, so the spawn uses the current wave number. Only a natural finish can
                    // advance the wave or the level.
                    if (Singleton<WavesManager>.instance.IsWaveFinished() ||
                        mForceEndWave)
                    {
                        mBossIsDead = false; // Revert Check Dead

                        // mCurrentLevelInfo is null only on the first wave pass after Load. That
                        // pass just moves the pending stage in and sets the forced flag again, so
                        // the first spawn comes one pass later.
                        if (mCurrentLevelInfo != null)
                        {
                            if (mForceEndWave)
                            {
                                Singleton<WavesManager>.instance.ForceEndWave();
                            }

                            //Fix level not increase when you skip it 
                            if (!mForceEndWave && !mRandomWave &&
                                mCurrentMode.Data.Wave == GetLevelLenth() - 1)
                            {
                                // End Of Wave Boss
                                mCurrentMode.Data.Level += 1;
                                AchievementManager.instance.AchievementSet( 2 , GetCurrentLevel());
                                Singleton<GooglePlayServiceManager>.instance.ReportScore("YOUR_LEADERBOARD_ID", GetCurrentLevel());
                                mCurrentMode.Data.Wave = 0;

                                // Chests depend on the new level L. Type 1 is granted when (L - 1)
                                // % 50 == 0, for example on reaching 51 or 101. Otherwise type 0
                                // is granted at 11, 21, and every level above 20 where (L - 1) % 5
                                // == 0, for example 26 and 31. The chest is added at once; its
                                // coin appears through a coroutine after any cutscene.
                                if ( (mCurrentMode.Data.Level - 1) % 50 == 0 ) {
                                    SingletonMono<GameDataManager>.instance.AddFreeChest(1, 1);
                                    SingletonMono<GameplayState>.instance.StartCoroutine(TryOpenChest(1));
                                }else if ( (mCurrentMode.Data.Level == 11 || mCurrentMode.Data.Level == 21) || (mCurrentMode.Data.Level > LEVEL_CACHE_SESSION && (mCurrentMode.Data.Level - 1) % 5 == 0) ) {
                                    SingletonMono<GameDataManager>.instance.AddFreeChest(0, 1);
                                    SingletonMono<GameplayState>.instance.StartCoroutine(TryOpenChest(0));
                                }

                                // In NORMAL mode the pending stage for the next difficulty is
                                // built. A chapter change rebuilds the prefab cache and opens a
                                // full loading state, and the map events then come from the next
                                // Update through mOnResumeFromLoading. Within the same chapter,
                                // OnMapChanged fires directly.
                                if (mCurrentMode.Type == GameModeType.NORMAL)
                                {
                                    ++mDifficultLevel;

                                    mNextLevelInfo = GetLevelInfo
                                        (mCurrentMode.Type, mDifficultLevel);

                                    if (mNextLevelInfo.ChapterID !=
                                        mCurrentLevelInfo.ChapterID)
                                    {
                                        UpdateDataCacheList( mDifficultLevel );

                                        RequestLoadData(mNextLevelInfo.MapName, mNextPrefabList);

                                        mCurrentPrefabList.Clear();
                                        mCurrentPrefabList = mNextPrefabList;
                                        mNextPrefabList = new List<string>();
                                    }
                                    else
                                    {
                                        OnMapChanged();
                                    }

                                    Singleton<HeroesManager>.instance.BuyNextHero(new object[] { mDifficultLevel });

                                    // Fires only when the incremented difficulty equals 0.
                                    if (mDifficultLevel == 0)
                                    {
                                        OnUnlockDiamondSkill(new object[] { mDifficultLevel });
                                    }   
                                }
                                else
                                {
                                    Debug.LogError("Need Implement");
                                    OnMapChanged();
                                }
                            }
                            else
                            {
                                // Each natural finish advances one wave. Reaching wave 9 announces
                                // the boss, starts a one-second transition and forces an end, so
                                // the boss spawns on the first pass after the transition.
                                if (!mRandomWave && !mForceEndWave)
                                {
                                    ++mCurrentMode.Data.Wave;
                                    // Spawn Boss Boss Boss Here !!!
                                    if (mCurrentMode.Data.Wave ==
                                        GetBossWaveId())
                                    {
                                        OnBossAppeared();
                                        mInTransition = TransitionTime;
                                        mForceEndWave = true;
                                        return;
                                    }
                                }

                                // Boss music plays on wave 9 outside random mode, the same
                                // condition SpawnNextWave uses for its boss flag.
                                SingletonMono<SoundManager>.instance.PlayMusic(
                                    mCurrentMode.Data.Wave == GetBossWaveId() && !mRandomWave
                                    ? SoundManager.SOUND_MUSIC.BOSS
                                    : SoundManager.SOUND_MUSIC.NORMAL
                                );

                                SpawnNextWave();
                            }

                            // Both one-shot flags are cleared once this pass has used them.
                            mForceEndWave = false;
                            mForceFightBoss = false;
                        }

                        // A pending stage is moved in after wave handling, and mForceEndWave is
                        // set again so that the next pass spawns a wave of the new stage with its
                        // new stats.
                        if (mNextLevelInfo != null)
                        {
                            mForceEndWave = true;

                            mCurrentLevelInfo = mNextLevelInfo;
                            mNextLevelInfo = null;

                            UpdateLevelStat();
                        }
                        else
                        {
                            // With no stage change, listeners are told that the wave state
                            // changed.
                            OnWaveInfoChange();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the stage for a NORMAL level from chapter config: map, chapter id, mini boss
        /// elements, the map's enemy ids and one boss id. On a main boss stage the boss is the
        /// chapter's main boss; otherwise it is a mini boss picked by level modulo the map's list.
        /// Each enemy found adds its prefab path, and each unknown name leaves id 0 and logs an
        /// error.
        /// </summary>
        InfoStage GetLevelInfo(GameModeType type, int level)
        {
            if (type == GameModeType.NORMAL)
            {
                InfoStage info = new InfoStage();
                info.PrefabRequirement = new List<string>();
                var chapterReward = Singleton<ConfigManager>.instance.mConfigChapterReward.GetConfigByStage(level);
                {
                    info.MiniBossElements = chapterReward.MiniBossElement;
                    info.MapName = chapterReward.ChapterLand;
                    info.ChapterID = chapterReward.Chapter;

                    // GetEnemyList returns null for any map name outside its five cases, so
                    // ChapterLand must be one of them.
                    var enemyNames = GetEnemyList(info.MapName);
                    {
                        info.EnemyList = new int[enemyNames.Length];
                        for (var i = 0; i < enemyNames.Length; ++i)
                        {
                            var enemy = Singleton<ConfigManager>.instance.mConfigEnemies.GetConfigByName(
                                enemyNames[i].TrimStart()
                            );


                            if (enemy != null)
                            {
                                info.EnemyList[i] = enemy.id;
                                info.PrefabRequirement.Add(enemy.PrefabPath);
                            }
                            else
                            {
                                Debug.LogError("Could not parse enemy name: " + enemyNames[i]);
                            }
                        }
                    }

                    enemyNames = chapterReward.IsMainBossStage(level)
                        ? new[] {chapterReward.MainBossName}
                        : new[]
                        {
                            GetUnchangeRandomMiniBoss(level, GetMiniBossList(chapterReward.ChapterLand))
                        };
                    {
                        info.BossList = new int[enemyNames.Length];
                        for (var i = 0; i < enemyNames.Length; ++i)
                        {
                            var enemy = Singleton<ConfigManager>.instance.mConfigEnemies.GetConfigByName(
                                enemyNames[i].TrimStart());

                            if (enemy != null)
                            {
                                info.BossList[i] = enemy.id;
                                info.PrefabRequirement.Add(enemy.PrefabPath);
                            }
                            else if (enemyNames[i].TrimStart() == "GENERATEMIRRORBOSS")
                            {
                                // The mirror boss copies a hero. index stops at the first locked
                                // hero among indices 1 to 4, or reaches 5 when all four are
                                // unlocked. For example, heroes 1 and 2 unlocked with 3 locked
                                // gives index 3, "EVIL CAT".
                                int index = 0;
                                for (index = 1; index < 5; index++) // Limit to 5 things here
                                {
                                    if (!Singleton<HeroesManager>.instance.IsHeroUnlocked(index))
                                        break;
                                }

                                string name = string.Empty;
                                switch (index) {
                                    default: Debug.LogError("W T F ........................."); break;
                                    case 1: name = "EVIL MERMAID"; break;
                                    case 2: name = "EVIL JACK"; break;
                                    case 3: name = "EVIL CAT"; break;
                                    case 4: name = "EVIL ALADIN"; break;
                                    case 5:
                                        {
                                            var totalName = new[] { "EVIL BEAST",
                                                                    "EVIL MERMAID",
                                                                    "EVIL JACK",
                                                                    "EVIL CAT",
                                                                    "EVIL ALADIN" };

                                            // With all four unlocked, the mirrored hero rotates
                                            // with the level: level 12 with 5 heroes gives
                                            // heroIndex 2, "EVIL JACK". The suffix is evolution
                                            // level plus 2, capped at 3, so evolution 0 gives
                                            // "EVIL JACK 2" and 1 or more gives "EVIL JACK 3".
                                            var heroIndex = level % Singleton<HeroesManager>.instance.Heroes.Count;
                                            var hero = Singleton<HeroesManager>.instance.GetHero(heroIndex);
                                            var evol = Mathf.Min(hero.CharacterStat.EvolutionLevel + 2, 3);
                                            name = totalName[heroIndex] + " " + evol;

                                            break;
                                        }
                                }

                                enemy = Singleton<ConfigManager>.instance.mConfigEnemies.GetConfigByName(name);

                                if (enemy != null)
                                {

                                    info.BossList[i] = enemy.id;

                                    // Mirror boss prefabs need the hero asset path as a prefix,
                                    // which regular enemies do not.
                                    info.PrefabRequirement.Add(TapGlobalConfig.AssetHeroPath + enemy.PrefabPath); // Hero Req.. 
                                }
                            }
                            else
                            {
                                Debug.LogError("Could not parse enemy name: " + enemyNames[i]);
                            }
                        }
                    }

                    return info;
                }

            }

            Debug.LogError("Need Implement");
            return null;
        }

        /// <summary>
        /// A level has 10 waves, numbered 0 to 9, and wave 9 is the boss wave.
        /// </summary>
        public int GetLevelLenth()
        {
            return 10;
        }

        /// <summary>
        /// Falls back to mNextMode, so one of the two modes must be set.
        /// </summary>
        public int GetCurrentWave()
        {
            if (mCurrentMode != null)
            {
                return mCurrentMode.Data.Wave;
            }

            return mNextMode.Data.Wave;
        }

        int GetBossWaveId()
        {
            return GetLevelLenth() - 1;
        }

        /// <summary>
        /// Also returns false before the first stage has been moved into mCurrentLevelInfo.
        /// </summary>
        bool IsBossWave(int waveId)
        {
            return mCurrentLevelInfo != null &&
                   waveId == GetLevelLenth() - 1;
        }

        /// <summary>
        /// A random wave never counts as a boss wave.
        /// </summary>
        public bool IsBossWave()
        {
            if (mCurrentMode != null)
            {
                return !IsRandomWave() && IsBossWave(mCurrentMode.Data.Wave);
            }

            return !IsRandomWave() && IsBossWave(mNextMode.Data.Wave);
        }

        public bool IsRandomWave()
        {
            return mRandomWave;
        }

        /// <summary>
        /// Copies the stats for mDifficultLevel, read through the singleton instance. Without the
        /// fake config, damage, HP, rewards and enemy count come from chapter balance, and both
        /// speeds come from the normal-mode level config entry -1.
        /// </summary>
        void UpdateLevelStat()
        {
            if (Singleton<ConfigManager>.instance.FakeConfigAvailable) {
                // When the fake config is available, it fills in the stats instead of the chapter
                // balance values below.
                var data = Singleton<ConfigManager>.instance.mFakeConfigLevel.GetConfig(Singleton<StagesManager>.instance.mDifficultLevel);
                mBossDamage = data.BOSS_DMG;
                mEnemyDamage = data.EN_DMG;
                mBossHp = data.BOSS_HP;
                mEnemyHp = data.EN_HP;
                mBossGold = data.BOSS_REWARD;
                mEnemyGold = data.EN_REWARD;
                mEnemyNum = data.WAVE_EN;
                mBossSpeed = data.BOSS_SPD;
                mEnemySpeed = data.EN_SPD;
                return;
            }

            var levelData = Singleton<ConfigManager>.instance.mConfigLevelNormalMode.GetConfig(-1);
            var mapLevel = Singleton<ConfigManager>.instance.mConfigChapterEnemyBalance.GetConfig(Singleton<StagesManager>.instance.mDifficultLevel);

            mBossDamage = mapLevel.BossDamage;
            mBossHp = mapLevel.BossHp;
            mBossGold = mapLevel.BossReward;
            mEnemyDamage = mapLevel.EnemyDamage;
            mEnemyHp = mapLevel.EnemyHp;
            mEnemyGold = mapLevel.EnemyReward;
            mEnemyNum = mapLevel.Wave;
            mEnemySpeed = levelData.EN_SPD;
            mBossSpeed = levelData.BOSS_SPD;
        }

        /// <summary>
        /// Lets other code resend OnWaveInfoChange. Like every direct event call in this class, it
        /// needs at least one subscriber.
        /// </summary>
        public void ForceCallOnWaveInfoChange()
        {
            OnWaveInfoChange();
        }

        // This is the Only Spawn Function Entry

        public void SpawnNextWave()
        {
            // The boss flag is true only on wave 9 outside random mode. mForceFightBoss is true
            // only on the spawn right after OnFightBossButton.
            Singleton<WavesManager>.instance.SpawnWave(
                !mRandomWave &&
                IsBossWave(mCurrentMode.Data.Wave),
                mForceFightBoss
            );
        }

        void SpawnMirrorHero()
        {
            Singleton<WavesManager>.instance.SpawnMirrorHero();
        }

        /// <summary>
        /// Gives up the boss fight unless the boss already died. It turns boss attack mode off, and
        /// the next Update ends the wave and runs normal waves without advancing. It also revives
        /// the leader and logs a FAIL_MAP tracking event. Leader level defaults to 1 when no leader
        /// hero is found.
        /// </summary>
        public void OnLeaveBossButton(params object[] args)
        {
            UIBossWarning.instance.ShowWarning(false,null);
            if ( mBossIsDead == true ) { return; }

            Singleton<StagesManager>.instance.BossAttackStage = false;


            mRandomWave = true;
            mForceEndWave = true;

            Singleton<HeroesManager>.instance.ReviveLeader();

            var hero = Singleton<HeroesManager>.instance.GetHero(Singleton<HeroesManager>.instance.LeaderId);
            var heroLvl = 1;
            if (hero != null) heroLvl = hero.CharacterStat.Level;
            var heroTotalLvl = Singleton<HeroesManager>.instance.GetTotalHeroLevel();
            
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["Map_Level"] = Singleton<StagesManager>.instance.GetCurrentLevel().ToString();
            data["Leader"] = Singleton<HeroesManager>.instance.LeaderId;
            data["Leader_Lv"] = heroLvl;
            data["Total_Lv"] = heroTotalLvl;
            data["Gold"] = SingletonMono<GameDataManager>.instance.GetCurrentGold();
            data["Diamond"] = SingletonMono<GameDataManager>.instance.GetCurrentGem();
            
            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.FAIL_MAP.ToString(), data);
        }

        /// <summary>
        /// Leaves random mode and forces an end, so the next Update spawns the boss wave with
        /// mForceFightBoss set. Only a natural finish of that wave then raises the level.
        /// </summary>
        public void OnFightBossButton(params object[] args)
        {
            mRandomWave = false;
            mForceEndWave = true;
            mForceFightBoss = true;
        }

        /// <summary>
        /// Runs on every OnMapChanged and prefers the pending stage's map. A new map name starts a
        /// one-second transition, whose first frame raises OnMapNameChanged. The background is
        /// always refreshed, picked by mDifficultLevel modulo the image count: level 7 on FOREST
        /// gives index 1, "Forest/3".
        /// </summary>
        private void OnMapChangedCallback()
        {
            var mapName = mNextLevelInfo == null ? mCurrentLevelInfo.MapName : mNextLevelInfo.MapName;
            if (mapName != mLastMapName)
            {
                mLastMapName = mapName;
                mInTransition = TransitionTime;
                mRequestChangeMapName = true;
            }

            SingletonMono<BackgoundManager>.instance.ChangeBG(
                ResourceManager.Load<Texture2D>(
                mMapDataMapping[mLastMapName]
                [mDifficultLevel % mMapDataMapping[mLastMapName].Length] + ".png"));

            PopupMapProgress.TryEarnReward();
        }

        /// <summary>
        /// Jumps to level num at wave 0. It builds the pending stage and its prefab cache, opens a
        /// full loading state, advances hero purchases and fires OnMapChanged. It needs a current
        /// mode, and the forced end makes the next Update spawn a wave on the new stage.
        /// </summary>
        public void ChangeStage(int num) {
            mForceEndWave = true;

            this.mDifficultLevel = num;
            mCurrentMode.Data.Level = mDifficultLevel;
            mCurrentMode.Data.Wave = 0;

            mNextLevelInfo = GetLevelInfo
                (mCurrentMode.Type, mDifficultLevel);

            UpdateDataCacheList( mDifficultLevel );

            RequestLoadData(mNextLevelInfo.MapName, mNextPrefabList);

            mCurrentPrefabList.Clear();
            mCurrentPrefabList = mNextPrefabList;
            mNextPrefabList = new List<string>();

            Singleton<HeroesManager>.instance.BuyNextHero(new object[] { mDifficultLevel });
            OnMapChanged();
            
            AchievementManager.instance.AchievementSet( 2 , GetCurrentLevel());
            Singleton<GooglePlayServiceManager>.instance.ReportScore("YOUR_LEADERBOARD_ID", GetCurrentLevel());
        }
        
        /// <summary>
        /// Adds the prefab paths of the 20-level block that contains level into mNextPrefabList,
        /// skipping duplicates. The block start uses integer division: level 37 gives 20, so levels
        /// 21 to 40. Level 20 gives 0, so 1 to 20, and level 0 also gives 0 because C# truncates
        /// toward zero.
        /// </summary>
        void UpdateDataCacheList(int level) {
            // Display 20 session
            int levelGroup = (level - 1) / LEVEL_CACHE_SESSION * LEVEL_CACHE_SESSION;

            for (int i = 1; i <= LEVEL_CACHE_SESSION; i++) {
                var info = GetLevelInfo(GameModeType.NORMAL, levelGroup + i);
                foreach (var item in info.PrefabRequirement)
                {
                    if (!mNextPrefabList.Contains(item))
                        mNextPrefabList.Add(item);
                }
            }
        }

        #region Boss Attack Mode

        /// <summary>
        /// Setting the flag also fades the background to match.
        /// </summary>
        public bool BossAttackStage {
            get { return bInBossAttackStage; }
            set { bInBossAttackStage = value;
            SingletonMono<BackgoundManager>.instance.Fade(bInBossAttackStage);
            }
        }

        bool bInBossAttackStage;
        #endregion

        /// <summary>
        /// Sets mOnResume again so that Update repeats the offline gold and bundle checks after a
        /// return to focus.
        /// </summary>
        void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus)
            {
                mOnResume = true;
            }
        }
        /// <summary>
        /// Waits for any cutscene to end, then shows one reward coin at the HUD reward position,
        /// converted to world space. The image is item id + 1, so id 0 uses "1.png".
        /// </summary>
        IEnumerator TryOpenChest(int id) {
            yield return new WaitUntil(() => !SingletonMono<CutSceneManager>.instance.OnCutScene);
            {
                CoinLogic.CreateCoin("Assets/Resources_Asset/Common/Image/Item/" +
                        (id + 1) + ".png",
                        1,
                        Camera.main.ScreenToWorldPoint(
                            SingletonMono<BattleHUD_TopAnchor>.instance.GetRewardPos()
                            ),
                        Vector3.zero,
                        -1);
            }
        }



        /// <summary>
        /// Returns the shared static array for the map, or null for any other name. Changing the
        /// returned array changes every later lookup.
        /// </summary>
        public string[] GetEnemyList(string mapName){
            switch(mapName){
                case "FOREST":
                    return mMapEnemyFOREST;
                case "SEA":
                    return mMapEnemySEA;
                case "MOUNTAIN":
                    return mMapEnemyMOUNTAIN;
                case "CASTLE":
                    return mMapEnemyCASTLE;
                case "DESERT":
                    return mMapEnemyDESERT;
            }
            return null;
        }  
        public string[] GetMiniBossList(string mapName){
            switch(mapName){
                case "FOREST":
                    return mMapMiniBossFOREST;
                case "SEA":
                    return mMapMiniBossSEA;
                case "MOUNTAIN":
                    return mMapMiniBossMOUNTAIN;
                case "CASTLE":
                    return mMapMiniBossCASTLE;
                case "DESERT":
                    return mMapMiniBossDESERT;
            }
            return null;
        }

        /// <summary>
        /// Picks by level modulo list length, so a level always gets the same mini boss: level 7
        /// with FOREST's four names gives index 3, "MUTANT WOLF". An empty list makes the modulo
        /// throw.
        /// </summary>
        public string GetUnchangeRandomMiniBoss(int currentLevel, string[] bossList){
            return bossList[currentLevel % bossList.Length];
        }
        /// <summary>
        /// Uses the same modulo rule to pick an element.
        /// </summary>
        public eCharacterElement GetUnchangeRandomMiniBossElement(int currentLevel, eCharacterElement[] elementList){
            return elementList[currentLevel % elementList.Length];
        }
    }
}
