// Stand-in for the game's time service RalraLia.TimeServer (a plain stand-in): there is no time server here.
// It answers this machine's clock: IsServerTime turns true when it starts, and OnTimeAvailale is raised then.
using System;
using UnityEngine;

namespace RalraLia
{
	public class TimeServer : SingletonMono<TimeServer>
	{
		public static event CustomDelegate.void_None OnTimeAvailale;

		public bool IsServerTime { get; private set; }

		public DateTime CurrentDateTime
		{
			get { return DateTime.Now; }
		}

		void Start()
		{
			IsServerTime = true;
			if (OnTimeAvailale != null)
			{
				OnTimeAvailale();
			}
		}
	}
}
