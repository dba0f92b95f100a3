using UnityEngine;

namespace RalraLia.UILogic
{
    /// <summary>
    /// A receiver of UI data events, registered with UIDataManager under each of its event names.
    /// </summary>
    public interface IUIDataReceiver
    {
        string[] GetUIDataEventNames();

        void OnUpdateUIData();

        GameObject GetReceiverGameOject();
    }
}
