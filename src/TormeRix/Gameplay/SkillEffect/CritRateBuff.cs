namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Adds Damage percent to the target's crit chance.
	/// </summary>
	public class CritRateBuff : BuffEffect
	{
		protected override void OnActive()
		{
			mTarget.OnBuffCritRateEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			mTarget.OnBuffCritRateEvent -= OnBuff;
		}

		void OnBuff(ref float value)
		{
			value += mStat.Damage / 100f;
		}
	}
}
