namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Raises the target's attack speed by Damage percent.
	/// </summary>
	public class SpeedBuff : BuffEffect
	{
		protected override void OnActive()
		{
			mTarget.OnBuffSpeedEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			mTarget.OnBuffSpeedEvent -= OnBuff;
		}

		void OnBuff(ref float value)
		{
			value += mStat.Damage / 100f;
		}
	}
}
