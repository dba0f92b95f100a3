using System.Collections.Generic;

namespace RalraLia.UILogic
{
    /// <summary>
    /// Maps UI data event names to their receivers; a request for an event refreshes every
    /// receiver registered under it.
    /// </summary>
    public class UIDataManager : Singleton<UIDataManager>
    {
        private Dictionary<string, List<IUIDataReceiver>> mReceivers = new Dictionary<string, List<IUIDataReceiver>>();

        /// <summary>
        /// Registers under each of the receiver's event names; a second registration under the
        /// same name is ignored.
        /// </summary>
        public void RegisterAsReceiver(IUIDataReceiver receiver)
        {
            string[] names = receiver.GetUIDataEventNames();
            if (names == null)
            {
                return;
            }
            foreach (var name in names)
            {
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }
                List<IUIDataReceiver> list;
                if (!mReceivers.TryGetValue(name, out list))
                {
                    list = new List<IUIDataReceiver>();
                    mReceivers[name] = list;
                }
                if (!list.Contains(receiver))
                {
                    list.Add(receiver);
                }
            }
        }

        public void UnRegisterReceiver(IUIDataReceiver receiver, string eventName)
        {
            List<IUIDataReceiver> list;
            if (eventName != null && mReceivers.TryGetValue(eventName, out list))
            {
                list.Remove(receiver);
            }
        }

        /// <summary>
        /// Null when nothing registered under eventName.
        /// </summary>
        public List<IUIDataReceiver> GetDataReceiver(string eventName)
        {
            List<IUIDataReceiver> list;
            return eventName != null && mReceivers.TryGetValue(eventName, out list) ? list : null;
        }

        /// <summary>
        /// Refreshes the receivers of eventName. A receiver whose object was destroyed is skipped.
        /// </summary>
        public void OnUpdateRequest(string eventName, object[] args)
        {
            List<IUIDataReceiver> list = GetDataReceiver(eventName);
            if (list == null)
            {
                return;
            }
            foreach (var receiver in list.ToArray())
            {
                if (receiver.GetReceiverGameOject() == null)
                {
                    continue;
                }
                receiver.OnUpdateUIData();
            }
        }
    }
}
