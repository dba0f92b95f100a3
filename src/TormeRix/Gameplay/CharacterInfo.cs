/*
 * Serializable base data for a character, plus a builder for the dictionary a UI reads about it.
 * Hp and Damage are the base values that CharacterStat feeds into the formula strings, and
 * EvolutionLevelInfos supplies per-evolution skills and art. GetUIData combines this data with the
 * live HeroLogic from HeroesManager. It takes skill prices from either the fake level config or
 * the hero's skill price formula.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using RalraLia;
using B83.ExpressionParserBigInteger;
using TormeRix.Manager;
using TormeRix.Config;

namespace TormeRix.Gameplay
{
    /// <summary>
    /// Character information
    /// </summary>
    [System.Serializable]
    public class CharacterInfo
    {
        public enum eHeroClass
        {
            EHC_ATTACK,
            EHC_DEFENSE,
            EHC_UTILITY,

            /// <summary>
            /// Not a class: as the last member it equals the number of real classes, 3.
            /// </summary>
            EHC_COUNT
        }
		public int id;
		public bool RangeAttack;
        public string Name;
        public string PrefabPath = string.Empty;
        public BigInteger Hp;
        public BigInteger Damage;
        /// <summary>
        /// Used directly as the stat in the formula branch of HeroStat.Init, and as Base_Speed in
        /// the upgrade price formula.
        /// </summary>
        public float AttackSpeed = 4f;
        public float CritChange;
        public float CritDamage = 1f;
        public bool Boss;
        public eHeroClass HeroClass;
        public eCharacterElement CharacterElement;
        public string UpgradeFormular;
        public string DamageFormular;
        public string HPFormular;
        public string HeroAvatarPath;
        public string AttackSFX = string.Empty;
        public Damage.eDamageType DamageType;
        public long UnlockPrice;
        public int StartLevel;
        public string HeroDescription;
        public float DeadTime;
        public string AuraPath;
        public List<CharacterEvolutionLevelInfo> EvolutionLevelInfos;

        /// <summary>
        /// Skill entries are added only for heroes already created in HeroesManager; avatar, name,
        /// description and unlock data are always added. Flags are stored as the strings "true" and
        /// "false".
        /// </summary>
        public virtual Dictionary<string, object> GetUIData(int evolutionLevel)
        {
            Dictionary<string, object> _uiData = new Dictionary<string, object>();
            if (HeroesManager.instance.Heroes.ContainsKey(id))
            {
                HeroLogic _hero = HeroesManager.instance.Heroes[id];
                // Passive skills always come from evolution level 0, whatever evolutionLevel is
                // passed.
                if (EvolutionLevelInfos[0].PassiveSkills != null)
                {
                    for (int i = 0; i < EvolutionLevelInfos[0].PassiveSkills.Count; i++)
                    {
                        Dictionary<string, object> _skillData = EvolutionLevelInfos[0].PassiveSkills[i].GetUIData();
                        _skillData["SkillId"] = i;
                        _uiData[string.Format("pasive_skill_{0}", i)] = _skillData;
                        // Set after the entry is stored, which still works because the dictionary
                        // holds the same object.
                        _skillData["SkillUnlocked"] = _hero.CharacterStat.Level >= EvolutionLevelInfos[0].PassiveSkills[i].LevelUnlock ? "true" : "false";
                    }
                }

                Dictionary<string, object> _skillActiveData = EvolutionLevelInfos[evolutionLevel].ActiveSkill.GetUIData();
                //active skill
				var skillLevel = _hero.CharacterStat.SkillLevel[0];
                if (ConfigManager.instance.FakeConfigAvailable)
                {
                    var config = ConfigManager.instance.mFakeConfigHeroLevel[this.id].GetConfig(skillLevel);
                    BigInteger priceSkillUpgrade = config.COST_UPGRADE_SKILL;
                    _skillActiveData["SkillUpgradePrice"] = priceSkillUpgrade; 
                    _skillActiveData["SkillUpgradeDisplayPrice"] = priceSkillUpgrade.ToDisplayString();
                }
                else
                {
                    BigInteger priceSkillUpgrade = _hero.CharacterStat.GetCurrentSkillPrice();
                    _skillActiveData["SkillUpgradePrice"] = priceSkillUpgrade;
                    _skillActiveData["SkillUpgradeDisplayPrice"] = priceSkillUpgrade.ToDisplayString();
                }
				
                _skillActiveData["SkillLevel"] = skillLevel;
                _uiData["active_skill"] = _skillActiveData;
            }
            
            
            // Art files are numbered from 1, so evolution level 0 loads HeroAvatarPath plus
            // "1.png", "1_Circle.png" and "1_Full.png".
            _uiData["HeroAvatar"] = ResourceManager.Load<Sprite>(HeroAvatarPath + (evolutionLevel + 1) + ".png");
            _uiData["HeroAvatarCircle"] = ResourceManager.Load<Sprite>(HeroAvatarPath + (evolutionLevel + 1) + "_Circle.png");
            _uiData["HeroID"] = id;
            _uiData["Name"] = Name;
            _uiData["HeroAvatarFull"] = ResourceManager.Load<Sprite>(HeroAvatarPath + (evolutionLevel + 1) + "_Full.png");
            // The next level's full art is loaded only while evolutionLevel is below the maximum;
            // at the maximum the entry is null.
            _uiData["HeroAvatarNextEvoFull"] = HeroLogic.sMaxEvolutionLevel > evolutionLevel ? ResourceManager.Load<Sprite>(HeroAvatarPath + (evolutionLevel + 2) + "_Full.png") : null;
            _uiData["HeroDescription"] = this.HeroDescription;
            BigInteger unlockPrice = UnlockPrice;
            _uiData["UnlockPrice"] = unlockPrice;
            _uiData["UnlockPriceDisplay"] = unlockPrice.ToDisplayString();
            _uiData["HeroUnlocked"] = HeroesManager.instance.IsHeroUnlocked(id) ? "true" : "false";

            return _uiData;
        }
    } // end of class
} // end namespace
