/*
 * Rigidbody-based side-view character controller. Horizontal movement uses only the X axis, and
 * behaviour is tracked as an explicit state value. Update reads the keyboard and MEInput.Joystick,
 * computes the horizontal move, applies drag and extra gravity in the air, and handles jumps from
 * the ground or from a wall. The collision callbacks classify each contact as ground or wall by
 * the angle of its normal, and that classification feeds Grounded and the state. FixedUpdate tints
 * the renderer by state and falls back to IDLE when the body stops. Subclasses extend FixedUpdate
 * and GetState.
 */
using UnityEngine;
using System.Collections.Generic;

public enum CONTROLLER_STATE_t { IDLE, RUNNING, ROLLING, JUMPING, WALLSLIDING, WALLJUMPING, FALLING };
public enum ContactType { EMPTY, GROUND, WALL };

public class Contact
{
	public Collider collider;
	public ContactType type;
	public Vector3 position = Vector3.zero;
	public Vector3 normal = Vector3.zero;
}

[RequireComponent (typeof (BoxCollider))]
[RequireComponent (typeof (Rigidbody))]
[RequireComponent (typeof (AudioSource))]
[RequireComponent (typeof (MEJoystick))]
public class MEController : MonoBehaviour 
{
	protected CONTROLLER_STATE_t	m_state		= CONTROLLER_STATE_t.IDLE;
	/// <summary>
	/// The value comes from an int cast, which truncates toward zero. A full deflection of 1 or -1
	/// is stored, but a partial deflection such as 0.7 becomes 0 and is recorded as such.
	/// </summary>
	protected int		m_lastInputDirection;
	protected	bool	m_isRolling;
	private List<ContactPoint> contacts = new List<ContactPoint>();
	
	public bool IsRolling
	{
		get{ return m_isRolling; }
	}
	
	public bool		m_network;
	
	// Movements
	public float	m_speed = 6.0f;
	public float 	m_mass = 1;
	public float	m_groundedInertia;
	public float	m_inputDuringFly = 0.5f;
	public float	m_flyingInertia = 1f;
	public float	m_additionalGravity = 50f;
	
	// Ground halts fall
	public float 	m_groundMaxAngle = 30f;		// If a surface's normals is under this value, player can jump
	
	// Can jump
	public bool		m_canJump = true;
	public float	m_jumpForce = 4000f;
	
	// Can roll
	public bool		m_canRoll = true;
	public float	m_rollBoost = 2.0f;
	public float	m_boostRatio = 1.2f;
	
	// Current contact
	protected Contact m_contact = new Contact();
	
	public bool Grounded
	{
		get { return m_contact.type == ContactType.GROUND; }
	}
	
	// Use this for initialization
	public void Awake() 
	{
		rigidbody.mass = m_mass;
		rigidbody.useGravity = true;
		rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		
		if(m_network && networkView == null)
		{
			gameObject.AddComponent<NetworkView>();
		}
		// Stops objects on the controller's own layer from colliding with each other.
		Physics.IgnoreLayerCollision(gameObject.layer, this.gameObject.layer);
	}
	
	// Update is called once per frame
	public void Update () 
	{
		float speed = m_speed;
		
		// XOR toggles FreezeRotation. It runs only on the first frame of holding Control and on
		// the first frame after release, so rotation is freed while rolling and frozen again,
		// upright, afterwards. With the defaults, rolling speed is 6 × 2 = 12 and Shift speed is 6
		// × 1.2 = 7.2.
		if(Input.GetKey(KeyCode.LeftControl))
		{
			if(!m_isRolling)
			{
				rigidbody.constraints ^= RigidbodyConstraints.FreezeRotation;
			}
			m_isRolling = true;
			speed *= m_rollBoost;
		}
		else if(m_isRolling)
		{
			rigidbody.constraints ^= RigidbodyConstraints.FreezeRotation;
			rigidbody.transform.rotation = Quaternion.identity;
			m_isRolling = false;
		}
		else if(Input.GetKey(KeyCode.LeftShift))
		{
			speed*=m_boostRatio;
		}
		
		if(MEInput.Joystick != null)
		{
				Vector3 move = Vector3.zero;
				
				move.x += MEInput.Joystick.Direction.x * speed;
				
				if(MEInput.Joystick.Direction.x != 0.0f)
				{
					m_lastInputDirection = (int)MEInput.Joystick.Direction.x;
				}
				
				// Horizontal control is reduced only during an airborne wall jump. With the
				// default factor, a full input of 6 becomes 3.
				if(!Grounded && m_state == CONTROLLER_STATE_t.WALLJUMPING)
				{
					move.x *= m_inputDuringFly;
				}
				
				move.x = Mathf.Clamp(move.x, -speed, speed);
				
				// Airborne, the body uses the flying drag and an extra downward force each frame.
				// Grounded, the high drag of 20 stops sliding quickly once input ends.
				if(!Grounded)
				{
					rigidbody.drag = m_flyingInertia;
					rigidbody.AddForce((m_additionalGravity * Vector3.down));
				}
				else
				{
					rigidbody.drag = 20f;
					if(move != Vector3.zero)
					{
						m_state = CONTROLLER_STATE_t.RUNNING;
					}
				}
				
				
				
				// While rolling, input is added to the velocity, so it builds momentum. Otherwise
				// the position is moved directly, so at speed 6 a full input covers 6 units per
				// second.
				if(IsRolling && m_state != CONTROLLER_STATE_t.WALLJUMPING && m_state != CONTROLLER_STATE_t.FALLING)
					rigidbody.velocity += move * 1.0f;
				else
					rigidbody.position += move * Time.deltaTime;
		}
		
		// Horizontal velocity is capped at the current speed, except during a wall jump, so the
		// sideways push away from the wall is not cut off.
		if(m_state != CONTROLLER_STATE_t.WALLJUMPING)
		{
			Vector3 c = rigidbody.velocity;
			c.x = Mathf.Clamp(rigidbody.velocity.x, -speed, speed);
			rigidbody.velocity = c;
		}
		
		
		
		if(Input.GetButtonDown("Jump"))
		{
			if(Grounded)
			{
				rigidbody.AddForce(Vector3.up * m_jumpForce);
				m_state = CONTROLLER_STATE_t.JUMPING;
				SetContact(null);
			}
			else if(m_state == CONTROLLER_STATE_t.WALLSLIDING)
			{
				// A wall jump pushes up with the full force and away from the wall along its
				// normal with half the force, which is 2000 with the default force of 4000.
				rigidbody.AddForce(Vector3.up * m_jumpForce + m_contact.normal * m_jumpForce/2f);
				SetContact(null);
				m_state = CONTROLLER_STATE_t.WALLJUMPING;
			}
		}
		
		// Check fly
		if(!Grounded && m_state != CONTROLLER_STATE_t.WALLSLIDING)
		{
			// Falling is only entered once downward speed exceeds 5. A gentle descent keeps the
			// previous state.
			if(rigidbody.velocity.y < -5)
			{
				m_state = CONTROLLER_STATE_t.FALLING;
			}
		}
	}
	
