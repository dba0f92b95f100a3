namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Adds Damage percent to every hero's crit damage multiplier.
	/// </summary>
	public class CritDamBuffAll : BuffEffect
	{
		protected override void OnActive()
		{
			CharacterLogic.OnBuffAllCritDamEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			CharacterLogic.OnBuffAllCritDamEvent -= OnBuff;
		}

		void OnBuff(ref float value)
		{
			value += mStat.Damage / 100f;
		}
	}
}
