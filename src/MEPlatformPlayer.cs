/*
 * A platformer player that reuses MEController's movement and maps each controller state to a
 * named animation on the attached MEMovieClip. The sprite is flipped horizontally to match the
 * last direction that was input.
 */
using UnityEngine;

[RequireComponent (typeof (MEMovieClip))]
public class MEPlatformPlayer 
	: MEController 
{
	private MEMovieClip m_movieClip		= null;
	
	// --- --- ---
	private void Awake()
	{
		// Calls the base setup explicitly so the rigidbody and network configuration still happen.
		base.Awake();
		
		m_movieClip = GetComponent<MEMovieClip>();
	}
	
	protected override void FixedUpdate() 
	{
		// The base runs first, so a stop that resets the state to IDLE is already reflected in the
		// animation chosen this step.
		base.FixedUpdate();
		
		
		switch(m_state)
		{
		case CONTROLLER_STATE_t.IDLE:
			m_movieClip.SetAnimation("IDLE");
			break;
		case CONTROLLER_STATE_t.RUNNING:
			m_movieClip.SetAnimation("RUN");
			break;
		case CONTROLLER_STATE_t.ROLLING:
			m_movieClip.SetAnimation("RUN");
			break;
				
		case CONTROLLER_STATE_t.WALLSLIDING:
			m_movieClip.SetAnimation("WALL");
			break;
				
		case CONTROLLER_STATE_t.JUMPING:
			m_movieClip.SetAnimation("JUMP");
			break;
		case CONTROLLER_STATE_t.WALLJUMPING:
			m_movieClip.SetAnimation("WALL_JUMP");
			break;
				
		case CONTROLLER_STATE_t.FALLING:
			m_movieClip.SetAnimation("RUN");
			break;
		}
		
		// Positive direction mirrors the sprite and negative direction unmirrors it. Zero leaves
		// the previous facing.
		if(m_lastInputDirection > 0)
		{
			m_movieClip.m_mirrorH = true;
		}
		else if(m_lastInputDirection < 0)
		{
			m_movieClip.m_mirrorH = false;
		}
	}
	
	public override string GetState()
	{
		return m_state.ToString();
	}
}
