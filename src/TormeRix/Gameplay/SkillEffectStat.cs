namespace TormeRix.Gameplay
{
	/// <summary>
	/// One buff or debuff of a skill: the TormeRix.Gameplay.SkillEffect class to add, its value
	/// (a percentage for most buffs) and its duration in seconds (0 keeps it on).
	/// </summary>
	[System.Serializable]
	public class SkillEffectStat
	{
		public string ClassName;
		public int Damage;
		public float Duration;
	}
}
