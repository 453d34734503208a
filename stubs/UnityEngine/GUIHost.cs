// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	// One control drawn in a Repaint: rect in screen coordinates (y down), text "" for none, a texture's name for textures.
	public class GUIRecord
	{
		public string kind;
		public Rect rect;
		public string text;
	}

	// The host's side of the GUI (not Unity API): feeds mouse events and typed text, reads what was drawn.
	public static class GUIHost
	{
		public static readonly List<GUIRecord> Drawn = new List<GUIRecord>();
		static readonly List<Event> queue = new List<Event>();
		static readonly List<(Vector2 at, string text)> typed = new List<(Vector2, string)>();
		static Vector2 mouse;

		public static void Click(Vector2 guiPosition)
		{
			QueueEvent(EventType.MouseDown, guiPosition);
			QueueEvent(EventType.MouseUp, guiPosition);
		}

		public static void QueueEvent(EventType type, Vector2 guiPosition)
		{
			queue.Add(new Event(type, guiPosition));
			mouse = guiPosition;
		}

		public static void Type(Vector2 guiPosition, string text)
		{
			typed.Add((guiPosition, text));
		}

		// Text typed at a point inside r (screen coordinates), taken once; null when none.
		internal static string TakeTyped(Rect r)
		{
			int i = typed.FindIndex(t => r.Contains(t.at));
			if (i < 0)
			{
				return null;
			}
			string text = typed[i].text;
			typed.RemoveAt(i);
			return text;
		}

		// Each queued event preceded by its own Layout, then Layout and Repaint last, as Unity orders them.
		internal static IEnumerable<Event> FrameEvents()
		{
			List<Event> events = new List<Event>();
			foreach (Event e in queue)
			{
				events.Add(new Event(EventType.Layout, e.mousePosition));
				events.Add(e);
			}
			queue.Clear();
			events.Add(new Event(EventType.Layout, mouse));
			events.Add(new Event(EventType.Repaint, mouse));
			return events;
		}

		internal static void Begin(Event e)
		{
			Event.current = e;
			GUI.enabled = true;
			GUI.ResetLayout();
			if (e.type == EventType.Repaint)
			{
				Drawn.Clear();
			}
		}

		internal static void End()
		{
			Event.current = null;
		}

		internal static void Reset()
		{
			Drawn.Clear();
			queue.Clear();
			typed.Clear();
			mouse = Vector2.zero;
			Event.current = null;
			GUI.skin = new GUISkin();
			GUI.enabled = true;
		}
	}
}
