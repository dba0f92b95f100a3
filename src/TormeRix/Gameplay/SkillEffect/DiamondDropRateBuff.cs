namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Adds Damage per mille to the chance that an enemy drops diamonds.
	/// </summary>
	public class DiamondDropRateBuff : BuffEffect
	{
		protected override void OnActive()
		{
			CharacterLogic.OnBuffDiamondDropRateEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			CharacterLogic.OnBuffDiamondDropRateEvent -= OnBuff;
		}

		void OnBuff(ref int value)
		{
			value += mStat.Damage;
		}
	}
}
