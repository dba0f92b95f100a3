using RalraLia;
using TormeRix.Manager;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
	public class TutorialTests
	{
		[Fact]
		public void TheFirstTutorialRunsItsStepsAndIsSaved()
		{
			string save = TestGame.NewSaveFolder();
			TestGame.Start(save);

			// A new player gets the first tutorial as soon as there are enemies; the fight waits.
			Assert.True(TestGame.RunUntil(() => TutorialManager.instance.IsOnTutorial(0), 10));
			Assert.True(TutorialManager.instance.OnTutorial);

			// One step per tap.
			Host.QueueTouch(new Vector2(360, 640));
			Host.Run(0.2f);
			Assert.True(TutorialManager.instance.IsCompleteTutorialStep(0, 0));
			Assert.False(TutorialManager.instance.IsCompleteTutorialStep(0, 1));
			Host.QueueTouch(new Vector2(360, 640));
			Host.Run(0.2f);
			Host.QueueTouch(new Vector2(360, 640));
			Host.Run(0.2f);

			Assert.False(TutorialManager.instance.OnTutorial);
			Assert.True(TutorialManager.instance.IsCompleteTutorial(0));

			// Saved at once: a restart without quitting knows it is done and does not start it.
			TestGame.Start(save);
			Assert.True(TutorialManager.instance.IsCompleteTutorial(0));
			Host.Run(3);
			Assert.False(TutorialManager.instance.IsOnTutorial(0));
		}

		[Fact]
		public void AButtonStepEndsWhenItsButtonIsPressed()
		{
			TestGame.Start();
			ProgressTests.TapThroughFirstTutorial();

			bool started = false, done = false;
			TutorialManager.instance.TriggerTutorial(1, () => started = true, () => done = true);
			Assert.True(started);
			Assert.True(TutorialManager.instance.IsOnTutorial(1));

			// A tap elsewhere does not end the step.
			Host.QueueTouch(new Vector2(360, 640));
			Host.Run(0.2f);
			Assert.True(TutorialManager.instance.IsOnTutorial(1));

			string buttonName = TutorialManager.instance.mTutorialConfigs.GetConfig(1).steps[0].button;
			Assert.True(Play.Program.Click(buttonName));
			Host.Run(0.2f);

			Assert.True(done);
			Assert.False(TutorialManager.instance.OnTutorial);
			Assert.True(TutorialManager.instance.IsCompleteTutorial(1));
		}

		[Fact]
		public void AStepOnTheTabAlreadyOpenCanBePressed()
		{
			TestGame.Start();
			ProgressTests.TapThroughFirstTutorial();
			// The hero info popup was last closed on the skill tab, so it reopens there.
			PopUpManager.instance.PushPopup("PopupHeroInfo");
			Assert.True(Play.Program.Click("SkillUpTab"));
			PopUpManager.instance.OnBackKey();

			TutorialManager.instance.TriggerTutorial(TutorialManager.T10_UPGRADE_SUCCESS_RATE, () => PopUpManager.instance.PushPopup("PopupHeroInfo"));
			Assert.True(Play.Program.Click("SkillUpTab"));
			Assert.True(TutorialManager.instance.IsCompleteTutorialStep(TutorialManager.T10_UPGRADE_SUCCESS_RATE, 0));
		}

		[Fact]
		public void AFinishedTutorialDoesNotTriggerAgain()
		{
			TestGame.Start();
			ProgressTests.TapThroughFirstTutorial();

			bool started = false;
			TutorialManager.instance.TriggerTutorial(0, () => started = true);
			Assert.False(started);
			Assert.False(TutorialManager.instance.OnTutorial);

			// Done outside the tutorial: it never starts afterwards.
			TutorialManager.instance.ForceDoneTutorial(6);
			TutorialManager.instance.TriggerTutorial(6, () => started = true);
			Assert.False(started);
			Assert.False(TutorialManager.instance.IsOnTutorial(6));
		}
	}
}
