/*
 * Runs a bonus fairy that moves along the FairyPaths points over 20 seconds and grants a random
 * reward when tapped. Update turns taps into a 2D raycast hit test and flips the fairy to face its
 * horizontal motion. The first tap kills the path tween, sends the fairy to the last path point
 * and drops a treasure. CRRemoveTreasure then waits for the treasure to get low enough, rolls
 * gold, gems or a speed buff, and destroys both objects. An untouched fairy destroys itself when
 * its path ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using RalraLia;
using TormeRix.Manager;
using TormeRix.UI;
using TormeRix.Ads;

namespace TormeRix.Gameplay
{
    public class FairyController : MonoBehaviour
    {
        public Vector3[] FairyPaths;
        bool bHaveTouched = false;
        Vector3 TargetPos;

        public GameObject TreasurePrefab;
        GameObject Treasure;

        string mRewardText = "";
        string mRewardName = "";

        Sprite mRewardIcon = null;
        Vector3 mLastPos;
        
        public static event RalraLia.CustomDelegate.void_ObjectArray OnFairyEvent;

        /// <summary>
        /// This field is static, so every fairy shares it. The setter only raises it: setting 20
        /// and then 10 leaves 20.
        /// </summary>
        static int ChapterFairyBonusValue = 0;
        public static int ChapterFairyBonus
        {
            set
            {
                if (value > ChapterFairyBonusValue)
                    ChapterFairyBonusValue = value;
            }
        }

        void Start()
        {
            transform.position = FairyPaths[0];
            TargetPos = FairyPaths[FairyPaths.Length - 1];

            // The final argument is DOTween's path resolution.
            transform.DOPath(FairyPaths, 20f, PathType.CatmullRom, PathMode.Full3D, 10)
                    .SetEase(Ease.Linear)
                    .OnComplete(OnFairyDone);

            if (!SingletonMono<TutorialManager>.instance.IsCompleteTutorial(6) && !SingletonMono<CutSceneManager>.instance.OnCutScene)
            {
                SingletonMono<TutorialManager>.instance.TriggerTutorial(6);
            }

            mLastPos = transform.position;
        }

        void OnFairyDone()
        {
            Destroy(this.gameObject);
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Outside a tutorial, taps over UI are ignored; during a tutorial they still reach
                // the raycast.
                if (!SingletonMono<TutorialManager>.instance.OnTutorial && EventSystem.current.IsPointerOverGameObject())
                    return;

                Vector3 worldPos = (Camera.main.ScreenToWorldPoint(Input.mousePosition));
                RaycastHit2D hit = Physics2D.Raycast(worldPos, Camera.main.transform.forward);

                if (hit != null && hit.collider != null && hit.collider.gameObject == this.gameObject)
                {
                    OnTouchFairy();
                }
            }
            
            var deltaPos = transform.position - mLastPos;
            // Positive x motion since last frame keeps the default facing; anything else,
            // including standing still, turns the fairy 180 degrees around Y.
            if (deltaPos.x > 0)
            {
                transform.rotation = Quaternion.identity;
            }
            else
            {
                transform.rotation = Quaternion.Euler(0,-180,0);
            }

            mLastPos = transform.position;
        }

        void OnTouchFairy()
        {
            // The tutorial button is removed on every tap, before the repeat check, and only the
            // first tap goes further.
            if (GetComponent<TutorialButton>() != null)
                Destroy(GetComponent<TutorialButton>());

            if (bHaveTouched)
                return;

            Singleton<AchievementManager>.instance.AchievementAdd(6, 1);

            bHaveTouched = true;
            // Killing the path tween also drops its OnFairyDone callback, so from here
            // CRRemoveTreasure destroys the fairy.
            DOTween.Kill(this.transform);
            transform.DOMove(TargetPos, 0.5f);

            Treasure = GameObject.Instantiate(TreasurePrefab);
            Vector3 pos = this.GetComponent<Collider2D>().bounds.center;
            pos.z = this.transform.position.z;
            Treasure.transform.position = pos;
            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.FAIRY.ToString());

            StartCoroutine(CRRemoveTreasure());
        }
        
        IEnumerator CRRemoveTreasure()
        {
            // The check polls every half second, so the reward can lag up to 0.5 s after the
            // treasure reaches y -1.5 or below.
            while (Treasure.transform.position.y > -1.5f)
            {
                yield return new WaitForSeconds(0.5f);
            }

            bool AdsPopup = false;
            int percent = UnityEngine.Random.Range(0, 100);
            object skillData = null;
            // This is a percent multiplier, for example 100 + 20 booster + 10 chapter = 130. It is
            // applied only when above 100.
            int booster_bonus = 100 + BoosterUpgradeTemplate.GetBoosterFairyBonus(SingletonMono<GameDataManager>.instance.GetBoosterFairyLevel()) + ChapterFairyBonusValue;

            // percent runs from 0 to 99. Below 35 gives gold at rate 50, 35–59 gives rate 80 and
            // 60–77 gives rate 120. 78–79 gives gems and 80–99 gives the speed buff.
            if (percent < 78)
            {
                mRewardName = "Bag of Golds";
                mRewardIcon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/coin_drop.png");
                Vector3 pos = Treasure.transform.position;
                pos.z = -1.0f;//move a bit for viewer
                int rate = 120;

                if (percent < 35)
                    rate = 50;
                else if (percent < 60)
                    rate = 80;

                BigInteger gold = Singleton<StagesManager>.instance.EnemyGold * (BigInteger)rate + (BigInteger)Singleton<StagesManager>.instance.mDifficultLevel;
                if (SingletonMono<GameDataManager>.instance.IsDoubleGoldBuff())
                {
                    // The cast keeps the float multiplier's fraction, so a 2.5x bonus gives 2.5x.
                    gold *= (BigInteger)(2f + (BoosterUpgradeTemplate.GetBoosterGoldBonus(SingletonMono<GameDataManager>.instance.GetBoosterGoldLevel()) / 100f));
                }
                if (booster_bonus > 100)
                    gold *= (BigInteger)(booster_bonus / 100f);

                // Half the time, if a video is ready, a popup offers the gold or triple gold
                // instead of drops, and OnFairyEvent is skipped below.
                if (UnityEngine.Random.Range(0, 100) < 50 && SingletonMono<AdsManager>.instance.IsVideoAvaiable())
                {
                    AdsPopup = true; 
                    BigInteger triple_gold = gold * (BigInteger)3;
                    mRewardText ="+"+gold.ToDisplayString();
                    PopupEnhanceRewardAds.Show("Fairy Blessings", "Watch the video to get a x3 reward!",mRewardName, mRewardIcon, mRewardText, gold, triple_gold, TrackType.FAIRY_GOLD.ToString(), TrackType.FAIRY_GOLD.ToString());
                }
                else
                {
                    mRewardText = "  A Fairy gave you " + gold.ToDisplayString() + " Golds!  ";
                    // The gold is split into ten drops of a tenth plus one each: 1000 gold spawns
                    // ten drops of 101, 1010 in all. The message still shows 1000.
                    gold = gold / (BigInteger)10 + (BigInteger)1;

                    for (int i = 0; i < 10; i++)
                    {
                        Singleton<WavesManager>.instance.SpawnReward("Assets/Resources_Asset/Common/Image/Item/coin_drop.png", gold, pos, false); // Create gold
                    }
                }
            }
            else if (percent < 80)
            {
                Vector3 pos = Treasure.transform.position;
                pos.z = -1.0f;//move a bit for viewer
                // The integer Random.Range excludes its top value, so this gives 1 to 5 gems
                // before the bonus.
                BigInteger gem = (BigInteger)UnityEngine.Random.Range(1, 6);
                if (booster_bonus > 100)
                    gem *= (BigInteger)(booster_bonus / 100f);
                mRewardText = "  A Fairy gave you " + gem.ToDisplayString() + " Gems!  ";
                mRewardIcon = ResourceManager.Load<Sprite>("Assets/Resources_Asset/Common/Image/Item/diamon.png");
                Singleton<WavesManager>.instance.SpawnReward("Assets/Resources_Asset/Common/Image/Item/diamon.png", gem, pos, false);
            }

            else
            {
                SkillEffectStat effect = new SkillEffectStat();
                effect.ClassName = "SpeedBuffAll";
                // The buff value is 50, 100, 150 or 200 and lasts 30 s. With a bonus of 130, a
                // value of 200 becomes 200 * 130 / 100 = 260. The buff is applied at once to the
                // leader hero.
                effect.Damage = 50 * UnityEngine.Random.Range(1, 5);
                effect.Duration = 30.0f;
                if(booster_bonus > 100)
                {
                    effect.Damage *= booster_bonus;
                    effect.Damage /= 100;
                }
                SkillStat data = new SkillStat();
                data.SkillEffects = new List<SkillEffectStat>();
                data.SkillEffects.Add(effect);

                PassiveSkill skill = new PassiveSkill();
                skill.Init(data, Singleton<HeroesManager>.instance.GetLeaderHero(), false);
                skill.ActiveSkill();
                skillData = skill;
                mRewardText = "+" + effect.Damage + "% SPD in ";
                mRewardIcon = null;
            }

            // The payload is the icon, the text and the skill. The icon is null and the skill is
            // set only for the speed buff.
            if(!AdsPopup &&OnFairyEvent != null)
                OnFairyEvent(new object[] { mRewardIcon , mRewardText , skillData });

            Destroy(Treasure);
            Destroy(this.gameObject);
        }
    }
}
