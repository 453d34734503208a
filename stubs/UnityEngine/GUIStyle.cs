// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, MiddleLeft }

	public enum ScaleMode { ScaleAndCrop }

	public class GUIContent
	{
		public string text { get; set; }
		internal Texture image;

		public GUIContent(string text)
		{
			this.text = text;
		}

		public GUIContent(GUIContent other) : this(other.text)
		{
			image = other.image;
		}
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; }

		internal GUIStyleState Copy()
		{
			return new GUIStyleState { background = background, textColor = textColor };
		}
	}

	// A style: plain values; text is measured from fontSize (12 when 0) and padding.
	public class GUIStyle
	{
		public string name { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
		public GUIStyleState onHover { get; set; } = new GUIStyleState();
		public RectOffset border { get; set; } = new RectOffset();
		public RectOffset margin { get; set; } = new RectOffset();
		public RectOffset padding { get; set; } = new RectOffset();

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle o)
		{
			name = o.name;
			font = o.font;
			fontSize = o.fontSize;
			alignment = o.alignment;
			wordWrap = o.wordWrap;
			fixedWidth = o.fixedWidth;
			fixedHeight = o.fixedHeight;
			normal = o.normal.Copy();
			hover = o.hover.Copy();
			active = o.active.Copy();
			onHover = o.onHover.Copy();
			border = Offset(o.border.left, o.border.right, o.border.top, o.border.bottom);
			margin = Offset(o.margin.left, o.margin.right, o.margin.top, o.margin.bottom);
			padding = Offset(o.padding.left, o.padding.right, o.padding.top, o.padding.bottom);
		}

		public static implicit operator GUIStyle(string name)
		{
			return GUI.skin.GetStyle(name);
		}

		internal static RectOffset Offset(int l, int r, int t, int b)
		{
			return new RectOffset { left = l, right = r, top = t, bottom = b };
		}

		float Em { get { return fontSize > 0 ? fontSize : 12; } }

		public Vector2 CalcSize(GUIContent c)
		{
			// Width is estimated as 0.6 em per character of the longest line and height as 1.2 em
			// per line, whereas Unity measures with the font's glyphs. For example, "abc" at
			// fontSize 0 gives 3 * 12 * 0.6 = 21.6, plus the left and right padding.
			string[] lines = c.text.Split('\n');
			float w = c.image != null ? c.image.width : lines.Max(l => l.Length) * Em * 0.6f;
			float h = c.image != null ? c.image.height : lines.Length * Em * 1.2f;
			return new Vector2(fixedWidth > 0 ? fixedWidth : w + padding.left + padding.right, fixedHeight > 0 ? fixedHeight : h + padding.top + padding.bottom);
		}

		// Each text line wraps every (width - padding) / character width characters.
		public float CalcHeight(GUIContent c, float width)
		{
			if (fixedHeight > 0 || c.image != null)
			{
				return CalcSize(c).y;
			}
			int perLine = Math.Max(1, (int)((width - padding.left - padding.right) / (Em * 0.6f)));
			// Lines break at a fixed character count, not at word boundaries as Unity's text
			// layout does. With width 100, padding 4 on each side and em 12, 92 / 7.2 gives 12
			// characters a line, so a 30-character line takes 3 lines.
			int lines = c.text.Split('\n').Sum(l => Math.Max(1, (l.Length + perLine - 1) / perLine));
			return lines * Em * 1.2f + padding.top + padding.bottom;
		}
	}

	// The built-in styles are named like their property in lower case ("button", "textfield", ...).
	public class GUISkin : ScriptableObject
	{
		public Font font { get; set; }
		public GUIStyle box { get; set; }
		public GUIStyle button { get; set; }
		public GUIStyle toggle { get; set; }
		public GUIStyle label { get; set; }
		public GUIStyle textField { get; set; }
		public GUIStyle textArea { get; set; }
		public GUIStyle window { get; set; }
		public GUIStyle horizontalSlider { get; set; }
		public GUIStyle horizontalSliderThumb { get; set; }
		public GUIStyle verticalSlider { get; set; }
		public GUIStyle verticalSliderThumb { get; set; }
		public GUIStyle horizontalScrollbar { get; set; }
		public GUIStyle horizontalScrollbarThumb { get; set; }
		public GUIStyle horizontalScrollbarLeftButton { get; set; }
		public GUIStyle horizontalScrollbarRightButton { get; set; }
		public GUIStyle verticalScrollbar { get; set; }
		public GUIStyle verticalScrollbarThumb { get; set; }
		public GUIStyle verticalScrollbarUpButton { get; set; }
		public GUIStyle verticalScrollbarDownButton { get; set; }
		public GUIStyle scrollView { get; set; }
		public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];

		static readonly PropertyInfo[] Styles = typeof(GUISkin).GetProperties().Where(p => p.PropertyType == typeof(GUIStyle)).ToArray();

		public GUISkin()
		{
			foreach (PropertyInfo p in Styles)
			{
				p.SetValue(this, new GUIStyle { name = p.Name.ToLowerInvariant() });
			}
			foreach (GUIStyle s in new[] { box, button, textField, textArea })
			{
				s.padding = GUIStyle.Offset(4, 4, 4, 4);
			}
			window.padding = GUIStyle.Offset(8, 8, 18, 8);
		}

		public GUIStyle FindStyle(string name)
		{
			return Styles.Select(p => (GUIStyle)p.GetValue(this)).Concat(customStyles).FirstOrDefault(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
		}

		public GUIStyle GetStyle(string name)
		{
			return FindStyle(name) ?? new GUIStyle();
		}
	}
}
