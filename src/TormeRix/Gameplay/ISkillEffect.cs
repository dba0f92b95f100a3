namespace TormeRix.Gameplay
{
	/// <summary>
	/// Implemented by the components in TormeRix.Gameplay.SkillEffect, which are added by class
	/// name to the character they act on.
	/// </summary>
	public interface ISkillEffect
	{
		void Init(CharacterLogic target, SkillEffectStat stat);
	}
}
