/*
 * Plays one Spine trail animation, picked by the attack count, and destroys its GameObject when
 * that animation completes.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace TormeRix.Gameplay
{
    public class AttackTrail : MonoBehaviour
    {
        public int AttackCounter { set { mAttackCounter = value; } }

        /// <summary>
        /// A value of -1 means unset, and Start then plays nothing; counts at or past the array
        /// length are skipped the same way. The value must be set before Start runs.
        /// </summary>
        int mAttackCounter = -1;

        [SpineAnimation]
        public string[] mTrailAniName;

        // Use this for initialization
        void Start()
        {
            SkeletonAnimation animation = GetComponent<SkeletonAnimation>();
            if (animation == null || mAttackCounter == -1)
                return;

            if (mAttackCounter >= mTrailAniName.Length)
                return;

            animation.state.SetAnimation(0, mTrailAniName[mAttackCounter], false);
            animation.state.Complete += delegate (TrackEntry trail_entry)
            {
                Destroy(this.gameObject);
            };
        }
    }
}
