// Plain stand-in for the Google Play Games saved-game types (GooglePlayGames.BasicApi.SavedGame) that the game's
// cloud save names; the saved games themselves are files kept by the GooglePlayServiceManager stand-in.
namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus
	{
		Success = 1,
		AuthenticationError = -3
	}

	public interface ISavedGameMetadata
	{
	}
}
