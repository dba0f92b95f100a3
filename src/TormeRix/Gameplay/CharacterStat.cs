/*
 * Holds a character's runtime stats; HeroStat adds levels, skill levels, equipment and upgrade
 * prices. ConfigManager.FakeConfigAvailable chooses the source of stats: either rows of a per-hero
 * fake level table, or CharacterInfo formula strings evaluated by ExpressionParser over base
 * values. Init sets the starting state, and LevelUp, SkillUp and Evolution change it later,
 * spending gold through GameDataManager. Skill changes are written into the ActiveSkill objects
 * inside CharacterInfo.EvolutionLevelInfos, so those shared objects carry the current skill damage
 * and cooldown.
 */
using System;
using System.Collections.Generic;
using RalraLia;
using B83.ExpressionParserBigInteger;
using TormeRix.Manager;
using TormeRix.Config;
using UnityEngine;

namespace TormeRix.Gameplay
{
	[Serializable]
    public class CharacterStat
    {
        public BigInteger Hp;
        public int Level;
        public int Armor;
        public BigInteger Damage;
        public float AttackSpeed;
        public bool Died;
        public int EvolutionLevel;

        public CharacterStat()
        {
            Hp = new BigInteger();
            Level = 0;
            Armor = 0;
            Died = false;
        }

        /// <summary>
        /// Takes the dictionary by ref and adds to it, so subclasses can layer their own entries
        /// over these.
        /// </summary>
        public virtual void GetUIData(ref Dictionary<string, object> uiData)
        {
            uiData["Level"] = Level;
            uiData["CurrentDamageDisplay"] = Damage.ToDisplayString();
        }
    }

	[Serializable]
	public class HeroStat : CharacterStat 
	{
        public int HeroID;
        public bool IsLeader = false;
        /// <summary>
        /// Indexed by skill; entry 0 is the active skill and the only one the price and damage code
        /// reads.
        /// </summary>
        public List<int> SkillLevel;
        public BigInteger NextLevelHp = 0;
        public BigInteger NextLevelDamage = 0;
        public BigInteger DamageUpgradePrice;
        /// <summary>
        /// Saved equipment ids; mEquipment holds the live Equipment wrappers built from them.
        /// </summary>
        public List<int> EquipedItems = new List<int>();
        public int EvolutionPieceCollected = 0;
        public float DeadTime = 0;
        public List<float> SkillTime;
        public int ExtraItemSlot = 0;

        private List<Equipment> mEquipment = new List<Equipment>();

		public HeroStat()
			: base()
		{
            DeadTime = 0;
            ExtraItemSlot = 0;
		}

        public override void GetUIData(ref Dictionary<string, object> uiData)
        {
            base.GetUIData(ref uiData);
            uiData["IsLeader"] = IsLeader ? "true" : "false";
            uiData["NextLevelBonusDamageDisplay"] = (NextLevelDamage - Damage).ToDisplayString();
            uiData["NextLevelDamageDisplay"] = NextLevelDamage.ToDisplayString();
            uiData["Gold2Upgrade"] = DamageUpgradePrice;
			uiData["Gold2UpgradeDisplay"] = DamageUpgradePrice.ToDisplayString();
            uiData["Relic"] = EvolutionPieceCollected;
        }

