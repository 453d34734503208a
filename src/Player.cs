using UnityEngine;

/**
 * LifePulse: the player, a platform player with the capacities the totems give; they are saved and restored
 */
[RequireComponent (typeof (PulseManager))]
public class Player : MEPlatformPlayer
{
	private const string SAVE_KEY = "LIFEPULSE_CAPACITIES";

	public bool m_canCrouch = false;
	public bool m_canRun = false;
	public bool m_canTrace = false;

	public PulseManager PulseManager
	{
		get { return GetComponent<PulseManager>(); }
	}

	void Start()
	{
		if (PlayerPrefs.HasKey(SAVE_KEY))
		{
			string[] capacities = PlayerPrefs.GetString(SAVE_KEY).Split(';');
			m_canJump = bool.Parse(capacities[0]);
			m_canCrouch = bool.Parse(capacities[1]);
			m_canRun = bool.Parse(capacities[2]);
			m_canTrace = bool.Parse(capacities[3]);
		}
	}

	public void Save()
	{
		MEData.SaveStringValue(SAVE_KEY, m_canJump + ";" + m_canCrouch + ";" + m_canRun + ";" + m_canTrace, true);
	}
}
