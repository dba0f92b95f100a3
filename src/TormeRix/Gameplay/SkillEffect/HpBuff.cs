namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Raises the target's max HP by Damage percent.
	/// </summary>
	public class HpBuff : BuffEffect
	{
		protected override void OnActive()
		{
			mTarget.OnBuffHPEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			mTarget.OnBuffHPEvent -= OnBuff;
		}

		void OnBuff(ref float value)
		{
			value += mStat.Damage / 100f;
		}
	}
}
