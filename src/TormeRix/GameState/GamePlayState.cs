/*
 * Sets up and runs the battle scene. Start makes the second loaded scene active and calls
 * InitState, which registers each manager's save data, loads the save, creates the BattleHUD menu,
 * initializes the managers, and loads the NORMAL stage at the current level. Update does nothing
 * while LoadingState reports loading; otherwise it advances StagesManager and then QuestManager
 * each frame. StartRoutine lets code without its own MonoBehaviour run coroutines on this object.
 */
using UnityEngine; 
using UnityEngine.SceneManagement; 
using UnityEngine.EventSystems; 
using RalraLia;
using TormeRix.Config; 
using TormeRix.Manager;
using System.Collections;
using TormeRix.UI; 
using System; 

namespace TormeRix.GameState
{

    public class GameplayState : SingletonMono<GameplayState>
    {
        public BattleHUD CurrentMenu = null; 

        // Use this for initialization
        void Start()
        {
            // GetSceneAt uses load order, so this picks the scene loaded second, not build index
            // 1.
            SceneManager.SetActiveScene(SceneManager.GetSceneAt(1)); 
            InitState(); 
        }

        public bool InitState()
        {
            // Keeps the screen from dimming or sleeping during play.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            int threshold = EventSystem.current.pixelDragThreshold;
            // Scales the drag threshold to screen density: at 320 dpi the factor rounds to 3, so
            // 10 pixels becomes 30. Below 50 dpi, or with an unknown density (0), the factor is
            // kept at 1.
            threshold = threshold * Mathf.Max(1, Mathf.RoundToInt(Screen.dpi / 100.0f));
            EventSystem.current.pixelDragThreshold = threshold;




            // Every RegisterSaveData call comes before SaveGameManager.Load, so a manager added
            // later must register above that call.
            Singleton<ConfigManager>.instance.Init();
            SingletonMono<TutorialManager>.instance.RegisterSaveData();
            SingletonMono<IAP.IAPManager>.instance.RegisterSaveData();
            SingletonMono<GameDataManager>.instance.RegisterSaveData();
            SingletonMono<InventoryManager>.instance.RegisterSaveData();
            Singleton<HeroesManager>.instance.RegisterSaveData();
            Singleton<AchievementManager>.instance.RegisterSaveData();
            SingletonMono<SettingManager>.instance.RegisterSaveData();
            Singleton<DailyRewardManager>.instance.RegisterSaveData();
            SingletonMono<QuestManager>.instance.RegisterSaveData();

            Singleton<SaveGameManager>.instance.Load();


            // UI GameObjet
            CurrentMenu = SingletonMono<RalraLia.MenuManager>.instance.InstantiateMenu("BattleHUD") as BattleHUD;

            // These Init calls run after the save is loaded and after the BattleHUD menu exists.
            SingletonMono<GameDataManager>.instance.Init();
            Singleton<AchievementManager>.instance.Init();
            SingletonMono<InventoryManager>.instance.Init();
            SingletonMono<SettingManager>.instance.Init(); 
            Singleton<HeroesManager>.instance.Init();

            SingletonMono<CasinoManager>.instance.Init();
            SingletonMono<QuestManager>.instance.Init();

            // Load Stage
            SingletonMono<GameDataManager>.instance.AddGold(0); 
            SingletonMono<GameDataManager>.instance.AddGem(0); 

            StagesManager.GameModeInfo gameMode = new StagesManager.GameModeInfo();
            gameMode.Type = StagesManager.GameModeType.NORMAL;
            // Takes the Main hero's entry from the NORMAL mode data.
            gameMode.Data = SingletonMono<GameDataManager>.instance.GetModeData((int)gameMode.Type)[HeroType.Main];

            Singleton<StagesManager>.instance.Load(gameMode, SingletonMono<GameDataManager>.instance.GetCurrentLevel());

            // FindObjectOfType returns null when no active BattleHUD_BottomLeft exists, so this
            // line throws unless one is in the scene by now.
            UnityEngine.Object.FindObjectOfType<BattleHUD_BottomLeft>().RegisterDiamondSkillHUDEvent();

            Singleton<AchievementManager>.instance.ActiveAchievementBuff();
            Singleton<DailyRewardManager>.instance.Init(); 
              
            // Try to load reward when open game
            PopupMapProgress.TryEarnReward();

            // InitState has no failing path and always returns true.
            return true;
        }

        // Update is called once per frame
        void Update()
        {
            // Gonna not do anything when in loading state
            if (LoadingState.IsInLoadingState()) 
                return;
            
            // Run stages
            Singleton<StagesManager>.instance.Update(Time.deltaTime);
            // Quest updates run after the stage update in the same frame.
            SingletonMono<QuestManager>.instance.CustomUpdate();
        }

        public void StartRoutine(IEnumerator _routine)
        {
            StartCoroutine(_routine); 
        }
    }
}
