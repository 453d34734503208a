// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System;
using System.Linq;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine("[Log] " + message);
		}

		public static void LogWarning(object message)
		{
			Console.Out.WriteLine("[Warning] " + message);
		}

		public static void LogError(object message)
		{
			Console.Out.WriteLine("[Error] " + message);
		}

		/// <summary>
		/// Break and both DrawLine overloads do nothing here; in Unity, Break pauses the editor and
		/// DrawLine draws in the Scene view.
		/// </summary>
		public static void Break()
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		public static int Range(int min, int max)
		{
			return rng.Next(min, max);
		}
	}

	public static class Types
	{
		public static Type GetType(string typeName, string assemblyName)
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
		}
	}
}
