/*
 * Holds string constants naming ten achievements and one leaderboard, so other code can refer to
 * each by field instead of repeating literal identifiers.
 */
using UnityEngine;

public static class GPGSIds
{
	/// <summary>
	/// As const fields, these values are copied into calling code at compile time, so changing one
	/// means rebuilding any separately compiled caller.
	/// </summary>
	public const string achievement_evolve_total = "ACHIEVEMENT_EVOLVE_TOTAL_ID";
	public const string achievement_evolve = "ACHIEVEMENT_EVOLVE_ID";
	public const string achievement_open_chest = "ACHIEVEMENT_OPEN_CHEST_ID";
	public const string achievement_skill_master = "ACHIEVEMENT_SKILL_MASTER_ID";
	public const string achievement_collect_weapon = "ACHIEVEMENT_COLLECT_WEAPON_ID";
	public const string achievement_unlock_stage = "ACHIEVEMENT_UNLOCK_STAGE_ID";
	public const string achievement_tap_master = "ACHIEVEMENT_TAP_MASTER_ID";
	public const string achievement_kill_enemies = "ACHIEVEMENT_KILL_ENEMIES_ID";
	public const string leaderboard_highest_stage = "LEADERBOARD_HIGHEST_STAGE_ID";
	public const string achievement_upgrade_total = "ACHIEVEMENT_UPGRADE_TOTAL_ID";
	public const string achievement_catch_fairy = "ACHIEVEMENT_CATCH_FAIRY_ID";
}
