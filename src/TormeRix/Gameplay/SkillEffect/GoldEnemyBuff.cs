namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Raises the gold dropped by enemies by Damage percent.
	/// </summary>
	public class GoldEnemyBuff : BuffEffect
	{
		protected override void OnActive()
		{
			CharacterLogic.OnBuffEnemyGoldEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			CharacterLogic.OnBuffEnemyGoldEvent -= OnBuff;
		}

		void OnBuff(ref float value)
		{
			value += mStat.Damage / 100f;
		}
	}
}
