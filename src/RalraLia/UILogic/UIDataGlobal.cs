/*
 * Keeps one static dictionary shared by all nodes and reads or writes it by dotted paths such as
 * "a.b.c", where every segment but the last names a nested dictionary. Reads return null as soon
 * as a segment is missing. SetData works on any head dictionary, so other classes also use it to
 * write into private data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalraLia.UILogic
{
    public class UIDataGlobal : UIData
    {

        public static Dictionary<string, object> GlobalData = new Dictionary<string, object>();

        public static object GetGlobalData(string key)
        {
            string[] keys = key.Split('.');
            if (keys == null || keys.Length <= 0)
            {
                return null;
            }
            Dictionary<string, object> data = GlobalData;
            int keyLength = keys.Length;
            for (int i = 0; i < keyLength - 1; i++)
            {
                if (!data.ContainsKey(keys[i]))
                {
                    return null;
                }
                // A segment that holds a non-dictionary value makes data null, and the next lookup
                // throws.
                data = data[keys[i]] as Dictionary<string, object>;
            }
            return data.ContainsKey(keys[keyLength - 1]) ? data[keys[keyLength - 1]] : null;
        }

        public static void SetGlobalData(string key, object data)
        {
            SetData(GlobalData, key, data);
        }

        public static void SetData(Dictionary<string, object> head, string key, object data)
        {
            string[] keys = key.Split('.');
            if (keys == null || keys.Length <= 0)
            {
                return;
            }
            Dictionary<string, object> d = head;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                if (!d.ContainsKey(keys[i]))
                {
                    // Missing segments become empty dictionaries, so setting "a.b" on an empty
                    // head gives head["a"]["b"] = data.
                    d[keys[i]] = new Dictionary<string, object>();
                }
                d = d[keys[i]] as Dictionary<string, object>;
            }
            d[keys[keys.Length - 1]] = data;
        }
    }

}
