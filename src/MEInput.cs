/*
 * Turns mouse or touch input into one pointer state machine, shared through static fields, and
 * routes it to the GUI, scene objects or the view. Reading CurPointerInputs or OldPointerInputs
 * calls Update, which steps the state at most once per frame. Each step copies the current
 * snapshot into the old one and refills it from the device chosen by Init. It then detects double
 * presses and either marks the frame GUILOCKED or raycasts to send focus, mouse down/up and drag
 * events to an MEObject. With no focus, a held pointer scrolls the view, and a double press zooms
 * it one frame later. Init must run first, because the pointer type starts as UNKNOW and then no
 * device is read.
 */
using UnityEngine;

/// <summary>
/// States a pointer moves through. A mouse click runs EMPTY, PRESSED, then DOWN on each held frame,
/// RELEASED, then EMPTY again; GUILOCKED replaces any state while the GUI owns the pointer.
/// </summary>
public enum POINTER_STATE_t { EMPTY, PRESSED, DOWN, RELEASED, UP, DOUBLE, MULTI_PRESSED, MULTI_DOWN, GUILOCKED };
/// <summary>
/// Input source chosen by MEInput.Init from the device type; UNKNOW leaves positions at zero and
/// reads no device.
/// </summary>
public enum POINTER_TYPE_t { UNKNOW, MOUSE, TOUCH };

/// <summary>
/// One frame's pointer snapshot in screen pixels, with the origin at the bottom left; position2 is
/// zero unless exactly two touches are down.
/// </summary>
public struct POINTER_INPUTS_s
{
    public Vector2 position;
    public Vector2 position2;
    public POINTER_STATE_t state;

    public Vector2 guiPosition
    {
        get
        {
            // Unity GUI counts y from the top, so y is flipped: on a 480-pixel-high screen, y 100
            // becomes 380.
            return new Vector2(position.x, Screen.height - position.y);
        }
    }
    public Vector3 positionVec3
    {
        get
        {
            return new Vector3(position.x, position.y, 0.0f);
        }
    }
        
}

/// <summary>
/// Static input hub; the instance only hosts OnGUI and GetFocusedElement, and all state lives in
/// static fields.
/// </summary>
public class MEInput
{

    private static MEInput m_instance;

    /* POINTER INPUTS */
    private static int m_lastUpdateFrame = 0;
    /// <summary>
    /// Snapshot built by the latest Update; its state decides the next frame's transitions once it
    /// is copied into m_oldPointerInputs.
    /// </summary>
    private static POINTER_INPUTS_s m_curPointerInputs;
    private static POINTER_INPUTS_s m_oldPointerInputs;

    /* POINTER PARAMETERS */
    private static POINTER_TYPE_t m_pointerType;

    /// <summary>
    /// Time.time of the last PRESSED frame, compared with m_doubleClicDelay to pair presses.
    /// </summary>
    private static float m_lastClicTimer = 0.0f;

    /* DEBUG RECT */
    private static bool m_displayDebug = false;
    /// <summary>
    /// Box drawn behind the debug labels in OnGUI.
    /// </summary>
    private static Rect m_GUIRect = new Rect(0, 15, 256, 128);

    /* GUI BLOCK */
    private static bool m_guiLocked = false;

    /* DOUBLE CLIC */
    private static float m_doubleClicDelay = 0.4f;
    /// <summary>
    /// Set when a press comes within m_doubleClicDelay of the previous one; while it is set, a
    /// release within half the delay becomes DOUBLE.
    /// </summary>
    private static bool m_checkDouble = false;

    /* TEST focus*/
    private static MEObject m_focusLocker = null;
    /// <summary>
    /// Focus owner at the end of the previous Update. A drag starts only when it equals
    /// m_focusLocker, so an object must hold focus for two updates before MEMouseDrag is sent.
    /// </summary>
    private static MEObject m_lastFocus = null;

    /* DRAG INPUT */
    private static bool m_isDragActive = false;

