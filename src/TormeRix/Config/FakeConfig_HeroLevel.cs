/*
 * Per-level hero stats read from the FakeConfigHeroLevel table and indexed by LEVEL once loaded.
 * Costs, damage and HP are held as strings, while speed and crit values are floats.
 */
using System.Collections.Generic;
using System;
using RalraLia; 
namespace TormeRix.Config
{
    [System.Serializable]
    public class FakeHeroStat
    {
        public int LEVEL; public string COST_UPGRADE;
        public string DMG; public float SPD; public float CRIT_DMG; public float CRIT_RATE;
        public string HP; public int SKILL_DMG; public float SKILL_CD; public string COST_UPGRADE_SKILL;
    }
    public class FakeConfigHeroLevel : GConfigDataTable<FakeHeroStat>
    {

        public FakeConfigHeroLevel()
            : base("FakeConfigHeroLevel")
        {

        }
        protected override void OnDataLoaded()
        {
            RebuildIndexField<int>("LEVEL");
        }

        public List<FakeHeroStat> GetConfigList()
        {
            return records;
        }

        /// <summary>
        /// The id argument is matched against LEVEL, not a row position.
        /// </summary>
        public FakeHeroStat GetConfig(int id)
        {
            return FindRecordByIndex<int>("LEVEL", id);
        }
    }
}
