namespace TormeRix.Gameplay.SkillEffect
{
	/// <summary>
	/// Takes Damage percent off the target's skill cooldown.
	/// </summary>
	public class SkillTimeBuff : BuffEffect
	{
		protected override void OnActive()
		{
			mTarget.OnBuffSkillTimeEvent += OnBuff;
		}

		protected override void OnDeActive()
		{
			mTarget.OnBuffSkillTimeEvent -= OnBuff;
		}

		void OnBuff(ref float value)
		{
			value += mStat.Damage / 100f;
		}
	}
}
