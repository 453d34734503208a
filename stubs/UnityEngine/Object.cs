// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum HideFlags
	{
		None = 0,
		HideAndDontSave = 13
	}

	public class Object
	{
		internal bool destroyed;
		internal bool dying;
		public virtual string name { get; set; }
		public HideFlags hideFlags { get; set; }

		public Object()
		{
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object o)
		{
			return o is Object ob ? this == ob : o == null && !this;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		// Marks destroyed at once; GameObject and Component override to send messages and unregister.
		internal virtual void DestroyNow()
		{
			destroyed = true;
		}

		/// <summary>
		/// The object is torn down at once, within the call. Unity delays the actual destruction
		/// until after the current update loop.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (o && !o.dying)
			{
				o.dying = true;
				o.DestroyNow();
			}
		}

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			g.dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type t)
		{
			return EngineHost.All<Component>().FirstOrDefault(t.IsInstanceOfType);
		}
	}

	public class ScriptableObject : Object
	{
	}
}
