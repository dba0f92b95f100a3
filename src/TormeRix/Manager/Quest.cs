/*
 * Holds a single quest's saved state as objective counts that fall toward zero as game events
 * arrive. Progress, reward and claim queries read those counts against the quest's config entry.
 * Register caps the counts at their configured totals and subscribes to skill, enemy-death and
 * level-up events. Each handler unsubscribes once its count reaches zero. Most queries read only
 * the first objective or reward in enumeration order.
 */
using System;
using System.Collections.Generic;
using RalraLia;
using TormeRix.Config;
using TormeRix.Gameplay;
using UnityEngine;
using com.spacepuppy.Collections;

namespace TormeRix.Manager
{
	[Serializable]
	public class Quest
	{
		/// <summary>
		/// These keys match objective names in quest config and choose the event that drives each
		/// objective. AllQuest is used only by UnRegister.
		/// </summary>
		public const string SkillQuest = "skill";
		public const string KillQuest = "kill";
		public const string UpgradeQuest = "upgrade";
		public const string AllQuest = "all";

		[Serializable]
		public class ObjectivesDictionary: SerializableDictionaryBase<string, long>{}

		public int mId;
		public ObjectivesDictionary mObjectives;
		public bool mIsClaimed;

		public Quest()
		{
			mId = 0;
			mIsClaimed = false;
			mObjectives = new ObjectivesDictionary();
		}

		/// <summary>
		/// Called for a newly built quest and again after loading from save. Each call adds one
		/// more subscription for every objective that still has a count. Example: a saved kill
		/// count of 7 against a config total of 5 is capped to 5.
		/// </summary>
		public void Register()
		{
			var quest = ConfigManager.instance.mConfigQuests.GetConfig(mId).quest;
			// Walks a copy of the keys, since capping or zeroing a count writes to the dictionary.
			foreach(var objective in new List<string>(mObjectives.Keys))
			{
				if (quest.ContainsKey(objective)) {
					if (quest[objective] < mObjectives[objective]) {
						mObjectives[objective] = quest[objective];
					}

					if (mObjectives[objective] <= 0)
						continue;

					switch (objective)
					{
					case SkillQuest:
						Skill.EventOnPlaySkill += OnPlaySkill;
						break;
					case KillQuest:
						WavesManager.instance.EventOnEnemyDead += OnKillEnemy;
						break;
					case UpgradeQuest:
						HeroLogic.OnLevelUp += OnLevelUp;
						break;
					default:
						Debug.LogError("Unknow quest - " + objective);
						break;
					}
				} else {
					// Objectives missing from config are set to zero so they never subscribe.
					mObjectives[objective] = 0;
				}
			}
		}

		public void UnRegister(string key)
		{
			switch (key)
			{
			case SkillQuest:
				Skill.EventOnPlaySkill -= OnPlaySkill;
				break;
			case KillQuest:
				WavesManager.instance.EventOnEnemyDead -= OnKillEnemy;
				break;
			case UpgradeQuest:
				HeroLogic.OnLevelUp -= OnLevelUp;
				break;
			case AllQuest:
				Skill.EventOnPlaySkill -= OnPlaySkill;
				WavesManager.instance.EventOnEnemyDead -= OnKillEnemy;
				HeroLogic.OnLevelUp -= OnLevelUp;
				break;
			default:
				Debug.LogError("Unknow quest - " + key);
				break;
			}
		}

		void OnPlaySkill()
		{
			OnDataUpdated(SkillQuest);
		}

		void OnKillEnemy()
		{
			OnDataUpdated(KillQuest);
		}

		void OnLevelUp()
		{
			OnDataUpdated(UpgradeQuest);
		}

		void OnDataUpdated(string key)
		{
			// The count holds what remains, so progress is the configured total minus this value.
			mObjectives[key]--;

			if (mObjectives[key] <= 0)
			{
				UnRegister(key);
			}
		}

		public float GetProgress()
		{
			var currentConfig = ConfigManager.instance.mConfigQuests.GetConfig(mId);
			var quest = currentConfig.quest;
			foreach (KeyValuePair<string, long> pair in mObjectives)
			{
				// Example: a total of 10 with 4 remaining gives (10 - 4) / 10 = 0.6. A count that
				// has gone below zero clamps to 1.
				return Mathf.Clamp01((quest[pair.Key] - (float)pair.Value) / (float)quest[pair.Key]);
			}

			return 0;
		}

		public string GetProgressText()
		{
			var currentConfig = ConfigManager.instance.mConfigQuests.GetConfig(mId);
			var quest = currentConfig.quest;
			foreach (KeyValuePair<string, long> pair in mObjectives)
			{
				return string.Format("{0}/{1}", quest[pair.Key] - pair.Value, quest[pair.Key]);
			}

			return string.Empty;
		}

		public string GetRewardText()
		{
			var currentConfig = ConfigManager.instance.mConfigQuests.GetConfig(mId);
			var reward = currentConfig.reward;
			foreach (KeyValuePair<string, float> pair in reward)
			{
				return GameDataManager.GetRewardText(pair.Key, pair.Value);
			}

			return string.Empty;
		}

		public string GetRewardType()
		{
			var currentConfig = ConfigManager.instance.mConfigQuests.GetConfig(mId);
			var reward = currentConfig.reward;
			foreach (KeyValuePair<string, float> pair in reward)
			{
				return pair.Key;
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns true once the first objective has nothing left. It does not look at mIsClaimed,
		/// which ClaimQuest checks.
		/// </summary>
		public bool CanClaim()
		{
			foreach (KeyValuePair<string, long> pair in mObjectives)
			{
				return pair.Value <= 0;
			}

			return false;
		}
	}
}
