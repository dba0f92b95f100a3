/*
 * Serializable save record for quests. It stores the day of year when the daily set was rolled,
 * the current daily quests keyed by quest id, and how many times each quest id has been claimed.
 */
using System;
using RalraLia;
using TormeRix.Config;
using TormeRix.Gameplay;
using UnityEngine;
using com.spacepuppy.Collections;

namespace TormeRix.Manager
{
	[Serializable]
	public class QuestData {
		public int SAVE_VERSION = 1;

		[Serializable]
		public class QuestDictionary: SerializableDictionaryBase<int, Quest>{}

		[Serializable]
		public class ClaimDictionary : SerializableDictionaryBase<int, uint>{}
		
		public int mDailyQuestTime;
		public QuestDictionary mDailyQuests;
		public ClaimDictionary mClaimedQuests;
		public QuestData()
		{
			mDailyQuestTime = 0;
			mDailyQuests = new QuestDictionary();
			mClaimedQuests = new ClaimDictionary();
		}
	}
}
