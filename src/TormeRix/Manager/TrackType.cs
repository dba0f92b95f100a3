/*
 * Declares 24 analytics event names in alphabetical order, which take the values 0 to 23 by
 * position, so inserting a member shifts the number of every member after it; because they are
 * sent by name, renaming one changes the event that is reported.
 */
namespace TormeRix.Manager
{
    /// <summary>
    /// Analytics event names; each value is sent as its ToString().
    /// </summary>
    public enum TrackType
    {
        BUY_PACK,
        CASINO,
        CASINO_SPIN,
        CHARACTER_EQUIPMENT,
        CHARACTER_LEADER,
        CHARACTER_LEVELUP,
        CHARACTER_SKILL,
        CHARACTER_UPGRADE_SKILL,
        FAIL_MAP,
        FAIRY,
        FAIRY_GOLD,
        FIGHT_BOSS,
        FILTER_RATING,
        FIRST_PLAY,
        OPEN_CHEST,
        PASS_LEVEL,
        PLAY_SKILL,
        REVIVE,
        SETTING,
        SHOP_PACK_DONE,
        STARTER_PACK,
        USE_DIAMOND,
        VIEW_LOCK,
        WATCH_VIDEO,
    }
}
