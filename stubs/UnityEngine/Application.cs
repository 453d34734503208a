// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer,
		WindowsPlayer,
		OSXWebPlayer,
		WindowsWebPlayer,
		WindowsEditor,
		IPhonePlayer,
		Android,
		LinuxPlayer
	}

	public enum SystemLanguage
	{
		English,
		French,
		German,
		Spanish
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum ScreenOrientation
	{
		LandscapeLeft
	}

	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop
	}

	// Settable by the host; Reset() restores the defaults.
	public static class Application
	{
		static string streaming;
		public static string dataPath { get; set; }
		public static string streamingAssetsPath { get { return streaming ?? Path.Combine(dataPath, "StreamingAssets"); } set { streaming = value; } }
		public static string persistentDataPath { get; set; }
		public static string absoluteURL { get; set; }
		/// <summary>
		/// Defaults to LinuxPlayer on any machine, unlike Unity, which reports the platform it runs
		/// on.
		/// </summary>
		public static RuntimePlatform platform { get; set; }
		public static SystemLanguage systemLanguage { get; set; }
		public static NetworkReachability internetReachability { get; set; }
		public static bool isPlaying { get; set; }
		public static bool isEditor { get; set; }
		public static bool isQuitting { get; set; }
		public static int loadedLevel { get; private set; }

		static Application()
		{
			Reset();
		}

		// As Unity, writes the PlayerPrefs to disk when the application quits.
		public static void Quit()
		{
			isQuitting = true;
			PlayerPrefs.Save();
		}

		public static void LoadLevel(int index)
		{
			foreach (GameObject g in EngineHost.objects.ToArray())
			{
				if (g.transform.parent == null && !g.dontDestroyOnLoad)
				{
					Object.Destroy(g);
				}
			}
			loadedLevel = index;
			Time.LevelLoaded();
		}

		internal static void Reset()
		{
			dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
			streaming = null;
			persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
			Directory.CreateDirectory(persistentDataPath);
			absoluteURL = "";
			platform = RuntimePlatform.LinuxPlayer;
			systemLanguage = SystemLanguage.English;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			isPlaying = true;
			isEditor = isQuitting = false;
			loadedLevel = 0;
		}
	}

	public static class Screen
	{
		public static int width { get; set; }
		public static int height { get; set; }
		public static float dpi { get; set; }
		public static ScreenOrientation orientation { get; set; }
		public static bool showCursor { get; set; }

		static Screen()
		{
			Reset();
		}

		internal static void Reset()
		{
			width = 1024;
			height = 768;
			dpi = 160;
			orientation = ScreenOrientation.LandscapeLeft;
			showCursor = true;
		}
	}

	public static class SystemInfo
	{
		public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
		public static bool supportsVibration { get; set; }

		internal static void Reset()
		{
			deviceType = DeviceType.Desktop;
			supportsVibration = false;
		}
	}

	public static class Handheld
	{
		public static int vibrations;

		/// <summary>
		/// Only counts calls, unlike Unity, which vibrates the device.
		/// </summary>
		public static void Vibrate()
		{
			vibrations++;
		}
	}
}
