namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Raises the target's normal damage by Damage percent.
	/// </summary>
	public class DamageBuff : BuffEffect
	{
		protected override void OnActive()
		{
			mTarget.OnBuffAttackEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			mTarget.OnBuffAttackEvent -= OnBuff;
		}

		void OnBuff(ref Damage value)
		{
			value.DamagePercent += mStat.Damage / 100f;
		}
	}
}
