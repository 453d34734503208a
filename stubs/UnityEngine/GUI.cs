// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Immediate-mode GUI: controls drawn in a Repaint are recorded in GUIHost.Drawn; buttons and toggles
	// answer the MouseUp event inside their rect; text controls take what the host typed into them.
	public class GUI
	{
		public delegate void WindowFunction(int id);

		public static GUISkin skin { get; set; } = new GUISkin();
		public static bool enabled { get; set; } = true;

		// A layout area: screen origin of its coordinates, start, cursor, width and lowest point reached.
		internal class Area
		{
			public Vector2 origin;
			public float x0, y0, x, y, width, bottom;
			public bool horizontal;
			public GUILayoutOption[] options;
		}

		static readonly List<Area> areas = new List<Area>();
		static readonly List<Action> windows = new List<Action>();

		internal static Area Top
		{
			get { return areas[areas.Count - 1]; }
		}

		internal static void ResetLayout()
		{
			areas.Clear();
			windows.Clear();
			Push(Vector2.zero, 0, 0, Screen.width, false);
			GUILayoutUtility.last = new Rect();
		}

		// As Unity collects windows, their functions run after the OnGUI that declared them.
		internal static void AddWindow(Action window)
		{
			windows.Add(window);
		}

		internal static void RunWindows()
		{
			Action[] declared = windows.ToArray();
			windows.Clear();
			Array.ForEach(declared, window => window());
		}

		internal static void Push(Vector2 origin, float x, float y, float width, bool horizontal, params GUILayoutOption[] options)
		{
			areas.Add(new Area { origin = origin, x0 = x, y0 = y, x = x, y = y, width = width, bottom = y, horizontal = horizontal, options = options });
		}

		internal static Area Pop()
		{
			Area a = Top;
			areas.RemoveAt(areas.Count - 1);
			return a;
		}

		// Records a control (in Repaint; at index `at` when given) and returns its rect in screen coordinates.
		internal static Rect Draw(string kind, Rect r, string text, int at = -1)
		{
			r = new Rect(r.x + Top.origin.x, r.y + Top.origin.y, r.width, r.height);
			if (Event.current.type == EventType.Repaint)
			{
				GUIHost.Drawn.Insert(at < 0 ? GUIHost.Drawn.Count : at, new GUIRecord { kind = kind, rect = r, text = text ?? "" });
			}
			return r;
		}

		internal static bool Clicked(string kind, Rect r, string text)
		{
			Event e = Event.current;
			// A button or toggle fires on any MouseUp inside its rect, even if the press began
			// elsewhere. Unity fires a button only when the press also started on that control.
			if (!Draw(kind, r, text).Contains(e.mousePosition) || e.type != EventType.MouseUp || !enabled)
			{
				return false;
			}
			e.type = EventType.Used;
			return true;
		}

		static string Edit(string kind, Rect r, string text, int maxLength, string shown)
		{
			r = Draw(kind, r, shown);
			string t = (enabled ? GUIHost.TakeTyped(r) : null) ?? text;
			return t.Length > maxLength ? t.Substring(0, maxLength) : t;
		}

		internal static string Name(Texture t)
		{
			return t ? t.name : "";
		}

		public static void BeginGroup(Rect r)
		{
			// No clipping happens here; only the origin moves. Unity clips the group's content to
			// its rect.
			Push(Top.origin + new Vector2(r.x, r.y), 0, 0, r.width, false);
		}

		public static void EndGroup()
		{
			Pop();
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scroll, Rect view)
		{
			Draw("ScrollView", position, "");
			Push(Top.origin + new Vector2(position.x - scroll.x, position.y - scroll.y), 0, 0, view.width, false);
			// The scroll position is returned unchanged and no scrollbars are drawn. Unity updates
			// the position from user input.
			return scroll;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scroll, Rect view, bool alwaysHorizontal, bool alwaysVertical)
		{
			// The scrollbar flags here, and the scrollbar styles in the next overload, are
			// ignored.
			return BeginScrollView(position, scroll, view);
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scroll, Rect view, GUIStyle horizontal, GUIStyle vertical)
		{
			return BeginScrollView(position, scroll, view);
		}

		public static void EndScrollView()
		{
			Pop();
		}

		public static void Box(Rect r, string text)
		{
			Draw("Box", r, text);
		}

		public static void Box(Rect r, string text, GUIStyle style)
		{
			// The style is ignored here, as in the other overloads taking a GUIStyle. Only the
			// kind, rect and text are recorded.
			Draw("Box", r, text);
		}

		public static void Box(Rect r, Texture image)
		{
			Draw("Box", r, Name(image));
		}

		public static void Label(Rect r, string text)
		{
			Draw("Label", r, text);
		}

		public static void Label(Rect r, string text, GUIStyle style)
		{
			Draw("Label", r, text);
		}

		public static void Label(Rect r, GUIContent content, GUIStyle style)
		{
			Draw("Label", r, content.text);
		}

		public static void DrawTexture(Rect r, Texture image)
		{
			Draw("DrawTexture", r, Name(image));
		}

		public static void DrawTexture(Rect r, Texture image, ScaleMode mode)
		{
			Draw("DrawTexture", r, Name(image));
		}

		public static bool Button(Rect r, string text, GUIStyle style)
		{
			return Clicked("Button", r, text);
		}

		public static bool Toggle(Rect r, bool value, string text)
		{
			return Clicked("Toggle", r, text) != value;
		}

		public static bool Toggle(Rect r, bool value, string text, GUIStyle style)
		{
			return Clicked("Toggle", r, text) != value;
		}

		public static string TextField(Rect r, string text, int maxLength, GUIStyle style)
		{
			return Edit("TextField", r, text, maxLength, text);
		}

		public static string PasswordField(Rect r, string password, char mask, int maxLength, GUIStyle style)
		{
			return Edit("PasswordField", r, password, maxLength, new string(mask, password.Length));
		}

		public static string TextArea(Rect r, string text, int maxLength, GUIStyle style)
		{
			return Edit("TextArea", r, text, maxLength, text);
		}
	}

	public class GUILayoutOption
	{
		internal string kind;
		internal float value;
	}

	public class GUILayoutUtility
	{
		internal static Rect last;

		public static Rect GetLastRect()
		{
			return last;
		}
	}

	// A plain top-down stack (left to right inside BeginHorizontal); rects are relative to the current window/group.
	public class GUILayout
	{
		static GUILayoutOption Option(string kind, float value)
		{
			return new GUILayoutOption { kind = kind, value = value };
		}

		public static GUILayoutOption Width(float v) { return Option("Width", v); }
		public static GUILayoutOption MinWidth(float v) { return Option("MinWidth", v); }
		public static GUILayoutOption MaxWidth(float v) { return Option("MaxWidth", v); }
		public static GUILayoutOption MinHeight(float v) { return Option("MinHeight", v); }
		public static GUILayoutOption MaxHeight(float v) { return Option("MaxHeight", v); }
		public static GUILayoutOption ExpandWidth(bool v) { return Option("ExpandWidth", v ? 1 : 0); }

		static float Clamp(float v, GUILayoutOption[] options, string exact, string min, string max)
		{
			foreach (GUILayoutOption o in options)
			{
				v = o.kind == exact ? o.value : o.kind == min ? Math.Max(v, o.value) : o.kind == max ? Math.Min(v, o.value) : v;
			}
			return v;
		}

		static float Free(GUI.Area a)
		{
			return a.horizontal ? a.x0 + a.width - a.x : a.width;
		}

		static Rect Place(float w, float h)
		{
			GUI.Area a = GUI.Top;
			Rect r = new Rect(a.x, a.y, w, h);
			if (a.horizontal)
			{
				a.x += w;
			}
			else
			{
				a.y += h;
			}
			a.bottom = Math.Max(a.bottom, r.yMax);
			return GUILayoutUtility.last = r;
		}

		// Full width in a vertical area, the content's width in a horizontal one; height from the style.
		static Rect Next(GUIContent c, GUIStyle s, GUILayoutOption[] options)
		{
			GUI.Area a = GUI.Top;
			bool expand = Array.Exists(options, o => o.kind == "ExpandWidth" && o.value != 0);
			float w = Clamp(a.horizontal && !expand ? s.CalcSize(c).x : Free(a), options, "Width", "MinWidth", "MaxWidth");
			return Place(w, Clamp(s.CalcHeight(c, w), options, null, "MinHeight", "MaxHeight"));
		}

		public static Rect Window(int id, Rect r, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			return Window(id, r, func, text, GUI.skin.window, options);
		}

		// In screen coordinates; the function runs after the OnGUI, its content starting below the title (padding.top),
		// and the window drawn grows to the content.
		public static Rect Window(int id, Rect r, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
		{
			r.width = Clamp(r.width, options, "Width", "MinWidth", "MaxWidth");
			r.height = Clamp(r.height, options, null, "MinHeight", "MaxHeight");
			GUI.AddWindow(() =>
			{
				int at = GUIHost.Drawn.Count;
				RectOffset p = style.padding;
				GUI.Push(new Vector2(r.x, r.y), p.left, p.top, r.width - p.left - p.right, false);
				func(id);
				Rect drawn = r;
				drawn.height = Clamp(Math.Max(r.height, GUI.Pop().bottom + p.bottom), options, null, "MinHeight", "MaxHeight");
				GUI.Draw("Window", drawn, text, at);
			});
			// Only the options' clamps change the returned rect. The height grown to the content
			// is drawn but not returned, unlike Unity, whose layout window returns its resized
			// rect.
			return r;
		}

		static void Begin(bool horizontal, GUILayoutOption[] options)
		{
			GUI.Area a = GUI.Top;
			GUI.Push(a.origin, a.x, a.y, Clamp(Free(a), options, "Width", "MinWidth", "MaxWidth"), horizontal, options);
		}

		static void End()
		{
			GUI.Area a = GUI.Pop();
			Place(a.width, Clamp(a.bottom - a.y0, a.options, null, "MinHeight", "MaxHeight"));
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
			Begin(true, options);
		}

		public static void EndHorizontal()
		{
			End();
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
			Begin(false, options);
		}

		public static void EndVertical()
		{
			End();
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
			Label(text, GUI.skin.label, options);
		}

		public static void Label(GUIContent content, params GUILayoutOption[] options)
		{
			Label(content.text, GUI.skin.label, options);
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			GUI.Draw("Label", Next(new GUIContent(text), style, options), text);
		}

		public static void Box(Texture image, params GUILayoutOption[] options)
		{
			Box(image, GUI.skin.box, options);
		}

		public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options)
		{
			GUI.Draw("Box", Next(new GUIContent("") { image = image }, style, options), GUI.Name(image));
		}

		public static bool Button(GUIContent content, params GUILayoutOption[] options)
		{
			return Button(content.text, GUI.skin.button, options);
		}

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.Clicked("Button", Next(new GUIContent(text), style, options), text);
		}

		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUI.Clicked("Toggle", Next(new GUIContent(text), style, options), text) != value;
		}
	}
}
