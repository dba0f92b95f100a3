/*
 * Keeps the top battle bar in step with stage and wave state. Awake subscribes to StagesManager
 * and WavesManager events and wires the fight-boss, leave-boss and map buttons, and each handler
 * redraws one area. OnMapChanged fills a ten-slot progress strip and stores the position of the
 * first upcoming reward slot for GetRewardPos. OnWaveInfoChange picks between the boss,
 * random-wave and normal layouts, while OnEnemyChange and OnUpdateBossStatus refresh the counters
 * and bars inside them.
 */
using RalraLia;
using TormeRix.Gameplay;
using TormeRix.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.UI
{
    public class BattleHUD_TopAnchor : SingletonMono<BattleHUD_TopAnchor>
    {
        public GameObject[] MapIcons;
        public GameObject NormalEnemyGroup;
        public Image EnemyRemainImage;

        public Text EnemyRemainText;
        public Text WaveText;
        public GameObject FightBossBtn;
        public GameObject BossGroup;
        public Image BossRemainHP;
        public Text BossRemainHPText;
        public Image BossRemainTime;
        public GameObject LeaveBossBtn;
        public Image BossElementIcon;

        public BattleHUD_LevelIconInfo[] LevelIconInfos;
        public Image CurrentLevelLine;
        public GameObject CurrentLevelPointer;
        public Text LevelNum;
        public Button MapProgressButton;
        /// <summary>
        /// World position of the first upcoming reward slot found by OnMapChanged; it keeps its old
        /// value when no reward slot is in view.
        /// </summary>
        Vector3 mCurrentRewardPos = new Vector3();

        void Awake()
        {
            Singleton<StagesManager>.instance.OnMapChanged += OnMapChanged;
            Singleton<StagesManager>.instance.OnWaveInfoChange += OnWaveInfoChange;
            Singleton<WavesManager>.instance.OnEnemyChange += OnEnemyChange;
            Singleton<WavesManager>.instance.OnUpdateBossStatus += OnUpdateBossStatus;
            if (FightBossBtn != null)
            {
                FightBossBtn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Singleton<StagesManager>.instance.OnFightBossButton();
                    SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.FIGHT_BOSS.ToString(),
                        "Level", Singleton<StagesManager>.instance.GetCurrentLevel().ToString());
                });
            }
            
            if (LeaveBossBtn != null)
            {
                LeaveBossBtn.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // Clicks are ignored while BossAttackStage is set.
                    if (!Singleton<StagesManager>.instance.BossAttackStage)
                    {
                        Singleton<StagesManager>.instance.OnLeaveBossButton();
                    }
                });
            }
            
            if (MapProgressButton != null)
            {
                MapProgressButton.onClick.AddListener(() =>
                {
                    SingletonMono<PopUpManager>.instance.PushPopup("PopupMapProgress");
                });
            }
        }

        void Start()
        {
            // Draws the strip once at start instead of waiting for the first map change event.
            OnMapChanged();
        }

        void OnMapChanged()
        {
            // Skipped while loading and for a negative level, which leaves the strip as it was.
            if (LoadingState.IsInLoadingState())
                return;

            int currentLevel = Singleton<StagesManager>.instance.GetCurrentLevel();
            if (currentLevel < 0)
                return;

            // Slot of the current level within its block of ten: level 1 gives 0, level 10 gives
            // 9, and level 11 gives 0 again.
            int pointerIndex = (currentLevel - 1) % 10;
            bool rewardFound = false;
            for (int i = 0; i < LevelIconInfos.Length; i++)
            {
                bool isLevelComplete = (i < pointerIndex);
                if (isLevelComplete)
                {
                    LevelIconInfos[i].Normal.SetActive(false);
                    LevelIconInfos[i].Complete.SetActive(true);
                    LevelIconInfos[i].Reward.gameObject.SetActive(false);
                }
                else
                {
                    LevelIconInfos[i].Normal.SetActive(true);
                    LevelIconInfos[i].Complete.SetActive(false);
                    // Level shown by slot i. For level 23, pointerIndex is 2, slots 0 and 1 are
                    // complete and slot i stands for 21 + i, so rewards appear on 25 (slot 4) and
                    // 30 (slot 9), and slot 4's position is stored.
                    int slotLevel = currentLevel + i - pointerIndex;
                    // Reward levels are 10, 20 and each multiple of 5 above 20. Multiples of 50
                    // use 2.png and the others use 1.png.
                    if (slotLevel == 10 || slotLevel == 20 || (slotLevel > 20 && slotLevel % 5 == 0))
                    {
                        if (!rewardFound)
                        {
                            rewardFound = true;
                            mCurrentRewardPos = LevelIconInfos[i].transform.position;
                        }

                        LevelIconInfos[i].Reward.sprite =
                            ResourceManager.Load<Sprite>(slotLevel % 50 == 0
                                ? "Assets/Resources_Asset/Common/Image/Item/2.png"
                                : "Assets/Resources_Asset/Common/Image/Item/1.png");
                        LevelIconInfos[i].Reward.gameObject.SetActive(true);
                    }
                    else
                    {
                        LevelIconInfos[i].Reward.gameObject.SetActive(false);
                    }
                }
            }

            // LevelIconInfos is indexed directly here, so it needs at least pointerIndex + 1
            // entries, which is up to ten. The pointer keeps its local offset under the new slot.
            CurrentLevelPointer.transform.SetParent(LevelIconInfos[pointerIndex].transform, false);
            // The line fill reaches the pointer's slot: with ten slots and pointerIndex 2 it is
            // 2/9, about 0.22.
            CurrentLevelLine.fillAmount = 1f / (LevelIconInfos.Length - 1) * pointerIndex;
            //currentLevel-1 because level stat starts from 1
            LevelNum.text = "STAGE " + currentLevel;
        }

        void OnWaveInfoChange()
        {
            bool isCurWaveBoss = Singleton<StagesManager>.instance.IsBossWave();
            bool isCurRandomWave = Singleton<StagesManager>.instance.IsRandomWave();
            // A random wave always gets the fight-boss layout, even when IsBossWave is also true.
            bool isInBossStage = isCurWaveBoss && !isCurRandomWave;
            if (isInBossStage)
            {
                NormalEnemyGroup.SetActive(false);
                BossGroup.SetActive(true);
                FightBossBtn.SetActive(false);
                LeaveBossBtn.SetActive(true);
                // Reads mEnemies[0], so the boss has to be in the enemy list already when this
                // event fires.
                if (Singleton<WavesManager>.instance.mEnemies[0].CharacterInfo.CharacterElement !=
                    eCharacterElement.ECE_NONE)
                {
                    BossElementIcon.sprite = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Elements/" +
                                                                          (int)Singleton<WavesManager>.instance.mEnemies[0]
                                                                              .CharacterInfo.CharacterElement + ".png");
                    BossElementIcon.gameObject.SetActive(true);
                }
                else
                {
                    BossElementIcon.gameObject.SetActive(false);
                }
            }
            else if (isCurRandomWave)
            {
                NormalEnemyGroup.SetActive(false);
                BossGroup.SetActive(false);
                FightBossBtn.SetActive(true);
                LeaveBossBtn.SetActive(false);
                // Both boss bars are reset to full before the next boss fight.
                BossRemainHP.fillAmount = 1f;
                BossRemainTime.fillAmount = 1f;
            }
            else
            {
                NormalEnemyGroup.SetActive(true);
                BossGroup.SetActive(false);
                FightBossBtn.SetActive(false);
                LeaveBossBtn.SetActive(false);
                EnemyRemainImage.fillAmount = 1f;
                // Uses the plural only for more than one enemy.
                if (Singleton<StagesManager>.instance.EnemyNum > 1)
                {
                    EnemyRemainText
                        .text = "Kill " + Singleton<StagesManager>.instance.EnemyNum + " enemies";
                }
                else
                {
                    EnemyRemainText
                        .text = "Kill " + Singleton<StagesManager>.instance.EnemyNum + " enemy";
                }

                // The wave index starts at 0, so wave 0 of 5 reads Wave 1/5.
                WaveText.text = "Wave " + (Singleton<StagesManager>.instance.GetCurrentWave() + 1) + "/" +
                                Singleton<StagesManager>.instance.GetLevelLenth();
            }
        }

        void OnEnemyChange()
        {
            // Share of enemies left, capped at 1: 3 left of 5 gives 0.6, and more left than
            // EnemyNum still shows a full bar.
            EnemyRemainImage.fillAmount =
                Mathf.Min(
                    (float) Singleton<WavesManager>.instance.GetRemainEnemy() /
                    ((float) Singleton<StagesManager>.instance.EnemyNum), 1f);
            // Plural only above one, so both 1 and 0 read enemy.
            if (Singleton<WavesManager>.instance.GetRemainEnemy() > 1)
            {
                EnemyRemainText.text =
                    "Kill " + Singleton<WavesManager>.instance.GetRemainEnemy() + " enemies";
            }
            else
            {
                EnemyRemainText.text =
                    "Kill " + Singleton<WavesManager>.instance.GetRemainEnemy() + " enemy";
            }
        }

        void OnUpdateBossStatus()
        {
            BossRemainHP.fillAmount = Singleton<WavesManager>.instance.GetBossCurrentHPRatio();
            // A ratio at or below zero reads 0 HP.
            if (Singleton<WavesManager>.instance.GetBossCurrentHPRatio() <= 0)
            {
                BossRemainHPText.text = "0 HP";
            }
            else
            {
                // The cast to BigInteger keeps the ratio's fraction (to six decimal places), so this
                // shows the boss's remaining share of max HP.
                BossRemainHPText.text = ((BigInteger) Singleton<WavesManager>.instance.GetBossCurrentHPRatio() *
                                         Singleton<WavesManager>.instance.GetBossMaxHP()).ToDisplayString() +
                                        " HP";
            }

            // The time bar follows the share of the boss timer that is left.
            BossRemainTime.fillAmount = Singleton<WavesManager>.instance.GetBossCurrentTimeRatio();
        }

        public Vector3 GetRewardPos()
        {
            return mCurrentRewardPos;
        }
    }
}
