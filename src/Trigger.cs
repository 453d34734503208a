using UnityEngine;

public enum TotemState { TS_UNUSED, TS_ACTIVATED, TS_DRAINED };

/**
 * LifePulse: base of the level's triggers (totems, socles) that the player walks into
 */
public class Trigger : MonoBehaviour
{
	protected TotemState m_state = TotemState.TS_UNUSED;

	public virtual void Awake()
	{
		m_state = TotemState.TS_UNUSED;
	}

	public virtual void Update()
	{
	}

	public virtual void OnTriggerEnter(Collider a_collider)
	{
	}
}
