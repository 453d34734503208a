/*
 * Component that reads a direction each frame from input axes or arrow keys on PC and Mac, and is
 * MEInput's registered joystick while it exists. Awake registers it and OnDestroy clears the slot;
 * on other device types the direction stays zero.
 */
using UnityEngine;

public enum JoystickMode { DIGITAL, ANALOG };

public class MEJoystick : MonoBehaviour
{
    public JoystickMode m_mode;

    private Vector2 m_direction = Vector2.zero;
    public Vector2 Direction
    {
        get
        {
            return m_direction;
        }
    }
    public MEJoystick()
    {

    }

    void Awake()
    {
        MEInput.RegisterJoystick(this);
    }

    void Update()
    {
        // Reset each frame, so a released key or another device type leaves zero.
        m_direction = Vector2.zero;
        switch (CEngine.DeviceType)
        {
            case MEDeviceType.PC:
            case MEDeviceType.MAC:
                if (m_mode == JoystickMode.ANALOG)
                {
                    m_direction.x = Input.GetAxis("Horizontal");
                    m_direction.y = Input.GetAxis("Vertical");
                }
                else
                {
                    // Digital mode adds opposite keys together, so each component is -1, 0 or 1,
                    // and holding both keys cancels to 0.
                    m_direction.x -= Input.GetKey(KeyCode.LeftArrow) ? 1 : 0;
                    m_direction.x += Input.GetKey(KeyCode.RightArrow) ? 1 : 0;
                    m_direction.y += Input.GetKey(KeyCode.UpArrow) ? 1 : 0;
                    m_direction.y -= Input.GetKey(KeyCode.DownArrow) ? 1 : 0;
                }
                break; 
        }
    }

    public string GetStringValue()
    {
        return " PLop : " + m_direction.x + " . " + m_direction.y;
    }

    void OnDestroy()
    {
        MEInput.UnregisterJoystick();
    }
}