    /* JOYSTICK */
    private static MEJoystick m_joystick = null;
 

    protected MEInput()
    {

    }

    /* ACCESSORS */
    public static POINTER_INPUTS_s CurPointerInputs
    {
        get
        {
            // Stepping here lets the first reader in each frame drive the state machine; later
            // reads in the same frame return the same snapshot.
            Update();
            return m_curPointerInputs;
        }
    }
    public static POINTER_INPUTS_s OldPointerInputs
    {
        get
        {
            // If nothing read input for several frames, the old snapshot comes from the last
            // stepped frame, not from the frame just before.
            Update(); 
            return m_oldPointerInputs;
        }
    }
    public static POINTER_TYPE_t PointerType
    {
        get
        {
            // Creates the instance as a side effect, but the value returned is the static field
            // set by Init.
            if (m_instance==null)
            {
                m_instance = new MEInput();
            }

            return m_pointerType;
        }
    }
    public static bool IsDragging
    {
        get
        {
            return m_isDragActive;
        }
    }

    /* GETTERS/SETTERS */
    public static Vector2 delta 
    { 
        get
        {
            // A zero old position is taken to mean there was no pointer last frame, so the delta
            // is zero rather than a jump from the origin. Example: old (100, 50) and current (110,
            // 40) give (10, -10).
            if (OldPointerInputs.position == Vector2.zero)
            {
                return OldPointerInputs.position;
            }
            else
            {
                return CurPointerInputs.position - OldPointerInputs.position;
            }
        }
    }
    public static Vector2 guiDelta
    {
        get
        {
            if (OldPointerInputs.position == Vector2.zero)
            {
                return OldPointerInputs.position;
            }
            else
            {
                // X is old minus current and y is current minus old: old (100, 50) and current
                // (110, 40) give (-10, -10).
                return new Vector2(OldPointerInputs.position.x - CurPointerInputs.position.x,-(OldPointerInputs.position.y - CurPointerInputs.position.y));
            }
        }
    }

    public static MEInput Instance
    {
        get
        {

            if (m_instance == null)
            {
                m_instance = new MEInput();
            }

            return m_instance;
        }
    }

    public static MEObject LastFocus
    {
        get
        {
            return m_lastFocus;
        }
    }

    public static MEJoystick Joystick
    {
        get { return m_joystick; }
    }

    public static void Init()
    {
        // The device type picks the pointer source; handheld devices get 1.5 times the
        // double-press window, so 0.4 s becomes 0.6 s.
        switch (SystemInfo.deviceType)
        {
            case UnityEngine.DeviceType.Desktop:
                m_pointerType = POINTER_TYPE_t.MOUSE;
                break;
            case UnityEngine.DeviceType.Handheld:
                m_pointerType = POINTER_TYPE_t.TOUCH;
                m_doubleClicDelay *= 1.5f;
                break;
            case UnityEngine.DeviceType.Console:
            case UnityEngine.DeviceType.Unknown:
                m_pointerType = POINTER_TYPE_t.UNKNOW;
                break;
        }

        // Steps once so both snapshots are filled for the current frame.
        Update();
    }

    /// <summary>
    /// Only one joystick is kept; a later registration replaces the earlier one.
    /// </summary>
    public static void RegisterJoystick(MEJoystick a_joystick)
    {
        m_joystick = a_joystick;
    }

    /// <summary>
    /// Clears the slot whichever joystick calls it.
    /// </summary>
    public static void UnregisterJoystick()
    {
        m_joystick = null;
    }

