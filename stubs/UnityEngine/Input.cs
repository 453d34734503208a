// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		UpArrow,
		DownArrow,
		RightArrow,
		LeftArrow,
		LeftShift,
		LeftControl
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public Touch(TouchPhase phase, Vector2 position, int tapCount)
		{
			this.phase = phase;
			this.position = position;
			this.tapCount = tapCount;
		}

		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
		public int tapCount { get; set; }
	}

	// Input state fed by the host; button presses hold for the frame they are set.
	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<int> mouseButtons = new HashSet<int>();
		static readonly HashSet<string> buttonsDown = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] touches = new Touch[0];
		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		public static bool GetKey(KeyCode key)
		{
			return keys.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return mouseButtons.Contains(button);
		}

		/// <summary>
		/// A button never pressed gives false here. Unity instead throws for a name not set up in
		/// its input settings.
		/// </summary>
		public static bool GetButtonDown(string name)
		{
			return buttonsDown.Contains(name);
		}

		public static float GetAxis(string name)
		{
			// An axis never set gives 0 here. Unity instead throws for an axis not set up in its
			// input settings.
			return axes.TryGetValue(name, out float v) ? v : 0;
		}

		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				keys.Add(key);
			}
			else
			{
				keys.Remove(key);
			}
		}

		public static void SetMouseButton(int button, bool down)
		{
			if (down)
			{
				mouseButtons.Add(button);
			}
			else
			{
				mouseButtons.Remove(button);
			}
		}

		public static void SetAxis(string name, float value)
		{
			axes[name] = value;
		}

		public static void PressButton(string name)
		{
			buttonsDown.Add(name);
		}

		public static void SetTouches(params Touch[] current)
		{
			touches = current;
		}

		internal static void EndFrame()
		{
			buttonsDown.Clear();
		}

		internal static void Reset()
		{
			keys.Clear();
			mouseButtons.Clear();
			buttonsDown.Clear();
			axes.Clear();
			touches = new Touch[0];
			mousePosition = new Vector3();
		}
	}
}
