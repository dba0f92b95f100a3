/*
 * Per-level enemy and boss stats read from the FakeConfigLevel table, indexed by LEVEL after
 * loading. Damage, HP and reward values are strings; speeds are floats and WAVE_EN is an int.
 */
using System.Collections.Generic;
using System;
using RalraLia; 
namespace TormeRix.Config
{
    [System.Serializable]
    public class FakeLevelStat
    {
        public int LEVEL; public string LAND;
        public string BOSS_NAME; public string BOSS_DMG; public float BOSS_SPD; public string BOSS_HP; public string BOSS_REWARD;
        public string NAME_EN; public int WAVE_EN; public string EN_DMG; public float EN_SPD; public string EN_HP; public string EN_REWARD;
    }
    public class FakeConfigLevel : GConfigDataTable<FakeLevelStat>
    {

        public FakeConfigLevel()
            : base("FakeConfigLevel")
        {

        }
        protected override void OnDataLoaded()
        {
            RebuildIndexField<int>("LEVEL");
        }

        public List<FakeLevelStat> GetConfigList()
        {
            return records;
        }

        /// <summary>
        /// The id argument is a LEVEL value; lookup goes through the LEVEL index built when the
        /// data loaded.
        /// </summary>
        public FakeLevelStat GetConfig(int id)
        {
            return FindRecordByIndex<int>("LEVEL", id);
        }
    }
}
