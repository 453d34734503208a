using UnityEngine;

public enum ActionType { TotemPulse, Socle };

/**
 * LifePulse: keeps the player's pulse, raised by the actions of the level
 */
public class PulseManager : MonoBehaviour
{
	public float m_pulse = 0f;
	public float m_totemPulse = 10f;
	public float m_soclePulse = 1f;

	public void Action(ActionType a_action)
	{
		switch (a_action)
		{
			case ActionType.TotemPulse:
				m_pulse += m_totemPulse;
				break;
			case ActionType.Socle:
				m_pulse += m_soclePulse;
				break;
		}
	}
}
