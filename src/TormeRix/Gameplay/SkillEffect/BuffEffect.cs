using UnityEngine;

namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Base of the buffs: OnActive hooks the buff into CharacterLogic's OnBuff* events and
	/// OnDeActive unhooks it. A Duration above 0 removes the buff after that many seconds.
	/// </summary>
	public abstract class BuffEffect : MonoBehaviour, ISkillEffect
	{
		protected CharacterLogic mTarget;
		protected SkillEffectStat mStat;
		protected float mEndTime;
		private bool mIsActive = false;

		public void Init(CharacterLogic target, SkillEffectStat stat)
		{
			mTarget = target;
			mStat = stat;
			mEndTime = Time.time + stat.Duration;
			mIsActive = true;
			OnActive();
		}

		/// <summary>
		/// Unhooks at once, so a buff activated again in the same frame does not count twice.
		/// </summary>
		public void Remove()
		{
			if (mIsActive)
			{
				mIsActive = false;
				OnDeActive();
			}
			Destroy(this);
		}

		void Update()
		{
			if (mIsActive && mStat.Duration > 0 && Time.time >= mEndTime)
			{
				Remove();
			}
		}

		void OnDestroy()
		{
			if (mIsActive)
			{
				mIsActive = false;
				OnDeActive();
			}
		}

		protected abstract void OnActive();
		protected abstract void OnDeActive();
	}
}
