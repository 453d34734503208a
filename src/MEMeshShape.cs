/*
 * Component holding a list of coloured triangles; on Start it registers with MEShapeDrawer, which
 * draws them after each camera render.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriangleCoords
{
	public Vector2 m_coord_0;
	public Vector2 m_coord_1;
	public Vector2 m_coord_2;
	public Color m_background_color;
}

public class MEMeshShape : MonoBehaviour
{
    /// <summary>
    /// Created in Start, so it is null until then.
    /// </summary>
    protected List<TriangleCoords> m_triangles;

	void Start()
    {
        m_triangles = new List<TriangleCoords>();
        MEShapeDrawer.Instance.addShape(this);
	}

	void Update()
    {
	
	}

    public List<TriangleCoords> getTriangles()
    {
        return m_triangles;
    }
}
