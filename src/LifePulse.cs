using UnityEngine;

/**
 * LifePulse: the game's access to its player in the scene
 */
public static class LifePulse
{
	private static Player m_player = null;
	public static Player Player
	{
		get
		{
			if (m_player == null)
				m_player = Object.FindObjectOfType(typeof(Player)) as Player;
			return m_player;
		}
	}
}
