namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Adds Damage percent to the target's crit damage multiplier.
	/// </summary>
	public class CritDamBuff : BuffEffect
	{
		protected override void OnActive()
		{
			mTarget.OnBuffCritDamEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			mTarget.OnBuffCritDamEvent -= OnBuff;
		}

		void OnBuff(ref float value)
		{
			value += mStat.Damage / 100f;
		}
	}
}
