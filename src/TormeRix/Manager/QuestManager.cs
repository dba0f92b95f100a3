/*
 * Manages the daily quest set. SetData builds or loads the saved data and must run before
 * CustomUpdate. CustomUpdate rerolls every quest when the day of year changes, then raises
 * EventOnDailyQuestChange and requests a save. New quests are drawn at a random difficulty from
 * quest types not already in the set, then registered for game events. ClaimQuest pays rewards and
 * counts claims per quest id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using RalraLia;
using TormeRix.Config;
namespace TormeRix.Manager {
    public class QuestManager : SingletonMono<QuestManager>, ISaveData
    {
		public const int MAX_QUEST = 3;

    	private QuestData mData;
        private bool mInited = false;

        public event CustomDelegate.void_None EventOnDailyQuestChange;

    	void Awake()
    	{
            gameObject.SetActive(true);
        }

        public int GetMaxDailyQuest()
    	{
            return MAX_QUEST;
    	}

        public TimeSpan GetNewQuestTime()
        {
            // This is one tick before the day after Utility.GetCurrentDate(). The result is the
            // time left from Utility.GetCurrentTime() until that moment.
            DateTime time = Utility.GetCurrentDate().AddDays(1) - new TimeSpan(1);
            return time - Utility.GetCurrentTime();
        }

    	public void Init()
    	{
            mInited = true;
        }

        public void CustomUpdate()
        {
            DateTime time = Utility.GetCurrentTime();
            // A fresh QuestData has day 0, which DayOfYear (1 to 366) never equals. The first
            // update after new data therefore rerolls the set.
            if (mData.mDailyQuestTime != time.DayOfYear)
            {
                RemoveQuest();
                mData.mDailyQuestTime = time.DayOfYear;

                while (mData.mDailyQuests.Count < GetMaxDailyQuest())
                {
                    AddRandomDailyQuest();
                }

                if (EventOnDailyQuestChange != null)
                    EventOnDailyQuestChange();

                GameDataManager.instance.TriggerSave();
            }
        }

        public void RemoveQuest()
        {
            // Quests are unregistered before the clear so their handlers stop counting for quests
            // that have been discarded.
            foreach (var quest in mData.mDailyQuests.Values)
                quest.UnRegister(Quest.AllQuest);

            mData.mDailyQuests.Clear();
        }

        public static bool IsDailyQuest(Quest quest)
        {
            // Daily types are those at or after DAILY_QUEST_SKILL_TYPE in QuestType order, which
            // is the same range AddRandomDailyQuest draws from.
            return (int)ConfigManager.instance.mConfigQuests.GetConfig(quest.mId).type >= (int)QuestType.DAILY_QUEST_SKILL_TYPE;
        }

        public void AddRandomDailyQuest()
        {
            var allType = new List<QuestType>();
            for (var type = QuestType.DAILY_QUEST_SKILL_TYPE; type < QuestType.NUM; ++type)
                allType.Add(type);

            // Removing the types already held keeps each type in the set at most once.
            foreach (var currentQuest in mData.mDailyQuests.Values)
            {
                allType.Remove(ConfigManager.instance.mConfigQuests.GetConfig(currentQuest.mId).type);
            }

            // Integer Range excludes 10, so roll is 0 to 9. A roll of 9 gives HARD (1 in 10), 0 to
            // 5 gives EASY (6 in 10), and 6 to 8 gives NORMAL (3 in 10).
            int roll = UnityEngine.Random.Range(0, 10);
            QuestDifficult difficulty = QuestDifficult.NORMAL;

            if (roll == 9)
                difficulty = QuestDifficult.HARD;
            else if (roll <= 5)
                difficulty = QuestDifficult.EASY;

            List<int> possibleQuest = new List<int>();
            foreach (var type in allType)
            {
                var questOfType = ConfigManager.instance.mConfigQuests.GetConfig(type);
                foreach (var quest in questOfType)
                {
                    if (quest.difficulty == (int)difficulty)
                        possibleQuest.Add(quest.id);
                }
            }

            // Picks uniformly among the ids whose type is still free and whose difficulty matches
            // the roll.
            roll = UnityEngine.Random.Range(0, possibleQuest.Count);
            mData.mDailyQuests[possibleQuest[roll]] = AddQuest(possibleQuest[roll]);
        }

        public Quest AddQuest(int id) {
            var questInfo = ConfigManager.instance.mConfigQuests.GetConfig(id);
			Quest quest = new Quest ();
			quest.mId = id;

			foreach (string key in questInfo.quest.Keys)
			{
				// The configured totals become the remaining counts, and then Register subscribes
				// each one to its event.
				quest.mObjectives[key] = questInfo.quest[key];
			}

			quest.Register ();

			return quest;
        }

    	public void ClaimQuest(int id)
    	{
    		Quest quest = null;

            // Only an unclaimed quest in the current daily set pays out. Any other id returns with
            // no change.
            if (mData.mDailyQuests.ContainsKey(id) && !mData.mDailyQuests[id].mIsClaimed)
                quest = mData.mDailyQuests[id];

    		if (quest == null)
    			return;

			var questInfo = ConfigManager.instance.mConfigQuests.GetConfig(quest.mId);
            foreach(var key in questInfo.reward.Keys)
            {
                // Config stores reward amounts as floats, and each is cast to BigInteger before
                // GameDataManager receives it.
                GameDataManager.instance.EarnReward(key, (BigInteger)questInfo.reward[key]);
            }

			quest.mIsClaimed = true;

			if (!mData.mClaimedQuests.ContainsKey(quest.mId))
				mData.mClaimedQuests[quest.mId] = 0;

			// Counts claims across days; QuestClaimTime reads the count back.
			mData.mClaimedQuests[quest.mId]++;

			GameDataManager.instance.TriggerSave ();
    	}

    	///Save//////////////////////////////////////////////////////////

        public QuestData.QuestDictionary GetDailyQuests()
        {
            return mData.mDailyQuests;
        }

		public uint QuestClaimTime(int id)
		{
            return mData.mClaimedQuests.ContainsKey(id) ? mData.mClaimedQuests[id] : 0;
		}

        public object GetData()
        {
            return mData;
        }

        public void SetData(string data)
        {
            // An empty string means no save exists, so a fresh set of MAX_QUEST quests is rolled.
            if (data == string.Empty)
            {
                mData = new QuestData();
                while (mData.mDailyQuests.Count < GetMaxDailyQuest())
                {
                    AddRandomDailyQuest();
                }
            }
            else
            {
                mData = JsonUtility.FromJson<QuestData>(data);
                var dailyQuestList = mData.mDailyQuests.Values;
                foreach (var quest in dailyQuestList)
                {
                    // Event subscriptions are not part of the JSON. Each loaded quest therefore
                    // registers again to resume counting.
                    quest.Register();
                }
            }
        }

        public void RegisterSaveData()
        {
            // The quest data is stored under the key "questdata" and registered as mandatory save
            // data.
            Singleton<SaveGameManager>.instance.RegisterMandatoryData("questdata", this);
        }
    	
		public void ShowDailyQuest()
    	{
			SingletonMono<PopUpManager>.instance.PushPopup("PopUpDailyQuest", null);
    	}
    }
}
