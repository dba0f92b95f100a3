/*
 * Flies a projectile from its spawn point to a target position along a DOTween path, then applies
 * a Damage after DelayTime. One of the Init overloads must run before Unity calls Start, because
 * Start reads mTargetPos to build the path. Targets come from the list set by Init or, when that
 * list is null, from every hero and enemy on the sides flagged in mTargetSide. The damage
 * coroutine destroys the object, unless there is a hit animation, in which case the animation's
 * Complete handler does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;

namespace TormeRix.Gameplay
{
	public class Bullet : MonoBehaviour
	{
		private List<CharacterLogic> mTargets;
		/// <summary>
		/// Flight time in seconds, used for both the straight and the arced path.
		/// </summary>
		private float mDuration = 0.2f;
		protected Vector3 mTargetPos;
        private Damage mDamage;
        private Skill.eTargetSide mTargetSide;

        public SkeletonAnimation mSkeletonAnimation;
        public bool mIsStraightTrajectory;
        public bool mIsArrow;
        public GameObject[] mDisableOnHitObjects;
        public float DelayTime;   

        public void Init(Damage _dmg, CharacterLogic _target)
		{
			mDamage = _dmg;
			mTargets = new List<CharacterLogic>();
			mTargets.Add(_target);
			if (mTargets != null && mTargets.Count > 0)
			{
				mTargetPos = mTargets[0].transform.position;
			}
		}

		public void Init(Damage _dmg, List<CharacterLogic> _targets)
		{
			mDamage = _dmg;
			// The caller's list itself is kept, so it is what gets damaged after the delay. A null
			// list sends damage to the side-based branch with mTargetSide at its default of zero,
			// which selects nobody. An empty list damages nobody and leaves mTargetPos at the zero
			// vector.
			mTargets = _targets;
			if (mTargets != null && mTargets.Count > 0)
			{
				mTargetPos = mTargets[0].transform.position;
			}
		}

        /// <summary>
        /// Leaves mTargets null, which is what makes CRApplyDamage pick its targets by side.
        /// </summary>
        public void Init(Damage _dmg, Vector3 _targetPos, Skill.eTargetSide _targetSide)
        {
            mDamage = _dmg;
            mTargetPos = _targetPos;
            mTargetSide = _targetSide;
        }

        void Start()
        {
            var startPos = transform.position;
            // The endpoint is raised 1 to 2 units above the target and shifted -0.1 in z.
            var endPos = mTargetPos + new Vector3(0, Random.Range(1f, 2f), -0.1f);
            if (mIsStraightTrajectory)
            {
                var path = new Vector3[] { startPos, endPos };
				
                transform.DOPath(path, mDuration).OnComplete(DealDamage);
            }
            else
            {
                // The arc's control point sits 2.5 to 3.5 units above the midpoint and is shifted
                // -0.5 to 1 in x; the CatmullRom path passes through it.
                var middleCtrl = (startPos + endPos) / 2 + new Vector3(Random.Range(-0.5f, 1f), Random.Range(2.5f, 3.5f), 0);
                var path = new Vector3[] { startPos, middleCtrl, endPos };
				transform.DOPath(path, mDuration, PathType.CatmullRom).OnComplete(DealDamage);
			}

            if (mIsArrow)
            {
                // Flattening z changes only this local copy used for the angle; the path arrays
                // already hold their own copies of endPos.
                endPos.z = startPos.z;
                float _cosAngle = Vector3.Dot(endPos - startPos, new Vector3(1, 0, 0)) / Vector3.Distance(endPos, startPos);

                int _angle_z_modifier = 1;
                // Acos only gives 0 to 180 degrees, so the sign comes from whether the target is
                // lower. Example: start (0,0) and end (1,-1) give a cosine of about 0.707, which
                // is 45 degrees, so the rotation is -45.
                if (startPos.y > endPos.y)
                {
                    _angle_z_modifier = -1;
                }
                this.transform.Rotate(new Vector3(0, 0, _angle_z_modifier * Mathf.Acos(_cosAngle) * Mathf.Rad2Deg));
            }
        }

        protected void DealDamage()
        {
            StartCoroutine(CRApplyDamage(DelayTime));

            foreach (GameObject iObject in mDisableOnHitObjects)
            {
                iObject.SetActive(false);
            }

            if (mSkeletonAnimation != null)
            {
                mSkeletonAnimation.gameObject.SetActive(true);
                mSkeletonAnimation.timeScale = 1;
                // With a hit animation, the object lives until the animation finishes and then for
                // DelayTime more, so a delay longer than the animation still applies the damage; the
                // damage coroutine leaves destruction to this handler.
                mSkeletonAnimation.state.Complete += track_entry =>
                {
                    Destroy(this.gameObject, DelayTime);
                };
            }
        }

		IEnumerator CRApplyDamage(float delay)
		{
			yield return new WaitForSeconds(delay);
			if (mTargets != null)
            {
                foreach (var iTarget in mTargets)
                {
                    if (iTarget != null)
                    {
                        iTarget.ApplyDamage(mDamage);
                    }
                }
			}
			else
			{
				List<CharacterLogic> _targets = new List<CharacterLogic>();
				// make target list based on target side.
				if ((mTargetSide & Skill.eTargetSide.ETS_FRIEND) != 0)
				{
					foreach (var pair in TormeRix.Manager.HeroesManager.instance.Heroes)
					{
						HeroLogic _hero = pair.Value;
						_targets.Add(_hero);
					}
				}

				if ((mTargetSide & Skill.eTargetSide.ETS_ENEMY) != 0)
				{
					foreach (var _enemy in TormeRix.Manager.WavesManager.instance.mEnemies)
					{
						_targets.Add(_enemy);
					}
				}

				foreach (CharacterLogic _target in _targets)
				{
					_target.ApplyDamage(mDamage);
				}
			}
            if (mSkeletonAnimation == null)
            {
                Destroy(this.gameObject);
            }
		}
	} // end of class
} // end namespace
