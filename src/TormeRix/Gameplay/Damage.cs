/*
 * Carries one hit from attacker to target: base value, type, element, crit flag, percent
 * multipliers, splash amount and optional skill effects. GetValue derives the final number from
 * the base value and the two multipliers. Both multipliers start at 1, so an unmodified Damage
 * returns its base value.
 */
using UnityEngine;
using System.Collections.Generic;
using RalraLia;

namespace TormeRix.Gameplay
{
	/// <summary>
	/// Skill & Attack damage.
	/// </summary>

	public class Damage 
	{

		public enum eDamageType
		{
			EDT_Normal,
			EDT_Heal,

			/// <summary>
			/// Not a damage type: as the last member it equals the number of real types, 2.
			/// </summary>
			EDT_Count,
		}

		protected eDamageType mDamageType;
        protected eCharacterElement mDamageElement;
        protected BigInteger mDamageValue;
        protected bool mIsCrit;
        protected float mDamagePercent = 1f;
        protected float mCritDamPercent = 1f;

        public GameObject mOnHitEffectPrefab;
        protected List<SkillEffectStat> mEffects = null;

        /// <summary>
        /// Element and crit are fixed here and have no setters; SplashDamage starts at 0 and
        /// Effects at null.
        /// </summary>
        public Damage(BigInteger _damage, eDamageType _type, eCharacterElement _element, bool _isCrit = false, bool _isSkillDmg = false)
		{
			mDamageValue = _damage;
			mDamageType = _type;
            mDamageElement = _element;
			mIsCrit = _isCrit;
            IsSkillDamage = _isSkillDmg;
            SplashDamage = 0;
		}

		public eDamageType DamageType
		{
			get
			{
				return mDamageType;
			}

			set
			{
				mDamageType = value;
			}
		}

        public eCharacterElement DamageElement
        {
            get
            {
                return mDamageElement;
            }
        }

        public BigInteger DamageValue
        {
            get
            {
                return mDamageValue;
            }

            set
            {
                mDamageValue = value;
            }
        }

        public float DamagePercent
        {
            get
            {
                return mDamagePercent;
            }

            set
            {
                mDamagePercent = value;
            }
        }

        public bool IsCrit
        {
            get
            {
                return mIsCrit;
            }
        }

        public float CritDamPercent
        {
            get
            {
                return mCritDamPercent;
            }

            set
            {
                mCritDamPercent = value;
            }
        }

        public bool IsSkillDamage
        {
            get;
            set;
        }

        public float SplashDamage
        {
            get;
            set;
        }

        public List<SkillEffectStat> Effects
        {
            get
            {
                return mEffects;
            }

            set
            {
                mEffects = value;
            }
        }

        /// <summary>
        /// Multiplies by DamagePercent, then by CritDamPercent only for crits. Example: 200 with
        /// DamagePercent 1.5 and CritDamPercent 2 gives 300, or 600 on a crit.
        /// </summary>
        public BigInteger GetValue()
        {
            var dmg = mDamageValue * mDamagePercent;
            if (mIsCrit)
            {
                dmg *= mCritDamPercent;
            }

            return dmg;
		}
	} // end of class
}
