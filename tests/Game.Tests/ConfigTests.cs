/*
 * Checks the config tables: ConfigManager.Init fills them from the JSON data files,
 * ConfigLoader.LoadDataConfig appends records when given several paths, and
 * LoadDataConfigFromString builds small tables from inline JSON so the achievement and chapter
 * getters can be traced with known numbers.
 */
using RalraLia;
using TormeRix.Config;
using TormeRix.Manager;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>The config tables: loading from the data files and the getters' rules.</summary>
	public class ConfigTests
	{
		[Fact]
		public void TheTablesLoadFromTheDataFiles()
		{
			Host.Reset();
			ConfigManager config = new ConfigManager();
			config.Init();

			Assert.Equal(6, config.mConfigHeroes.GetConfigHeroes().Count);
			for (int id = 0; id < 6; id++)
			{
				Assert.Equal(id, config.mConfigHeroes.GetConfigHero(id).id);
			}
			Assert.NotNull(config.mConfigEnemies.GetConfig(14));
			Assert.NotNull(config.mConfigLevelNormalMode.GetConfig(-1));
			Assert.NotNull(config.mConfigAchievement.GetConfig(9));
			// Only ids 0 to 9 exist; an unknown id answers null rather than throwing.
			Assert.Null(config.mConfigAchievement.GetConfig(10));
			Assert.Equal(3, config.mConfigChapterReward.GetConfigList().Count);
			// Several files append their records.
			ConfigChapterReward twice = null;
			string chapters = "Assets/Resources_Asset/Common/Config/ConfigChapterReward.json";
			// The same file twice appends both copies: 3 + 3 = 6 records, and record 3 repeats
			// record 0.
			ConfigLoader.LoadDataConfig(ref twice, chapters, chapters);
			Assert.Equal(6, twice.GetConfigList().Count);
			Assert.Equal(twice.GetConfigList()[3].Chapter, twice.GetConfigList()[0].Chapter);
			// Quest texts have their placeholders filled once loaded.
			Assert.DoesNotContain("%", config.mConfigQuests.GetConfigList()[0].text);
			Assert.NotEmpty(config.mConfigQuests.GetConfig(QuestType.DAILY_QUEST_SKILL_TYPE));
			Assert.False(config.FakeConfigAvailable);

			DailyRewardManager.DailyRewardConfig daily = null;
			ConfigLoader.LoadDataConfig(ref daily, "Assets/Resources_Asset/Common/Config/ConfigDailyReward.json");
			Assert.Equal(30, daily.GetConfigList().Count);
		}

		[Fact]
		public void AchievementsGrowPastTheirTable()
		{
			ConfigAchievement table = null;
			ConfigLoader.LoadDataConfigFromString(ref table, @"{ ""records"": [ {
				""Id"": 3, ""Requirements"": [ 10, 50 ], ""RequirementPerLevel"": 25, ""MaxLevel"": 10,
				""Rewards"": [ { ""Type"": 0, ""Num"": 100 }, { ""Type"": 1, ""Num"": 200 }, { ""Type"": 0, ""Num"": 300 } ],
				""RewardPerLevel"": { ""Type"": 4, ""Num"": 50 } } ] }");
			AchievementInfo info = table.GetConfig(3);

			// Within the table the reward is read by index: index 1 is 200 of type 1, WoodenChest.
			Assert.Equal(200, info.GetRewardNum(1));
			Assert.Equal(eAchievementRewardType.WoodenChest, info.GetRewardType(1));
			// Past the table the last reward grows by 50 a level, up to MaxLevel - 1.
			Assert.Equal(450, info.GetRewardNum(5));
			Assert.Equal(eAchievementRewardType.DamageBuff, info.GetRewardType(5));
			// Level 12 is capped at MaxLevel - 1 = 9: 300 + 50 × (9 - 2) = 650; level 5 gives 300
			// + 50 × 3 = 450 with the per-level type.
			Assert.Equal(650, info.GetRewardNum(12));

			// Level 1 reads the table (50); level 4 grows by 25 a level: 50 + 25 × 3 = 125; level
			// 30 caps at 9, giving 250.
			Assert.Equal(50, info.GetRequirement(1));
			Assert.Equal(125, info.GetRequirement(4));
			Assert.Equal(250, info.GetRequirement(9));
			Assert.Equal(250, info.GetRequirement(30));
		}

		[Fact]
		public void ChaptersStartWhereThePreviousOneEnds()
		{
			string chapters = @"{ ""records"": [ { ""Chapter"": 1, ""NumberStage"": 10 }, { ""Chapter"": 2, ""NumberStage"": 15 } ] }";
			ConfigChapterReward table = null;
			ConfigLoader.LoadDataConfigFromString(ref table, chapters);

			// Chapter 2 starts after chapter 1's 10 stages, at 11, and its boss is its last stage:
			// 11 + 15 - 1 = 25.
			Assert.Equal(1, table.GetConfig(1).RequireStage);
			Assert.Equal(11, table.GetConfig(2).RequireStage);
			Assert.True(table.GetConfig(2).IsMainBossStage(25));
			Assert.False(table.GetConfig(2).IsMainBossStage(24));
			// Stages before the first chapter fall to chapter 1, and stages past the last chapter
			// fall to the last one.
			Assert.Same(table.GetConfig(1), table.GetConfigByStage(0));
			Assert.Same(table.GetConfig(1), table.GetConfigByStage(10));
			Assert.Same(table.GetConfig(2), table.GetConfigByStage(11));
			Assert.Same(table.GetConfig(2), table.GetConfigByStage(500));
			Assert.Null(table.GetConfig(3));
		}
	}
}
