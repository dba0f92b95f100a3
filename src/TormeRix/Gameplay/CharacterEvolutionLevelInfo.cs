/*
 * Serializable settings for one evolution level of a character: bullet and hit-effect paths,
 * graphic prefab and skin, and the active and passive skills. CharacterInfo.EvolutionLevelInfos
 * holds one entry per level, indexed by evolution level.
 */
using System.Collections.Generic;
namespace TormeRix.Gameplay
{
    [System.Serializable]
    public class CharacterEvolutionLevelInfo
    {
        public string BulletPrefabPath;
        public List<float> BulletSpawnPosEx;
        public string TrailAttackPrefabPath = string.Empty;
        public string NormalAttackHitEffectOnTarget = string.Empty;
        public string CritAttackHitEffectOnTarget = string.Empty;
        public SkillStat ActiveSkill;
        public List<SkillStat> PassiveSkills;
        public string HeroGraphicPrefabPath;
        public string SkinName;
        public string MirrorHeroPrefabPath;
    } // end of class
} // end namespace
