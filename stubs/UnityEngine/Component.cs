// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		DontRequireReceiver = 1
	}

	public class Component : Object
	{
		internal bool awoken;
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		// Self first, then children depth-first; without includeInactive only objects active in the hierarchy.
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			Collect(transform, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, bool all, List<T> found)
		{
			if (all || t.gameObject.activeInHierarchy)
			{
				found.AddRange(t.gameObject.components.OfType<T>());
			}
			foreach (Transform c in t.children)
			{
				Collect(c, all, found);
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			// The options are ignored here, so a missing receiver is always silent. In Unity it is
			// silent only with DontRequireReceiver.
			SendMessage(methodName, (object)null);
		}

		// Also how the host sends OnTrigger*/OnCollision* with the Collider/Collision it builds.
		public void SendMessage(string methodName, object value)
		{
			// A message that no behaviour takes is dropped without a report here, unlike Unity's
			// SendMessage with a value, which logs an error.
			foreach (MonoBehaviour m in gameObject.components.OfType<MonoBehaviour>().ToArray())
			{
				EngineHost.Send(m, methodName, value);
			}
		}

		internal override void DestroyNow()
		{
			Remove(gameObject.activeInHierarchy);
		}

		// Sends OnDisable/OnDestroy to an awoken behaviour, then unregisters this component.
		internal void Remove(bool live)
		{
			if (this is MonoBehaviour m && awoken)
			{
				if (live && m.enabled)
				{
					EngineHost.Send(m, "OnDisable");
				}
				EngineHost.Send(m, "OnDestroy");
			}
			gameObject.components.Remove(this);
			EngineHost.components.Remove(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		bool on = true;

		public bool enabled
		{
			get { return on; }
			set
			{
				if (on != value)
				{
					on = value;
					if (this is MonoBehaviour && awoken && gameObject.activeInHierarchy)
					{
						EngineHost.Send(this, value ? "OnEnable" : "OnDisable");
					}
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void StartCoroutine(IEnumerator routine)
		{
			EngineHost.StartCoroutine(this, routine);
		}
	}

	public class Transform : Component
	{
		Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		/// <summary>
		/// World rotation is the local rotation here and ignores the parents' rotations, unlike
		/// Unity.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public int childCount { get { return children.Count; } }

		public Transform parent
		{
			get { return parentT; }
			set
			{
				parentT?.children.Remove(this);
				parentT = value;
				value?.children.Add(this);
			}
		}

		public Vector3 position
		{
			// World position only adds the parents' positions here; Unity also applies their
			// rotation and scale.
			get { return parentT != null ? parentT.position + localPosition : localPosition; }
			set { localPosition = parentT != null ? value - parentT.position : value; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void RotateAroundLocal(Vector3 axis, float angle)
		{
			localRotation = localRotation * Quaternion.AngleAxis(angle * 57.29578f, axis);
		}
	}
}
