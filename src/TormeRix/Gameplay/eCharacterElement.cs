namespace TormeRix.Gameplay
{
	/// <summary>
	/// Element of a character or a hit. The values index CharacterLogic.ElementAttackPower and
	/// BattleHUD_Hero's colours, so the order is fixed.
	/// </summary>
	public enum eCharacterElement
	{
		ECE_NONE,
		ECE_FIRE,
		ECE_WATER,
		ECE_DIRT,
		ECE_WIND,
		ECE_METAL,
		ECE_WOOD,
	}
}
