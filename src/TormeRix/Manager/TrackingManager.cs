/*
 * Fans each analytics event out to every backend in Analytics, which Start fills with a single
 * FirebaseAnalytics instance and initialises. All three TrackEvent overloads go through the same
 * list. On quit a session summary is sent with play time, tap count and current level.
 */
using UnityEngine;
using System.Collections.Generic;
using RalraLia;
using RalraLia.Analytics;

namespace TormeRix.Manager
{
    public class TrackingManager : SingletonMono<TrackingManager>
    {
        private List<IAnalytic> Analytics = new List<IAnalytic>();

        public long NumTap { get; set; }

        void Start()
        {
            NumTap = 0;

            // Backends must be added before the Init loop below, since that loop is the only place
            // they are initialised.
            Analytics.Add(new FirebaseAnalytics());

            foreach (var analytic in Analytics)
                analytic.Init();
        }

        /// <summary>
        /// Returns 0 when the "TotalPlayingDay" key has never been saved.
        /// </summary>
        public static int GetTotalPlayDay()
        {
            return PlayerPrefs.GetInt("TotalPlayingDay", 0);
        }
        
        public void TrackEvent(string eventName)
        {
            foreach (var analytic in Analytics)
                analytic.TrackEvent(eventName);
        }

        public void TrackEvent(string eventName, Dictionary<string, object> parameters)
        {
            foreach (var analytic in Analytics)
                analytic.TrackEvent(eventName, parameters);
        }

        /// <summary>
        /// Wraps the single key/value pair in a new dictionary and forwards it to the dictionary
        /// overload.
        /// </summary>
        public void TrackEvent(string eventName, string Key, string value)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters[Key] = value;
            TrackEvent(eventName, parameters);
        }

        void OnApplicationQuit()
        {
            foreach (var analytic in Analytics)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // timeSinceLevelLoad counts seconds since the last scene load, not since the app
                // started.
                parameters["play_time"] = Time.timeSinceLevelLoad;
                parameters["num_tap"] = NumTap;
                parameters["level"] = StagesManager.instance.GetCurrentLevel();
                analytic.TrackEvent("end_section", parameters);
            }
        }
    }
}
