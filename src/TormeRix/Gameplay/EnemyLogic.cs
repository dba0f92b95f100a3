/*
 * Enemy behaviour built on CharacterLogic. Init copies attack speed, HP and damage from the
 * character info, and CharacterStart plays an appear coroutine; mIsInited gates updates until it
 * ends. While no boss-attack stage is active, a boss runs a fight timer that pauses during
 * tutorials and triggers level-specific tutorials. It shows a warning at 25 s and, after 30 s,
 * sets BossAttackStage and offers one revive popup; a later timeout leaves the stage instead.
 * Death is reported through OnEnemyDeadEvent when assigned, otherwise to WavesManager: at once in
 * OnDead for normal enemies, and after the death animation, or after tutorial 17, for bosses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalraLia;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Spine.Unity;
using TormeRix.GameState;
using TormeRix.Manager;
using TormeRix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TormeRix.Gameplay
{
    public class EnemyLogic : CharacterLogic
    {
        /// <summary>
        /// Receives the dying enemy and whether it was a boss.
        /// </summary>
        public delegate void EnemyDeadCallback(EnemyLogic enemyLogic, bool isBoss);

        /// <summary>
        /// When assigned, it is called instead of WavesManager.OnEnemyDead, so only one of them
        /// hears about each death.
        /// </summary>
        public EnemyDeadCallback OnEnemyDeadEvent;
        /// <summary>
        /// Multiplier passed to WavesManager.SpawnEnemyReward when this enemy dies.
        /// </summary>
        protected float mGoldFactor = 1;

        /// <summary>
        /// Seconds the boss fight has run outside tutorials; reset to 0 by the revive popup
        /// handlers and by CRLeaveBossStage.
        /// </summary>
        private float mFightBossTimer = 0;
        private const float BossDefaultTime = 30;

        private Image mBossHPImage;
        private Image mBossTimerImage;

        /// <summary>
        /// Used only while mOnDieFX is true, when CharacterUpdate applies it as a tint every frame.
        /// </summary>
        [HideInInspector] public Color mDiedColor;

        /// <summary>
        /// While true, a boss can no longer be targeted, and the tint is still applied after Died
        /// is set.
        /// </summary>
        [HideInInspector] public bool mOnDieFX = false;
        [HideInInspector] public GameObject DieFXPrefab;
        /// <summary>
        /// The first timeout shows the revive popup and clears this flag; nothing in this class
        /// sets it back to true, so any later timeout leaves the boss stage.
        /// </summary>
        bool CanRevial = true;

        public float GoldFactor
        {
            get { return mGoldFactor; }
            set { mGoldFactor = value; }
        }

        /// <summary>
        /// The stats are overwritten from info before base.Init, so the base class sees the enemy's
        /// own values.
        /// </summary>
        public override void Init(CharacterInfo info, CharacterStat stat)
        {
            mCharacterInfo = info;
            stat.AttackSpeed = info.AttackSpeed;
            stat.Hp = info.Hp;
            stat.Damage = info.Damage;
            mCharacterStat = stat;

            base.Init(info, stat);

            // A random first attack delay between 0.5 s and the attack speed keeps enemies that
            // spawn together from all attacking in the same frame.
            mAttackTimer = UnityEngine.Random.Range(0.5f, stat.AttackSpeed);

            DieFXPrefab = ResourceManager.Load<GameObject>("Assets/Resources_Asset/Common/Prefabs/Effects/BossDieFX.prefab");
        }

        protected override void CharacterStart()
        {
            base.CharacterStart();
            // Keeps CharacterUpdate and a boss's CanBeAttacked inactive until CREnemyAppear
            // finishes.
            mIsInited = false;

            // Only bosses keep an HP bar; bosses also report their HP to WavesManager in
            // UpdateHPBar.
            if (!mCharacterInfo.Boss)
                mHPBar = null;

            StartCoroutine(CREnemyAppear());

            UpdateHPBar();
        }

        IEnumerator CREnemyAppear()
        {
            // Normal enemies start at half scale and grow back over 0.3 s; bosses appear at full
            // size.
            if (!mCharacterInfo.Boss)
            {
                Vector3 scale = transform.localScale;
                transform.localScale *= 0.5f;

                transform.DOScale(scale, 0.3f);
            }

            yield return new WaitForSeconds(0.1f);

            mIsInited = true;
        }

        protected override void CharacterUpdate(float dt)
        {
            if (!mIsInited) return;

            if (mOnDieFX)
            {
                // Runs before the Died check so the death tint keeps being applied after death.
                mCharacterGraphic.SetTintColor(mDiedColor);
            }

            if (mCharacterStat.Died) return;

            // Picks a new hero target whenever the current one is missing or can't be attacked.
            if (mTarget == null || !mTarget.CanBeAttacked())
                mTarget = Singleton<HeroesManager>.instance.GetEnemyTarget();

            // The boss timer logic runs only until the timeout sets BossAttackStage; after that
            // the timer stops until a revive handler clears it.
            if (mCharacterInfo.Boss && !StagesManager.instance.BossAttackStage)
            {
                if (StagesManager.instance.GetCurrentLevel() == 1 && !TutorialManager.instance.IsCompleteTutorial(1)
                    && !TutorialManager.instance.OnTutorial)
                {
                    // Fires once the boss has lost at least 5% of its HP; with a max HP of 1000
                    // that is at 950 or below. The callback resets the cooldown of hero 0's skill.
                    if (mCurrentHP <= (GetMaxHP() * 0.95f))
                    {
                        TutorialManager.instance.TriggerTutorial(1,
                            () => { HeroesManager.instance.GetHero(0).ResetCooldownSkill(); });
                    }
                }
                if (StagesManager.instance.GetCurrentLevel() == 2 && !TutorialManager.instance.IsCompleteTutorial(2)
                    && !TutorialManager.instance.OnTutorial)
                {
                    if (mCurrentHP <= (GetMaxHP() * 0.95f))
                    {
                        TutorialManager.instance.TriggerTutorial(2,
                            () => { HeroesManager.instance.GetHero(0).ResetCooldownSkill(); });
                    }
                }
                if (StagesManager.instance.GetCurrentLevel() == 4 && 
                    !TutorialManager.instance.IsCompleteTutorial(3) &&
                    !TutorialManager.instance.OnTutorial)
                {
                    // On level 4 it fires at once. The callback shows the upgrade button and, if
                    // gold is short, adds the difference, so gold of 40 against a price of 100
                    // adds 60.
                    TutorialManager.instance.TriggerTutorial(3, () =>
                    {
                        var currentMenu = GameplayState.instance.CurrentMenu;
                        if (!currentMenu.IsShowHeroUpgradeButton())
                        {
                            currentMenu.ShowHeroUpgradeButton(true);
                        }
                        var hero = HeroesManager.instance.GetHero(0);
                        var damageUpgradePrice = hero.CharacterStat.DamageUpgradePrice;
                        var notEnoughGold = GameDataManager.instance.GetCurrentGold() < damageUpgradePrice;
                        if (notEnoughGold)
                        {
                            GameDataManager.instance.AddGold(damageUpgradePrice - GameDataManager.instance.GetCurrentGold());
                        }
                    });
                }
                if(StagesManager.instance.GetCurrentLevel() == 11 && 
                        !TutorialManager.instance.IsCompleteTutorial(8) &&
                        !TutorialManager.instance.OnTutorial)
                {
                    // Needs the leader to be hero 0 and at least 5 s of fight time.
                    if (HeroesManager.instance.GetLeaderHero().CharacterInfo.id == 0 && mFightBossTimer >= 5f)
                    {
                        TutorialManager.instance.TriggerTutorial(8);
                    }
                }
                if (StagesManager.instance.GetCurrentLevel() >= 15 && 
                    !TutorialManager.instance.IsCompleteTutorial(14) && 
                    !TutorialManager.instance.OnTutorial)
                {
                    // From level 15 onward it fires after 1 s of fight time, and marks the named
                    // bundle as not available.
                    if  (mFightBossTimer >= 1f)
                    {
                        TutorialManager.instance.TriggerTutorial(14, () =>
                        {
                            var currentMenu = GameplayState.instance.CurrentMenu;
                            if (!currentMenu.IsShowHeroUpgradeButton())
                            {
                                currentMenu.ShowHeroUpgradeButton(true);
                            }
                        });
                        GameDataManager.instance.BundleSetAvailable("legacygrimm.grimm.daily_boost", false);
                    }
                }
                // The timer advances only outside tutorials, so tutorials pause the countdown;
                // from 25 s on the warning is shown every frame.
                if (!TutorialManager.instance.OnTutorial)
                {
                    mFightBossTimer += dt;
                    if (mFightBossTimer >= (BossDefaultTime - 5f))
                    {
                        ManualSingletonMono<UIBossWarning>.instance.ShowWarning(true);
                    }
                }
                // Timeout: the boss-attack stage starts and this whole block stops running on
                // later frames.
                if (mFightBossTimer > BossDefaultTime)
                {
                    StagesManager.instance.BossAttackStage = true;

                    NormalAttack();
                    if (CanRevial)
                    {
                        CanRevial = false;
                        // The popup appears 3 s later; OnAcceptPopupRevive or OnCancelPopupRevive
                        // handles the player's choice.
                        StartCoroutine(CRShowRevivePopup());
                    }
                    else
                    {
                        StartCoroutine(CRLeaveBossStage());
                    }

                    if (StagesManager.instance.BossAttackStage)
                    {
                        //Analytics
                        HeroLogic leaderHero = HeroesManager.instance.GetHero(HeroesManager.instance.LeaderId);
                        int heroLevel = 1;
                        if (leaderHero != null)
                        {
                            heroLevel = leaderHero.CharacterStat.Level;
                        }
                        // The FAIL_MAP event records the level, leader, leader level, total hero
                        // level and both currencies.
                        Dictionary<string, object> analyticParams = new Dictionary<string, object>();
                        analyticParams["Map_Level"] = StagesManager.instance.GetCurrentLevel().ToString();
                        analyticParams["Leader"] = HeroesManager.instance.LeaderId;
                        analyticParams["Leader_Lv"] = heroLevel;
                        analyticParams["Total_Lv"] = HeroesManager.instance.GetTotalHeroLevel();
                        analyticParams["Gold"] = GameDataManager.instance.GetCurrentGold();
                        analyticParams["Diamond"] = GameDataManager.instance.GetCurrentGem();
                        TrackingManager.instance.TrackEvent(TrackType.FAIL_MAP.ToString(), analyticParams);
                    }
                }

                // Sends the HP fraction and the fraction of time left, so 15 s into a 30 s fight
                // shows 0.5.
                WavesManager.instance.UpdateBossInfo(mCharacterStat.Hp, (mCurrentHP / mCharacterStat.Hp).ToFloat(),
                    1.0f - (mFightBossTimer / (BossDefaultTime)));
            }

            base.CharacterUpdate(dt);
        }

        /// <summary>
        /// Resets the timer and leaves the boss stage.
        /// </summary>
        public void OnCancelPopupRevive()
        {
            mFightBossTimer = 0;

            StagesManager.instance.OnLeaveBossButton();
        }

        /// <summary>
        /// Clearing BossAttackStage lets the boss timer block run again, starting from 0 with the
        /// heroes revived.
        /// </summary>
        public void OnAcceptPopupRevive()
        {
            StagesManager.instance.BossAttackStage = false;
            mFightBossTimer = 0;

            HeroesManager.instance.ReviveAllHero();
        }

        IEnumerator CRShowRevivePopup()
        {
            yield return new WaitForSeconds(3);
            SingletonMono<PopUpManager>.instance.PushPopup("PopupRevive");
        }

        IEnumerator CRLeaveBossStage()
        {
            yield return new WaitForSeconds(3);
            mFightBossTimer = 0;
            StagesManager.instance.OnLeaveBossButton();
        }

        /// <summary>
        /// Normal enemies report their death here. Bosses report later in OnDoneAnimationDead, and
        /// here only hide the warning and track PASS_LEVEL. Both kinds spawn rewards scaled by
        /// mGoldFactor, call base.OnDead with false whatever onInitStep was, and add 1 to
        /// achievement 3.
        /// </summary>
        public override void OnDead(bool onInitStep = false)
        {
            if (!mCharacterInfo.Boss)
            {
                if (OnEnemyDeadEvent != null)
                    OnEnemyDeadEvent(this, mCharacterInfo.Boss);
                else
                    WavesManager.instance.OnEnemyDead(this, mCharacterInfo.Boss);
            }
            else
            {
                // The warning is a manually created singleton, so it may not exist.
                if (ManualSingletonMono<UIBossWarning>.instance != null)
                {
                    ManualSingletonMono<UIBossWarning>.instance.ShowWarning(false);
                }
                //Analytics
                Dictionary<string, string> analyticParams = new Dictionary<string, string>();
                analyticParams["Level"] = StagesManager.instance.GetCurrentLevel().ToString();
                HeroLogic leaderHero = HeroesManager.instance.GetLeaderHero();
                if (leaderHero != null)
                {
                    analyticParams["Leader"] = leaderHero.CharacterInfo.Name;
                    analyticParams["LeaderLv"] = leaderHero.CharacterStat.Level.ToString();
                }
                analyticParams["Gold"] = GameDataManager.instance.GetCurrentGold().ToString();
                analyticParams["Diamond"] = GameDataManager.instance.GetCurrentGem().ToString();
                TrackingManager.instance.TrackEvent(TrackType.PASS_LEVEL.ToString(),
                    "Level", StagesManager.instance.GetCurrentLevel().ToString());
            }

            WavesManager.instance.SpawnEnemyReward(gameObject, mCharacterInfo.Boss, mGoldFactor);

            base.OnDead(false);

            AchievementManager.instance.AchievementAdd(3, 1);
        }

        /// <summary>
        /// Normal enemies were reported in OnDead and are only destroyed here. Bosses report now,
        /// except on level 10 with tutorial 17 pending, where reporting and destruction wait for
        /// OnDoneTutorial17.
        /// </summary>
        public void OnDoneAnimationDead()
        {
            if (mCharacterInfo.Boss)
            {
                if (StagesManager.instance.GetCurrentLevel() == 10 
                    && !TutorialManager.instance.IsCompleteTutorial(17) 
                    && !TutorialManager.instance.IsOnTutorial(17))
                {
                    TutorialManager.instance.TriggerTutorial(17, null, OnDoneTutorial17);
                    // Returning here keeps the boss object alive until the tutorial callback runs.
                    return;
                }

                if (OnEnemyDeadEvent != null)
                    OnEnemyDeadEvent(this, mCharacterInfo.Boss);
                else
                    WavesManager.instance.OnEnemyDead(this, mCharacterInfo.Boss);
            }

            DestroyImmediate(gameObject);
        }

        private void OnDoneTutorial17()
        {
            if (OnEnemyDeadEvent != null)
                OnEnemyDeadEvent(this, mCharacterInfo.Boss);
            else
                WavesManager.instance.OnEnemyDead(this, mCharacterInfo.Boss);

            DestroyImmediate(gameObject);
        }

        /// <summary>
        /// Bosses also push their HP and time fractions to WavesManager's boss display.
        /// </summary>
        protected override void UpdateHPBar()
        {
            if (mCharacterInfo.Boss)
            {
                WavesManager.instance.UpdateBossInfo(mCharacterStat.Hp, (mCurrentHP / mCharacterStat.Hp).ToFloat(),
                    1.0f - (mFightBossTimer / (BossDefaultTime)));
            }

            base.UpdateHPBar();
        }

        /// <summary>
        /// A boss is targetable only after its appear delay and never during the death effect.
        /// </summary>
        public override bool CanBeAttacked()
        {
            if (mCharacterInfo.Boss)
                return mIsInited && !mOnDieFX;

            return base.CanBeAttacked();
        }
    }
}
