/*
 * One-shot totem that grants the player a capacity the first time they enter it while it is
 * unused. On activation it applies the capacity, saves the player, sets global shader pulse values
 * centred on the totem, makes its colour opaque and stores a PlayerPrefs key named after m_name.
 * LoadState reads that key to restore the activated state, so totems sharing an m_name share their
 * saved state.
 */
using System;
using UnityEngine;

public class TriggerTotem : Trigger
{
	public enum Capacity
	{
		C_NONE = 0,
		C_JUMP,
		C_RUN,
		C_TRACE,
		C_MEDITATE,
		C_INCREASE_PULSE,
	};
	
	public string m_name = string.Empty;
	private Material	m_material;
	public Capacity		m_capacity;
	private Color	m_color = Color.white;

	public override void Awake() 
	{
		base.Awake();
		m_material = GetComponentInChildren<MeshRenderer>().materials[1];
		m_color = m_material.GetColor("_Color");
	}
	
	public override void Update()
	{
		base.Update();
	}
	
	/// <summary>
	/// Capacity flags only ever turn on. C_INCREASE_PULSE instead sends a one-off pulse action.
	/// </summary>
	public void ActivateCapacity()
	{
		switch(m_capacity)
		{
			case Capacity.C_NONE :
				Debug.LogError("Aucune capacité liée");
				break;
			case Capacity.C_JUMP:
				LifePulse.Player.m_canJump = true;
				break;
			case Capacity.C_MEDITATE:
			LifePulse.Player.m_canCrouch = true;
				break;
			case Capacity.C_RUN:
				LifePulse.Player.m_canRun = true;
				break;
			case Capacity.C_TRACE:
				LifePulse.Player.m_canTrace = true;
				break;
			case Capacity.C_INCREASE_PULSE:
				LifePulse.Player.PulseManager.Action(ActionType.TotemPulse);
				break;
			}
	}
	
	public void LoadState()
	{
		if(PlayerPrefs.HasKey(m_name))
			m_state = TotemState.TS_ACTIVATED;
	}
	
	/// <summary>
	/// Only resets the in-memory state. The PlayerPrefs key remains, so a later LoadState marks the
	/// totem as activated again.
	/// </summary>
	public void Reset()
	{
		m_state = TotemState.TS_UNUSED;
	}
	
	public override void OnTriggerEnter(Collider a_collider)
	{
		Debug.Log("Totem enter");
		if(a_collider.gameObject == LifePulse.Player.gameObject && m_state==TotemState.TS_UNUSED)
		{
			if(audio != null)
				audio.Play();
			
			Debug.Log("player");
			ActivateCapacity();
			LifePulse.Player.Save();
			m_state = TotemState.TS_ACTIVATED;
			// The shader start time is set half a second in the past, the same offset used for
			// _StartTimer below.
			Shader.SetGlobalVector("_TotemPulse", new Vector4(Time.timeSinceLevelLoad - 0.5f, 5, 7.0f, 80.0f));
			Shader.SetGlobalVector("_TotemPulseOrigin", transform.position);
			PlayerPrefs.SetInt(m_name, 1);
			m_color.a = 1;
			m_material.SetColor("_Color", m_color);
			m_material.SetFloat("_StartTimer", Time.timeSinceLevelLoad - 0.5f);
		}
	}
}
