/*
 * Per-node data whose setters merge into the existing dictionary instead of replacing it, then by
 * default ask the node on the same object to refresh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalraLia.UILogic
{
    public class UIDataPrivate : UIData
    {
        public override void SetData(Dictionary<string, object> uiData, bool notifyUpdate = true)
        {
            // Only top-level keys are overwritten; keys missing from uiData stay, and a nested
            // dictionary in uiData replaces the old one whole.
            foreach (KeyValuePair<string, object> kvp in uiData)
            {
                Data[kvp.Key] = kvp.Value;
            }
            if (notifyUpdate)
            {
                mUINode.OnUpdateData();
            }
        }

        public void SetData(string[] dataKeys, object data, bool notifyUpdate = true)
        {
            if (notifyUpdate)
            {
                mUINode.OnUpdateData();
            }
        }

        /// <summary>
        /// Writes one value at a dotted path inside Data, creating missing levels as
        /// UIDataGlobal.SetData does, then notifies.
        /// </summary>
        public void SetData(string key, object data, bool notifyUpdate = true)
        {
            string[] keys = key.Split('.');
            if (keys == null || keys.Length <= 0)
            {
                return;
            }
            Dictionary<string, object> d = Data;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                if (!d.ContainsKey(keys[i]))
                {
                    d[keys[i]] = new Dictionary<string, object>();
                }
                d = d[keys[i]] as Dictionary<string, object>;
            }
            d[keys[keys.Length - 1]] = data;
            if (notifyUpdate)
            {
                mUINode.OnUpdateData();
            }
        }
    }
}
