// Stand-in for UnityEngine.Random (the Unity engine is not available here): a System.Random.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Random = new System.Random();

		// min inclusive, max exclusive; min when the range is empty.
		public static int Range(int min, int max)
		{
			return max <= min ? min : s_Random.Next(min, max);
		}

		// Both ends inclusive.
		public static float Range(float min, float max)
		{
			return min + (float)s_Random.NextDouble() * (max - min);
		}
	}
}
