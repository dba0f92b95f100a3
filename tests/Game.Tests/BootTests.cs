/*
 * Boots the game for 0.2 s and checks the loading scene holds a LoadingState whose label reads
 * "Loading", then a percentage.
 */
using TormeRix;
using Xunit;

namespace Game.Tests
{
	public class BootTests
	{
		[Fact]
		public void TheLoadingSceneRunsLoadingState()
		{
			TestGame.Boot(0.2f);

			LoadingState loading = UnityEngine.Object.FindObjectOfType<LoadingState>();
			Assert.NotNull(loading);
			Assert.True(LoadingState.IsInLoadingState());
			Assert.Matches(@"^Loading .*\d+%$", loading.LoadingText.text);
		}
	}
}
