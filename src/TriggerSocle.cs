/*
 * Pedestal trigger that feeds the player's pulse while they stand inside it, until its total use
 * time is spent. Entering activates it, starts the shader timer and makes the colour opaque. Each
 * stay step adds time and sends a Socle pulse action. Once the accumulated time reaches
 * m_effectDuration, the pedestal becomes drained.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class TriggerSocle
	: Trigger
{
	public float m_timeTriggerIn;
	public float	m_timeUsed;
	public Material	m_material;
	protected Color m_color;
	public float m_effectDuration = 5f;
	
	public override void Awake() 
	{
		base.Awake();
		// Takes the second material of the first child MeshRenderer, so that renderer needs at
		// least two materials.
		m_material = GetComponentInChildren<MeshRenderer>().materials[1];
		m_color = m_material.GetColor("_Color");
	}
	
    public void FixedUpdate()
	{
	}
	
	public void Reset()
	{
	    m_timeTriggerIn = -1f;
		m_state = TotemState.TS_UNUSED;
		m_timeUsed = 0f;
	}
	public override void OnTriggerEnter(Collider a_collider)
	{
		if(a_collider.gameObject == LifePulse.Player.gameObject && m_state!=TotemState.TS_DRAINED)
		{
			if(audio != null)
				audio.Play();
			m_state = TotemState.TS_ACTIVATED;
			m_timeTriggerIn = Time.timeSinceLevelLoad;
			m_material.SetFloat("_StartTimer", Time.timeSinceLevelLoad);
			m_color.a = 1;
			m_material.SetColor("_Color", m_color);
		}
	}
	public void OnTriggerStay(Collider a_collider)
	{
		if(a_collider.gameObject == LifePulse.Player.gameObject && m_state!=TotemState.TS_DRAINED)
		{
			m_timeUsed += Time.deltaTime;
			LifePulse.Player.PulseManager.Action(ActionType.Socle);
		}
		// Use time is cumulative across visits, because leaving does not reset it. With the
		// default of 5, the pedestal drains after 5 seconds spent inside in total.
		if(m_timeUsed >= m_effectDuration)
			m_state = TotemState.TS_DRAINED;
		
	}
	public void OnTriggerExit(Collider a_collider)
	{
		if(a_collider.gameObject == LifePulse.Player.gameObject && m_state == TotemState.TS_ACTIVATED)
		{
			m_state	= TotemState.TS_UNUSED;
		}
	}
}
