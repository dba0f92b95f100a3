using TormeRix.Gameplay;

namespace TormeRix.UI
{
    /// <summary>
    /// Notice for a passive skill that the hero's new level unlocks.
    /// </summary>
    public class UnlockPassiveSkillNotify : UIUserNotify
    {
        public void Init(HeroLogic hero)
        {
            foreach (var skill in hero.CharacterInfo.EvolutionLevelInfos[0].PassiveSkills)
            {
                if (skill.LevelUnlock == hero.CharacterStat.Level)
                {
                    Init(string.Format("{0}: {1} unlocked", hero.CharacterInfo.Name, skill.Name), 1.0f);
                    return;
                }
            }
        }
    }
}
