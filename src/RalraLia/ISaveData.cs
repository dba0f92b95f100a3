namespace RalraLia
{
	// Data that SaveGameManager keeps: GetData gives the object to write, SetData gets its JSON back (null when none).
	public interface ISaveData
	{
		object GetData();
		void SetData(string json);
	}
}
