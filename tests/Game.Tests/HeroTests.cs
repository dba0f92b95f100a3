/*
 * Drives the starting hero through the running game and checks its stats, the text the HUD shows,
 * and the cutscene and input state. Each test boots past the tutorials with Boot, then presses
 * buttons by hierarchy name with Play.Program.Click or calls HeroLogic and HeroesManager directly.
 * Time moves only when a test calls Host.Frame or Host.Run, so cooldowns, cutscenes and taps
 * resolve only when a test steps them. Private events are read by reflection to check that closed
 * popups leave no handlers behind.
 */
using System.Reflection;
using RalraLia;
using TormeRix.Gameplay;
using TormeRix.Manager;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Heroes through their buttons as play presses them: level up, leader, active skill, the next
	/// hero's unlock and evolution with relic pieces.
	/// </summary>
	public class HeroTests
	{
		/// <summary>Boots into the gameplay scene with the tutorials done and a wave out.</summary>
		static HeroLogic Boot()
		{
			TestGame.StartPastTutorials();
			return HeroesManager.instance.GetHero(0);
		}

		static string Text(string path)
		{
			// GameObject.Find takes a full hierarchy path, so these asserts depend on the HUD
			// names staying as they are; if the path is not found, Find returns null and the
			// GetComponent call throws.
			return GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text;
		}

		[Fact]
		public void LevelUpSpendsThePriceAndRaisesDamageByTheFormulas()
		{
			HeroLogic hero = Boot();
			GameDataManager.instance.AddGold(1000);
			// Gold is read after the top-up, so the difference after the click is exactly the
			// level-up price.
			BigInteger gold = GameDataManager.instance.GetCurrentGold();

			Assert.True(Play.Program.Click("Hero0/UpgradeButton"));

			// The price shown at level 1 is Base_DMG*5*1.1^2 (30.25); damage is Base_DMG*L*1.05^(L-1)
			// at levels 2 and 3; at level 3 the price is Base_DMG*5*1.1^3 (33.3).
			Assert.Equal(2, hero.CharacterStat.Level);
			// With Base_DMG 5, the price is 5*5*1.21 = 30.25.
			Assert.Equal(30.25f, (gold - GameDataManager.instance.GetCurrentGold()).ToFloat(), 3);
			// Damage at level 2 is 5*2*1.05 = 10.5.
			Assert.Equal(10.5f, hero.CharacterStat.Damage.ToFloat(), 3);
			// Damage at level 3 is 5*3*1.1025 = 16.5375.
			Assert.Equal(16.5375f, hero.CharacterStat.NextLevelDamage.ToFloat(), 3);
			Assert.Equal("Lv 2", Text("MenuManager/BattleHUD(Clone)/HeroBar/Hero0/LevelObj/LevelNum"));
			Assert.True(Play.Program.Click("Hero0/UpgradeButton"));
			// At level 3 the price is 5*5*1.331 = 33.275, which is shown as 33.
			Assert.Equal("33", Text("MenuManager/BattleHUD(Clone)/HeroBar/Hero0/UpgradeButton/UpgradePrice"));
		}

		[Fact]
		public void ReachingAPassiveSkillLevelTurnsItOnAndNotifies()
		{
			HeroLogic hero = Boot();
			GameDataManager.instance.AddGold(100000);
			// Eight clicks take the hero from level 1 to level 9, one level short of the passive.
			for (int i = 0; i < 8; i++)
			{
				Play.Program.Click("Hero0/UpgradeButton");
			}
			// The ratio of normal-hit damage to base damage holds only the multipliers, so the
			// passive is checked apart from the base damage's growth with level.
			float before = hero.GetNormalDamage().GetValue().ToFloat() / hero.CurrentDamage.ToFloat();

			Play.Program.Click("Hero0/UpgradeButton");

			// Level 10 unlocks the +50% damage passive on top of the +20% leader skill.
			Assert.Equal(10, hero.CharacterStat.Level);
			// The passive adds to the ratio rather than multiplying it, so with only the leader
			// skill 1.2 becomes 1.7.
			Assert.Equal(before + 0.5f, hero.GetNormalDamage().GetValue().ToFloat() / hero.CurrentDamage.ToFloat(), 3);
			Assert.Equal("Prince: Brute Force unlocked", Text("UserNotifyManager/UnlockPassiveSkillNotify(Clone)/ContentText"));
		}

		[Fact]
		public void LevelUpWithTooLittleGoldChangesNothing()
		{
			HeroLogic hero = Boot();
			// The game is freshly booted and no gold was added, so the price cannot be paid.
			hero.LevelUp();

			Assert.Equal(1, hero.CharacterStat.Level);
			Assert.Equal(5f, hero.CharacterStat.Damage.ToFloat(), 3);
		}

		[Fact]
		public void SettingTheLeaderMovesWhoTaps()
		{
			HeroLogic prince = Boot();
			// Stage 11 unlocks the second hero, as TheNextHeroUnlocksAtItsStage checks.
			HeroesManager.instance.BuyNextHero(new object[] { 11 });
			HeroLogic mermaid = HeroesManager.instance.GetHero(1);
			SingletonMono<PopUpManager>.instance.PushPopup("PopupHeroInfo");
			// Selects the second hero's avatar in the info popup so that LeaderButton acts on that
			// hero.
			Assert.True(Play.Program.Click("PopupHeroInfo_Button_1/AvatarBtn"));
			Assert.True(Play.Program.Click("LeaderButton"));

			Assert.True(mermaid.IsLeader());
			Assert.False(prince.IsLeader());
			Assert.Equal(1, HeroesManager.instance.LeaderId);

			SingletonMono<PopUpManager>.instance.GetCurrentPopup().OnButtonClose();
			// Steps up to 300 frames while a cutscene runs, so that the tap below is made with no
			// cutscene playing.
			for (int i = 0; i < 300 && CutSceneManager.instance.OnCutScene; i++)
			{
				Host.Frame();
			}
			int princeTaps = 0, mermaidTaps = 0;
			prince.OnTapBonus += () => princeTaps++;
			mermaid.OnTapBonus += () => mermaidTaps++;
			// One touch must fire OnTapBonus on the leader alone.
			Host.QueueTouch(new Vector2(360, 640));
			Host.Frame();

			Assert.Equal(0, princeTaps);
			Assert.Equal(1, mermaidTaps);
		}

		[Fact]
		public void CastingTheActiveSkillStartsItsCooldown()
		{
			HeroLogic hero = Boot();

			Assert.True(Play.Program.Click("Hero0/HeroBtn"));

			// Right after the cast the remaining cooldown is above 29 s, and the hero button stays
			// non-interactable while it runs.
			Assert.True(hero.GetActiveSkillRemainCooldownTime() > 29f);
			Assert.False(GameObject.Find("MenuManager/BattleHUD(Clone)/HeroBar/Hero0/HeroBtn").GetComponent<UnityEngine.UI.Button>().interactable);
			Host.Run(2.5f);
			Assert.Equal("28", Text("MenuManager/BattleHUD(Clone)/HeroBar/Hero0/CooldownText"));
			// A second press while cooling down casts nothing.
			hero.PlaySKill();
			// A value still below 29 s shows that the second press did not restart the cooldown.
			Assert.True(hero.GetActiveSkillRemainCooldownTime() < 29f);
		}

		[Fact]
		public void TheNextHeroUnlocksAtItsStage()
		{
			Boot();
			// The array carries the stage reached; stage 10 is one short of the second hero's
			// unlock.
			HeroesManager.instance.BuyNextHero(new object[] { 10 });
			Assert.False(HeroesManager.instance.IsHeroUnlocked(1));

			HeroesManager.instance.BuyNextHero(new object[] { 11 });

			Assert.True(HeroesManager.instance.IsHeroUnlocked(1));
			// Only the second hero unlocks at stage 11.
			Assert.False(HeroesManager.instance.IsHeroUnlocked(2));
			// Find returns only active objects, so null means the lock overlay is gone or hidden.
			Assert.Null(GameObject.Find("MenuManager/BattleHUD(Clone)/HeroBar/Hero1/LockObj"));
		}

		[Fact]
		public void EvolvingNeedsEnoughPiecesAndPlaysTheCutscene()
		{
			HeroLogic hero = Boot();
			// Nine pieces are one short of the 10 that the first evolution needs, so Evolve
			// changes nothing.
			hero.GainRelic(9);
			hero.Evolve();
			Assert.Equal(0, hero.CharacterStat.EvolutionLevel);

			hero.GainRelic(1);
			SingletonMono<PopUpManager>.instance.PushPopup("PopupHeroInfo");
			// The evolution goes through EvolButton and then UnlockButton in the hero popup.
			Assert.True(Play.Program.Click("EvolButton"));
			Assert.True(Play.Program.Click("UnlockButton"));

			Assert.Equal(1, hero.CharacterStat.EvolutionLevel);
			Assert.Equal(0, hero.CharacterStat.EvolutionPieceCollected);
			Assert.True(CutSceneManager.instance.OnCutScene);
			// The text is pieces collected over pieces needed: the 10 pieces were spent, and 30
			// are needed for the next evolution.
			Assert.Equal("0/30", Text("PopUpManager/PopupHeroInfo(Clone)/LevelUpTabGroup/EvolButton/EvolButtonText"));
			Host.Run(10f);
			Assert.False(CutSceneManager.instance.OnCutScene);
		}

		[Fact]
		public void HeroesUnlockedTogetherLeaveNoIntroThatBlocksALaterStop()
		{
			Boot();
			// Stage 21 unlocks the second and the third hero at once: two intros run side by side.
			HeroesManager.instance.BuyNextHero(new object[] { 21 });
			Host.Run(4f);
			Assert.False(CutSceneManager.instance.OnCutScene);

			GameObject boss = WavesManager.instance.mEnemies[0].gameObject;
			// StartIntro returns an id, and ForceStopCoroutine stops only the intro with that id.
			int id = CutSceneManager.instance.StartIntro(boss, new Vector3(0, -2), boss.transform.position);
			Host.Run(1f);
			// Stopping this intro must clear OnCutScene even after two earlier intros overlapped.
			CutSceneManager.instance.ForceStopCoroutine(id);

			Assert.False(CutSceneManager.instance.OnCutScene);
		}

		[Fact]
		public void AnIntroStoppedEarlyGivesTheInputBack()
		{
			Boot();
			GameObject boss = WavesManager.instance.mEnemies[0].gameObject;
			int id = CutSceneManager.instance.StartIntro(boss, new Vector3(0, -2), boss.transform.position);
			Host.Run(1f);
			// While an intro plays, the UI event system object is inactive, so buttons take no
			// input.
			Assert.False(SingletonMono<UIManager>.instance.mUIEventSystem.activeSelf);

			// A wave ended early stops its boss intro.
			CutSceneManager.instance.ForceStopCoroutine(id);

			Assert.True(SingletonMono<UIManager>.instance.mUIEventSystem.activeSelf);
		}

		[Fact]
		public void TheLevelUpTextShowsTheLevelReachedAndItsGain()
		{
			HeroLogic hero = Boot();
			GameDataManager.instance.AddGold(1000);
			// Read before the click, because after it the value would be the gain for level 3.
			BigInteger gain = hero.GetNextLevelBonusDPSDisplay();

			Assert.True(Play.Program.Click("Hero0/UpgradeButton"));

			Assert.Equal(2, hero.CharacterStat.Level);
			// The clone spawned under the upgrade button shows the level reached and the gain read
			// before the click.
			Assert.Equal("LV 2: +" + gain.ToDisplayString(), Text("MenuManager/BattleHUD(Clone)/HeroBar/Hero0/UpgradeButton/LevelUpText(Clone)"));
		}

		[Fact]
		public void ADestroyedHeroInfoPopupLeavesNoHandlerOnTheHeroOrTheInventory()
		{
			HeroLogic hero = Boot();
			Assert.True(Play.Program.Click("CharacterInfoBtn"));
			// Pops the popup with true; one frame then lets the destruction of its components take
			// effect.
			SingletonMono<PopUpManager>.instance.PopPopup(true);
			Host.Frame();

			// Handlers of the popup's destroyed components would still run on the next update.
			System.Delegate heroUpdate = (System.Delegate)typeof(HeroLogic).GetField("OnHeroUpdate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hero);
			System.Delegate equipmentUpdate = (System.Delegate)typeof(InventoryManager).GetField("OnEquipmentUpdated", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SingletonMono<InventoryManager>.instance);
			// Object here is UnityEngine.Object, whose overloaded == compares a destroyed object
			// as equal to null.
			Assert.DoesNotContain(heroUpdate.GetInvocationList(), d => d.Target is Object o && o == null);
			Assert.DoesNotContain(equipmentUpdate.GetInvocationList(), d => d.Target is Object o && o == null);
		}
	}
}
