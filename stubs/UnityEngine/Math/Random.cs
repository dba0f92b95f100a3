// Plain stand-in for Unity's Random: Range (int max exclusive, float max inclusive), on System.Random.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random sRandom = new System.Random();

		public static int Range(int min, int max)
		{
			if (min < max)
				return sRandom.Next(min, max);
			if (min == max)
				return min;
			return sRandom.Next(max + 1, min + 1);
		}

		public static float Range(float min, float max)
		{
			return min + (float)sRandom.NextDouble() * (max - min);
		}
	}
}
