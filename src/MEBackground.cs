/*
 * Builds a quad spanning -1 to 1 on x and y at wake-up, with UVs that cover the whole texture.
 * When a material is assigned, it attaches that material and scrolls the texture offset sideways
 * each frame.
 */
using UnityEngine;


public class MEBackground : MonoBehaviour
{

	public Material m_material = null;
	protected MeshFilter m_meshFilter = null;
	protected MeshRenderer m_meshRender = null;


	public Vector2 m_uv = Vector2.zero;

	void Awake()
	{
		Mesh mesh = new Mesh();
		Vector3[] vertices = new Vector3[4] {
			new Vector3( -1, -1, 0),
			new Vector3( -1, 1, 0),
			new Vector3(1, 1, 0),
			new Vector3(1, -1, 0)
		};
		mesh.vertices = vertices;
		// The two triangles run clockwise as seen from a camera looking along +z, which Unity
		// draws as front faces.
		int[] tri = new int[6] { 0, 1, 2, 2, 3, 0 };
		mesh.triangles = tri;
		m_meshFilter = gameObject.AddComponent<MeshFilter>();
		m_meshFilter.mesh = mesh;
		mesh.RecalculateNormals();
		Vector2[] uv = new Vector2[4] {
			new Vector2(0, 0),
			new Vector2(0, 1),
			new Vector2(1, 1),
			new Vector2(1, 0)
		};
		mesh.uv = uv;

		if (m_material != null)
		{
			m_meshRender = gameObject.AddComponent<MeshRenderer>();
			m_meshRender.material = m_material;
		}
	}
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		if (m_material != null)
		{
			m_material.mainTextureOffset = m_uv;
		}
		// The offset grows by 0.01 per second after being applied, so it is one frame behind.
		m_uv.x += Time.deltaTime * 0.01f;

	}
}
