namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Raises every hero's attack speed by Damage percent.
	/// </summary>
	public class SpeedBuffAll : BuffEffect
	{
		protected override void OnActive()
		{
			CharacterLogic.OnBuffAllSpeedEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			CharacterLogic.OnBuffAllSpeedEvent -= OnBuff;
		}

		void OnBuff(ref float value)
		{
			value += mStat.Damage / 100f;
		}
	}
}
