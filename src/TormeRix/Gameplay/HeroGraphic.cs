/*
 * Adds attack flow, a leader aura and death/reborn placement to the character graphic for heroes.
 * An attack requested mid-animation speeds the running animation to 3x instead of restarting it,
 * unless the attack event has already fired; then the next attack cuts in. Melee heroes dash to
 * the target when an attack starts (as leader or during a skill) or on a Move event. They step
 * back to their stand position when an animation completes outside a skill. OnDead hides the hero
 * by pushing it far along z, and OnReborn sets z back to 0.
 */
namespace TormeRix.Gameplay
{
    using DG.Tweening;
    using System;
    using UnityEngine;

    public class HeroGraphic : CharacterGraphic
    {
        /// <summary>
        /// The normal attack event sets this and the start of an attack animation clears it. While
        /// it is set, a new attack restarts at once.
        /// </summary>
        private bool mCanSkipAni = false;
        /// <summary>
        /// Set when an attack request is absorbed into the running animation, so the next
        /// completion keeps the 3x speed.
        /// </summary>
        private bool mContinueAttack = false;

        GameObject LeaderAuras;

        public void SetLeader(bool isLeader)
        {
            if (LeaderAuras != null)
            {
                LeaderAuras.SetActive(isLeader);
            }
        }

        public override void Init()
        {
            base.Init();
            if (!string.IsNullOrEmpty(mCharacterInfo.AuraPath))
            {
                // The aura is parented to this graphic at 0.1 in z and shown only while the hero
                // is leader.
                LeaderAuras = GameObject.Instantiate(ResourceManager.Load<GameObject>(mCharacterInfo.AuraPath));
                LeaderAuras.transform.SetParent(transform, false);
                LeaderAuras.transform.localPosition = new Vector3(0, 0, 0.1f);
            }

            SetLeader((mCharacterLogic as HeroLogic).IsLeader());
        }

        /// <summary>
        /// A queued attack keeps the 3x speed through the next animation as well; otherwise the
        /// speed is reset to normal.
        /// </summary>
        protected override void OnAnimationComplete(Spine.TrackEntry entry)
        {
            if (mContinueAttack)
            {
                mContinueAttack = false;
            }
            else
            {
                mSkeletonAnimation.timeScale = 1f;
            }

            if (!mCharacterInfo.RangeAttack && mCharacterLogic.CurrentSkill == null)
            {
                // Melee heroes tween back to their stand position after each animation unless a
                // skill is running.
                mCharacterLogic.transform.DOMove(mCharacterLogic.mStandPos, 0.1f);
            }
            
            base.OnAnimationComplete(entry);
        }

        public override void NormalAttack(bool isCrit = false)
        {
            // Crits by non-leader heroes that have a crit animation interrupt whatever is playing.
            if (isCrit && !(mCharacterLogic as HeroLogic).IsLeader() && !string.IsNullOrEmpty(mCritAttackAniName))
            {
                mSkeletonAnimation.state.ClearTracks();
                mSkeletonAnimation.state.SetAnimation(0, mCritAttackAniName, false);
                return;
            }

            if (mSkeletonAnimation.AnimationName == mIdleAniName || mCanSkipAni)
            {
                mSkeletonAnimation.state.ClearTracks();
                mSkeletonAnimation.state.SetAnimation(0, mAttackAniName[mAttackCounter], false);
            }
            else if ((mSkeletonAnimation.AnimationName != mIdleAniName) && !mCanSkipAni)
            {
                // The request is absorbed into the running animation, which now plays at triple
                // speed.
                mSkeletonAnimation.timeScale = 3f;
                mContinueAttack = true;
            }
        }

        protected override void OnAnimationStart(Spine.TrackEntry entry)
        {
            base.OnAnimationStart(entry);

            // Only normal attack animations trigger the dash and clear mCanSkipAni.
            if (Array.FindIndex(mAttackAniName, w => w.Equals(mSkeletonAnimation.AnimationName)) >= 0)
            {
                if (!mCharacterInfo.RangeAttack && mCharacterLogic.AttackTarget != null)
                {
                    if ((mCharacterLogic.CharacterStat as HeroStat).IsLeader || mCharacterLogic.CurrentSkill != null)
                    {
                        Vector3 pos = mCharacterLogic.AttackTarget.mStandPos;
                        // Places the hero left of the target. x is the target collider's left edge
                        // minus half this hero's width, y is 0.05 below the target, and z comes
                        // from the target's stand position. A left edge of 4 and a hero width of 1
                        // give x 3.5.
                        pos.x = mCharacterLogic.AttackTarget.mBoxCollider.bounds.min.x - mCharacterLogic.mBoxCollider.bounds.size.x / 2;
                        pos.y = mCharacterLogic.AttackTarget.transform.position.y - 0.05f;

                        mCharacterLogic.transform.DOMove(pos, 0.1f);
                    }
                }
                mCanSkipAni = false;
            }
        }

        protected override void OnAnimationEvent(Spine.TrackEntry entry, Spine.Event e)
        {
            base.OnAnimationEvent(entry, e);

            if (!string.IsNullOrEmpty(mNormalAttackEvent) &&
                e.Data.Name == mNormalAttackEvent)
            {
                mCanSkipAni = true;
            }

            // Move
            if (e.Data.Name == "Move" && mCharacterLogic.AttackTarget != null)
            {
                // Same placement as the dash on attack start, but tweened over 0.15 s.
                Vector3 pos = mCharacterLogic.AttackTarget.mStandPos;
                pos.x = mCharacterLogic.AttackTarget.mBoxCollider.bounds.min.x - mCharacterLogic.mBoxCollider.bounds.size.x / 2;
                pos.y = mCharacterLogic.AttackTarget.transform.position.y - 0.05f;

                mCharacterLogic.transform.DOMove(pos, 0.15f);
            }
        }

        public override void OnDead()
        {
            mSkeletonAnimation.state.SetAnimation(0, mIdleAniName, true);

            // Tweens targeting this transform are killed first, so none of them overwrite the z
            // offset.
            DOTween.Kill(transform, false);
            transform.localPosition = transform.localPosition + new Vector3(0, 0, 10000);
            base.OnDead();
        }

        public override void OnReborn()
        {
            // Only z is reset to 0, which undoes the OnDead offset; x and y keep their values.
            Vector3 pos = transform.localPosition;
            pos.z = 0;
            transform.localPosition = pos;
            base.OnReborn();
        }
    }
}
