/*
 * Draws the triangles of registered MEMeshShape components in screen space after the main camera
 * renders, using the GL immediate-mode API. Instance finds the component on Camera.main or adds it
 * there. Shapes join through addShape and are drawn in registration order in every OnPostRender.
 */
using UnityEngine;
using System.Collections.Generic;

public class MEShapeDrawer : MonoBehaviour
{
    public Material m_material;
    protected List<MEMeshShape> m_shapes = new List<MEMeshShape>();

    protected static MEShapeDrawer m_instance = null;
    /// <summary>
    /// The lazy lookup needs Camera.main to exist on first use; OnPostRender runs because the
    /// component sits on that camera.
    /// </summary>
    public static MEShapeDrawer Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = Camera.main.GetComponent<MEShapeDrawer>();
                if (m_instance == null)
                {
                    m_instance = Camera.main.gameObject.AddComponent<MEShapeDrawer>();
                }
            }

            return m_instance;
        }
    }
    
    void Start()
    {
        if (!m_material)
        {
            // Builds a fallback vertex-colour material with alpha blending, no depth writes and no
            // culling, hidden and not saved with the scene.
            m_material = new Material( "Shader \"Lines/Colored Blended\" {" +    "SubShader { Pass {" +    "     Blend SrcAlpha OneMinusSrcAlpha     ZWrite Off Cull Off Fog { Mode Off }" + "     BindChannels {" +      "      Bind \"vertex\", vertex Bind \"color\", color }"+        "} } }" );
			m_material.hideFlags = HideFlags.HideAndDontSave;
			m_material.shader.hideFlags = HideFlags.HideAndDontSave;
        }
    }
    
    void OnPostRender()
    {
        // Rebuilt here when the material is missing, so SetPass always has one.
        if (!m_material)
        {
            m_material = new Material("Shader \"Lines/Colored Blended\" {" + "SubShader { Pass {" + "     Blend SrcAlpha OneMinusSrcAlpha     ZWrite Off Cull Off Fog { Mode Off }" + "     BindChannels {" + "      Bind \"vertex\", vertex Bind \"color\", color }" + "} } }");
            m_material.hideFlags = HideFlags.HideAndDontSave;
            m_material.shader.hideFlags = HideFlags.HideAndDontSave;
        }

        // PushMatrix and PopMatrix bracket LoadOrtho, so the camera matrices are restored after
        // drawing.
        GL.PushMatrix();

        m_material.SetPass(0);
        // The orthographic projection maps (0, 0) to the bottom left and (1, 1) to the top right
        // of the viewport, so triangle coordinates are viewport fractions: (0.5, 0.5) is the
        // centre.
        GL.LoadOrtho();
        
        foreach (MEMeshShape l_shape in m_shapes)
        {
            List<TriangleCoords> l_triangles = l_shape.getTriangles();
            foreach (TriangleCoords l_triangle in l_triangles)
            {
                draw2DTriangle(l_triangle.m_coord_0, l_triangle.m_coord_1, l_triangle.m_coord_2, l_triangle.m_background_color);
            }
        }
        
        GL.PopMatrix();
    }

    public void addShape(MEMeshShape a_shape)
    {
        m_shapes.Add(a_shape);
    }

    /// <summary>
    /// Removes one occurrence, so a shape added twice stays drawn until it is removed twice.
    /// </summary>
    public void removeShape(MEMeshShape a_shape)
    {
        m_shapes.Remove(a_shape);
    }

    /// <summary>
    /// Draws a filled quad from a_pos spanning a_size, then its outline in a_color_line.
    /// </summary>
    private void draw2DRectangle(Vector2 a_pos, Vector2 a_size, Color a_color_line, Color a_color_embed)
    {
        GL.Begin(GL.QUADS);
        GL.Color(a_color_embed);
        GL.Vertex(new Vector3(a_pos.x, a_pos.y, 0));
        GL.Vertex(new Vector3(a_pos.x + a_size.x, a_pos.y, 0));
        GL.Vertex(new Vector3(a_pos.x + a_size.x, a_pos.y + a_size.y, 0));
        GL.Vertex(new Vector3(a_pos.x, a_pos.y + a_size.y , 0));
        GL.Vertex(new Vector3(a_pos.x, a_pos.y, 0));
        GL.End();

        GL.Begin(GL.LINES);
        GL.Color(a_color_line);
        GL.Vertex(new Vector3(a_pos.x, a_pos.y, 0));
        GL.Vertex(new Vector3(a_pos.x + a_size.x, a_pos.y, 0));
        GL.Vertex(new Vector3(a_pos.x + a_size.x, a_pos.y + a_size.y, 0));
        GL.Vertex(new Vector3(a_pos.x, a_pos.y + a_size.y, 0));
        GL.Vertex(new Vector3(a_pos.x, a_pos.y, 0));
        GL.End();
    }

    private void draw2DCircle(Vector2 a_pos_center, float a_ray)
    {

    }

    /// <summary>
    /// One filled triangle in a single colour; vertex order does not matter, because the material
    /// disables culling.
    /// </summary>
    private void draw2DTriangle(Vector2 a_pos_0, Vector2 a_pos_1, Vector2 a_pos_2, Color a_color_embed)
    {
        GL.Begin(GL.TRIANGLES);
        GL.Color(a_color_embed);
        GL.Vertex(new Vector3(a_pos_0.x, a_pos_0.y, 0));
        GL.Vertex(new Vector3(a_pos_1.x, a_pos_1.y, 0));
        GL.Vertex(new Vector3(a_pos_2.x, a_pos_2.y, 0));
        GL.End();
    }
}
