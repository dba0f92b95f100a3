namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Raises the gold dropped by bosses by Damage percent.
	/// </summary>
	public class GoldBossBuff : BuffEffect
	{
		protected override void OnActive()
		{
			CharacterLogic.OnBuffBossGoldEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			CharacterLogic.OnBuffBossGoldEvent -= OnBuff;
		}

		void OnBuff(ref float value)
		{
			value += mStat.Damage / 100f;
		}
	}
}
