using System.Collections.Generic;

namespace RalraLia.Analytics
{
    /// <summary>
    /// One analytics backend that TrackingManager sends every event to.
    /// </summary>
    public interface IAnalytic
    {
        void Init();

        void TrackEvent(string eventName);

        void TrackEvent(string eventName, Dictionary<string, object> parameters);
    }
}
