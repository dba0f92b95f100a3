/*
 * Drives one hero slot in the battle HUD. Awake hooks the hero button and gold updates and stores
 * the slot under HeroId in BattleHUD.HeroButtons. RegisterEvent, reached for each active slot
 * through RegisterHeroHUDEvent, binds the HeroLogic and its update event; Update and
 * OnCurrencyUpdated do nothing until it has set mHero. OnHeroUpdate redraws the avatar, lock,
 * death, cooldown and level state. Update polls the death and cooldown timers each frame, and
 * during boss waves it also checks the element matchup. The slot is in either upgrade mode or
 * set-leader mode, held in isShowUpgradeButton and switched by ShowUpgradeButton and
 * ShowSetLeadereButton.
 */
using System;
using RalraLia;
using DG.Tweening;
using TormeRix.Gameplay;
using TormeRix.Manager;
using TormeRix.TL;
using TormeRix.UI;
using UnityEngine;
using UnityEngine.UI;


namespace TormeRix.UI
{
    public class BattleHUD_Hero : MonoBehaviour
    {
        /// <summary>
        /// Used as the key into BattleHUD.HeroButtons in Awake and to fetch the hero in
        /// RegisterEvent, so it has to be set before Awake runs.
        /// </summary>
        public int HeroId;
        //ui fields
        public Image HeroBackground;
        public Image HeroAvatar;
        public GameObject LeaderImage;
        public GameObject DeadImage;
        public GameObject LockImage;
        public Material GreyMaterial;
        public Button HeroBtn;
        public Image CooldownImage;
        public Text CooldownText;
        public GameObject LockObj;
        public Text LockText;

        public Button UpgradeButton;
        public Image UpgradeImage;
        public Text UpgradePrice;
        public GameObject UpgradeNotice;

        public Button SetLeaderButton;

        public GameObject TapBonusObj;
        public Image TapBonusImage;
        public Image TapBonusEffect;
        public PooledObject LevelUpTemplate;
        public GameObject LevelObj;
        public Text LevelNum;

        public Image ElementIcon;
        public Image ElementFX;
        public GameObject UpArrowGroup;
        public GameObject DownArrowGroup;
        public Image[] UpArrows;
        public Image[] DownArrows;

        //logic field
        protected HeroLogic mHero;
        /// <summary>
        /// True while TriggerScaleEffect's grow-and-shrink tween runs; it blocks a second start
        /// until the shrink completes.
        /// </summary>
        private bool mIsInScale;
        /// <summary>
        /// Picks upgrade mode (true) or set-leader mode (false) for the button redraw in
        /// OnHeroUpdate; it starts in upgrade mode.
        /// </summary>
        private bool isShowUpgradeButton = true;

        void Awake()
        {
            if (HeroBtn != null)
            {
                HeroBtn.onClick.AddListener(() => { OnHeroButtonPressed(); });
            }
            //reset last level bonus fx
            if (TapBonusEffect != null)
            {
                var effectColor = TapBonusEffect.color;
                effectColor.a = 0f;
                TapBonusEffect.color = effectColor;
            }
            // OnCurrencyUpdated returns at once while mHero is null, so gold events that arrive
            // before RegisterEvent change nothing.
            SingletonMono<GameDataManager>.instance.OnGoldUpdated += OnCurrencyUpdated;
            BattleHUD.HeroButtons[this.HeroId] = this;
            SetLeaderButton.gameObject.SetActive(false);
        }

