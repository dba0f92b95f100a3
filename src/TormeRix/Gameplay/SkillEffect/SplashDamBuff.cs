namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Makes the target's normal hits splash Damage percent of their value onto the other enemies.
	/// </summary>
	public class SplashDamBuff : BuffEffect
	{
		protected override void OnActive()
		{
			mTarget.OnBuffSplashEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			mTarget.OnBuffSplashEvent -= OnBuff;
		}

		void OnBuff(ref Damage value)
		{
			value.SplashDamage += mStat.Damage / 100f;
		}
	}
}
