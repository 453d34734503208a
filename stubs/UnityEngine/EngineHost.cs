// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// The host's loop (not Unity API): the live objects, the frame order, messages and coroutines.
	public static class EngineHost
	{
		class Routine
		{
			public MonoBehaviour owner;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object wait;
			public int frame;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> messages = new Dictionary<(Type, string, Type), MethodInfo>();
		public static float Step = 0.02f;

		internal static IEnumerable<T> All<T>() where T : Component
		{
			return components.ToArray().OfType<T>().Where(c => c && c.gameObject.activeInHierarchy);
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Frame();
			}
		}

		public static void Frame()
		{
			Time.Advance(Step);
			foreach (MonoBehaviour m in All<MonoBehaviour>())
			{
				if (m.enabled && !m.started)
				{
					m.started = true;
					Send(m, "Start");
				}
			}
			// FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
			// times per frame to keep a fixed timestep.
			Each("FixedUpdate");
			foreach (Rigidbody rb in All<Rigidbody>())
			{
				rb.Step(Time.fixedDeltaTime);
			}
			Each("Update");
			foreach (Routine r in routines.ToArray())
			{
				// Any yielded value other than WWW or AsyncOperation, WaitForEndOfFrame included,
				// resumes on the next frame after Update. Unity resumes WaitForEndOfFrame late in
				// the same frame.
				bool ready = r.wait is WWW w ? w.isDone : !(r.wait is AsyncOperation a) || a.isDone;
				if (!r.owner || ready && r.frame < Time.frameCount && !Advance(r))
				{
					routines.Remove(r);
				}
			}
			foreach (Camera c in All<Camera>())
			{
				if (c.enabled)
				{
					c.SendMessage("OnPostRender", SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach (Event e in GUIHost.FrameEvents())
			{
				GUIHost.Begin(e);
				Each("OnGUI", GUI.RunWindows);
				GUIHost.End();
			}
			Input.EndFrame();
		}

		static void Each(string message, Action after = null)
		{
			foreach (MonoBehaviour m in All<MonoBehaviour>())
			{
				if (m.enabled && m.started)
				{
					Send(m, message);
					after?.Invoke();
				}
			}
		}

		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
			{
				Object.Destroy(g);
			}
			objects.Clear();
			components.Clear();
			routines.Clear();
			Step = 0.02f;
			Time.Reset();
			Input.Reset();
			Application.Reset();
			Screen.Reset();
			SystemInfo.Reset();
			Handheld.vibrations = 0;
			GUIHost.Reset();
			PlayerPrefs.Reset();
			GL.Reset();
		}

		// Calls the named instance method (any visibility, most derived declaration), parameterless or taking arg.
		internal static bool Send(Object target, string name, object arg = null)
		{
			var key = (target.GetType(), name, arg?.GetType());
			if (!messages.TryGetValue(key, out MethodInfo method))
			{
				messages[key] = method = FindMessage(key.Item1, name, key.Item3);
			}
			if (method == null)
			{
				return false;
			}
			object[] args = method.GetParameters().Length == 0 ? null : new[] { arg };
			method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			return true;
		}

		static MethodInfo FindMessage(Type t, string name, Type argType)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (; t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					ParameterInfo[] p = m.GetParameters();
					if (m.Name == name && (p.Length == 0 || p.Length == 1 && argType != null && p[0].ParameterType.IsAssignableFrom(argType)))
					{
						return m;
					}
				}
			}
			return null;
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Routine r = new Routine { owner = owner };
			r.stack.Push(routine);
			if (Advance(r))
			{
				routines.Add(r);
			}
		}

		// Runs the coroutine to its next yield (nested IEnumerators run as sub-coroutines); false when it ended.
		static bool Advance(Routine r)
		{
			r.frame = Time.frameCount;
			while (r.stack.Count > 0)
			{
				IEnumerator top = r.stack.Peek();
				if (!top.MoveNext())
				{
					r.stack.Pop();
				}
				else if (top.Current is IEnumerator sub)
				{
					r.stack.Push(sub);
				}
				else
				{
					r.wait = top.Current;
					return true;
				}
			}
			return false;
		}
	}
}