        void Update()
        {
            if (mHero == null)
                return;
            // Death takes precedence over cooldown. The red text shows the revive countdown
            // rounded up, so 0.2 s left still reads 1.
            if (mHero.IsDead())
            {
                CooldownText.color = Color.red;
                CooldownText.text = string.Format("{0:0}", Mathf.Ceil(mHero.GetDeadRemainTime()));
            }
            else if (mHero.GetActiveSkillRemainCooldownTime() > 0)
            {
                CooldownText.color = Color.white;
                CooldownText.text = string.Format("{0:0}", Mathf.Ceil(mHero.GetActiveSkillRemainCooldownTime()));
                // The fill falls from 1 toward 0 as the cooldown runs out; for example, 3 s left
                // of a 12 s cooldown gives 0.25.
                CooldownImage.fillAmount = mHero.GetActiveSkillRemainCooldownTime() /
                                           mHero.GetActiveSkillFullCooldownTime();
            }
            else if (!HeroBtn.interactable)
            {
                // Reached once both timers are over but the button is still disabled, which is the
                // first frame after death or cooldown ends. OnHeroUpdate re-enables the button, so
                // this branch does not repeat every frame.
                OnHeroUpdate();
                OnCurrencyUpdated();
            }
            //boss or not
            if (Singleton<StagesManager>.instance.IsBossWave())
            {
                //calculate ele multi
                EnemyLogic targetEnemy = Singleton<WavesManager>.instance.mEnemies.Count > 0
                    ? Singleton<WavesManager>.instance.mEnemies[0]
                    : null;
                // With no enemies in the wave, the target counts as having no element.
                eCharacterElement targetElement = eCharacterElement.ECE_NONE;
                eCharacterElement attackElement = mHero.CharacterInfo.CharacterElement;
                if (targetEnemy != null)
                    targetElement = targetEnemy.CharacterInfo.CharacterElement;
                // The attack power minus 1 is the bonus. A power of 1.5 gives 0.5 and shows the up
                // arrows, 0.8 gives -0.2 and shows the down arrows, and exactly 1 hides the
                // indicator.
                float multi = CharacterLogic.GetElementAttackPower(attackElement, targetElement) - 1;
                if (multi == 0)
                {
                    ElementFX.gameObject.SetActive(false);
                    UpArrowGroup.SetActive(false);
                    DownArrowGroup.SetActive(false);
                }
                else if (multi > 0) //bad------arrow from left to right-----good
                {
                    ElementFX.gameObject.SetActive(true);
                    UpArrowGroup.SetActive(true);
                    DownArrowGroup.SetActive(false);
                }
                else
                {
                    ElementFX.gameObject.SetActive(true);
                    UpArrowGroup.SetActive(false);
                    DownArrowGroup.SetActive(true);
                }
            }
            else
            {
                // Outside boss waves the element indicator is always hidden.
                ElementFX.gameObject.SetActive(false);
                UpArrowGroup.SetActive(false);
                DownArrowGroup.SetActive(false);
            }
        }


        /// <summary>
        /// Static, so it counts level-up texts in flight across all hero slots together;
        /// SpawnLevelUpText allows at most five at a time.
        /// </summary>
        private static int sLevelUpTextEffectCount;

        private static readonly Color[] sElementColors = new Color[]
        {
            new Color(1, 1, 1), //" ECE_NONE					= 0;  //无属性 "           #FFFFFF
            new Color(1, 0, 0), //" ECE_FIRE					= 1;  //火属性  "           #FF0000
            new Color(0, 0.5f, 1), //" ECE_WATER							= 2;  //水属性  "           #0080FF
            new Color(0.64f, 0.1647059f, 0.1647059f), //" ECE_DIRT							= 3;  //土属性  "           #A52A2A
            new Color(0, 1, 0),//" ECE_WIND							= 4;  //风属性  "           #00FF00
            new Color(1, 1, 0),//" ECE_METAL							= 5;  //金属性  "           #FFFF00
            new Color(1, 0, 1),//" ECE_WOOD							= 6;  //木属性  "           #FF00FF
        };

        //系统初始化加载的时候调这个静态方法就行了
        public static void RegisterHeroHUDEvent()
        {
            BattleHUD_Hero[] huds = GameObject.FindObjectsOfType<BattleHUD_Hero>();
            for (int i = 0; i < huds.Length; i++)
            {
                // Slots whose own GameObject is inactive are skipped and keep a null mHero, so
                // their Update and currency handler stay idle.
                if (!huds[i].gameObject.activeSelf)
                    continue;
                huds[i].RegisterEvent();
            }
        }

