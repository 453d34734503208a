/*
 * Drags scene objects through the MEMouseDown/Drag/Up callbacks. The first drag call records the
 * start position and sets m_dragActive; after that Update and each drag call move the object under
 * the pointer. MEMouseUp returns it to the start when the overridable IsDropPositionValid rejects
 * the drop. With FunnyDrag on, horizontal motion tilts the object about its forward axis.
 */
using UnityEngine;

public class MEObject : MonoBehaviour
{
	protected bool m_dragActive;

	protected Vector3 m_dragStartPos = Vector3.zero;
	protected bool m_draggable = true;
	
	protected bool m_funnyDrag = true;
	protected float m_funnyInertia = 0f;
	protected float m_funnyTimer = 0f;
	
	protected bool m_displayDebug = true;
	protected bool m_isTargeted = false;
	
	public bool CanDrag
	{
		get{ return m_draggable; }
	}
	
	public bool FunnyDrag
	{
		get{ return m_funnyDrag; }
		set{ m_funnyDrag = value; }
	}
	
	protected string guiDebug = string.Empty;
	
	// Use this for initialization
	void Start ()
	{	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(m_dragActive)
		{
			FollowMouse();
		}
	}
	
	/// <summary>
	/// a_distance &gt; 0 pulls the target that far back toward the current position along the line
	/// between them.
	/// </summary>
	public virtual void FollowMouse(float a_distance = 0)
	{
		Vector3 newPos = CEngine.View.Camera.ScreenToWorldPoint(MEInput.CurPointerInputs.position);
		
		newPos.z = this.transform.position.z;
		
		if(a_distance > 0)
		{
			newPos += (this.transform.position - newPos).normalized * a_distance;
		}
		
		if(m_funnyDrag)
		{
			Vector3 sens = this.transform.position - newPos;
			
			if(Mathf.Abs(sens.x) >= 1.0f)
			{
				// Running average giving the new sample weight 1/11; Lerp clamps t, so the sample
				// spans -1..1 and saturates at an x gap of 10 units. Example: gap 5 from inertia 0
				// gives t 0.75, sample 0.5, inertia about 0.045.
				m_funnyInertia = (m_funnyInertia * 10f + Mathf.Lerp(-1f, 1f, 0.5f + sens.x/20f)) / 11f;
				m_funnyTimer = 1f;
			}
			else
			{
				// Without movement the timer falls by half the frame time, from 1 to 0 in about
				// two seconds, scaling the inertia down as it goes.
				m_funnyTimer -= Time.deltaTime / 2f;
				m_funnyInertia = m_funnyTimer * m_funnyInertia;
			}
			
			if(m_funnyTimer <= 0)
			{
				m_funnyTimer = 0;
			}
			else
			{
				// Rotation is reset before applying the tilt so it does not accumulate across
				// frames.
				this.transform.localRotation = Quaternion.identity;
				this.transform.RotateAroundLocal(Vector3.forward, m_funnyInertia);
			}
		}
		
		this.transform.position = newPos;
	}
	
	public virtual void MEMouseDown()
	{	
		guiDebug = name + " : OnMouseDown";
	}
 
 	public virtual void MEMouseDrag()
	{
		guiDebug = name + " : OnMouseDrag";
		
		if(CanDrag)
		{
			if(!m_dragActive)
			{
				m_dragStartPos = this.transform.position;	
				m_dragActive = true;
			}
			
			FollowMouse();
		}
	}
 
 	public virtual void MEMouseUp()
	{
		guiDebug = string.Empty;
		
		if(m_dragActive)
		{
			// IsDropPositionValid accepts every drop here; subclasses override it to reject one.
			if(!IsDropPositionValid())
			{
				this.transform.position = m_dragStartPos;
			}
			
			if(m_funnyDrag)
			{
				this.transform.localRotation = Quaternion.identity;
			}
			
			m_dragStartPos = Vector3.zero;
			m_dragActive = false;
		}
	}
	
	public virtual void MEMouseUpAsButton()
	{
		guiDebug = name + " : OnMouseUpAsButton";
	}
	
	public virtual void OnGUI()
	{		
		if(m_displayDebug)
		{
			GUILayout.Label(guiDebug);
		}
	}
	
	public virtual bool IsDropPositionValid()
	{
		return true;
	}
	
	public void SetTargetObject(bool a_targeted)
	{
		m_isTargeted = a_targeted;
	}
}
