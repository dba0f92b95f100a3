namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Raises every hero's normal damage by Damage percent.
	/// </summary>
	public class DamageBuffAll : BuffEffect
	{
		protected override void OnActive()
		{
			CharacterLogic.OnBuffAllAttackEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			CharacterLogic.OnBuffAllAttackEvent -= OnBuff;
		}

		void OnBuff(ref Damage value)
		{
			value.DamagePercent += mStat.Damage / 100f;
		}
	}
}
