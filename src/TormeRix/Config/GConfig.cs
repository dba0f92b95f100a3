/*
 * Defines config record types and the tables that hold them. Each table is a GConfigDataTable
 * subclass whose OnDataLoaded registers the field names that its GetConfig lookups later query.
 * ConfigManager.Init loads each table once from a fixed JSON path, in a set order.
 * LoadDownloadedFakeConfig and LoadFirebaseConfig read further tables from an OnlineConfig folder
 * under the save path. Some records derive values after loading: chapters get their first stage
 * numbers, quest texts get their placeholders filled, and achievement rewards and requirements
 * extend past their tables by a fixed step per level.
 */
using RalraLia;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TormeRix.Config
{
    [Serializable]
    public class AchievementInfo
    {
        public int    Id;
        public string Name;
        public string Description;
        
	    /// <summary>
	    /// Per-level requirement table; GetRequirement extends levels past its end with
	    /// RequirementPerLevel, which needs at least one entry here.
	    /// </summary>
	    public long[] Requirements;
		public AchievementReward[] Rewards;

		public int           MaxLevel;
		public long          RequirementPerLevel;
		public AchievementReward RewardPerLevel;

		public string GPSID;
		

	    //==========================================================

		public long GetRewardNum(int claimLevel)
		{
			if (claimLevel >= MaxLevel)
				claimLevel = MaxLevel-1;
			if (claimLevel < Rewards.Length)
				return Rewards[claimLevel].Num;
			else
				return Rewards[Rewards.Length - 1].Num + RewardPerLevel.Num * (claimLevel - Rewards.Length + 1);
		}

		/// <summary>
		/// Past the Rewards table every level takes RewardPerLevel.Type, while GetRewardNum still
		/// builds on the last table entry's amount.
		/// </summary>
		public eAchievementRewardType GetRewardType(int claimLevel)
		{
			if (claimLevel >= MaxLevel)
				claimLevel = MaxLevel - 1;
			if (claimLevel < Rewards.Length)
				return Rewards[claimLevel].Type;
			else
				return RewardPerLevel.Type;
		}

		public long GetRequirement(int claimLevel)
		{
			// Same clamp and extrapolation as GetRewardNum: with Requirements [100,200],
			// RequirementPerLevel 50 and level 4, the result is 200 + 50*(4-2+1) = 350.
			claimLevel = (claimLevel > MaxLevel - 1) ? MaxLevel - 1 : claimLevel;
			if (claimLevel < Requirements.Length)
				return Requirements[claimLevel];
			else
				return Requirements[Requirements.Length - 1] + RequirementPerLevel * (claimLevel - Requirements.Length + 1);
		}
    }

    /// <summary>
    /// GetConfigList returns the table's own records list, not a copy, so changes to it change the
    /// table.
    /// </summary>
    public class ConfigAchievement : GConfigDataTable<AchievementInfo>
    {
        public ConfigAchievement() : base("ConfigAchievement")
        {
        }

		protected override void OnDataLoaded()
		{
			RebuildIndexField<int>("Id");
		}

		public List<AchievementInfo> GetConfigList()
		{
			return this.records;
		}
		public AchievementInfo GetConfig(int id)
		{
			return this.FindRecordByIndex<int>("Id", id);
		}
    }

    [Serializable]
    public class BossFakeData
    {
		public int id;
        public int Map;
        public int Boss;
        public int Enemy;
        public int Gold_Boss;
        public int Gold_Enemy;
    }

    public class ConfigBossFake : GConfigDataTable<BossFakeData>
    {
        public ConfigBossFake() : base("ConfigBossFake")
        {
        }

        protected override void OnDataLoaded()
        {
			RebuildIndexField<int>("id");
        }

        public List<BossFakeData> GetConfigList()
        {
            return this.records;
        }

        public BossFakeData GetConfig(int id)
        {
			// Negative ids return the first record and ids above the record count return the last;
			// all other ids go through the id index.
			if (id < 0)
				return this.records[0];

			if (id > this.records.Count)
				return this.records[this.records.Count - 1];

            return this.FindRecordByIndex<int>("id", id);
        }
    }

    [Serializable]
    public class ChapterEnemyBalanceData
    {
        public int Stage;
        public BigInteger BossDamage;
        public BigInteger BossHp;
        public BigInteger BossReward;
        public int Wave;
        public BigInteger EnemyDamage;
        public BigInteger EnemyHp;
        public BigInteger EnemyReward;
    }

    public class ConfigChapterEnemyBalance : GConfigDataTable<ChapterEnemyBalanceData>
    {
        public ConfigChapterEnemyBalance() : base("ConfigChapterEnemyBalance")
        {
        }

        protected override void OnDataLoaded()
        {
            RebuildIndexField<int>("Stage");
        }

        public ChapterEnemyBalanceData GetConfig(int id)
        {
            return this.FindRecordByIndex<int>("Stage", id);
        }

        public List<ChapterEnemyBalanceData> GetConfigList()
        {
            return this.records;
        }
    }

    [Serializable]
    public class ChapterRewardData
    {
        public short Chapter;
        public short NumberStage;
        public string RewardType;
        public int RewardValue;
        public string ChapterLand;
        public string MainBossName;
        public TormeRix.Gameplay.eCharacterElement MainBossElement;
        public TormeRix.Gameplay.eCharacterElement[] MiniBossElement;

        /// <summary>
        /// Not read from the data; ConfigChapterReward.OnDataLoaded sets it to this chapter's first
        /// stage number, counted across all chapters.
        /// </summary>
        public int RequireStage
        {
            get;
            set;
        }

        public bool IsMainBossStage(int stageNum)
        {
            // True for the chapter's last stage: with RequireStage 11 and NumberStage 15, that is
            // stage 25.
            return (stageNum == NumberStage + RequireStage - 1);
        }
    }

    public class ConfigChapterReward : GConfigDataTable<ChapterRewardData>
    {
        public ConfigChapterReward() : base("ConfigChapterReward")
        {
        }

        protected override void OnDataLoaded()
        {
            RebuildIndexField<short>("Chapter");
            // Stage numbers start at 1 and build up in list order, not by Chapter value:
            // NumberStage [10,15,20] gives RequireStage 1, 11 and 26.
            int currentStage = 1;
            for (int i = 0; i < this.records.Count; i++)
            {
                this.records[i].RequireStage = currentStage;
                currentStage += this.records[i].NumberStage;
            }
        }

        public ChapterRewardData GetConfig(int id)
        {
            // The index was registered with short keys, so the id is cast to match.
            return this.FindRecordByIndex<short>("Chapter", (short)id);
        }

        public ChapterRewardData GetConfigByStage(int stageNum)
        {
            // Returns the chapter before the first one that starts after stageNum. With starts 1,
            // 11 and 26, stage 12 stops at index 2 and returns chapter 2. Stages below the second
            // chapter's start return the first record, and stages past the last start return the
            // last record.
            for (int i = 1; i < this.records.Count; i++)
            {
                if (this.records[i].RequireStage > stageNum)
                {
                    return this.records[i - 1];
                }
            }
            return this.records[this.records.Count - 1];
        }

        public List<ChapterRewardData> GetConfigList()
        {
            return this.records;
        }
    }

    public class ConfigEnemies : GConfigDataTable<Gameplay.CharacterInfo>
    {
        public ConfigEnemies() : base("ConfigEnemies")
        {
        }

        protected override void OnDataLoaded()
        {
            // Enemies can be found by id or by Name; GetConfigByName uses the second index.
            this.RebuildIndexField<int>("id");
            this.RebuildIndexField<string>("Name");
        }

        public List<Gameplay.CharacterInfo> GetConfigList()
        {
            return this.records;
        }

        public Gameplay.CharacterInfo GetConfig(int id)
        {
            return this.FindRecordByIndex<int>("id", id);
        }

        public Gameplay.CharacterInfo GetConfigByName(string name)
        {
            return this.FindRecordByIndex<string>("Name", name);
        }
    }

    [Serializable]
    public class EquipmentEffectTemplate
    {
        public string Name;
        public int[] Percentage;
        public int[] Amount;
        public float[] Duration;
        public int DropRate;
        public int Beauty = 1;
    }

    [Serializable]
    public class EquipmentTemplate
    {
        public int id;
        public int Type;
        public string Description;
        public string ImagePath;
        public EquipmentEffectTemplate[] Effects;
        public int HeroRequire;
    }

    public class ConfigEquipmentTemplate : GConfigDataTable<EquipmentTemplate>
    {
        public ConfigEquipmentTemplate() : base("ConfigEquipmentTemplate")
        {
        }

        protected override void OnDataLoaded()
        {
            this.RebuildIndexField<int>("id");
            // Type holds many records per key, so GetConfigByType uses FindRecordsByIndex and gets
            // a list back.
            this.RebuildIndexField<int>("Type");
        }

        public List<EquipmentTemplate> GetConfigList()
        {
            return this.records;
        }

        public EquipmentTemplate GetConfig(int id)
        {
            return this.FindRecordByIndex<int>("id", id);
        }

        public List<EquipmentTemplate> GetConfigByType(int type)
        {
            return this.FindRecordsByIndex<int>("Type", type);
        }
    }

    public class ConfigHeroes : GConfigDataTable<Gameplay.CharacterInfo>
    {
        public ConfigHeroes() : base("ConfigHeroes")
        {
        }

        protected override void OnDataLoaded()
        {
            this.RebuildIndexField<int>("id");
        }

        public List<Gameplay.CharacterInfo> GetConfigHeroes()
        {
            return this.records;
        }

        public Gameplay.CharacterInfo GetConfigHero(int id)
        {
            return this.FindRecordByIndex<int>("id", id);
        }
    }

    [Serializable]
    public class ItemStruct
    {
        public int id;
        public ItemType type;
        public string name;
        public string description;
        public string icon;
        public Gameplay.SkillEffectStat[] effect;
    }

    public class ConfigItems : GConfigDataTable<ItemStruct>
    {
        public ConfigItems() : base("ConfigItems")
        {
        }

        protected override void OnDataLoaded()
        {            
			this.RebuildIndexField<int>("id");
            // Indexing by type lets the GetConfigList overload return every item of one ItemType.
            this.RebuildIndexField<ItemType>("type");
        }

        public List<ItemStruct> GetConfigList()
        {
            return this.records;
        }

        public List<ItemStruct> GetConfigList(ItemType type)
        {
            return this.FindRecordsByIndex<ItemType>("type", type);
        }

        public ItemStruct GetConfig(int id)
        {
            return this.FindRecordByIndex<int>("id", id);
        }
    }

    [Serializable]
    public class ConfigLevelNormalModeData
    {
        public int LEVEL;
        /// <summary>
        /// Most values here are strings, not numbers, so callers must parse them.
        /// </summary>
        public string BOSS_DMG;
        public float BOSS_SPD;
        public string BOSS_HP;
        public string BOSS_REWARD;
        public string WAVE_EN;
        public string EN_DMG;
        public float EN_SPD;
        public string EN_HP;
        public string EN_REWARD;
        public float ELEMENT_FACTOR;
		public string OFFLINE_GOLD;
    }

    public class ConfigLevelNormalMode : GConfigDataTable<ConfigLevelNormalModeData>
    {
        public ConfigLevelNormalMode() : base("ConfigLevelNormalMode")
        {
        }

        protected override void OnDataLoaded()
        {
            this.RebuildIndexField<int>("LEVEL");
        }

        public List<ConfigLevelNormalModeData> GetConfigList()
        {
            return this.records;
        }

        public ConfigLevelNormalModeData GetConfig(int id)
        {
            return this.FindRecordByIndex<int>("LEVEL", id);
        }
    }

    public class ConfigManager : Singleton<ConfigManager>
    {
		public ConfigHeroes mConfigHeroes;
		public ConfigEnemies mConfigEnemies;
		public ConfigWaves mConfigWaves;
		public ConfigQuest mConfigQuests;
		public ConfigItems mConfigItems;
		public ConfigEquipmentTemplate mConfigEquipmentTemplate;
		public ConfigLevelNormalMode mConfigLevelNormalMode;
		/// <summary>
		/// Five slots, filled by LoadDownloadedFakeConfig at each hero's id.
		/// </summary>
		public FakeConfigHeroLevel[] mFakeConfigHeroLevel = new FakeConfigHeroLevel[5];
		public ConfigMapNormalMode mConfigMapNormalMode;
        public FormularArray mFormularArray;
        public FakeConfigLevel mFakeConfigLevel;
        /// <summary>
        /// Set in Init from LoadDownloadedFakeConfig, so it tells whether the downloaded level
        /// files were read.
        /// </summary>
        public bool FakeConfigAvailable;
		public ConfigSpecialStage mConfigSpecialStage;
        public ConfigAchievement mConfigAchievement;
        public ConfigChapterReward mConfigChapterReward;
        public ConfigChapterEnemyBalance mConfigChapterEnemyBalance;

		private bool mIsInited = false;
        public void Init()
		{
			// Init runs only once; later calls return at once.
			if (mIsInited)
				return;

			ConfigLoader.LoadDataConfig(ref mConfigHeroes, new string[] { "Assets/Resources_Asset/Common/Config/Config_Hero.json" });
			ConfigLoader.LoadDataConfig(ref mConfigEnemies, new string[] { "Assets/Resources_Asset/Common/Config/Config_Enemy.json" });
			ConfigLoader.LoadDataConfig(ref mConfigWaves, new string[] { "Assets/Resources_Asset/Common/Config/Config_WavePos.json" });
			ConfigLoader.LoadDataConfig(ref mConfigQuests, new string[] { "Assets/Resources_Asset/Common/Config/Config_Quest.json" });
			ConfigLoader.LoadDataConfig(ref mConfigItems, new string[] { "Assets/Resources_Asset/Common/Config/Config_Item.json" });
			ConfigLoader.LoadDataConfig(ref mConfigEquipmentTemplate, new string[] { "Assets/Resources_Asset/Common/Config/Config_EquipmentTemplate.json" });
			ConfigLoader.LoadDataConfig(ref mConfigLevelNormalMode, new string[] { "Assets/Resources_Asset/Common/Config/ConfigLevelNormalMode.json" });
			ConfigLoader.LoadDataConfig(ref mConfigMapNormalMode, new string[] { "Assets/Resources_Asset/Common/Config/ConfigMapNormalMode.json" });
            ConfigLoader.LoadDataConfig(ref mFormularArray, new string[] { "Assets/Resources_Asset/Common/Config/FormulaArray.json" });

            // Must follow the heroes load, because LoadDownloadedFakeConfig walks mConfigHeroes to
            // pick each hero's file.
            FakeConfigAvailable = LoadDownloadedFakeConfig();
			ConfigLoader.LoadDataConfig(ref mConfigSpecialStage, new string[] { "Assets/Resources_Asset/Common/Config/Config_SpecialStage.json" });
            ConfigLoader.LoadDataConfig(ref mConfigAchievement, new string[] { "Assets/Resources_Asset/Common/Config/Config_Achievement.json" });

            // Loaded only if still unset, so a table assigned before Init is kept rather than
            // replaced by the bundled file.
            if (mConfigChapterReward == null)
            {
                ConfigLoader.LoadDataConfig(ref mConfigChapterReward, new string[] { "Assets/Resources_Asset/Common/Config/ConfigChapterReward.json" });
            }
            if (mConfigChapterEnemyBalance == null)
            {
                ConfigLoader.LoadDataConfig(ref mConfigChapterEnemyBalance, new string[] { "Assets/Resources_Asset/Common/Config/ConfigChapterEnemyBalance.json" });
            }
			mIsInited = true;
		}

        public bool LoadDownloadedFakeConfig()
        {
            string savePath = Utility.GetSavePath();
            string configPath = savePath + "/OnlineConfig";

            string configFilePath;
            configFilePath = configPath + "/Config_Level.json";
            // Config_Level.json gates the whole step: without it, no hero files are read and the
            // method returns false.
            if (System.IO.File.Exists(configFilePath))
            {
                ConfigLoader.LoadDataConfigFromString(ref mFakeConfigLevel, System.IO.File.ReadAllText(configFilePath));
                foreach (var hero in mConfigHeroes.GetConfigHeroes())
                {
                    configFilePath = configPath + "/";
                    // Maps each hero Name to its downloaded file name; a name not listed leaves
                    // the path at the folder itself.
                    switch (hero.Name)
                    {
                        case "Jack":
                            configFilePath += "Config_HeroJack.json";
                            break;
                        case "Prince":
                            configFilePath += "Config_HeroBeast.json";
                            break;
                        case "Mermaid":
                            configFilePath += "Config_HeroMermaid.json";
                            break;
                        case "Aladin":
                            configFilePath += "Config_HeroAladdin.json";
                            break;
                        case "Cat":
                            configFilePath += "Config_HeroPussy.json";
                            break;
                    }
                    // The hero's id picks its slot in mFakeConfigHeroLevel.
                    ConfigLoader.LoadDataConfigFromString(ref mFakeConfigHeroLevel[hero.id], System.IO.File.ReadAllText(configFilePath));
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the enemy balance table, then the chapter reward table, from OnlineConfig. It
        /// returns false at the first missing or empty file, and a table already read before that
        /// point stays loaded. It returns true only when both files were read.
        /// </summary>
        public bool LoadFirebaseConfig()
        {
            string savePath = Utility.GetSavePath();
            string configPath = savePath + "/OnlineConfig";

            string configFilePath;
            configFilePath = configPath + "/ConfigChapterEnemyBalance.json";
            if (System.IO.File.Exists(configFilePath))
            {
                var json = System.IO.File.ReadAllText(configFilePath);
                if (string.IsNullOrEmpty(json))
                {
                    return false;
                }
                ConfigLoader.LoadDataConfigFromString(ref mConfigChapterEnemyBalance, json);
            }
            else
            {
                return false;
            }

            configFilePath = configPath + "/ConfigChapterReward.json";
            if (System.IO.File.Exists(configFilePath))
            {
                var json = System.IO.File.ReadAllText(configFilePath);
                if (string.IsNullOrEmpty(json))
                {
                    return false;
                }
                ConfigLoader.LoadDataConfigFromString(ref mConfigChapterReward, json);
            }
            else
            {
                return false;
            }
            return true;
        }
    }


    [Serializable]
    public class ConfigMapNormalModeData
    {
		public int LEVEL  	 ;
		public string LAND	 ;
		public string NAME_EN;
		public string BOSS_NAME;
    }

    public class ConfigMapNormalMode : GConfigDataTable<ConfigMapNormalModeData>
    {
        public ConfigMapNormalMode () : base("ConfigMapNormalMode")
        {
        }

		protected override void OnDataLoaded()
		{
			this.RebuildIndexField<int>("LEVEL");
		}

		public List<ConfigMapNormalModeData> GetConfigList()
		{
			return this.records;
		}
		public ConfigMapNormalModeData GetConfig(int id)
		{
			return this.FindRecordByIndex<int>("LEVEL", id);
		}
    }

    [Serializable]
    public class MapProgressData
    {
		public int id;
        public string RewardTitle;
        public string Background;
        public int StartLevel;
        public int EndLevel;
        public string RewardType;
        public int RewardValue;
    }

    public class ConfigMapProgress : GConfigDataTable<MapProgressData>
    {
        public ConfigMapProgress() : base("ConfigMapProgress")
        {
        }

		protected override void OnDataLoaded()
		{
			this.RebuildIndexField<int>("id");
		}

		public MapProgressData GetConfig(int id)
        {
			return this.FindRecordByIndex<int>("id", id);
        }

		public List<MapProgressData> GetConfigList()
		{ 
			return this.records;
		}
    }

    [Serializable]
	public class QuestInfo
    {
        public int id;
        public QuestType type;
        public int difficulty;
		public string text;
        public string icon;
		public int next_quest;

		#region SerializableDictionary
		/// <summary>
		/// Concrete subclasses that fix the generic dictionary types so the fields below can be
		/// serialized.
		/// </summary>
		[Serializable]
		public class QuestDictionary : com.spacepuppy.Collections.SerializableDictionaryBase<string, long> { }
		[Serializable]
		public class RewardDictionary : com.spacepuppy.Collections.SerializableDictionaryBase<string, float> { }
		#endregion

		public QuestDictionary quest;
		public RewardDictionary reward;

		public void UpdateDescriptionText()
		{
			// Fills each %key% placeholder with its quest value: "Kill %count% foes" with count 10
			// becomes "Kill 10 foes". It overwrites text, so the placeholders are gone after the
			// first call.
			foreach (var pair in quest)
			{
				text = text.Replace('%' + pair.Key + '%', pair.Value.ToString());
			}
		}
    }

	public class ConfigQuest : GConfigDataTable<QuestInfo>
    {
		public ConfigQuest() : base("ConfigQuest")
        {
        }

		protected override void OnDataLoaded()
		{
			this.RebuildIndexField<int>("id");
            this.RebuildIndexField<QuestType>("type");
			// Runs once per load, after the indexes are built, so every quest text gets its values
			// before use.
			foreach(var questInfo in this.records)
			{
				questInfo.UpdateDescriptionText();
			}
		}

		public List<QuestInfo> GetConfigList()
		{
			return this.records;
		}

		public QuestInfo GetConfig(int id)
		{
			return this.FindRecordByIndex<int>("id", id);
		}

        /// <summary>
        /// Overload that returns all quests of one QuestType through the type index.
        /// </summary>
        public List<QuestInfo> GetConfig(QuestType type)
        {
            return this.FindRecordsByIndex<QuestType>("type", type);
        }

    }


    [Serializable]
    public class SpecialStageData
    {
		public string stage_condition;
		public string special_rewards;
        /// <summary>
        /// The multipliers default to 1.0, which leaves health and gold unchanged.
        /// </summary>
        public float boss_hp_multi = 1.0f;
        public float enemy_hp_multi = 1.0f;
        public float boss_gold_multi = 1.0f;
        public float enemy_gold_multi = 1.0f;

        public bool IsMatchStage(int stageID)
        {
            // The first two characters are the operator and the rest is the number: "<=50" matches
            // stage 40, ">=50" does not. Any other operator gives false. A condition shorter than
            // two characters, or with a non-numeric rest, makes Substring or int.Parse throw.
            string condition = stage_condition.Substring(0, 2);
            int value = int.Parse(stage_condition.Substring(2));
            switch (condition)
            {
                case "==":
                    return (stageID == value);
                case "<=":
                    return (stageID <= value);
                case ">=":
                    return (stageID >= value);
            }
            return false;
        }
    }
}
