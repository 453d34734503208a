// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
namespace UnityEngine
{
	public struct Rect
	{
		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Rect(Rect r) : this(r.x, r.y, r.width, r.height)
		{
		}

		public float xMax { get { return x + width; } set { width = value - x; } }
		public float yMax { get { return y + height; } }

		/// <summary>
		/// Only a setter here, and yMax has only a getter. In Unity's Rect, both can be read and
		/// set.
		/// </summary>
		public Vector2 center
		{
			set
			{
				x = value.x - width / 2;
				y = value.y - height / 2;
			}
		}

		public void Set(float x, float y, float width, float height)
		{
			this = new Rect(x, y, width, height);
		}

		public bool Contains(Vector2 p)
		{
			return p.x >= x && p.x < xMax && p.y >= y && p.y < yMax;
		}

		public override string ToString() { return $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})"; }
	}

	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
	}
}