        public void Init(CharacterInfo heroInfor, int targetLevel)
        {
            // Only negative levels are raised to 1; a level of 0 is kept.
            if (targetLevel < 0) targetLevel = 1;

            if (ConfigManager.instance.FakeConfigAvailable)
            {
                int heroId = heroInfor.id;
                var statConfig = ConfigManager.instance.mFakeConfigHeroLevel[heroId].GetConfig(targetLevel);
                var nextLevelStatConfig = ConfigManager.instance.mFakeConfigHeroLevel[heroId].GetConfig(targetLevel+1);

                var hero = HeroesManager.instance.GetCreatedHero(heroId);


                AttackSpeed = statConfig.SPD;
                Hp = statConfig.HP;
                NextLevelHp = nextLevelStatConfig.HP;
                Damage = statConfig.DMG;
                NextLevelDamage = nextLevelStatConfig.DMG;
                DamageUpgradePrice = statConfig.COST_UPGRADE;
                Level = targetLevel;

                // Each skill list gets a single default entry (level 1, time 0) only when it is
                // missing or empty, so saved values survive.
                if (SkillLevel == null || SkillLevel.Count <= 0) {
                    SkillLevel = new List<int>();
                    SkillLevel.Add(1);
                }

                if (SkillTime == null || SkillTime.Count <= 0)
                {
                    SkillTime = new List<float>();
                    SkillTime.Add(0);
                }

                // Each skill level's row overwrites the ActiveSkill of every evolution level, so
                // with several entries the last one wins.
                foreach (var sl in SkillLevel)
                {
                    statConfig = ConfigManager.instance.mFakeConfigHeroLevel[heroId].GetConfig(sl);
                    foreach (var info in hero.CharacterInfo.EvolutionLevelInfos)
                    {
                        info.ActiveSkill.Damage = statConfig.SKILL_DMG;
                        info.ActiveSkill.Cooldown = statConfig.SKILL_CD;
                        info.ActiveSkill.SkillLevel = sl;
                    }
                }
            }
            else
            {
                AttackSpeed = heroInfor.AttackSpeed;
                Level = targetLevel;
                // Get nextlevel damage.
                ExpressionParser _parser = new ExpressionParser();
                _parser.AddConst("Base_DMG", () => { return heroInfor.Damage; });
                _parser.AddConst("Base_HP", () => { return heroInfor.Hp; });
                // The lambdas read Level when the formula is evaluated, not when they are
                // registered. Current_Level is first Level + 1 to get next-level stats, then
                // registered again as Level to get the current ones.
                _parser.AddConst("Current_Level", () => { return Level + 1; });
                NextLevelDamage = _parser.EvaluateExpression(heroInfor.DamageFormular).Value;
                NextLevelHp = _parser.EvaluateExpression(heroInfor.HPFormular).Value;

                // Get current stat
                if (Level > 1)
                {
                    _parser.AddConst("Current_Level", () => { return Level; });
                    Damage = _parser.EvaluateExpression(heroInfor.DamageFormular).Value;
                    Hp = _parser.EvaluateExpression(heroInfor.HPFormular).Value;
                }
                else
                {
                    Hp = heroInfor.Hp;
                    Damage = heroInfor.Damage;
                }

                // The upgrade formula also receives the fixed value 25 as Purchase_Cost and the
                // base attack speed.
                _parser.AddConst("Purchase_Cost", () => { return 25; });
                _parser.AddConst("Base_Speed", () => { return heroInfor.AttackSpeed; });
                DamageUpgradePrice = _parser.EvaluateExpression(heroInfor.UpgradeFormular).Value;

                if (SkillLevel == null || SkillLevel.Count <= 0)
                {
                    SkillLevel = new List<int>();
                    SkillLevel.Add(1);
                }

                if (SkillTime == null || SkillTime.Count <= 0)
                {
                    SkillTime = new List<float>();
                    SkillTime.Add(0);
                }
                UpdateActiveSkillDamage(heroInfor);
            }
        }

        /// <summary>
        /// Spends cost evolution pieces, moves up one evolution level and recomputes the damage in
        /// the new level's ActiveSkill.
        /// </summary>
        public void Evolution(CharacterInfo heroInfor, int cost)
        {
            EvolutionPieceCollected -= cost;
            EvolutionLevel++;
            UpdateActiveSkillDamage(heroInfor);
        }

        /// <summary>
        /// Builds an Equipment wrapper for each saved id found in the inventory; ids not found are
        /// skipped but stay in EquipedItems.
        /// </summary>
        public void InitEquipedItems()
        {
            var inventories = InventoryManager.instance.GetEquipmentList();
            foreach (var eID in EquipedItems)
            {
                if (!inventories.ContainsKey(eID)) continue;

                mEquipment.Add(new Equipment(eID, inventories[eID], this));
            }
        }

