namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Adds Damage percent to every hero's crit chance.
	/// </summary>
	public class CritRateBuffAll : BuffEffect
	{
		protected override void OnActive()
		{
			CharacterLogic.OnBuffAllCritRateEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			CharacterLogic.OnBuffAllCritRateEvent -= OnBuff;
		}

		void OnBuff(ref float value)
		{
			value += mStat.Damage / 100f;
		}
	}
}
