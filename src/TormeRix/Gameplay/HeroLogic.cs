/*
 * Drives one hero in the idle battle: it loads the hero's stats, graphic and avatar, attacks
 * targets each frame, handles death and rebirth, and applies level, skill and evolution upgrades.
 * Init fills the stat, avatar, grave, effect prefabs and cooldown, and CharacterStart then builds
 * the graphic before CharacterUpdate does any work. Each frame the leader hero can also attack
 * from auto-tap or screen touches. Upgrades change the stat object first, then recompute current
 * damage and HP, save, and raise the UI and static events. A per-hero notice table records unseen
 * upgrade, skill and evolution prompts and reports changes to HeroesManager.
 */
using RalraLia;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TormeRix.Config;
using TormeRix.Manager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TormeRix.Gameplay
{
	/// <summary>
	/// Hero-specific layer over CharacterLogic; mCharacterStat is always read back as HeroStat, so
	/// Init must receive a HeroStat.
	/// </summary>
	public class HeroLogic : CharacterLogic
	{
		private const float HERO_DEAD_TIME = 30f;

		public event CustomDelegate.void_None OnHeroUpdate;
		public event CustomDelegate.void_None OnTapBonus;
		public static event CustomDelegate.void_None OnLevelUp;
		public static event CustomDelegate.void_None OnSkillUp;
		public static event CustomDelegate.void_None OnEvol;
		public event CustomDelegate.void_None OnNoticeUpdated;

		/// <summary>
		/// Tombstone sprite built in Init as a hidden child; it is shown by CRGraveAppear on death
		/// and hidden again by Reborn.
		/// </summary>
		private GameObject GraveSprite;

		private GameObject DeadFXPrefab;
		private GameObject RebornFXPrefab;
		// Cutscene checker;
		private bool mOnRebornEfX;

		/// <summary>
		/// Static, so the auto-tap accumulator is shared by every hero instance, though only the
		/// leader adds to it.
		/// </summary>
		private static float mAutoTapTime = 0f;
		private const float AUTO_TAP_INTERVAL = 0.2f; // 0.2 second per tap = Tap 5 times per second
		/// <summary>
		/// Static tap bonus shared by all heroes and reported by GetTapBonusValue against the
		/// MAX_TAP_BONUS ceiling.
		/// </summary>
		private static int sTapBonus = 0;

		private const int MAX_TAP_BONUS = 40; // Tap up to 40% more damage

		private Sprite mHeroAvatar;

		private GameObject mUpgradeEffect;

		/// <summary>
		/// Highest evolution index; the per-level arrays below are indexed 0 to this value, and the
		/// Santa arrays use one slot more.
		/// </summary>
		public static readonly int sMaxEvolutionLevel = 4;
		/// <summary>
		/// Active skill level cap per evolution, read through EvolMaxActiveSkill.
		/// </summary>
		private static readonly int[] sMaxActiveSkillLevel = new int[] { 5, 10, 15, 20, 30 };
		public static readonly int[] sEvolStatBoost = new int[] { 0, 100, 300, 600, 1000 };
		/// <summary>
		/// Santa tables are shifted by one slot, so the hero's evolution level is looked up at
		/// index level + 1.
		/// </summary>
		public static readonly int[] sEvolStatBoost_Santa = new int[] { 0, 0, 120, 330, 660, 1200 };
		private static readonly int[] sEvolutionCosts = new int[] { 10, 30, 70, 150, 270 };
		private static readonly int[] sEvolutionCosts_Santa = new int[] { 10, 10, 30, 70, 150, 270 };

		public void ForceOnHeroUpdate()
		{
			OnHeroUpdate();
		}

		public float GetTapBonusValue()
		{
			return sTapBonus;
		}

		public float GetTapBonusFullValue()
		{
			return MAX_TAP_BONUS;
		}

		/// <summary>
		/// Clamps the level into 0..4 before indexing, so -1 gives 5, 2 gives 15 and 9 gives 30.
		/// </summary>
		public static int EvolMaxActiveSkill(int evolLevel)
		{
			return sMaxActiveSkillLevel[Mathf.Clamp(evolLevel, 0, sMaxEvolutionLevel)];
		}

        /// <summary>
        /// Percent bonus for an evolution level; Santa at level 2 reads sEvolStatBoost_Santa[3] =
        /// 330, while another hero at level 2 reads 300.
        /// </summary>
        public int EvolveStatBoost(int evolLevel)
        {
            //Update new evol boost for Santa 
            //Since Santa have start at Evol 2 so we need to boost the percent to reach the other evolution boost percent
            if (mCharacterInfo.id == (int)SpecialHeroes.Santa)
            {
                return sEvolStatBoost_Santa[evolLevel + 1];
            }
            else
            {
                return sEvolStatBoost[evolLevel];
            }
        }

        /// <summary>
        /// Relic pieces needed for the next evolution; Santa at level 2 reads index 3 (70), the
        /// same number another hero pays at level 2.
        /// </summary>
        public int EvolveCost
        {
            get {
                if (mCharacterInfo.id == (int)SpecialHeroes.Santa) {
                    return sEvolutionCosts_Santa[mCharacterStat.EvolutionLevel + 1];
                }
                else
                {
                    return sEvolutionCosts[mCharacterStat.EvolutionLevel];
                }
            }
        }
		
		/// <summary>
		/// A positive DeadTime counter means the hero is dead; CharacterUpdate counts it down and
		/// calls Reborn when it reaches zero.
		/// </summary>
		public bool IsDead()
        {
			return CharacterStat.DeadTime > 0.0f;
        }

		public float GetDeadRemainTime()
        {
			return CharacterStat.DeadTime; 
        }

		public float GetDeadFullTime()
		{
			return CharacterInfo.DeadTime;
		}

		public float GetActiveSkillRemainCooldownTime()
		{
			return mActiveSkill.CooldownTimer;
		}

		public float GetActiveSkillFullCooldownTime()
		{
			return mActiveSkill.GetFullCooldownTime();
		}

		public Sprite HeroAvatarSprite
        {
			get
            {
				return mHeroAvatar;
			}
        }

        public int HeroUISlot
        {
            get; set;
        }

		/// <summary>
		/// Hides the base property with the stat typed as HeroStat; it is null if the stat is not a
		/// HeroStat.
		/// </summary>
		public new HeroStat CharacterStat { get { return mCharacterStat as HeroStat; } }

		public void UpdateUIHeroInfo()
        {
			if (OnHeroUpdate != null)
            {
				OnHeroUpdate();
			}
		}

		/// <summary>
		/// Setup must run before CharacterUpdate acts, and the order matters: stat and info first,
		/// then base.Init, then passive skills that read them.
		/// </summary>
		public override void Init(CharacterInfo info, CharacterStat stat)
        {
			var heroStat = stat as HeroStat;

			mCharacterInfo = info;
			// A saved level of 0 marks an unsaved hero, which starts at the configured StartLevel.
			heroStat.Init(info, stat.Level == 0 ? info.StartLevel : stat.Level);

            mCharacterStat = stat;
            // Avatar files are numbered from 1, so evolution 0 loads "...1.png". The sprite is
            // cached here and in Evolve, while GetHeroAvatar loads it again on each call.
            mHeroAvatar = ResourceManager.Load<Sprite>(info.HeroAvatarPath + (stat.EvolutionLevel + 1) + ".png");
            mGraphicIndex = stat.EvolutionLevel;

            base.Init(info, stat);

			UpdatePassiveSkill();

			// When a fake config exists, crit chance and crit damage on the info object are
			// replaced with the values for the current level.
			if (ConfigManager.instance.FakeConfigAvailable)
			{
				FakeHeroStat fakeStat = ConfigManager.instance.mFakeConfigHeroLevel[mCharacterInfo.id].GetConfig(mCharacterStat.Level);
				mCharacterInfo.CritChange = fakeStat.CRIT_RATE;
				mCharacterInfo.CritDamage = fakeStat.CRIT_DMG;
			}

			UpdateUIHeroInfo();
			
			// The grave is created hidden, behind the hero at z = 1 and scaled 3x, so death only
			// needs to show and animate it.
			SpriteRenderer graveSprite = new GameObject().AddComponent<SpriteRenderer>();
			graveSprite.sprite = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Rip.png");
			graveSprite.transform.SetParent(transform, false);
			graveSprite.transform.localPosition = new Vector3(0f, 0f, 1f);
			graveSprite.transform.localScale = new Vector2(3f, 3f);
			GraveSprite = graveSprite.gameObject;
			GraveSprite.name = "Grave";
			GraveSprite.SetActive(false);
			mCharacterStat.Died = false;

			// Restores the saved cooldown; CharacterUpdate writes the timer back into SkillTime[0]
			// each frame.
			mActiveSkill.CooldownTimer = CharacterStat.SkillTime[0];

			DeadFXPrefab = ResourceManager.Load<GameObject>("Assets/Resources_Asset/Common/Prefabs/Effects/HeroDieFX.prefab");
			RebornFXPrefab = ResourceManager.Load<GameObject>("Assets/Resources_Asset/Common/Prefabs/Effects/Hero_Reborn.prefab");

			// A hero loaded while dead is put straight into the dead state; passing true keeps the
			// saved remaining time instead of resetting it.
			if (IsDead())
			{
				OnDead(true);
			}
		}

		protected override void CharacterStart()
		{
			// Builds the graphic for the current evolution, treating a negative level as 0.
			mCharacterGraphic = Instantiate(
				ResourceManager.Load<GameObject>(TapGlobalConfig.AssetHeroPath + mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel > 0 ? mCharacterStat.EvolutionLevel : 0].HeroGraphicPrefabPath)
			).GetComponent<HeroGraphic>();

			mCharacterGraphic.transform.SetParent(transform, false);

			base.CharacterStart();

			// The HP bar reference is cleared after base setup, so the null checks in Reborn skip
			// that step.
			mHPBar = null;

			UpdateUIHeroInfo();
		}

		/// <summary>
		/// Early exits run in order: not ready, boss attack stage, reborn effect playing, then the
		/// death countdown, which skips all attacking.
		/// </summary>
		protected override void CharacterUpdate(float dt)
		{
			if (!mIsInited) return;
			if (StagesManager.instance.BossAttackStage) return;
			if (mOnRebornEfX)
			{
				return;
			}

			if (IsDead())
			{
				CharacterStat.DeadTime -= dt;

				if (CharacterStat.DeadTime <= 0.0f)
				{
					Reborn();
				}

				return;
			}

			// Copies the live cooldown into the stat so saving keeps it.
			CharacterStat.SkillTime[0] = mActiveSkill.CooldownTimer;

			// While tutorial 0 is not done and enemies remain, it is triggered with three steps;
			// each step picks a new target if needed and attacks once.
			if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(0) && WavesManager.instance.GetRemainEnemy() > 0)
			{
				System.Action firstTutorial1 = () =>
				{
					if (mTarget == null || !mTarget.CanBeAttacked())
						mTarget = WavesManager.instance.GetTarget();

					if (mTarget != null)
						NormalAttack();
				};

				System.Action firstTutorial2 = () =>
				{
					if (mTarget == null || !mTarget.CanBeAttacked())
						mTarget = WavesManager.instance.GetTarget();

					if (mTarget != null)
						NormalAttack();
				};

				System.Action firstTutorial3 = () =>
				{
					if (mTarget == null || !mTarget.CanBeAttacked())
						mTarget = WavesManager.instance.GetTarget();

					if (mTarget != null)
						NormalAttack();
				};

				System.Action[] tutorials = { firstTutorial1, firstTutorial2, firstTutorial3 };

				// When tutorial 0 completes, the daily reward popup is tried after a one second
				// delay.
				SingletonMono<TutorialManager>.instance.TriggerTutorial(0, null, () => 
				{
					StartCoroutine(CRTryToOpenDailyReward());
				}, 
				tutorials);
			}

			// Once enough relic pieces cover the evolve cost, tutorial 5 is aimed at this hero's
			// info button and opens that popup.
			if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(5) && (mCharacterStat as HeroStat).EvolutionPieceCollected >= EvolveCost)
			{
				SingletonMono<TutorialManager>.instance.mTutorialConfigs.GetConfig(5).steps[0].button = "PopupHeroInfo_Button_" + this.CharacterInfo.id;
				SingletonMono<TutorialManager>.instance.TriggerTutorial(5, () => { SingletonMono<PopUpManager>.instance.PushPopup("PopupHeroInfo", null); }, null, null);
			}

			if (mTarget == null || !mTarget.CanBeAttacked())
			{
				mTarget = WavesManager.instance.GetTarget();
			}

			if (mTarget == null)
			{
				return;
			}

			// Computed here but not used further in this method.
			float attackSpeed = GetNormalAttackSpeed(mCharacterStat.AttackSpeed);

			// Auto-tap for the leader: time builds up, and each time it passes 0.2 s one attack
			// fires and the remainder is kept, so 0.15 + 0.1 = 0.25 attacks and leaves 0.05.
			if (GameDataManager.instance.IsAuto() && (mCharacterStat as HeroStat).IsLeader)
			{
				mAutoTapTime += dt;
				if (mAutoTapTime / AUTO_TAP_INTERVAL >= 1)
				{
					mAutoTapTime %= AUTO_TAP_INTERVAL;
					NormalAttack();
					// Resetting the attack timer makes the tap count as this hero's attack,
					// restarting the normal attack interval.
					mAttackTimer = 0f;
					TapEffect.CreateTapEffect(new Vector3(UnityEngine.Random.Range(Screen.width * 0.1f, Screen.width * 0.9f), UnityEngine.Random.Range(Screen.height * 0.1f, Screen.height * 0.9f)));
				}
			}

			// Manual taps count only for the leader, outside tutorials, when the pointer is not
			// over UI and no skill is being cast.
			if ((mCharacterStat as HeroStat).IsLeader && !SingletonMono<TutorialManager>.instance.OnTutorial && EventSystem.current != null
				 && !EventSystem.current.IsPointerOverGameObject() && mCurrentSkill == null)
			{
				var wasTouch = false;
				foreach (Touch touch in Input.touches)
				{
					// Only touches that began this frame count, so a held finger attacks once.
					if (touch.phase != TouchPhase.Began) continue;
					wasTouch = true;
					if (ManualSingletonMono<UITapTutorial>.instance != null)
					{
						ManualSingletonMono<UITapTutorial>.instance.UserTap();
					}

					NormalAttack();
					mAttackTimer = 0f;

					TapEffect.CreateTapEffect((Vector3)touch.position);
				}

				// Achievement, tracking and the tap bonus event fire once per frame with any new
				// touch, however many fingers began.
				if (wasTouch)
				{
					AchievementManager.instance.AchievementAdd(7, 1L); // Increase manual tap by 1
					TrackingManager.instance.NumTap += 1;
					if (OnTapBonus != null)
					{
						OnTapBonus();
					}
				}
			}

			// God speed adds twice the frame time to non-leader heroes' attack timers before the
			// base update.
			if (GameDataManager.instance.IsGodSpeed() && !IsLeader())
			{
				mAttackTimer += dt * 2; // Double attack speed when using an item
			}

			base.CharacterUpdate(dt);
		}

		/// <summary>
		/// Leader status changes which passive skill slot 0 is active, so passives and UI are
		/// refreshed after it is set.
		/// </summary>
		public void SetLeader(bool isLeader)
		{
			(mCharacterStat as HeroStat).IsLeader = isLeader;

			(mCharacterGraphic as HeroGraphic).SetLeader(isLeader);
			UpdatePassiveSkill();
			UpdateUIHeroInfo();
		}

		public BigInteger GetLevelUpPrice()
		{
			return (mCharacterStat as HeroStat).DamageUpgradePrice;
		}

		public BigInteger GetCurrentDPS()
		{
			return GetDPS(mCurrentDamage);
		}

		/// <summary>
		/// Scales current DPS by next-level damage over current damage and subtracts current DPS,
		/// giving the gain shown for the next level.
		/// </summary>
		public BigInteger GetNextLevelBonusDPSDisplay()
		{
			BigInteger currentDPS = GetCurrentDPS();
			return ((((HeroStat)mCharacterStat).NextLevelDamage / mCharacterStat.Damage * currentDPS) - currentDPS);
		}

		public BigInteger GetNextLevelBonusHP()
		{
			return GetMaxHp(((HeroStat)mCharacterStat).NextLevelHp - mCharacterStat.Hp);
		}

		/// <summary>
		/// Current damage and HP are the flat stats times (100 + evolution boost) / 100; at level 2
		/// the boost is 300, so the multiplier is 4.
		/// </summary>
		public override void UpdateCurrentInfo()
		{
            BigInteger flatDamage = new BigInteger(mCharacterStat.Damage);
            float evolutionMultiplier = (100f + EvolveStatBoost(mCharacterStat.EvolutionLevel)) / 100;
            mCurrentDamage = flatDamage * (BigInteger)evolutionMultiplier;
            mCurrentHP = mCharacterStat.Hp * (BigInteger)evolutionMultiplier;
        }

		/// <summary>
		/// The stat is raised first so that the recomputed damage, achievement total, save and
		/// passive refresh all see the new level.
		/// </summary>
		public void LevelUp(params object[] args)
		{
			(mCharacterStat as HeroStat).LevelUp(mCharacterInfo);

			UpdateCurrentInfo();
			AchievementManager.instance.AchievementSet(AchievementType.AT_HERO_LEVEL, HeroesManager.instance.AllHeroesLevel());
			GameDataManager.instance.TriggerSave();
			UpdatePassiveSkill();
			UpdateUIHeroInfo();
			if (OnLevelUp != null)
			{
				OnLevelUp();
			}

			// The upgrade effect is created on the first level-up only and kept as a child
			// afterwards.
			if (mUpgradeEffect == null)
            {
				mUpgradeEffect = Instantiate(ResourceManager.Load<GameObject>("Assets/Resources_Asset/Common/Prefabs/Effects/HeroUpgradeEffect.prefab"));
				mUpgradeEffect.transform.SetParent(transform, false);
				mUpgradeEffect.transform.localPosition = new Vector3(0, 0, -0.2f);
			}
			
			TrackingManager.instance.TrackEvent(TrackType.CHARACTER_LEVELUP.ToString(), "Type",
				CharacterInfo.Name);
		}

		/// <summary>
		/// Raises active skill slot 0, then recomputes stats, saves and notifies listeners.
		/// </summary>
		public void SkillUp(params object[] args)
		{
			(mCharacterStat as HeroStat).SkillUp(mCharacterInfo, 0);

			UpdateCurrentInfo();
			GameDataManager.instance.TriggerSave();
			UpdateUIHeroInfo();
			if (OnSkillUp != null)
			{
				OnSkillUp();
			}
			SingletonMono<SoundManager>.instance.PlaySFX("Assets/Resources_Asset/Common/Sound/SFX/Upgrade.mp3");
			TrackingManager.instance.TrackEvent(TrackType.CHARACTER_UPGRADE_SKILL.ToString(), "Type",
				CharacterInfo.Name);
		}

		/// <summary>
		/// Casting works only when the skill exists and its cooldown has reached zero.
		/// </summary>
		public void PlaySKill(params object[] args)
		{
			if (mActiveSkill != null && mActiveSkill.CooldownTimer <= 0)
			{
				mActiveSkill.CastSkill();
				UpdateUIHeroInfo();
				AchievementManager.instance.AchievementAdd(8, 1L);
			}
		}

        /// <summary>
        /// Waits 0.7 s, then drops the grave from 15 units above and grows it from zero scale to
        /// its full size.
        /// </summary>
        private IEnumerator CRGraveAppear()
        {
			yield return new WaitForSeconds(0.7f);

			if (GraveSprite != null)
			{
				GraveSprite.transform.localPosition += new Vector3(0f, 15f);
				Vector3 fullScale = GraveSprite.transform.localScale;
				GraveSprite.transform.localScale = Vector3.zero;

				GraveSprite.transform.DOLocalMove(new Vector3(0f, 0f, GraveSprite.transform.localPosition.z), 0.5f, false).SetEase(Ease.InExpo);
				GraveSprite.transform.DOScale(fullScale, 0.2f);
				GraveSprite.SetActive(true);
			}
        }

        public override void ApplyDamage(Damage _damage)
		{
			base.ApplyDamage(_damage);
		}

		/// <summary>
		/// Death stops tweens on the hero, puts it back at its stand position, hides the shadow,
		/// plays death visuals and starts the countdown.
		/// </summary>
		public override void OnDead(bool onInitStep = false)
		{
            DOTween.Kill(gameObject.transform);
            transform.position = mStandPos;
			// On load the saved remaining time is kept; otherwise the countdown starts at the full
			// DeadTime from the hero info.
			if (!onInitStep)
			CharacterStat.DeadTime = this.CharacterInfo.DeadTime;
			ShadowObj.SetActive(false);
            StartCoroutine(CRGraveAppear());
            mCharacterGraphic.OnDead();
			base.OnDead();
			UpdateUIHeroInfo();

			GameObject DeadFXGO = Instantiate(DeadFXPrefab);
			DeadFXGO.transform.SetParent(transform, false);
			DeadFXGO.transform.localPosition = new Vector3(0f, 0f, 0f);
		}

		/// <summary>
		/// Restores visuals and full HP, then sets mOnRebornEfX for 3 s; during that time
		/// CharacterUpdate returns early and CanBeAttacked is false.
		/// </summary>
		private void Reborn()
		{
			if (mHPBar != null)
            {
				mHPBar.gameObject.SetActive(true);
			}
			if (GraveSprite != null)
			{
				GraveSprite.SetActive(false);
			}
			ShadowObj.SetActive(true);
			mCharacterStat.Died = false;

			mCurrentHP = GetMaxHp(mCharacterStat.Hp);
			mCharacterGraphic.OnReborn();
			UpdateHPBar();
			UpdateUIHeroInfo();

			SingletonMono<SoundManager>.instance.PlaySFX("Assets/Resources_Asset/Common/Sound/SFX/HeroSpawn.mp3");
			mOnRebornEfX = true;
			StartCoroutine(CRWaitForRebornFXDone());

			GameObject rebornFXGO = Instantiate(RebornFXPrefab);
			rebornFXGO.transform.SetParent(transform, false);
			rebornFXGO.transform.localPosition = new Vector3(0f, 0f, -0.3f);
		}

		IEnumerator CRWaitForRebornFXDone()
		{
			yield return new WaitForSeconds(3f);
			mOnRebornEfX = false;
		}

		/// <summary>
		/// Enemies cannot target a hero that is dead or still in the reborn effect window.
		/// </summary>
		public override bool CanBeAttacked()
		{
			return  base.CanBeAttacked() && !IsDead() && !mOnRebornEfX;
		}

		/// <summary>
		/// Does nothing at max evolution or when pieces are short; otherwise it spends the cost and
		/// swaps in the next evolution graphic.
		/// </summary>
		public void Evolve(params object[] args)
		{
			if (mCharacterStat.EvolutionLevel >= sMaxEvolutionLevel || (mCharacterStat as HeroStat).EvolutionPieceCollected < EvolveCost)
			{
				return;
			}
			(mCharacterStat as HeroStat).Evolution(mCharacterInfo, EvolveCost);
			mHeroAvatar = GetHeroAvatar();

			// The graphic index follows the evolution level, as set in Init.
			mGraphicIndex++;
			// The old graphic is destroyed at once so the collider lookup below finds only the new
			// one.
			DestroyImmediate(mCharacterGraphic.gameObject);

			AchievementManager.instance.AchievementSet(AchievementType.AT_HERO_EVOLVED, mCharacterStat.EvolutionLevel + 1);
			AchievementManager.instance.AchievementSet(AchievementType.AT_BEROSE_COPIES, HeroesManager.instance.GetAllHeroesEvolutionLevel());

			mCharacterGraphic =
				Instantiate(ResourceManager.Load<GameObject>(TapGlobalConfig.AssetHeroPath + mCharacterInfo.EvolutionLevelInfos[mCharacterStat.EvolutionLevel].HeroGraphicPrefabPath)).GetComponent<HeroGraphic>();
			mCharacterGraphic.transform.SetParent(transform, false);
			// The new graphic is placed first among the children, ahead of grave and effect
			// objects.
			mCharacterGraphic.transform.SetAsFirstSibling();
			// Damage is captured before UpdateCurrentInfo so the cutscene can show the old and new
			// values.
			var oldDMG = mCurrentDamage;
			mCharacterGraphic.Init();
			mBoxCollider = mCharacterGraphic.GetComponent<BoxCollider2D>();
			InitEvolutionLevel();

			SingletonMono<SoundManager>.instance.PlaySFX("Assets/Resources_Asset/Common/Sound/SFX/HeroEvolution.mp3");
			UpdateCurrentInfo();

			UpdatePassiveSkill();
			// At max evolution the evolve notice is cleared for good; otherwise a fresh one
			// prompts for the next step.
			if((mCharacterStat as HeroStat).EvolutionLevel >= sMaxEvolutionLevel)
            {
				ViewNotice(EVOL_NOTICE, true);
            }
            else
            {
				NewNotice(EVOL_NOTICE);
			}

			// Reaching level 3 or 4 also flags the newly opened slot notices.
			if ((mCharacterStat as HeroStat).EvolutionLevel == 3)
            {
				NewNotice(SLOT4_NOTICE);
			}
			if ((mCharacterStat as HeroStat).EvolutionLevel == 4)
			{
				NewNotice(SLOT5_NOTICE);
			}

			UpdateUIHeroInfo();
			if (OnEvol != null)
			{
				OnEvol();
			}

            var newDMG = mCurrentDamage;

            SingletonMono<CutSceneManager>.instance.StartEvolutionCutscene(mCharacterInfo.id, mCharacterStat.EvolutionLevel, mCharacterInfo.Name, oldDMG, newDMG, () =>
            {
                if (mCharacterInfo.id == 0 && mCharacterStat.EvolutionLevel == 1
                       && !SingletonMono<SettingManager>.instance.RateGame)
                {
                }
            });

            //Update bundle purchase state
            if ((mCharacterStat as HeroStat).EvolutionLevel == 1)
			{
				//Beast
				if (this.CharacterInfo.id == 0)
                {
					// At the first evolution, each of the first five heroes makes its ultimate
					// bundle unavailable and expires one other bundle.
					SingletonMono<GameDataManager>.instance.BundleSetAvailable("legacygrimm.grimm.beast_ultimate", false);
                    SingletonMono<GameDataManager>.instance.BundleForceExpire("idlegames.grimm.beast_evolution");
				}
                //Mermaid
                else if (this.CharacterInfo.id == 1)
                {
					SingletonMono<GameDataManager>.instance.BundleSetAvailable("legacygrimm.grimm.mermaid_ultimate", false);
					SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.legacy.starter_pack");
				}
				//Jack
				else if (this.CharacterInfo.id == 2)
				{
                    SingletonMono<GameDataManager>.instance.BundleSetAvailable("legacygrimm.grimm.jack_ultimate", false);
                    SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.jack_evolution");
                }
				//Cat
                else if (this.CharacterInfo.id == 3)
                {
                    SingletonMono<GameDataManager>.instance.BundleSetAvailable("legacygrimm.grimm.cat_ultimate", false);
                    SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.cat_evolution");
                }
				//Alad
                else if (this.CharacterInfo.id == 4)
                {
                    SingletonMono<GameDataManager>.instance.BundleSetAvailable("legacygrimm.grimm.alad_ultimate", false);
                    SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.alad_evolution");
                }
				//Santa
                else if (this.CharacterInfo.id == 5)
                {
					// Santa has no ultimate bundle here, so only one bundle is expired.
					SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.santa_pack_2");
                }
			}
			else if ((mCharacterStat as HeroStat).EvolutionLevel >= 2)
            {
				//Beast
				if (this.CharacterInfo.id == 0)
                {
					// From level 2 on, each of the first five heroes expires its ultimate bundle;
					// Santa has no entry.
					SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.beast_ultimate");
				}
				//Mermaid
				else if (this.CharacterInfo.id == 1)
                {
                    SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.mermaid_ultimate");
                }
				//Jack
                else if (this.CharacterInfo.id == 2)
                {
                    SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.jack_ultimate");
                }
                //Cat
                else if (this.CharacterInfo.id == 3)
                {
                    SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.cat_ultimate");
                }
                //Alad
                else if (this.CharacterInfo.id == 4)
                {
                    SingletonMono<GameDataManager>.instance.BundleForceExpire("legacygrimm.grimm.alad_ultimate");
                }
            }
			// The cloud save runs after every successful evolution.
			SingletonMono<SettingManager>.instance.TriggerSaveToCloud();
		}

		public bool IsLeader()
        {
			return (mCharacterStat as HeroStat).IsLeader;
        }

		/// <summary>
		/// Adds relic pieces and raises the evolve notice once they cover the cost, unless it is
		/// already up.
		/// </summary>
		public void GainRelic(int value)
		{
			(mCharacterStat as HeroStat).EvolutionPieceCollected += value;
			if ((mCharacterStat as HeroStat).EvolutionPieceCollected >= EvolveCost && !LastNoticeState(EVOL_NOTICE))
			{
				NewNotice(EVOL_NOTICE);
			}

			UpdateUIHeroInfo();
		}

		/// <summary>
		/// Keeps the upgrade and skill notices in line with gold: each is raised once when gold
		/// first covers the price and cleared when gold falls short.
		/// </summary>
		public void OnUpdateGold()
        {
			var updated = false;
			BigInteger currentGold = GameDataManager.instance.GetCurrentGold();

			BigInteger heroLevelUpPrice = ((HeroStat)mCharacterStat).DamageUpgradePrice;
			// Inactive heroes are skipped, so their notices stay as they were.
			if (gameObject.activeSelf)
            {
                if (GameDataManager.instance.GetCurrentGold() < heroLevelUpPrice)
                {
                    if (LastNoticeState(UPGRADE_NOTICE))
                    {
						ViewNotice(UPGRADE_NOTICE, true);
					}
				}
                else if (GameDataManager.instance.GetCurrentGold() >= heroLevelUpPrice && !LastNoticeState(UPGRADE_NOTICE))
                {
					NewNotice(UPGRADE_NOTICE);
					updated = true;
                }

				// The same variable is reused for the skill upgrade price, taken from the fake
				// config by skill level when one exists.
				if (ConfigManager.instance.FakeConfigAvailable)
				{
					heroLevelUpPrice = (BigInteger)ConfigManager.instance.mFakeConfigHeroLevel[mCharacterInfo.id]
						.GetConfig(((HeroStat)mCharacterStat).SkillLevel[0]).COST_UPGRADE_SKILL;
				}
				else
				{
					heroLevelUpPrice = ((HeroStat)mCharacterStat).GetCurrentSkillPrice();
				}

				bool isMaxSkill = this.CharacterStat.SkillLevel[0] >= EvolMaxActiveSkill(
							this.CharacterStat.EvolutionLevel);

				// A maxed skill clears the skill notice even if gold is enough.
				if (GameDataManager.instance.GetCurrentGold() < heroLevelUpPrice || isMaxSkill)
				{
					if (LastNoticeState(UPGRADESKILL_NOTICE))
					{
						ViewNotice(UPGRADESKILL_NOTICE, true);
					}
                }
				else if (GameDataManager.instance.GetCurrentGold() >= heroLevelUpPrice && !isMaxSkill && !LastNoticeState(UPGRADESKILL_NOTICE))
				{
					NewNotice(UPGRADESKILL_NOTICE);
					updated = true;
				}
			}

            // UI refresh is needed only when a notice was raised; clearing one through ViewNotice
            // fires OnNoticeUpdated itself.
            if (updated)
				UpdateUIHeroInfo();
		}

		/// <summary>
		/// Slot 0 is the leader skill, refreshed and then enabled only for the leader.
		/// </summary>
		public void UpdatePassiveSkill()
		{
			mPassiveSkills[0].RefreshSkillStat();
			// Leader skill
			if (IsLeader())
            {
				mPassiveSkills[0].ActiveSkill();
            }
            else
            {
				mPassiveSkills[0].DeActiveSkill();
			}
			// Others
			for (int i = 1; i < mCharacterInfo.EvolutionLevelInfos[0].PassiveSkills.Count; ++i)
            {
				mPassiveSkills[i].ActiveSkill();
			}
		}

        #region Hero notice

        /// <summary>
        /// Per-event notice record: a notice is unseen while noticeTime is later than viewTime, and
        /// lastState tracks whether the condition is currently raised.
        /// </summary>
        [Serializable]
        public class NoticeInfo
        {
			public long noticeTime;
			public long viewTime;
			public bool lastState;

			public NoticeInfo()
            {
				noticeTime = 0;
				viewTime = 0;
				lastState = false;
            }
        }

		public const string EVOL_NOTICE = "EvolNotice";
		public const string UPGRADE_NOTICE = "UpgradeNotice";
		public const string UPGRADESKILL_NOTICE = "UpgradeSkillNotice";
		public const string UNLOCK_NOTICE = "UnlockNotice";
		public const string SLOT4_NOTICE = "Slot4Notice";
		public const string SLOT5_NOTICE = "Slot5Notice";

		/// <summary>
		/// Must be assigned before any notice method runs, since every one of them reads it.
		/// </summary>
		public IDictionary<string, NoticeInfo> mHeroNotice;

		public bool HasNewNotice(string eventName)
        {
            if (mHeroNotice.ContainsKey(eventName))
            {
				// An event with no entry never counts as new.
				return mHeroNotice[eventName].noticeTime > mHeroNotice[eventName].viewTime;
			}
			return false;
		}

		/// <summary>
		/// Marks the notice as seen by matching viewTime to noticeTime; with updateLastState it
		/// also lowers the raised flag and tells listeners.
		/// </summary>
		public void ViewNotice(string eventName, bool updateLastState = false)
        {
            if (mHeroNotice.ContainsKey(eventName))
            {
				mHeroNotice[eventName].viewTime = mHeroNotice[eventName].noticeTime;
				if (updateLastState)
                {
					mHeroNotice[eventName].lastState = false;
					if (OnNoticeUpdated != null)
                    {
						OnNoticeUpdated();
					}
				}
			}
			HeroesManager.instance.UpdateNewNotify();
		}

		public void NewNotice(string eventName)
        {
            if (!mHeroNotice.ContainsKey(eventName))
            {
				mHeroNotice[eventName] = new NoticeInfo();
			}
			// Stamping with the current ticks makes the notice newer than any earlier viewTime, so
			// it shows as unseen again.
			mHeroNotice[eventName].noticeTime = (System.DateTime.Now.Ticks);
			mHeroNotice[eventName].lastState = true;

			if (OnNoticeUpdated != null)
            {
				OnNoticeUpdated();
			}
			HeroesManager.instance.UpdateNewNotify();
		}

        public bool LastNoticeState(string eventName)
        {
            if (mHeroNotice.ContainsKey(eventName))
            {
				return mHeroNotice[eventName].lastState;
            }
			return false;
        }

        #endregion
        /// <summary>
        /// Handler form of ViewNotice: the event name is taken from args[1], and the UI refreshes
        /// only if that notice was unseen.
        /// </summary>
        public void ViewNotice(params object[] args)
		{
			bool updateUI = HasNewNotice((string)args[1]);
			ViewNotice((string)args[1], false);
            if (updateUI)
            {
				UpdateUIHeroInfo();
			}
		}

        public Sprite GetHeroAvatar()
        {
			// Loads the avatar on each call, using file numbers that start at 1 for evolution 0.
			return ResourceManager.Load<Sprite>(mCharacterInfo.HeroAvatarPath + (mCharacterStat.EvolutionLevel + 1) + ".png");
		}

		public Sprite GetHeroAvatarCircle()
		{
			return ResourceManager.Load<Sprite>(mCharacterInfo.HeroAvatarPath + (mCharacterStat.EvolutionLevel + 1) + "_Circle.png");
		}

		public int GetMaxEvolLevel()
        {
			return sMaxEvolutionLevel;
        }

		public bool IsMaxEvol()
        {
			return mCharacterStat.EvolutionLevel >= sMaxEvolutionLevel;
		}

		/// <summary>
		/// The one second delay lets the tutorial finish before the daily reward popup is opened,
		/// and the popup opens only if a reward is waiting.
		/// </summary>
		private IEnumerator CRTryToOpenDailyReward()
        {
			yield return new WaitForSeconds(1f);
			if (DailyRewardManager.instance.HaveRewardToClaim())
            {
				SingletonMono<PopUpManager>.instance.PushPopup("PopupDailyReward", null);
			}
		}
	}
}