        public void LevelUp(CharacterInfo heroInfo)
        {

            // Without enough gold, nothing changes.
            if (GameDataManager.instance.GetCurrentGold() < DamageUpgradePrice)
            {
                return;
			}

			// The price charged is the one shown before upgrading; DamageUpgradePrice is then
			// replaced with the next level's price.
			BigInteger upgradePrice = DamageUpgradePrice;

            if (ConfigManager.instance.FakeConfigAvailable)
            {
                // Rows are read before Level rises: at level 4, rows 5 and 6 give the new current
                // and next stats, and then Level becomes 5.
                var statConfig = ConfigManager.instance.mFakeConfigHeroLevel[HeroID].GetConfig(Level + 1);
                var nextLevelStatConfig = ConfigManager.instance.mFakeConfigHeroLevel[HeroID].GetConfig(Level + 2);

                AttackSpeed = statConfig.SPD;
                Hp = statConfig.HP;
                NextLevelHp = nextLevelStatConfig.HP;
                Damage = statConfig.DMG;
                DamageUpgradePrice = statConfig.COST_UPGRADE;
                NextLevelDamage = nextLevelStatConfig.DMG;
                Level += 1;
            }
            else
            {
                // Level rises first so the lambdas below see the new value. From level 4,
                // Current_Level is 6 for next-level stats, then 5 for current stats and the price.
                Level += 1;
                ExpressionParser _parser = new ExpressionParser();
                _parser.AddConst("Base_DMG", () => { return heroInfo.Damage; });
                _parser.AddConst("Base_HP", () => { return heroInfo.Hp; });
                _parser.AddConst("Current_Level", () => { return Level + 1; });
                NextLevelDamage = _parser.EvaluateExpression(heroInfo.DamageFormular).Value;
                NextLevelHp = _parser.EvaluateExpression(heroInfo.HPFormular).Value;

                _parser.AddConst("Current_Level", () => { return Level; });
                Damage = _parser.EvaluateExpression(heroInfo.DamageFormular).Value;
                Hp = _parser.EvaluateExpression(heroInfo.HPFormular).Value;

                _parser.AddConst("Purchase_Cost", () => { return 25; });
                _parser.AddConst("Base_Speed", () => { return heroInfo.AttackSpeed; });
                DamageUpgradePrice = _parser.EvaluateExpression(heroInfo.UpgradeFormular).Value;
            }

            GameDataManager.instance.UseGold(upgradePrice);

        }

        /// <summary>
        /// Charges the price of the current skill level, then raises SkillLevel[skillId] by one and
        /// updates skill damage. The formula branch prices and updates using SkillLevel[0] only.
        /// </summary>
        public void SkillUp(CharacterInfo heroInfo, int skillId=0)
		{
            if (ConfigManager.instance.FakeConfigAvailable)
            {
                var hero = HeroesManager.instance.GetHero(HeroID);

                var statConfig = ConfigManager.instance.mFakeConfigHeroLevel[HeroID].GetConfig(SkillLevel[skillId]);
                BigInteger cost = statConfig.COST_UPGRADE_SKILL;
                SkillLevel[skillId] += 1;

                // The row for the new skill level supplies damage and cooldown for every
                // evolution's ActiveSkill.
                statConfig = ConfigManager.instance.mFakeConfigHeroLevel[HeroID].GetConfig(SkillLevel[skillId]);
                foreach (var info in hero.CharacterInfo.EvolutionLevelInfos)
                {
                    info.ActiveSkill.Damage = statConfig.SKILL_DMG;
                    info.ActiveSkill.Cooldown = statConfig.SKILL_CD;
                    info.ActiveSkill.SkillLevel = SkillLevel[skillId];
                }

                GameDataManager.instance.UseGold(cost);
            }
            else
            {
                // Priced before the increment, so the player pays for the level being left.
                BigInteger cost = GetCurrentSkillPrice();

                SkillLevel[skillId] += 1;
                UpdateActiveSkillDamage(heroInfo);

                GameDataManager.instance.UseGold(cost);
            }
		}

