namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Raises the target's active skill damage by Damage percent.
	/// </summary>
	public class SkillDamBuff : BuffEffect
	{
		protected override void OnActive()
		{
			mTarget.OnBuffSkillDamAttackEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			mTarget.OnBuffSkillDamAttackEvent -= OnBuff;
		}

		void OnBuff(ref float value)
		{
			value += mStat.Damage / 100f;
		}
	}
}
