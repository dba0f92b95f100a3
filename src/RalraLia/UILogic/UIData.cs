/*
 * Holds a node's data dictionary on its GameObject and asks the UINode on that object to refresh
 * when the data is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace RalraLia.UILogic
{
    public class UIData : MonoBehaviour
    {

        public string EventName;
        protected Dictionary<string, object> Data = new Dictionary<string, object>();

        protected UINode mUINode;

        public virtual void SetData(Dictionary<string, object> uiData, bool notifyUpdate = true)
        {
            // The caller's dictionary is kept by reference, so its later edits show here; mUINode
            // is only set in Awake, so notifying needs Awake to have run.
            Data = uiData;
            if (notifyUpdate)
            {
                mUINode.OnUpdateData();
            }
        }

        public Dictionary<string, object> GetData()
        {
            return Data;
        }

        private void Awake() 
        {
            mUINode = GetComponent<UINode>();

            if (!string.IsNullOrEmpty(EventName))
            {
            }
        }
    }

}
