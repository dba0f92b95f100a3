// Plain stand-in for Firebase Analytics (Firebase.Analytics): events are written to the log (standard error, as
// Debug lines are; not silenced by Debug.logger.logEnabled, which the game turns off), nothing is sent.
using System;
using System.Collections.Generic;

namespace Firebase.Analytics
{
	public class Parameter
	{
		internal readonly string Name;
		internal readonly string Value;

		public Parameter(string parameterName, string parameterValue)
		{
			Name = parameterName;
			Value = parameterValue;
		}
	}

	public static class FirebaseAnalytics
	{
		public static void LogEvent(string name)
		{
			Console.Error.WriteLine("Analytics event: " + name);
		}

		public static void LogEvent(string name, params Parameter[] parameters)
		{
			List<string> parts = new List<string>();
			foreach (Parameter p in parameters) parts.Add(p.Name + "=" + p.Value);
			Console.Error.WriteLine("Analytics event: " + name + " {" + string.Join(", ", parts) + "}");
		}
	}
}
