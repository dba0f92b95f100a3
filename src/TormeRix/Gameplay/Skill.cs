using System;
using System.Collections.Generic;
using RalraLia;
using TormeRix.Manager;

namespace TormeRix.Gameplay
{
	/// <summary>
	/// Active skill of a character. CastSkill starts the cooldown and hands the skill to its
	/// owner, which plays the animation; the skill event then calls OnEventApplySkill, which hits
	/// every character on the other side with the skill damage and its effects.
	/// </summary>
	public class Skill
	{
		[Flags]
		public enum eTargetSide
		{
			ETS_FRIEND = 1,
			ETS_ENEMY = 2,
		}

		public static event CustomDelegate.void_None EventOnPlaySkill;

		protected SkillStat mStat;
		protected CharacterLogic mOwner;
		protected float mCooldownTimer = 0;

		public SkillStat Stat { get { return mStat; } }

		public float CooldownTimer
		{
			get { return mCooldownTimer; }
			set { mCooldownTimer = value; }
		}

		public virtual void Init(SkillStat stat, CharacterLogic owner)
		{
			mStat = stat;
			mOwner = owner;
		}

		public float GetFullCooldownTime()
		{
			return mStat.Cooldown;
		}

		public virtual void CastSkill()
		{
			// The full cooldown is set first; the owner's skill-time buff then shortens it.
			mCooldownTimer = GetFullCooldownTime();
			mOwner.OnCastSkill(this);

			if (EventOnPlaySkill != null)
			{
				EventOnPlaySkill();
			}
		}

		public void Update(float dt)
		{
			if (mCooldownTimer > 0)
			{
				mCooldownTimer -= dt;
				if (mCooldownTimer < 0) mCooldownTimer = 0;
			}
		}

		public void ResetCooldown()
		{
			mCooldownTimer = 0;
		}

		public virtual void OnEventApplySkill()
		{
			Damage dam = new Damage(new BigInteger(mStat.Damage), Damage.eDamageType.EDT_Normal, mOwner.CharacterInfo.CharacterElement, false, true);
			// The skill damage buffs add their percentage to a multiplier of 1.
			float mult = 1;
			if (mOwner.OnBuffSkillDamAttackEvent != null)
			{
				mOwner.OnBuffSkillDamAttackEvent(ref mult);
			}
			dam.DamagePercent = mult;
			dam.Effects = mStat.SkillEffects;

			List<CharacterLogic> targets = new List<CharacterLogic>();
			if (mOwner is HeroLogic)
			{
				targets.AddRange(WavesManager.instance.mEnemies);
			}
			else
			{
				foreach (var pair in HeroesManager.instance.Heroes)
				{
					if (pair.Value.CanBeAttacked()) targets.Add(pair.Value);
				}
			}

			foreach (var target in targets)
			{
				if (target != null)
				{
					target.ApplyDamage(dam);
				}
			}
		}

		public virtual void OnEndSkill()
		{
		}
	}
}
