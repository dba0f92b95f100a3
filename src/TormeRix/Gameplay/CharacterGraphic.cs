/*
 * Drives a character's Spine skeleton and ties its animation callbacks to CharacterLogic on the
 * parent object. Init must run first: it caches the skeleton, the parent logic and its info, and
 * loads an attack trail prefab for the current evolution level. Start then subscribes to the
 * complete, start and event callbacks, passing only those for the entry on track 0 to virtual
 * handlers that subclasses extend. Normal attacks cycle through mAttackAniName; the attack event
 * notifies the logic and advances the cycle, and skill events go to the current skill.
 */
namespace TormeRix.Gameplay
{
    using DG.Tweening;
    using Spine.Unity;
    using System;
    using UnityEngine;

    public class CharacterGraphic : MonoBehaviour
    {
        protected SkeletonAnimation mSkeletonAnimation;

        protected CharacterLogic mCharacterLogic;
        protected CharacterInfo mCharacterInfo;

        [SpineEvent]
        public string mNormalAttackEvent;
        [SpineEvent]
        public string mTrailEvent;

        [SpineAnimation]
        public string[] mAttackAniName;

        [SpineAnimation]
        public string mIdleAniName;

        [SpineAnimation]
        public string mCritAttackAniName;

        /// <summary>
        /// Index into mAttackAniName of the next normal attack. The modulo in OnAnimationEvent
        /// keeps it in 0..Length-1.
        /// </summary>
        protected int mAttackCounter = 0;

        private AttackTrail mTrailPrefab;

        public SkeletonAnimation SkeletonAnimation { get => mSkeletonAnimation; }
        /// <summary>
        /// Time scale that Unpause restores. It starts at 1, and Pause only replaces it with a
        /// nonzero scale.
        /// </summary>
        float fSaveTimeScale = 1;

        void Start()
        {
            // If Init has not set the skeleton by the time Start runs, no callbacks are
            // subscribed.
            if (mSkeletonAnimation != null)
            {
                mSkeletonAnimation.state.Complete += delegate (Spine.TrackEntry entry)
                {
                    // Callbacks for entries that are no longer current on track 0, such as
                    // replaced ones, are dropped.
                    if (mSkeletonAnimation.AnimationState.GetCurrent(0) != entry) return;
                    OnAnimationComplete(entry);
                };

                mSkeletonAnimation.state.Start += delegate (Spine.TrackEntry entry)
                {
                    if (mSkeletonAnimation.AnimationState.GetCurrent(0) != entry) return;
                    OnAnimationStart(entry);
                };

                mSkeletonAnimation.state.Event += delegate (Spine.TrackEntry entry, Spine.Event e)
                {
                    if (mSkeletonAnimation.AnimationState.GetCurrent(0) != entry) return;
                    OnAnimationEvent(entry, e);
                };
            }
        }

        public virtual void Init()
        {
            mSkeletonAnimation = GetComponent<SkeletonAnimation>();

            mCharacterLogic = transform.parent.GetComponent<CharacterLogic>();
            mCharacterInfo = mCharacterLogic.CharacterInfo;

            if (mCharacterInfo != null && mCharacterInfo.EvolutionLevelInfos != null && mCharacterInfo.EvolutionLevelInfos.Count > 0)
            {
                // Negative evolution levels fall back to index 0. Levels -1 and 0 both read entry
                // 0, and level 2 reads entry 2.
                if (!string.IsNullOrEmpty(mCharacterInfo.EvolutionLevelInfos[mCharacterLogic.CharacterStat.EvolutionLevel > 0 ? mCharacterLogic.CharacterStat.EvolutionLevel : 0].TrailAttackPrefabPath))
                {
                    // Hero trail paths are relative to the hero asset root; other characters'
                    // paths are used as given.
                    if (mCharacterLogic is HeroLogic)
                    {
                        mTrailPrefab = ResourceManager.Load<GameObject>(TormeRix.Config.TapGlobalConfig.AssetHeroPath + mCharacterInfo.EvolutionLevelInfos[mCharacterLogic.CharacterStat.EvolutionLevel > 0 ? mCharacterLogic.CharacterStat.EvolutionLevel : 0].TrailAttackPrefabPath).GetComponent<AttackTrail>();
                    }
                    else
                    {
                        mTrailPrefab = ResourceManager.Load<GameObject>(mCharacterInfo.EvolutionLevelInfos[mCharacterLogic.CharacterStat.EvolutionLevel > 0 ? mCharacterLogic.CharacterStat.EvolutionLevel : 0].TrailAttackPrefabPath).GetComponent<AttackTrail>();
                    }
                }
            }
        }

        public virtual void NormalAttack(bool isCrit = false)
        {
            if (mSkeletonAnimation != null)
            {
                mSkeletonAnimation.state.SetAnimation(0, mAttackAniName[mAttackCounter], false);
            }
            else
            {
                mCharacterLogic.OnDoneNormalAttackAni();
            }
        }

        public void SetTintColor(Color color)
        {
            if (mSkeletonAnimation != null)
            {
                mSkeletonAnimation.Skeleton.SetColor(color);
            }
        }

