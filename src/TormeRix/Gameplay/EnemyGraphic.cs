/*
 * Adds hit, death and melee-leap handling to the character graphic for enemies. OnDead takes one
 * of three paths. Non-boss enemies with a death animation play it and fade EnemyLogic's died
 * color. Bosses get a BossDieFX component. Any other enemy is paused and finishes at once. In the
 * first two paths, EnemyLogic.OnDoneAnimationDead is reached later, from the death animation's
 * completion or from BossDieFX.
 */
namespace TormeRix.Gameplay
{
    using DG.Tweening;
    using System.Collections;
    using UnityEngine;

    public class EnemyGraphic : CharacterGraphic
    {
        [Spine.Unity.SpineEvent]
        public string mMeleePrepareAttackEvent;

        [Spine.Unity.SpineAnimation]
        public string DeadAniName;

        [Spine.Unity.SpineAnimation]
        public string HitAniName;

        public override void OnHit()
        {
            base.OnHit();
            if (!string.IsNullOrEmpty(HitAniName))
            {
                mSkeletonAnimation.AnimationState.SetAnimation(0, HitAniName, false);
            }
        }

        public override void OnDead()
        {
            base.OnDead();
            // Boss status overrides DeadAniName, so a boss never plays the death animation here.
            if (!string.IsNullOrEmpty(DeadAniName) && !mCharacterInfo.Boss)
            {
                mSkeletonAnimation.AnimationState.SetAnimation(0, DeadAniName, false);
                (mCharacterLogic as EnemyLogic).mOnDieFX = true;
                (mCharacterLogic as EnemyLogic).mDiedColor = Color.white;
                // Sets the died color to white and flags the death effect; the coroutine then
                // fades that color.
                StartCoroutine(CREnemyDieFX());
            }
            else if (mCharacterInfo.Boss)
            {
                (mCharacterLogic as EnemyLogic).mOnDieFX = true;
                // BossDieFX takes over from here and calls OnDoneAnimationDead when its sequence
                // ends.
                gameObject.AddComponent<BossDieFX>();
            }
            else
            {
                Pause();
                (mCharacterLogic as EnemyLogic).OnDoneAnimationDead();
            }
        }

        IEnumerator CREnemyDieFX()
        {
            yield return new WaitForSeconds(0.5f);
            // The died color goes from white to transparent black over 1 s, starting 0.5 s after
            // death.
            DOTween.To(
                () => (mCharacterLogic as EnemyLogic).mDiedColor,
                x => (mCharacterLogic as EnemyLogic).mDiedColor = x,
                new Color(0, 0, 0, 0), 1f);
        }

        /// <summary>
        /// Entry point for BossDieFX to finish a boss death.
        /// </summary>
        public void OnDoneAnimationDead()
        {
            (mCharacterLogic as EnemyLogic).OnDoneAnimationDead();
        }

        protected override void OnAnimationEvent(Spine.TrackEntry entry, Spine.Event e)
        {
            base.OnAnimationEvent(entry, e);

            if (!string.IsNullOrEmpty(mMeleePrepareAttackEvent) && e.Data.Name == mMeleePrepareAttackEvent && mCharacterLogic.AttackTarget != null)
            {
                // An attack whose target died mid-animation has no one to leap at.
                // The tween moves to pos, half the target's collider width right of the target at
                // this enemy's own depth, and back to mStandPos, taking 0.1 seconds each way.
                Vector3 pos = mCharacterLogic.AttackTarget.transform.position;
                pos.x += mCharacterLogic.AttackTarget.mBoxCollider.size.x / 2;
                pos.z = mCharacterLogic.mStandPos.z;

                Sequence mySequence = DOTween.Sequence();
                mySequence.Append(transform.DOMove(pos, 0.1f)).Append(transform.DOMove(mCharacterLogic.mStandPos, 0.1f));

            }
        }

        protected override void OnAnimationComplete(Spine.TrackEntry entry)
        {
            base.OnAnimationComplete(entry);

            // The base handler runs first, then the finish is scheduled only when the completed
            // entry is the death animation.
            if (entry.Animation.Name == DeadAniName)
            {
                StartCoroutine(CRDoneAnimationDead());
            }
        }

        IEnumerator CRDoneAnimationDead()
        {
            Pause();
            // Yields once after pausing, so the report to EnemyLogic comes later, outside this
            // animation callback.
            yield return new WaitForSeconds(0f);

            (mCharacterLogic as EnemyLogic).OnDoneAnimationDead();
        }

        public GameObject GetDieFXPrefab()
        {
            return (mCharacterLogic as EnemyLogic).DieFXPrefab;
        }
    }
}
