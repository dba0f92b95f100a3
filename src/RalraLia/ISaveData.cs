namespace RalraLia
{
	// Data that SaveGameManager keeps: GetData gives the object to write, SetData gets its JSON back (an empty string when none).
	public interface ISaveData
	{
		object GetData();
		void SetData(string json);
	}
}
