using UnityEngine;
using System.Collections.Generic;

public class MEMeshShape : MonoBehaviour
{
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