	protected virtual void FixedUpdate()
	{
		switch(m_state)
		{
		case CONTROLLER_STATE_t.IDLE:
			renderer.material.color = Color.white;
			break;
			
		case CONTROLLER_STATE_t.RUNNING:
			renderer.material.color = Color.green;
			break;
		case CONTROLLER_STATE_t.ROLLING:
			renderer.material.color = Color.cyan;
			break;
				
		case CONTROLLER_STATE_t.WALLSLIDING:
			renderer.material.color = Color.magenta;
			break;
				
		case CONTROLLER_STATE_t.JUMPING:
			renderer.material.color = Color.yellow;
			break;
		case CONTROLLER_STATE_t.WALLJUMPING:
			renderer.material.color = Color.red;
			break;
				
		case CONTROLLER_STATE_t.FALLING:
			renderer.material.color = Color.white;
			break;
		}
		
		// Only a velocity of exactly zero resets the state to IDLE.
		if(rigidbody.velocity == Vector3.zero)
		{
			m_state	= CONTROLLER_STATE_t.IDLE;
		}
	}
	
	public void OnCollisionEnter(Collision a_collision)
	{
		SetContact(a_collision);
		contacts.AddRange(a_collision.contacts);
	}
	
	public void OnCollisionStay(Collision a_collision)
	{
		SetContact(a_collision);
		contacts.AddRange(a_collision.contacts);
	}
	public void OnCollisionExit(Collision a_collision)
	{
		// The contact is cleared only when the collider being left is the one recorded as current,
		// so leaving a side object keeps the ground contact.
		if(a_collision.collider == m_contact.collider)
			SetContact(null);
		contacts.Clear();
		contacts.AddRange(a_collision.contacts);
	}
	
	protected void SetGround(Collider a_collider = null)
	{
		m_contact.collider = a_collider;
		if(a_collider != null)
		{
			m_state	= CONTROLLER_STATE_t.IDLE;
		}
	}
	
	/// <summary>
	/// A null collision clears the contact and sets its type to EMPTY. Otherwise each contact point
	/// is tested. A normal within m_groundMaxAngle of up counts as ground: a flat floor at 0° does,
	/// a 90° wall does not. Once any point is ground, later steep points cannot switch the contact
	/// to WALL, because Grounded is already true.
	/// </summary>
	protected void SetContact(Collision a_collision)
	{
		if(a_collision == null)
		{
			SetGround();
			m_contact.type	= ContactType.EMPTY;
			return;
		}
		
		foreach (ContactPoint contact in a_collision.contacts)
		{
			if( Vector3.Angle(contact.normal, Vector3.up) < m_groundMaxAngle)
			{
				SetGround(a_collision.collider);
				m_state	= CONTROLLER_STATE_t.IDLE;
				m_contact.type = ContactType.GROUND;
				m_contact.position = contact.point;
				m_contact.normal = contact.normal;
			}
			else if(!Grounded)
			{
				m_state	= CONTROLLER_STATE_t.WALLSLIDING;
				m_contact.type = ContactType.WALL;
				m_contact.position = contact.point;
				m_contact.normal = contact.normal;
			}
		}
	}
	
	public string State { get { return "status"+m_state.ToString();} }
	
	public virtual string GetState()
	{
		return "state : "+m_state.ToString();
	}
	
	
	public void OnDrawGizmos()
	{
	}
}