        protected virtual void OnAnimationComplete(Spine.TrackEntry entry)
        {
            // Any finished non-idle animation returns to looping idle. An active skill ends on
            // whichever track-0 animation completes.
            if (mSkeletonAnimation.AnimationName != mIdleAniName)
            {
                mSkeletonAnimation.state.SetAnimation(0, mIdleAniName, true);
            }

            if (mCharacterLogic.CurrentSkill != null)
            {
                mCharacterLogic.EndSkill();
            }
        }

        protected virtual void OnAnimationStart(Spine.TrackEntry entry)
        {

        }

        protected virtual void OnAnimationEvent(Spine.TrackEntry entry, Spine.Event e)
        {
            // Attack and trail events count only while a normal or crit attack animation is
            // playing.
            if (Array.FindIndex(mAttackAniName, w => w.Equals(mSkeletonAnimation.AnimationName)) >= 0 ||
                (!string.IsNullOrEmpty(mCritAttackAniName) && mSkeletonAnimation.AnimationName.Equals(mCritAttackAniName)))
            {
                if (!string.IsNullOrEmpty(mNormalAttackEvent) && e.Data.Name == mNormalAttackEvent)
                {
                    mCharacterLogic.OnDoneNormalAttackAni();
                    // Advances the cycle after notifying the logic. With three attack animations,
                    // the counter goes 0, 1, 2, 0.
                    mAttackCounter = (++mAttackCounter) % mAttackAniName.Length;
                }
                else if (!string.IsNullOrEmpty(mTrailEvent) && e.Data.Name == mTrailEvent && mTrailPrefab != null)
                {
                    AttackTrail trail = Instantiate(mTrailPrefab);
                    trail.transform.SetParent(transform, false);
                    trail.transform.localPosition = new Vector3(0, 0, -0.1f);
                    trail.transform.localScale = Vector3.one;
                    if (!string.IsNullOrEmpty(mCritAttackAniName) && mSkeletonAnimation.AnimationName.Equals(mCritAttackAniName))
                    {
                        // Crit trails get AttackCounter equal to the number of normal attacks, one
                        // past the last normal index: 3 for three attacks.
                        trail.AttackCounter = mAttackAniName.Length;
                    }
                    else
                    {
                        trail.AttackCounter = mAttackCounter;
                    }
                }
            }

            // Skill events are matched on any animation, independent of the attack check above.
            if (mCharacterLogic.CurrentSkill != null)
            {
                if (e.Data.Name == mCharacterLogic.CurrentSkill.Stat.SkillEvent)
                {
                    mCharacterLogic.EventApplySkill();
                }
                else if (e.Data.Name == mCharacterLogic.CurrentSkill.Stat.TrailEvent)
                {
                    mCharacterLogic.AddEffectPrefab(mCharacterLogic.CurrentSkill.Stat.TrailFXInfo);
                }
            }
        }

        public void PlaySkill(SkillStat _stat)
        {
            if (mSkeletonAnimation != null)
            {
                // Resets the time scale so a skill plays at normal speed even after Pause or a
                // hero's 3x attack speed-up.
                mSkeletonAnimation.timeScale = 1f;
                mSkeletonAnimation.state.SetAnimation(0, _stat.AnimationName, false);
            }
            else
            {
                Debug.LogError("CharacterGraphic::PlaySkill");
            }
        }

        public void PlayAnimation(string _ani)
        {
            if (mSkeletonAnimation != null)
            {
                mSkeletonAnimation.timeScale = 1f;
                mSkeletonAnimation.state.SetAnimation(0, _ani, false);
            }
        }

        void Update()
        {
            if (mCharacterLogic.HPBar != null)
            {
                Vector3 pos = mCharacterLogic.HPBar.transform.localPosition;
                // Keeps the HP bar 0.2 above the top of the current skeleton mesh bounds, with x
                // and z unchanged. A mesh top of 1.8 places the bar at y 2.0.
                if (mSkeletonAnimation != null && mSkeletonAnimation.GetComponent<MeshFilter>().sharedMesh != null)
                {
                    pos.y = mSkeletonAnimation.GetComponent<MeshFilter>().sharedMesh.bounds.max.y + 0.2f;
                }
                mCharacterLogic.HPBar.transform.localPosition = pos;
            }
        }

        public void Pause()
        {
            // Only a nonzero current scale is saved, so calling Pause twice keeps the pre-pause
            // value instead of storing 0.
            fSaveTimeScale = mSkeletonAnimation == null || mSkeletonAnimation.timeScale == 0 ? fSaveTimeScale : mSkeletonAnimation.timeScale;
            if (mSkeletonAnimation != null)
            {
                mSkeletonAnimation.timeScale = 0f;
            }
        }

        public void Unpause()
        {
            if (mSkeletonAnimation != null)
            {
                mSkeletonAnimation.timeScale = fSaveTimeScale;
            }
        }

        public virtual void OnDead()
        {

        }

        public virtual void OnHit()
        {

        }

        public virtual void OnReborn()
        {

        }

        public GameObject GetShadowObj()
        {
            return mCharacterLogic.ShadowObj;
        }
    }
}
