// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad;
		bool activeSelf = true;
		public string tag = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			EngineHost.objects.Add(this);
			transform = new Transform();
			Attach(transform);
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal bool activeInHierarchy
		{
			get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public bool active
		{
			get { return activeSelf; }
			set
			{
				if (value == activeSelf)
				{
					return;
				}
				bool was = activeInHierarchy;
				activeSelf = value;
				if (activeInHierarchy != was)
				{
					SetLive(value);
				}
			}
		}

		// Sends Awake (first time) and OnEnable, or OnDisable, to this object's behaviours and its active children.
		void SetLive(bool on)
		{
			foreach (Component c in components.ToArray())
			{
				if (on)
				{
					Wake(c);
				}
				else if (c is MonoBehaviour m && m.awoken && m.enabled)
				{
					EngineHost.Send(m, "OnDisable");
				}
			}
			foreach (Transform t in transform.children.ToArray())
			{
				if (t.gameObject.activeSelf)
				{
					t.gameObject.SetLive(on);
				}
			}
		}

		static void Wake(Component c)
		{
			if (c is MonoBehaviour m && m)
			{
				if (!m.awoken)
				{
					m.awoken = true;
					EngineHost.Send(m, "Awake");
				}
				if (m.enabled)
				{
					EngineHost.Send(m, "OnEnable");
				}
			}
		}

		void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			EngineHost.components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(r.type) == null)
				{
					AddComponent(r.type);
				}
			}
			Component c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (activeInHierarchy)
			{
				Wake(c);
			}
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		internal Component GetComponent(Type type)
		{
			return components.FirstOrDefault(type.IsInstanceOfType);
		}

		public static GameObject Find(string name)
		{
			// Only the whole name is compared, so a name containing '/' finds nothing here,
			// whereas Unity's Find treats it as a path through the hierarchy.
			return EngineHost.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		internal override void DestroyNow()
		{
			foreach (Transform t in transform.children.ToArray())
			{
				Destroy(t.gameObject);
			}
			bool live = activeInHierarchy;
			foreach (Component c in components.ToArray())
			{
				c.Remove(live);
			}
			transform.parent = null;
			EngineHost.objects.Remove(this);
			destroyed = true;
		}
	}
}
