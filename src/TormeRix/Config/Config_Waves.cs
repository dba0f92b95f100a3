/*
 * Loads InfoWave rows from the ConfigWaves table and, once loaded, indexes them by id. GetConfig
 * looks a wave up by that id value, not by its position in the list, and GetConfigList returns the
 * whole records list.
 */
using System.Collections.Generic;
using System;
using RalraLia;

namespace TormeRix.Config
{
    [System.Serializable]
    public class InfoWave
    {
        public int id;

        public int[] PosList;
        public int[] EnemyList;

        public InfoWave()
        {

        }
    }

    public class ConfigWaves : GConfigDataTable<InfoWave>
    {
        public ConfigWaves()
            : base("ConfigWaves")
        {

        }

        /// <summary>
        /// GetConfig searches the "id" index, so it depends on this rebuild running after each
        /// load.
        /// </summary>
        protected override void OnDataLoaded()
        {
            // create other index field here
            RebuildIndexField<int>("id");
        }

        public List<InfoWave> GetConfigList()
        {
            return records;
        }

        public InfoWave GetConfig(int id)
        {
            return FindRecordByIndex<int>("id", id);
        }

    }

}
