// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
namespace UnityEngine
{
	public static class Time
	{
		static float levelStart;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelStart; } }

		internal static void Advance(float step)
		{
			time += step;
			deltaTime = step;
			frameCount++;
		}

		internal static void LevelLoaded()
		{
			levelStart = time;
		}

		internal static void Reset()
		{
			time = deltaTime = levelStart = 0;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
