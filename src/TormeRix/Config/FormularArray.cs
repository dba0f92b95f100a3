/*
 * Named float arrays read from the FormularArray table. After loading, rows are indexed by name,
 * so GetConfig(name) returns the row whose name matches exactly.
 */
using System.Collections.Generic;
using System;
using RalraLia;  
namespace TormeRix.Config
{
    [System.Serializable]
    public class FormularArrayData
    {
        public string name;
        public float[] data; 
    }

    public class FormularArray : GConfigDataTable<FormularArrayData>
    {
        public FormularArray()
            : base("FormularArray")
        {

        }
        protected override void OnDataLoaded()
        {
            RebuildIndexField<string>("name");
        }

        public List<FormularArrayData> GetConfigList()
        {
            return records;
        }

        public FormularArrayData GetConfig(string name)
        {
            return FindRecordByIndex<string>("name", name);
        }
    }
}
