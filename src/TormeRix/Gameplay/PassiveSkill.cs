using System.Collections.Generic;
using TormeRix.Gameplay.SkillEffect;
using UnityEngine;

namespace TormeRix.Gameplay
{
	/// <summary>
	/// A skill that is on while active: each of its SkillEffects becomes a
	/// TormeRix.Gameplay.SkillEffect component on the owner. Activating an active skill changes
	/// nothing; a skill whose LevelUnlock is above the owner's level stays off.
	/// </summary>
	public class PassiveSkill
	{
		protected SkillStat mStat;
		protected CharacterLogic mOwner;
		protected List<BuffEffect> mEffects = new List<BuffEffect>();
		protected float mDuration = 0;
		protected float mDisableTime = 0;

		public SkillStat Stat { get { return mStat; } }

		public void Init(SkillStat stat, CharacterLogic owner, bool isLeaderSkill)
		{
			mStat = stat;
			mOwner = owner;
		}

		/// <summary>
		/// Applies the current values of the stat again when the skill is on.
		/// </summary>
		public void RefreshSkillStat()
		{
			mEffects.RemoveAll(x => x == null);
			if (mEffects.Count > 0)
			{
				DeActiveSkill();
				ActiveSkill();
			}
		}

		public void ActiveSkill()
		{
			// Timed effects remove themselves; the skill is then off again.
			mEffects.RemoveAll(x => x == null);
			if (mEffects.Count > 0) return;
			if (mStat.LevelUnlock > 0 && mOwner.CharacterStat.Level < mStat.LevelUnlock) return;

			mDuration = 0;
			foreach (var item in mStat.SkillEffects)
			{
				var effect = mOwner.gameObject.AddComponent(System.Type.GetType("TormeRix.Gameplay.SkillEffect." + item.ClassName)) as BuffEffect;
				effect.Init(mOwner, item);
				mEffects.Add(effect);
				mDuration = Mathf.Max(mDuration, item.Duration);
			}
			mDisableTime = Time.time + mDuration;
		}

		public void DeActiveSkill()
		{
			foreach (var effect in mEffects)
			{
				if (effect != null)
				{
					effect.Remove();
				}
			}
			mEffects.Clear();
		}

		public float GetDisableTime()
		{
			return mDisableTime;
		}

		public float GetDuration()
		{
			return mDuration;
		}
	}
}
