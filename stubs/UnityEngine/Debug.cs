// Stand-in for UnityEngine.Debug (a plain stand-in): log lines go to standard error.
// Debug.logger.logEnabled = false silences Log and LogWarning; errors and exceptions are still written
// (the game turns logging off at start, and a stand-in run needs its errors).
using System;

namespace UnityEngine
{
	public class Logger
	{
		public bool logEnabled { get; set; } = true;
	}

	public static class Debug
	{
		public static Logger logger { get; } = new Logger();

		static void Write(string prefix, object message)
		{
			Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message) { if (logger.logEnabled) Write("", message); }
		public static void LogWarning(object message) { if (logger.logEnabled) Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
	}
}