    public static void Update()
    {
        // Stops a second step in the same frame. This also makes the property reads inside this
        // method return the snapshot being built instead of recursing.
        if (m_lastUpdateFrame == Time.frameCount)
            return;
        m_lastUpdateFrame = Time.frameCount;
        // The previous snapshot is saved before the reset, because every transition below is
        // decided from its state.
        m_oldPointerInputs = m_curPointerInputs;

        /* RESET INPUTS */
        m_curPointerInputs.position = Vector2.zero;
        m_curPointerInputs.position2 = Vector2.zero;
        m_curPointerInputs.state = POINTER_STATE_t.EMPTY;
        
        /* FILL INPUTS */
        switch (m_pointerType)
        {
            case POINTER_TYPE_t.MOUSE:
                m_curPointerInputs.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                if (Input.GetMouseButton(0))
                {
                    // A held button is PRESSED only on the first frame after EMPTY, RELEASED or
                    // DOUBLE; any other previous state, GUILOCKED included, gives DOWN.
                    m_curPointerInputs.state = (m_oldPointerInputs.state == POINTER_STATE_t.EMPTY || m_oldPointerInputs.state == POINTER_STATE_t.RELEASED || m_oldPointerInputs.state == POINTER_STATE_t.DOUBLE) ? POINTER_STATE_t.PRESSED : POINTER_STATE_t.DOWN;
                }
                else
                {
                    // A release yields RELEASED for one frame, and only after PRESSED or DOWN;
                    // otherwise the state is EMPTY, so a press that ended while GUILOCKED gives no
                    // RELEASED.
                    m_curPointerInputs.state = (m_oldPointerInputs.state == POINTER_STATE_t.PRESSED || m_oldPointerInputs.state == POINTER_STATE_t.DOWN) ? POINTER_STATE_t.RELEASED : POINTER_STATE_t.EMPTY;
                }
                break;

            case POINTER_TYPE_t.TOUCH:
                if (Input.touchCount > 0)
                {
                    Touch l_touch_0 = Input.GetTouch(0);
                    m_curPointerInputs.position = l_touch_0.position;

                    // With exactly two touches the state is MULTI_PRESSED on the frame the second
                    // finger lands, then MULTI_DOWN. With three or more touches, only the first
                    // position is set and the state stays EMPTY.
                    if (Input.touchCount == 2)
                    {
                        Touch l_touch_1 = Input.GetTouch(1);

                        if (l_touch_1.phase == TouchPhase.Began)
                        {
                            m_curPointerInputs.state = POINTER_STATE_t.MULTI_PRESSED;
                        }
                        else
                        {
                            m_curPointerInputs.state = POINTER_STATE_t.MULTI_DOWN;
                        }

                        m_curPointerInputs.position2 = Input.GetTouch(1).position;

                        
                    }

                    /* TOUCH INPUTS */
                    if (Input.touchCount == 1)
                    {
                        // A single touch maps its phase straight to a state; phases not listed
                        // leave it EMPTY.
                        if (l_touch_0.tapCount >= 1)
                        {
                            switch (l_touch_0.phase)
                            {
                                case TouchPhase.Began:
                                    m_curPointerInputs.state = POINTER_STATE_t.PRESSED;
                                    break;

                                case TouchPhase.Stationary:
                                case TouchPhase.Moved:
                                    m_curPointerInputs.state = POINTER_STATE_t.DOWN;
                                    break;

                                case TouchPhase.Canceled:
                                case TouchPhase.Ended:
                                    m_curPointerInputs.state = POINTER_STATE_t.RELEASED;
                                    break;
                            }
                        }
                    }
                }
                else
                {
                        // With no touches left, the state comes from the previous frame: DOWN or
                        // MULTI_DOWN becomes RELEASED, RELEASED becomes UP, anything else stays
                        // EMPTY, and the position stays zero.
                        if(m_oldPointerInputs.state == POINTER_STATE_t.DOWN || m_oldPointerInputs.state == POINTER_STATE_t.MULTI_DOWN)
                        {
                            m_curPointerInputs.state = POINTER_STATE_t.RELEASED;
                        }
                        else if(m_oldPointerInputs.state == POINTER_STATE_t.RELEASED)
                        {
                            m_curPointerInputs.state = POINTER_STATE_t.UP;
                        }
                }
                break;

            case POINTER_TYPE_t.UNKNOW:
                break;
        }

        /* Double-touch input */
        if (CurPointerInputs.state == POINTER_STATE_t.PRESSED)
        {
            /* Record first pressed time */
            if (Time.time - m_lastClicTimer <= m_doubleClicDelay)
            {
                // Desktop example with a 0.4 s window: a press at 1.00 s and another at 1.30 s
                // give 0.30, which is at most 0.4, so the flag is set. A release at 1.45 s is 0.15
                // s after the second press, within 0.2, so it becomes DOUBLE.
                m_checkDouble = true;
            }

            m_lastClicTimer = Time.time;
        }
        else if (m_checkDouble)
        {
            /* Check if a second click is done during delay */
            if (Time.time - m_lastClicTimer <= m_doubleClicDelay / 2)
            {
                if (CurPointerInputs.state == POINTER_STATE_t.RELEASED)
                {
                    m_curPointerInputs.state = POINTER_STATE_t.DOUBLE;
                }
            }
            else
            {
                // Once half the window has passed since the last press, the pending double press
                // is dropped.
                m_checkDouble = false;
            }
        }

        /* Check for GUI */
        if (m_guiLocked || ( m_curPointerInputs.state != POINTER_STATE_t.EMPTY && MEMenu.Instance.TestGUIElements(m_curPointerInputs.position)))
        {

            // While the GUI owns the pointer, the drag flag follows the raw device: set when held
            // and moving, cleared once released.
            if (IsMouseDown() && delta != Vector2.zero)
            {
                m_isDragActive = true;
            }
            else if (!IsMouseDown())
            {
                m_isDragActive = false;
            }

            // GUILOCKED hides the frame from the focus, scroll and zoom code below, and the early
            // return leaves m_focusLocker and m_lastFocus as they were.
            m_curPointerInputs.state = POINTER_STATE_t.GUILOCKED;
            return;
        }

        // Without a view there is nothing to raycast, scroll or zoom, so the rest of the step is
        // skipped.
        if (CEngine.View == null)
            return;

        /* CHECK FOCUS ELEMENT */
        if (CurPointerInputs.state == POINTER_STATE_t.DOWN || CurPointerInputs.state == POINTER_STATE_t.PRESSED)
        {
            // Focus is only sought while the pointer is pressed or held; the ray reaches 2000
            // units from the camera.
            if (CEngine.View.Camera != null)
            {
                Camera l_camera = CEngine.View.camera;

                Ray l_ray = l_camera.ScreenPointToRay(CurPointerInputs.position);


                RaycastHit l_hit;
                if (Physics.Raycast(l_ray, out l_hit, 2000))
                {
                    Debug.DrawLine(l_camera.ScreenToWorldPoint(CurPointerInputs.position), l_hit.point);
                    // The MEObject may sit on the hit collider or on its direct parent; higher
                    // ancestors are not searched.
                    MEObject l_focusedElem = l_hit.collider.gameObject.GetComponent<MEObject>();

                    if (l_focusedElem == null && l_hit.collider.transform.parent != null)
                    {
                        l_focusedElem = l_hit.collider.transform.parent.GetComponent<MEObject>();
                    }
                    // A new focus is taken only when none is held, so while the pointer stays down
                    // the first object keeps focus even if the ray moves onto another.
                    if (l_focusedElem != null && m_focusLocker == null)
                    {
                        if (m_focusLocker != null && l_focusedElem != m_focusLocker )
                        {
                            Debug.Log("[" + Time.frameCount + "] Conflict ! " + l_focusedElem.name + " != " + m_focusLocker.name);
                        }
                        else
                        {
                            m_focusLocker = l_focusedElem;
                            if (CurPointerInputs.state == POINTER_STATE_t.PRESSED)
                            {
                                // MEMouseDown is sent only on the PRESSED frame; SendMessage
                                // reaches every component on that object with the method and does
                                // not require one.
                                m_focusLocker.SendMessage("MEMouseDown", SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                }
                else
                {
                    // A ray that hits nothing ends the focus with MEMouseUp unless a drag is
                    // active, so a dragged object keeps focus when the pointer leaves it.
                    if (m_focusLocker != null && !m_isDragActive)
                    {
                        m_focusLocker.MEMouseUp();
                        m_focusLocker = null;
                    }
                    else
                    {
                        Vector3 l_lost = l_camera.ScreenToWorldPoint(CurPointerInputs.position);
                        Debug.DrawLine(l_lost, l_lost + Vector3.forward * 1000, Color.red);
                    }

                }
            }
        }
        else
        {
            
            // Any other state, such as RELEASED, EMPTY, DOUBLE or a multi-touch state, ends the
            // focus with MEMouseUp.
            if (m_focusLocker != null)
            {
                m_focusLocker.MEMouseUp();
                m_focusLocker = null;
            }
        }

        /* CHECK DRAGGING */
        if (m_focusLocker != null && m_lastFocus!=null)
        {
            // Drag events need the same object focused in this Update and the previous one, and
            // its CanDrag must allow it.
            if (m_focusLocker == m_lastFocus && m_focusLocker.CanDrag)
            {
                m_focusLocker.MEMouseDrag();
                m_isDragActive = true;
            }
        }
        else if (m_curPointerInputs.state == POINTER_STATE_t.DOWN)
        {
            // The scroll vector is old minus current position: moving from (100, 100) to (120, 90)
            // passes (-20, 10). This branch runs whenever either focus field is null, including
            // the first frame of a new focus.
            CEngine.View.ScrollView(m_oldPointerInputs.position - m_curPointerInputs.position);
        }

        if (m_oldPointerInputs.state == POINTER_STATE_t.DOUBLE)
        {
            // DOUBLE is acted on one frame late, zooming at the position stored with it.
            CEngine.View.Zoom(m_oldPointerInputs.position);
        }

        // Stored after the drag test so the next Update compares against this frame's focus.
        m_lastFocus = m_focusLocker;

        // A drag cannot outlive its focus.
        if (m_isDragActive && m_focusLocker == null)
        {
            m_isDragActive = false;
        }
    }

    /// <summary>
    /// Debug overlay; setting GUI.enabled from the toggle greys out the labels rather than hiding
    /// them.
    /// </summary>
    public void OnGUI()
    {
        /* DRAW RECT */
        Rect l_rect = m_GUIRect;

        /* GUI BOX */
        GUI.Box(l_rect, "");

        /* DEBUG TOGGLE */
        m_displayDebug = GUI.Toggle(new Rect(0, 0, 256, 20),
                            m_displayDebug,
                            "Debug Inputs");

        GUI.enabled = m_displayDebug;

        /* DEBUG */
        GUILayout.Label("PointerState." + CurPointerInputs.state);
        GUILayout.Label("Touch position : " + CurPointerInputs.position);
        if (CurPointerInputs.state == POINTER_STATE_t.MULTI_DOWN)
        {
            GUILayout.Label("Touch2 position : " + CurPointerInputs.position2);
            GUILayout.Label("Delta =  " + (CurPointerInputs.position2 - CurPointerInputs.position));
        }
    }

    /// <summary>
    /// Reads the device directly rather than the state machine, so GUILOCKED does not affect it;
    /// UNKNOW always gives false.
    /// </summary>
    public static bool IsMouseDown()
    {
        switch (m_pointerType)
        {
            case POINTER_TYPE_t.MOUSE:
                return Input.GetMouseButton(0);

            case POINTER_TYPE_t.TOUCH:
                return Input.touchCount > 0;

            default:
                return false;
        }
    }

    /* GUI BLOCKER */
    public static void GUILockInputs()
    {
        // While locked, every Update reports GUILOCKED whatever the pointer does, until
        // GUIUnlockInputs is called.
        m_guiLocked = true;
    }

    public static void GUIUnlockInputs()
    {
        m_guiLocked = false;
    }

    /// <summary>
    /// Returns the object now holding focus, or null when none does.
    /// </summary>
    public MEObject GetFocusedElement()
    {
        return m_focusLocker;
    }
}
