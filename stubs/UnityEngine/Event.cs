// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
namespace UnityEngine
{
	// Used: the type an event takes once a control has answered it.
	public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, Repaint, Layout, Used, layout = Layout }

	// The GUI event being handled; set by GUIHost around the OnGUI calls, null outside them.
	public class Event
	{
		public static Event current { get; internal set; }
		public EventType type { get; internal set; }
		public Vector2 mousePosition { get; private set; }

		public int button
		{
			get { return 0; }
		}

		public bool isMouse
		{
			get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag; }
		}

		internal Event(EventType type, Vector2 mousePosition)
		{
			this.type = type;
			this.mousePosition = mousePosition;
		}
	}
}
