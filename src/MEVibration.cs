using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class MEVibration : MonoBehaviour
{

    public MEVibration()
    {

    }

    /* FUNCTIONS  */
    public static void Vibrate(float a_duration = 0.0f)
    {
        if (IsVibrationAvailable())
            Handheld.Vibrate();
    }

    private static void Update()
    {
        
    }

    public static bool IsVibrationAvailable()
    {
        return SystemInfo.supportsVibration;
    }
}
