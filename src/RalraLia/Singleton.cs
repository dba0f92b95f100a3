namespace RalraLia
{
	// A plain singleton: the one instance is made the first time it is asked for.
	public class Singleton<T> where T : class, new()
	{
		private static T mInstance;

		public static T instance
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = new T();
				}
				return mInstance;
			}
		}
	}
}
