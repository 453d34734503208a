using UnityEngine;

public class MEView : MonoBehaviour
{
    /* PERMISSIONS */
    public bool m_canScroll = false;
    public bool m_canZoom = false;

    /* PARAMETERS */
    public ScreenOrientation m_mobileScreenOrientation = ScreenOrientation.LandscapeLeft;

    public float m_maxScrollSpeed = 0.5f;            // Scroll speed (if the user can scroll the view)
    public float m_minAutoScrollDistance = 200.0f;   // Minimum distance under which a scroll move is converted into straight ahead move
    public float m_zoomFactor = 3.0f;                // Zoom depth (if the user can zoom in the view)

    private float m_defaultZoom = 0;

    /// <summary>
    /// Z is taken from the transform at Awake; the setter changes only x and y.
    /// </summary>
    private Vector3 m_position = Vector2.zero;
    protected Vector2 position
    {
        get
        {
            return m_position;
        }
        set
        {
            m_position.x = value.x;
            m_position.y = value.y;
            transform.position = m_position;
        }
    }

    private Camera m_camera = null;
    public Camera Camera
    {
        get
        {
           if (m_camera == null)
           {
               m_camera = Camera.mainCamera;
           }
           return m_camera;
        }
    }
    public Rect m_worldBounds = new Rect();
    protected float m_zoom;

    public GameObject m_targetView = null;

    /* METHODS */
    void Awake()
    {
        Screen.orientation = m_mobileScreenOrientation;
        m_camera = Camera.mainCamera;
        m_position = transform.position;
    }

    void Update()
    {
        if (m_targetView != null)
            position = m_targetView.transform.position;
    }

    public void SetWorldSize(Vector2 a_dimensions)
    {
        // For a 2000x1000 world on a 1000x600 screen, ratio 2 becomes 1000/600 ≈ 1.67 because 1000
        // < 1200, giving a zoom of -1.67.
        float ratio = a_dimensions.x / Screen.width;

        if (a_dimensions.y < Screen.height * ratio)
        {
            ratio = a_dimensions.y / Screen.height;
        }
        m_zoom = m_defaultZoom = -ratio;

        // The bounds are centred on the origin.
        m_worldBounds = new Rect(-a_dimensions.x / 2, -a_dimensions.y / 2, a_dimensions.x, a_dimensions.y);
    }


    /// <summary>
    /// Move the targeted view on the plan using the scroll speed
    /// </summary>
    public void ScrollView(Vector2 a_scroll)
    {

        if (m_canScroll)
        {
            // Each call moves at most m_maxScrollSpeed, so (3,4) becomes (0.3,0.4).
            position += Vector2.ClampMagnitude(a_scroll, m_maxScrollSpeed);
        }
    }

    /// <summary>
    /// Zoom both on and out into the targeted view using the zoom factor, centered on the specified position
    /// </summary>
    /// <param name="a_position">Focused position</param>
    public void Zoom(Vector2 a_position)
    {
        if (m_canZoom)
        {
            position = m_camera.ScreenToWorldPoint(a_position);
            // Toggles between default and default/factor, for example -1.67 and -0.56 with factor
            // 3. Exact float equality detects which one is current.
            m_zoom = (m_zoom == m_defaultZoom) ? m_defaultZoom / m_zoomFactor : m_defaultZoom;
        }
    }

}