        public void RegisterEvent()
        {
            mHero = Singleton<HeroesManager>.instance.GetCreatedHero(HeroId);
            mHero.OnHeroUpdate += OnHeroUpdate;
            mHero.ForceOnHeroUpdate();
            // A positive UnlockPrice is read as a stage number. Zero or less means the hero is
            // collected, so the text names the hero instead; ShowUpgradeButton,
            // ShowSetLeadereButton and the buy popup use the same split.
            if (mHero.CharacterInfo.UnlockPrice > 0)
            {
                LockText.text = "UNLOCK AT STAGE " + mHero.CharacterInfo.UnlockPrice;
            }
            else
            {
                LockText.text = string.Format("Collect {0} to unlock", mHero.CharacterInfo.Name);
            }

            if (mHero.CharacterInfo.CharacterElement != eCharacterElement.ECE_NONE)
            {
                // The sprite file is named by the element's integer enum value. ElementFX reuses
                // the same sprite for the boss-wave matchup indicator.
                ElementIcon.sprite = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Elements/" +
                                                                  (int) mHero.CharacterInfo.CharacterElement + ".png");
                ElementIcon.gameObject.SetActive(true);
                ElementFX.sprite = ElementIcon.sprite;
                ElementFX.gameObject.SetActive(false);
                UpArrowGroup.SetActive(false);
                DownArrowGroup.SetActive(false);
                for (int i = 0; i < UpArrows.Length; i++)
                {
                    // Alpha rises with the index: 0.5 for the first arrow and 0.9 for the second.
                    UpArrows[i].color = new Color(0.1f, 1f, 0.1f, 0.5f + i * 0.4f);
                }

                for (int i = 0; i < DownArrows.Length; i++)
                {
                    DownArrows[i].color = new Color(1f, 0.1f, 0.1f, 0.5f + i * 0.4f);
                }
            }
            else
            {
                ElementIcon.gameObject.SetActive(false);
            }

            // Listeners are added, not replaced, so each further call of RegisterEvent adds one
            // more handler per click.
            UpgradeButton.onClick.AddListener(() =>
            {
                // SpawnLevelUpText runs before LevelUp so that it reads the pre-upgrade level and
                // bonus.
                SpawnLevelUpText();
                mHero.LevelUp();

                var skillList = this.mHero.CharacterInfo.EvolutionLevelInfos[0].PassiveSkills;
                // Index 0 of the first evolution level's passive skills is skipped. Each later
                // skill whose LevelUnlock equals the new level adds one notify; for example,
                // reaching level 25 notifies once for a skill that unlocks at 25.
                for (int i = 1; i < skillList.Count; i++)
                {
                    if (skillList[i].LevelUnlock == this.mHero.CharacterStat.Level)
                    {
                        SingletonMono<UserNotifyManager>.instance.AddPassiveSkillNotify(mHero);
                    }
                }
            });

            SetLeaderButton.onClick.AddListener(() =>
            {
                // Redrawing in set-leader mode afterwards hides this button for the new leader and
                // shows LEADER on its lock overlay.
                Singleton<HeroesManager>.instance.SetLeaderHero(null, HeroId);
                ShowSetLeadereButton();
            });
        }