		/// <summary>
		/// Evaluates evolution 0's PriceFormular, with its Price as BASE_SKILL_COST and
		/// SkillLevel[0] as Current_Level. Returns 0 when HeroesManager has no hero with HeroID.
		/// </summary>
		public BigInteger GetCurrentSkillPrice()
		{
			HeroLogic _hero = HeroesManager.instance.GetHero(HeroID);
			if (_hero == null)
			{
				return 0; 
			}
			
			ExpressionParser _parser = new ExpressionParser();
			_parser.AddConst("BASE_SKILL_COST", () => { return _hero.CharacterInfo.EvolutionLevelInfos[0].ActiveSkill.Price;});
			_parser.AddConst("Current_Level", ()=> { return SkillLevel[0];});
			return _parser.EvaluateExpression(_hero.CharacterInfo.EvolutionLevelInfos[0].ActiveSkill.PriceFormular).Value;
		}
		
		private void UpdateActiveSkillDamage(CharacterInfo heroInfo)
		{
            // SkillLevel[0] is capped at the active-skill limit of the maximum evolution level,
            // and the cap is written back into the saved level.
            if (SkillLevel[0] > HeroLogic.EvolMaxActiveSkill(HeroLogic.sMaxEvolutionLevel))
            {
                SkillLevel[0] = HeroLogic.EvolMaxActiveSkill(HeroLogic.sMaxEvolutionLevel);
            }

            // A negative evolution level is read as 0 so that it can index EvolutionLevelInfos.
            int _evolLevel = EvolutionLevel >= 0 ? EvolutionLevel : 0;

            // Update using new formular and base damage.
            ExpressionParser _parser = new ExpressionParser();
			_parser.AddConst("BASE_SKILL", () => {return heroInfo.EvolutionLevelInfos[_evolLevel].ActiveSkill.BaseDamage; });
			_parser.AddConst("Current_Level", ()=> {return SkillLevel[0];});
			// Only the current evolution level's ActiveSkill gets the new damage.
			heroInfo.EvolutionLevelInfos[_evolLevel].ActiveSkill.Damage = _parser.EvaluateExpression(heroInfo.EvolutionLevelInfos[_evolLevel].ActiveSkill.DamageFormular).Value;
			
		}

        public bool IsEquiped(int id)
        {
            return EquipedItems.Contains(id);
        }

        public void Equip(int id)
        {
            var inventories = InventoryManager.instance.GetEquipmentList();
            // Ids missing from the inventory are ignored.
            if (!inventories.ContainsKey(id)) return;

            mEquipment.Add(new Equipment(id, inventories[id], this));

            EquipedItems.Add(id);
        }

        public void UnEquip(int id)
        {
            // Removes the first wrapper with this id; if the id is saved but no wrapper was built,
            // nothing is removed.
            if (!EquipedItems.Contains(id)) return;

            Equipment toRemove = null;
            foreach(var e in mEquipment)
            {
                if (e.GetId() == id)
                {
                    e.Unequip();
                    toRemove = e;
                    break;
                }
            }

            if (toRemove != null)
            {
                EquipedItems.Remove(toRemove.GetId());
                mEquipment.Remove(toRemove);
            }
        }

        public int GetEquipSlotNum()
        {
            // Two or more levels below the maximum evolution gives 3 slots, one level below gives
            // 4, and the maximum gives 5. The clamp keeps the count within 3 to 5, even above the
            // maximum.
            return 5 - Mathf.Clamp(HeroLogic.sMaxEvolutionLevel - EvolutionLevel, 0, 2);
        }

        public bool CanEquipMore()
        {
            if (EquipedItems.Count < GetEquipSlotNum())
            {
                return true;
            }
            return false;
        }


    } // end of class
}
