/*
 * Config table of SpecialStageData rows; GetConfigSpecialStage returns the loaded records list
 * itself rather than a copy.
 */
using System.Collections.Generic;
using RalraLia; 
namespace TormeRix.Config
{
    public class ConfigSpecialStage : GConfigDataTable<SpecialStageData>
    {
        public ConfigSpecialStage()
            : base("ConfigSpecialStage")
        {

        }
        public List<SpecialStageData> GetConfigSpecialStage()
        {
            return records;
        }
    }
}
