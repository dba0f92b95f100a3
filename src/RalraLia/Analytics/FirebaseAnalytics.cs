using System;
using System.Collections.Generic;
using Firebase.Analytics;

namespace RalraLia.Analytics
{
    /// <summary>
    /// Sends events to Firebase Analytics; parameter values are sent as their text.
    /// </summary>
    public class FirebaseAnalytics : IAnalytic
    {
        public void Init()
        {
            // Firebase needs no setup before its first event.
        }

        public void TrackEvent(string eventName)
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent(eventName);
        }

        public void TrackEvent(string eventName, Dictionary<string, object> parameters)
        {
            List<Parameter> list = new List<Parameter>();
            foreach (KeyValuePair<string, object> pair in parameters)
            {
                list.Add(new Parameter(pair.Key, Convert.ToString(pair.Value)));
            }

            Firebase.Analytics.FirebaseAnalytics.LogEvent(eventName, list.ToArray());
        }
    }
}
