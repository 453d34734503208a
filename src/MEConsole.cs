using UnityEngine;

/**
 * Engine console: messages go to Unity's log, the important ones as warnings
 */
public class MEConsole
{
	public static void Log(string a_message, bool a_important = false)
	{
		if (a_important)
			Debug.LogWarning(a_message);
		else
			Debug.Log(a_message);
	}
}
