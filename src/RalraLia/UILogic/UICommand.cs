using System.Collections.Generic;
using UnityEngine;

namespace RalraLia.UILogic
{
    /// <summary>
    /// Base of the UI commands. A plain UICommand is a sequence: it runs the commands on its
    /// child objects in order against the same target.
    /// </summary>
    public class UICommand : MonoBehaviour
    {
        public virtual void Execute(UINode target, List<UICommand> debugStack = null)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                foreach (var command in transform.GetChild(i).GetComponents<UICommand>())
                {
                    command.Execute(target, debugStack);
                }
            }
        }

        /// <summary>
        /// Walks nested dictionaries along keys, e.g. { "PrivateData", "Hero", "Name" }. Returns
        /// null when a key is missing.
        /// </summary>
        public static object GetDataByKeys(Dictionary<string, object> data, string[] keys)
        {
            object obj = data;
            foreach (var key in keys)
            {
                Dictionary<string, object> dict = obj as Dictionary<string, object>;
                if (dict == null || !dict.TryGetValue(key, out obj))
                {
                    return null;
                }
            }
            return obj;
        }

        public static UIDataPrivate GetDataPrivateComponent(UINode node)
        {
            return node.GetComponent<UIDataPrivate>();
        }
    }
}
