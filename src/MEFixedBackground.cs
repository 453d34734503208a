/*
 * Places a textured quad on screen by horizontal and vertical alignment, first computing its
 * rectangle in screen pixels and then turning the corners into world positions through the main
 * camera. Start reads the texture size, builds the mesh, and assigns a material, creating a
 * Diffuse one around m_texture if none is set, before updating UVs.
 */
using UnityEngine;

public enum MEAlignHorizontal { Left, Center, Right, Stretch };
public enum MEAlignVertical { Top, Middle, Bottom, Stretch };

public class MEFixedBackground : MESprite
{
	public MEAlignHorizontal m_hAlign;
	public MEAlignVertical m_vAlign;

	public bool m_referenceScreenRelative = true; // if set to false the background will be relative to the current resolution and not designed resolution (iphone vs ipad)

	public bool m_forceRatio = false;
	public float m_forceRatioValue = 1f;

	protected bool m_initialized = false;
	
	void OnEnable()
	{
	}
	
	void Start()
	{
		MEConsole.Log("Iphone Fixed background start at frame " + Time.frameCount, false);

		// The MeshFilter is fetched rather than added, so the object must already carry one for
		// GenerateMesh to assign its mesh.
		m_meshFilter = gameObject.GetComponent<MeshFilter>();

		m_rawDimensions = new Vector2(m_texture.width, m_texture.height) / MESprite.SizeRatio;
		if (m_fullTexture)
		{
			// A full texture uses the whole 0..1 frame with its hook at the origin.
			m_frameCoord.frame.Set(0f, 0f, 1f, 1f);
			m_frameCoord.hook = new Vector2(0f, 0f);
		}

		GenerateMesh();

		if (m_material == null)
		{
			m_material = new Material(Shader.Find("Diffuse"));
			m_material.SetTexture("_MainTex", m_texture);
		}
		
		base.renderer.material = m_material;

		UpdateUVs();
	}

	protected override void GenerateMesh()
	{
		if (m_mesh == null)
			m_mesh = new Mesh();

		Vector2 screenResolution = MEUtilities.GetResolution();
		Vector2 textureResolution = new Vector2(m_texture.width, m_texture.height);

		// stretch the creation of the mesh according to fit
		Rect meshRect = new Rect();

		// screen ratio
		float screenRatio = screenResolution.x / screenResolution.y;
		// This is width over height; when m_forceRatio is set, m_forceRatioValue replaces the
		// texture's own ratio.
		float textureRatio;
		if (m_forceRatio)
			textureRatio = m_forceRatioValue;
		else
			textureRatio = (float)m_texture.width / (float)m_texture.height;

		if (m_referenceScreenRelative)
		{
			// Only a texture wider than the screen is rescaled: its height is multiplied by the
			// screen height over MEMenu's reference height, and its width is rebuilt from the
			// ratio.
			if (textureRatio > screenRatio)
			{
				textureResolution.y *= (screenResolution.y / MEMenu.m_referenceResolution.y);
				textureResolution.x = textureResolution.y * textureRatio;
			}
		}

		// For Top, Bottom and Middle, the height is the texture height capped at the height that
		// fills the screen width. For example, with a 1024x768 screen, a 1024x512 texture and no
		// rescaling, Middle gives height min(512, 1024/2) = 512 and y = (768-512)/2 = 128.
		switch (m_vAlign)
		{
			case MEAlignVertical.Top:
				meshRect.height = Mathf.Min(textureResolution.y, screenResolution.x / textureRatio);
				meshRect.y = screenResolution.y - meshRect.height;
				break;

			case MEAlignVertical.Bottom:
				meshRect.height = Mathf.Min(textureResolution.y, screenResolution.x / textureRatio);
				meshRect.y = 0f;
				break;

			case MEAlignVertical.Middle:
				meshRect.height = Mathf.Min(textureResolution.y, screenResolution.x / textureRatio);
				meshRect.y = (screenResolution.y - meshRect.height) / 2f;
				break;

			case MEAlignVertical.Stretch:
				meshRect.y = 0f;
				meshRect.height = screenResolution.y;
				break;
		}

		// Center takes at least the screen width, and Left and Right take at least the texture
		// width. Continuing the example, Center gives width max(1024, 512*2) = 1024 and x = 0, so
		// a wider rect would hang off both sides equally.
		switch (m_hAlign)
		{
			case MEAlignHorizontal.Left:
				meshRect.x = 0;
				meshRect.width = Mathf.Max(textureResolution.x, meshRect.height * textureRatio);
				break;

			case MEAlignHorizontal.Right:
				meshRect.width = Mathf.Max(textureResolution.x, meshRect.height * textureRatio);
				meshRect.x = screenResolution.x - meshRect.width;
				break;

			case MEAlignHorizontal.Center:
				meshRect.width = Mathf.Max(screenResolution.x, meshRect.height * textureRatio);
				meshRect.x = (screenResolution.x - meshRect.width) / 2f;
				break;

			case MEAlignHorizontal.Stretch:
				meshRect.x = 0f;
				meshRect.width = screenResolution.x;
				break;
		}

		Vector3 w1, w2;
		// Each corner is converted at depth 0 from the camera, and the quad is then laid at world
		// z 0.
		w1 = Camera.main.ScreenToWorldPoint(new Vector3(meshRect.x, meshRect.y, 0f));
		w2 = Camera.main.ScreenToWorldPoint(new Vector3(meshRect.xMax, meshRect.yMax, 0f));

		Vector3[] vertices = new Vector3[4] {
			new Vector3(w1.x, w1.y, 0f),
			new Vector3(w1.x, w2.y, 0f),
			new Vector3(w2.x, w2.y, 0f),
			new Vector3(w2.x, w1.y, 0f)
		};

		m_mesh.vertices = vertices;
		int[] tri = new int[6] { 0, 1, 2, 2, 3, 0 };
		m_mesh.triangles = tri;
		m_meshFilter.mesh = m_mesh;
		m_mesh.RecalculateNormals();
		m_mesh.RecalculateBounds();

		// The UV corners match the vertex corners in order, so the whole texture is stretched over
		// the rect.
		Vector2[] uv = new Vector2[4] {
			new Vector2(0, 0),
			new Vector2(0, 1),
			new Vector2(1, 1),
			new Vector2(1, 0)
		};
		m_mesh.uv = uv;
	}
}
