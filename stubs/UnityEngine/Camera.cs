// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System.Linq;

namespace UnityEngine
{
	// Orthographic only: screen pixels map around the camera position, orthographicSize = half the view height.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public static Camera main
		{
			get
			{
				return EngineHost.All<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera") ?? EngineHost.All<Camera>().FirstOrDefault();
			}
		}

		public static Camera mainCamera { get { return main; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float k = 2 * orthographicSize / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 w = ScreenToWorldPoint(new Vector3(p.x, p.y, 0));
			return new Ray(w, Vector3.forward);
		}
	}
}
