/*
 * Renders a texture, or one frame of it, on a single quad mesh. Sizes are pixels divided by
 * SizeRatio, and the quad is offset so the frame's hook sits at the local origin. The frame
 * rectangle becomes the UVs, flipped horizontally when m_mirrorH is set. OnEnable builds mesh,
 * material and collider, and SetFrameCoord resizes the quad and UVs for a new frame. Helpers find
 * pixels near a colour and repaint them into a copy of the material's texture.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One matched pixel: its texture position, plus alpha and grayscale as read.
/// </summary>
public class pixelInfos
{
	public int m_pos_x;
	public int m_pos_y;
	public float m_alpha;
	public float m_grayscale;
}

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class MESprite : MEObject {
	public Texture m_texture;
	public Material m_material;
	public bool m_fullTexture = true;
	public FrameCoord m_frameCoord = new FrameCoord();
	[HideInInspector]
	public Vector2 m_rawDimensions = new Vector2();
	public bool m_mirrorH;
	public bool m_physics = true;
	
	/// <summary>
	/// Pixels per world unit, used by every size and hook conversion.
	/// </summary>
	public static float SizeRatio = 100;
	
	// Protected attributs
	protected Mesh m_mesh;
	protected MeshFilter m_meshFilter;
	protected int m_depth;

	// Protected properties
	protected MeshFilter meshFilter
	{
		get
		{
			if(m_meshFilter == null)
			{
				m_meshFilter = gameObject.GetComponent<MeshFilter>();
			}
			return m_meshFilter;
		}
	}
	
	/// <summary>
	/// With m_fullTexture false, m_frameCoord's x and y act as column and row counted from the top,
	/// and w,h as pixel sizes. Example: a 256x256 texture with a 64x64 frame at column 1, row 0
	/// gives UV rect (0.25, 0.75, 0.25, 0.25) and a 0.64 by 0.64 quad.
	/// </summary>
	protected void OnEnable()
	{
		if(m_texture == null)
		{
			return ;
		}
		
		m_meshFilter = gameObject.GetComponent<MeshFilter>();
		
		m_rawDimensions = new Vector2(m_texture.width, m_texture.height) / SizeRatio;
		if(m_fullTexture)
		{
			m_frameCoord.frame.Set(0, 0, 1, 1);
			m_frameCoord.hook = new Vector2(0, 0);
		}
		else
		{
			m_rawDimensions.Set(m_frameCoord.w, m_frameCoord.h);
			m_rawDimensions /= SizeRatio;
			
			m_frameCoord.x = (m_frameCoord.x * m_frameCoord.w) / m_texture.width;
			m_frameCoord.y = (m_texture.height - (m_frameCoord.y * m_frameCoord.h) - m_frameCoord.h) / m_texture.height;
			
			m_frameCoord.w /= m_texture.width;
			m_frameCoord.h /= m_texture.height;
		}
		

		GenerateMesh();

		// A default transparent material is made only when none is assigned.
		if(m_material == null)
		{
			this.m_material = new Material(Shader.Find("Transparent/Diffuse"));
			this.m_material.SetTexture("_MainTex", m_texture);
		}
		
		renderer.material = this.m_material;

		UpdateUVs();
	}

	protected virtual void GenerateMesh()
	{
		if(this.m_mesh == null)
		{
			this.m_mesh = new Mesh();
		}
		
		// Corners bottom-left, top-left, top-right, bottom-right, shifted by -hook so the hook is
		// the local origin; the UVs below use the same order.
		Vector3[] vertices = new Vector3[]
        {
            new Vector3(-m_frameCoord.hook.x, 			-m_frameCoord.hook.y, 			  	  0),
            new Vector3(-m_frameCoord.hook.x, 			-m_frameCoord.hook.y + m_rawDimensions.y, 	  0),
            new Vector3(-m_frameCoord.hook.x + m_rawDimensions.x, 	-m_frameCoord.hook.y + m_rawDimensions.y),
        	new Vector3(-m_frameCoord.hook.x + m_rawDimensions.x, 	-m_frameCoord.hook.y,			      0)
        };
		
		this.m_mesh.vertices = vertices;
			
		// Clockwise seen from -z, so the quad faces a camera looking along +z.
		int[] triangles = new int[]
        {
            0, 1, 2,
            2, 3, 0
        };
			
		this.m_mesh.triangles = triangles;
			
		this.m_meshFilter.mesh = this.m_mesh;
			
		this.m_mesh.RecalculateNormals();
		this.m_mesh.RecalculateBounds();
			
		Vector2[] uvs = new Vector2[]
        {
            new Vector2(m_frameCoord.frame.x,    m_frameCoord.frame.y),
            new Vector2(m_frameCoord.frame.x,    m_frameCoord.frame.yMax),
            new Vector2(m_frameCoord.frame.xMax, m_frameCoord.frame.yMax),
            new Vector2(m_frameCoord.frame.xMax, m_frameCoord.frame.y)
        };
			
		this.m_mesh.uv = uvs;

		UpdateCollider();
	}
	
	protected void UpdateMesh()
	{
		Vector3[] vertices = new Vector3[]
        {
            new Vector3(-m_frameCoord.hook.x, 			-m_frameCoord.hook.y, 			  	  0),
            new Vector3(-m_frameCoord.hook.x, 			-m_frameCoord.hook.y + m_rawDimensions.y, 	  0),
            new Vector3(-m_frameCoord.hook.x + m_rawDimensions.x, 	-m_frameCoord.hook.y + m_rawDimensions.y),
        	new Vector3(-m_frameCoord.hook.x + m_rawDimensions.x, 	-m_frameCoord.hook.y,			      0)
        };
		m_mesh.vertices = vertices;
		// Also written to the filter's shared mesh, which UpdateUVs reads.
		m_meshFilter.sharedMesh.vertices = vertices;
		m_mesh.RecalculateBounds();

		UpdateCollider();
	}
	
	/// <summary>
	/// Center is halfway between opposite corners 0 and 2, depth 1; a BoxCollider must exist when
	/// m_physics is set.
	/// </summary>
	protected void UpdateCollider()
	{
		if(m_physics)
		{
			BoxCollider coll = GetComponent<BoxCollider>();
			coll.center = (m_mesh.vertices[0] + m_mesh.vertices[2])/2f;
			coll.size = new Vector3(m_rawDimensions.x, m_rawDimensions.y, 1);
		}
	}
	
	protected void UpdateUVs(){

		if(meshFilter.sharedMesh == null){
			Debug.Log("Cannot update uvs on empty mesh");
			return;
		}

		// Mirroring swaps the left and right UV columns and leaves the vertices as they are.
		if(m_mirrorH)
		{	
			Vector2[] uvs = new Vector2[]
			{
				new Vector2(m_frameCoord.frame.xMax, m_frameCoord.frame.y),
		        new Vector2(m_frameCoord.frame.xMax, m_frameCoord.frame.yMax),
		        new Vector2(m_frameCoord.frame.x,    m_frameCoord.frame.yMax),
		        new Vector2(m_frameCoord.frame.x,    m_frameCoord.frame.y)
		    };
			
 			meshFilter.sharedMesh.uv = uvs;
		}
		else
		{	
			Vector2[] uvs = new Vector2[]
			{
				new Vector2(m_frameCoord.frame.x,    m_frameCoord.frame.y),
            	new Vector2(m_frameCoord.frame.x,    m_frameCoord.frame.yMax),
            	new Vector2(m_frameCoord.frame.xMax, m_frameCoord.frame.yMax),
            	new Vector2(m_frameCoord.frame.xMax, m_frameCoord.frame.y)
        	};
 			meshFilter.sharedMesh.uv = uvs;
		}
	}
	
	/// <summary>
	/// Takes a frame in sheet pixels, y from the texture's bottom; FrameCoord is a struct, so the
	/// sheet's stored values stay in pixels. hook.y is measured from the frame's top, and hook.x
	/// from its right when mirrored. Example: a 64x64 frame at (64,192) on 256x256 with hook (32,0)
	/// gives a quad spanning x -0.32..0.32, y -0.64..0 and UV rect (0.25,0.75,0.25,0.25).
	/// </summary>
	protected void SetFrameCoord(FrameCoord a_frameCoord)
	{
		m_frameCoord = a_frameCoord;
		
	 	m_rawDimensions.Set(m_frameCoord.w, m_frameCoord.h);
			
	 	m_frameCoord.hook.y = (m_rawDimensions.y - m_frameCoord.hook.y) / SizeRatio;
		
		if(m_mirrorH)
		{
			m_frameCoord.hook.x = (m_rawDimensions.x - m_frameCoord.hook.x) / SizeRatio;
		}
		else
		{
			m_frameCoord.hook.x /= SizeRatio;
		}
		
		
		
		m_frameCoord.frame.x /= m_texture.width;
		m_frameCoord.frame.y /= m_texture.height;
		m_frameCoord.frame.width /= m_texture.width;
		m_frameCoord.frame.height /= m_texture.height;
		
		m_rawDimensions /= SizeRatio;
		
 		UpdateMesh();
	 	
	 	UpdateUVs();
	}

	public int Depth
	{
		get { return m_depth; }
		// Depth is written straight to the z position.
		set { m_depth = value; this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, m_depth); }
	}

	/// <summary>
	/// Draws a 0.1-unit red cube offset from the position by hook / SizeRatio, x negated when
	/// mirrored.
	/// </summary>
	public void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		
		if(m_mirrorH)
		{
			Gizmos.DrawCube(this.transform.position + (new Vector3(-m_frameCoord.hook.x, m_frameCoord.hook.y, 0)) / SizeRatio,
							Vector3.one * 0.1f);
		}
		else
		{
			Gizmos.DrawCube(this.transform.position + (new Vector3(m_frameCoord.hook.x, m_frameCoord.hook.y, 0)) / SizeRatio,
							Vector3.one * 0.1f);
		}
	}

	/// <summary>
	/// Reads the material's current main texture, which may be a recoloured copy rather than
	/// m_texture.
	/// </summary>
	public List<pixelInfos> getPixelColorPositions(Color a_color)
	{
		Texture2D texture = renderer.material.mainTexture as Texture2D;
		
		return getPixelColorPositionsInTexture(texture, a_color);
	}

	/// <summary>
	/// Scans rows bottom to top; a pixel matches when each of r, g and b lies strictly within 0.25
	/// of the target, alpha ignored. Example: target (1,0,0) matches (0.8,0.1,0.2) but not
	/// (0.75,0,0).
	/// </summary>
	public static List<pixelInfos> getPixelColorPositionsInTexture(Texture2D a_texture, Color a_color)
	{
		List<pixelInfos> listOfPixelPositions = new List<pixelInfos>(); 

		for(int y = 0; y < a_texture.height; y++)
    	{
			for(int x = 0; x < a_texture.width; x++)
        	{
            	Color curPixel = a_texture.GetPixel(x,y);
				if(curPixel.r > (a_color.r - 0.25f) && curPixel.r < (a_color.r + 0.25f)) //needed to tweak the epsilon here
					if(curPixel.g > (a_color.g - 0.25f) && curPixel.g < (a_color.g + 0.25f)) //needed to tweak the epsilon here
						if(curPixel.b > (a_color.b - 0.25f) && curPixel.b < (a_color.b + 0.25f)) //needed to tweak the epsilon here
						{
							pixelInfos pi = new pixelInfos();
							pi.m_pos_x = x;
							pi.m_pos_y = y;
							pi.m_alpha = curPixel.a;
							pi.m_grayscale = curPixel.grayscale;
							listOfPixelPositions.Add(pi);
						}
         	}
		}
		
		return listOfPixelPositions;
	}

	/// <summary>
	/// Writes into a new ARGB32 copy of the current texture, keeping each pixel's alpha. The
	/// previous texture is destroyed only when it is not m_texture, so earlier copies are freed
	/// while the source asset stays.
	/// </summary>
	public void setPixelColor(Color a_new_color, List<pixelInfos> a_list_of_pixelToChange)
	{
		Texture2D texture = renderer.material.mainTexture as Texture2D;
		
		Texture2D tex = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, true);
		tex.SetPixels(texture.GetPixels());
	
		foreach (pixelInfos pi in a_list_of_pixelToChange)
		{
			Color new_col = a_new_color;
			new_col.a = pi.m_alpha;
 			tex.SetPixel(pi.m_pos_x, pi.m_pos_y, new_col);
		}
	
		tex.Apply();
		
		if(texture != m_texture)
			Destroy(texture);
		renderer.material.mainTexture = tex;
	}
	
	public void setMultiplePixelColor(Color a_new_color_0, List<pixelInfos> a_list_of_pixelToChange_0,Color a_new_color_1, List<pixelInfos> a_list_of_pixelToChange_1)
	{
		Texture2D texture = renderer.material.mainTexture as Texture2D;
		
		Texture2D tex = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, true);
		tex.SetPixels(texture.GetPixels());
	
		foreach (pixelInfos pi in a_list_of_pixelToChange_0)
		{
			Color new_col = a_new_color_0;
			new_col.a = pi.m_alpha;

 			tex.SetPixel(pi.m_pos_x, pi.m_pos_y, new_col);
		}
		
		// The second list is written last, so pixels in both lists take a_new_color_1.
		foreach (pixelInfos pi in a_list_of_pixelToChange_1)
		{
			Color new_col = a_new_color_1;
			new_col.a = pi.m_alpha;
			
 			tex.SetPixel(pi.m_pos_x, pi.m_pos_y, new_col);
		}
	
		tex.Apply();
		
		if(texture != m_texture)
			Destroy(texture);
		renderer.material.mainTexture = tex;
	}
	
	public Texture GetTexture()
	{
		return m_texture;
	}
	
	/// <summary>
	/// Only the material texture changes; mesh size and UVs are not rebuilt.
	/// </summary>
	public void SetTexture(Texture a_texture)
	{
		if(a_texture != null && a_texture != m_texture)
		{
			m_texture = a_texture;
			renderer.material.mainTexture = a_texture;
		}
	}
}