        void OnTapBonus()
        {
            // Only the leader's slot shows tap bonus progress.
            if (!mHero.IsLeader())
                return;
            TapBonusImage.fillAmount = mHero.GetTapBonusValue() / mHero.GetTapBonusFullValue();
            // When the value is back at 0, the effect flashes. Alpha jumps to 0 and fades to 1
            // over 0.35 s while the scale grows from 0.01 to 1.3 over 0.4 s; then alpha snaps back
            // to 0 and the slot background pulses.
            if (mHero.GetTapBonusValue() == 0 && TapBonusEffect != null)
            {
                var effectColor = TapBonusEffect.color;
                effectColor.a = 0f;
                TapBonusEffect.color = effectColor;
                TapBonusEffect.DOFade(1f, 0.35f);
                TapBonusEffect.transform.localScale = Vector3.one * 0.01f;
                TapBonusEffect.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f),
                    0.4f).OnComplete(() =>
                {
                    var fadedColor = TapBonusEffect.color;
                    fadedColor.a = 0f;
                    TapBonusEffect.color = fadedColor;
                }); //1/3s
                TriggerScaleEffect();
            }
        }

        void OnHeroUpdate()
        {
            // Locked heroes are drawn like dead ones, with a grey avatar and the dead slot
            // background.
            bool isHeroDead = mHero.IsDead() || !Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroId);
            HeroAvatar.sprite = mHero.GetHeroAvatarCircle();
            HeroAvatar.material = isHeroDead ? GreyMaterial : null;
            DeadImage.SetActive(mHero.IsDead());
            LockImage.SetActive(!Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroId));
            LeaderImage.SetActive(mHero.IsLeader());
            HeroBackground.sprite = isHeroDead
                ? ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Buttons/Char-slot-icon-dead.png")
                : ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Buttons/Char-slot-icon.png");
            // Every redraw forces the slot to be visible.
            gameObject.SetActive(true);
            // The button is usable only when the hero is alive and off cooldown. A locked hero
            // still gets a usable button, which opens the buy popup in OnHeroButtonPressed.
            HeroBtn.interactable = !(mHero.IsDead() || mHero.GetActiveSkillRemainCooldownTime() > 0);
            CooldownImage.gameObject.SetActive(mHero.GetActiveSkillRemainCooldownTime() > 0);
            CooldownText.gameObject.SetActive(!HeroBtn.interactable);
            // In set-leader mode, the lock overlay also covers the current leader, and the
            // set-leader button shows only for unlocked heroes that are not the leader.
            if (isShowUpgradeButton)
            {
                LockObj.SetActive(!Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroId));
                UpgradeButton.gameObject.SetActive(Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroId));
                SetLeaderButton.gameObject.SetActive(false);
            }
            else
            {
                LockObj.SetActive(!Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroId) || mHero.IsLeader());
                SetLeaderButton.gameObject.SetActive(Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroId) && !mHero.IsLeader());
                UpgradeButton.gameObject.SetActive(false);
            }
            
            UpgradePrice.text = mHero.GetLevelUpPrice().ToDisplayString();
            // This redraw always hides the tap bonus object.
            TapBonusObj.SetActive(false);
            LevelObj.SetActive(Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroId));
            LevelNum.text = "Lv " + mHero.CharacterStat.Level;
            // Runs last so that affordability decides the upgrade button's interactable state and
            // grey material after the redraw.
            OnCurrencyUpdated();
        }

        protected void OnHeroButtonPressed()
        {
            if (Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroId))
            {
                // Redrawn right away, so the button reflects the hero's state after PlaySKill
                // without waiting for the hero's own update event.
                mHero.PlaySKill();
                this.OnHeroUpdate();
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.PLAY_SKILL.ToString());
            }
            else
            {
                // Locked heroes open the buy popup instead, filled with the hero's animation, name
                // and unlock condition.
                var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupBuyHero") as PopupBuyHero;
                PopupHeroInfo.UpdateUIHeroAnimation(popup.HeroImage, (HeroGraphic) mHero.mCharacterGraphic);
                popup.HeroName.text = mHero.CharacterInfo.Name;
                if (mHero.CharacterInfo.UnlockPrice > 0)
                {
                    popup.UnlockText.text = "Unlock this hero at Stage " + mHero.CharacterInfo.UnlockPrice;
                }
                else
                {
                    popup.UnlockText.text =
                        string.Format("Collect {0} from open Chest to unlock", mHero.CharacterInfo.Name);
                }

                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.VIEW_LOCK.ToString());
            }
        }
        
        
        void OnCurrencyUpdated()
        {
            if (mHero == null)
                return;
            // Affordable means the gold is at least the level-up price and the hero is alive; for
            // example, 500 gold against a 450 price on a living hero enables the button.
            bool isAffordable = (SingletonMono<GameDataManager>.instance.GetCurrentGold() >=
                                 mHero.GetLevelUpPrice() && !mHero.IsDead());
            // The notice badge appears only while the classic-mode main hero's level is 10 or
            // lower.
            if (isAffordable && SingletonMono<GameDataManager>.instance.GetModeData(GameMode.CLASSIC)[HeroType.Main].Level <= 10)
                UpgradeNotice.SetActive(true);
            else UpgradeNotice.SetActive(false);
            // Grey material marks an upgrade button that cannot be afforded.
            UpgradeImage.material = isAffordable ? null : GreyMaterial;
            UpgradeButton.interactable = isAffordable;
        }


        void SpawnLevelUpText()
        {
            // Once five texts are in flight, it returns with no text, sound or count change.
            if (sLevelUpTextEffectCount >= 5)
                return;

            var duration = 0.45f;

            // The start point is the button position raised by the avatar's world y. The text then
            // travels 1.5 times the avatar-to-button height gap; for example, avatar y 2 and
            // button y 1 move it up by 1.5.
            Vector3 startOffset = new Vector3(0, HeroAvatar.transform.position.y, 0);
            Vector3 travelOffset = new Vector3(0,
                                 (HeroAvatar.transform.position.y - UpgradeButton.transform.position.y) * 1.5f, 0);
            PooledObject levelUpText = ObjectPool.GetPool(LevelUpTemplate).GetObject();
            levelUpText.transform.SetParent(UpgradeButton.transform, false);
            levelUpText.transform.position = UpgradeButton.transform.position + startOffset;
            Vector3 targetPosition = levelUpText.transform.position + travelOffset;
            // The shown level is Level + 1 because the text is built from the stat before LevelUp.
            levelUpText.GetComponent<Text>().text = "LV " + (mHero.CharacterStat.Level + 1) + ": +" +
                                            mHero.GetNextLevelBonusDPSDisplay().ToDisplayString();
            SingletonMono<SoundManager>.instance.PlaySFX("Assets/Resources_Asset/Common/Sound/SFX/Upgrade.mp3");
            sLevelUpTextEffectCount++;
            // The counter drops only in OnComplete, when the text goes back to the pool after 0.45
            // s.
            DOTween.To(() => { return levelUpText.transform.position; }, x => { levelUpText.transform.position = x; }, targetPosition,
                    duration)
                .OnComplete(() =>
                {
                    levelUpText.ReturnToPool();
                    sLevelUpTextEffectCount--;
                });
        }

        public void TriggerScaleEffect()
        {
            // Without this guard, a call during the tween would read the already enlarged scale as
            // the origin, and the background would settle at a larger size.
            if (mIsInScale)
                return;
            mIsInScale = true;
            Vector3 originScale = HeroBackground.gameObject.transform.localScale;
            // Grows to 1.2 times its size over 0.2 s, then shrinks back over 0.3 s before clearing
            // the flag.
            HeroBackground.gameObject.transform
                .DOScale(originScale * 1.2f, 0.2f).OnComplete(() =>
                {
                    HeroBackground.gameObject.transform
                        .DOScale(originScale, 0.3f).OnComplete(() => { mIsInScale = false; });
                });
        }

        public void ShowUpgradeButton ()
        {
            // Stored so that later OnHeroUpdate calls keep upgrade mode.
            isShowUpgradeButton = true;
            LockObj.SetActive(!Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroId));
            if (mHero.CharacterInfo.UnlockPrice > 0)
            {
                LockText.text = "UNLOCK AT STAGE " + mHero.CharacterInfo.UnlockPrice;
            }
            else
            {
                LockText.text = string.Format("Collect {0} to unlock", mHero.CharacterInfo.Name);
            }
            UpgradeButton.gameObject.SetActive(Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroId));
            SetLeaderButton.gameObject.SetActive(false);
        }

        public void ShowSetLeadereButton()
        {
            // Stored so that later OnHeroUpdate calls keep set-leader mode.
            isShowUpgradeButton = false;
            LockObj.SetActive(!Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroId) || mHero.IsLeader());
            if (Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroId))
            {
                // An unlocked hero shows the lock overlay only when it leads, so this text is seen
                // only on the leader's slot.
                LockText.text = "LEADER";
            }
            else if (mHero.CharacterInfo.UnlockPrice > 0)
            {
                LockText.text = "UNLOCK AT STAGE " + mHero.CharacterInfo.UnlockPrice;
            }
            else
            {
                LockText.text = string.Format("Collect {0} to unlock", mHero.CharacterInfo.Name);
            }
            SetLeaderButton.gameObject.SetActive(Singleton<HeroesManager>.instance.IsHeroUnlocked(HeroId) && !mHero.IsLeader());
            UpgradeButton.gameObject.SetActive(false);
        }
    }
}
