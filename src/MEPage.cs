/*
 * A menu page component that owns a list of GUI elements and two action lists. Awake registers the
 * page with MEMenu, localizes its title and deactivates it. Active enables the page, gives every
 * element a staggered fade-in tween and runs the OnActive actions. Desactive disables the
 * component and runs the OnDesactive actions. On its first OnGUI the page runs Init; each OnGUI
 * then draws the background and elements, reports fade completion to MEMenu and turns button
 * clicks into page navigation. SubmitForm collects field values into MEMenu.formData after
 * checking required fields and matching passwords.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class MEPage : MonoBehaviour
{	
	#region inspector properties
	public bool m_PersistantHUD = false;
	
	public bool m_hasBackground = false;
	public Texture  m_backgroundTexture = null;
	public bool m_BackgroundStretch = false;
	
	public bool isForm = false;
	#endregion
	
	/// <summary>
	/// ID of the page. -1 by default and could be used as a custom ID if needed
	/// </summary>
	public int m_pageId = MEPage.UnknowID;
	/// <summary>
	/// Sentinel for a page that has not been registered yet; Awake and Active only call
	/// MEMenu.RegisterPage while m_pageId still equals it.
	/// </summary>
	public static int UnknowID = -1;

	
	public List<MEGUIElement> m_elementsList = new List<MEGUIElement>();
	public List<MEGUIElement> m_elementsListBackup = new List<MEGUIElement>();
	public List<MEAction> m_onActiveActionsList = new List<MEAction>();
	public List<MEAction> m_OnDisactiveActionsList = new List<MEAction>();
	public bool m_lockInput = true;
	
	public string m_title		= string.Empty;

	public Vector2 m_backgroundSize = new Vector2(1,1);
	/// <summary>
	/// Computed once in Init from the screen resolution; a width of zero means it has not been
	/// computed yet.
	/// </summary>
	private Rect m_backgroundRect = new Rect();

	/// <summary>
	/// Set by Init on the first OnGUI; Active only calls Reinit on elements after that, because
	/// elements must receive Init(this) first.
	/// </summary>
	private bool m_init = false;
	
	/// <summary>
	/// Per-element stagger for fade-in: element i is given m_delayFade * i as its delay.
	/// </summary>
	public float m_delayFade = 0;
	
	/// <summary>
	/// True as soon as one element has a fade direction; an empty element list gives false.
	/// </summary>
	public bool HasFade {
		get {
			foreach (MEGUIElement el in m_elementsList) {
				if (el.fade != MEElementFade.NONE) {
					return true;
				}
			}
			
			return false;	
		}
	}

	/// <summary>
	/// Initialize the page, desactive everything and add it to the list of page
	/// </summary>
	void Awake()
	{
		// Only pages that are not yet registered take an id, translate their title and start
		// deactivated.
		if (m_pageId == UnknowID) {
			m_pageId = MEMenu.RegisterPage(this);
			m_title = METext.GetText(m_title);
			Desactive(a_force:true);
		}
	}
	
	public void OnEnable()
	{
		// The id returned by RegisterPage is discarded here, so m_pageId does not change on
		// enable.
		MEMenu.RegisterPage(this);
	}

	/// <summary>
	/// Enable and active the page. Invoke all OnActive actions.
	/// </summary>
	public void Active()
	{
		gameObject.active = true;
		enabled = true;
		
		if (m_pageId == UnknowID) {
			m_pageId = MEMenu.RegisterPage(this);	
		}
		
		if (HasFade) {
			int i = 0;
			foreach (MEGUIElement el in m_elementsList) {
				// With a fade-in curve of at least two keys, each element follows that curve
				// delayed by m_delayFade * i. Otherwise a tween is built whose first argument
				// grows with the index, e.g. with m_delayFade 0.2 element 2 gets 1.4.
				if ((MEMenu.Instance.m_fadeInCurve != null) && (MEMenu.Instance.m_fadeInCurve.keys.Length > 1)) {
					el.tween = new METween(MEMenu.Instance.m_fadeInCurve, false, m_delayFade * i);
				} else {
					el.tween = new METween(1+(m_delayFade*i), 1f, 0f);
				}
				i++;
			}
			// The tweens are assigned before the fade starts, so the FADEIN check in OnGUI already
			// sees them.
			MEMenu.Instance.StartFadeIn();
		}
		
		foreach(MEAction action in m_onActiveActionsList)
		{
			action.ExecuteMethod();
		}
		
		if (m_init){
			foreach (MEGUIElement element in m_elementsList)
			{
				element.Reinit();
			}
		}
	}
	
	/// <summary>
	/// Disable the page. Invoke all OnDesactive actions.
	/// </summary>
	public void Desactive(bool a_force = false)
	{
		// Only the component is disabled; the GameObject stays active, unlike Active, which
		// switches it on.
		enabled = false;		
		foreach(MEAction action in m_OnDisactiveActionsList)
		{
			action.ExecuteMethod();
		}
	}
	
	/// <summary>
	/// Every element gets a fade-out tween, whatever its fade setting; the FADEOUT check in OnGUI
	/// relies on these tweens existing.
	/// </summary>
	public void StartFadeOut(){
		foreach (MEGUIElement el in m_elementsList)
		{
			if ((MEMenu.Instance.m_fadeOutCurve != null) && (MEMenu.Instance.m_fadeOutCurve.keys.Length > 1)) {
				el.tween = new METween(MEMenu.Instance.m_fadeOutCurve, true, 0f);
			} else {
				el.tween = new METween(1f, 0f, 1f);
			}
			
		}
	}
	
	/// <summary>
	/// UnknowID or the ID used by CEngine
	/// </summary>
	/// <value>The page identifier.</value>
	public int PageId
	{
		get
		{
			return m_pageId;
		}
		set
		{
			m_pageId = value;
		}
	}
		
	private void Init(){
		
		foreach (MEGUIElement el in m_elementsList){
			el.Init(this);
		}
		
		if (m_hasBackground){
			// The background is centred and sized as a fraction of the resolution: size (0.5,0.5)
			// at 1920x1080 gives (480,270,960,540). Without stretch, a texture wider than that
			// rect widens it to height*ratio and recentres it on the screen; a 2:1 texture gives
			// width 1080 and x = -(1080-1920)/2 = 420. A taller texture keeps the rect as it is.
			if (m_backgroundTexture != null && m_backgroundRect.width==0){
				Vector2 res = MEUtilities.GetResolution();

				m_backgroundRect = new Rect((1-m_backgroundSize.x)/2*res.x, (1-m_backgroundSize.y)/2*res.y, m_backgroundSize.x * res.x, m_backgroundSize.y * res.y);
				if (!m_BackgroundStretch) {
					float ratio = (float) m_backgroundTexture.width / (float) m_backgroundTexture.height;
					if (ratio > m_backgroundRect.width / m_backgroundRect.height){
						m_backgroundRect.width = m_backgroundRect.height * ratio;
						m_backgroundRect.x = -(m_backgroundRect.width - res.x) / 2;
					}
				}
			} else {
				// A null texture, or a rect already computed, turns background drawing off for
				// good.
				m_hasBackground = false;
			}				
		}
		m_init = true;
	}

	#region accessor
	/// <summary>
	/// Scans every element, so the last one with a matching name wins; with no match the result is
	/// an empty Rect.
	/// </summary>
	public Rect GetRect(string a_key){
		Rect result = new Rect();
		foreach (MEGUIElement ge in m_elementsList){
			if (ge.name == a_key){
				result = GetRect(ge);
			}
		}

		return result;
	}

	/// <summary>
	/// Maps the element's stored rect to screen space using the current resolution, MEMenu's safe
	/// frame and the element's alignment.
	/// </summary>
	public Rect GetRect(MEGUIElement a_element) {
		return  MEUtilities.ConvertRect(a_element.rect,
											MEUtilities.GetResolution(),
											MEMenu.m_safeFrame,
											a_element.align);
	}
	
	/// <summary>
	/// Returns the first element with a matching name, or null if there is none.
	/// </summary>
	public MEGUIElement GetElement(string a_key){
		return m_elementsList.Find( a_element => a_element.name == a_key );
	}
	#endregion

	public string GetPageTitle()
	{
		// An empty title falls back to the GameObject's name; any other title goes through METext
		// again.
		if(m_title == string.Empty)
			return name;
		
		return METext.GetText(m_title);
	}
	
	void OnGUI()
	{	
		// Init is deferred to the first OnGUI, where MEUtilities.GetResolution is used to lay out
		// the background.
		if (!m_init) Init();
		if (MEMenu.m_hideThisFrame) return;
		
		if (m_hasBackground){
			GUI.DrawTexture(m_backgroundRect, m_backgroundTexture);
		}
		
		// During FADEIN an element counts as done when its tween is null or finished. During
		// FADEOUT the tweens set by StartFadeOut are read directly. MEMenu is told that the fade
		// is complete only when no fading element is still moving.
		bool bFadeCompleted = true;
		switch (MEMenu.Status) {
			case MENU_STATUS_t.FADEIN :
				foreach (MEGUIElement el in m_elementsList){
					if ((el.fade != MEElementFade.NONE) && (el.tween != null) && (!el.tween.IsFinished)){
						bFadeCompleted = false;
					}
				}
				if (bFadeCompleted) MEMenu.Instance.FadeInCompleted();
				break;
			case MENU_STATUS_t.FADEOUT :
				foreach (MEGUIElement el in m_elementsList){
					if ((el.fade != MEElementFade.NONE) && (!el.tween.IsFinished)){
						bFadeCompleted = false;
					}
				}
				if (bFadeCompleted) MEMenu.Instance.FadeOutCompleted();
				break;
		}
		
		if (!enabled) return;
		
		foreach (MEGUIElement element in m_elementsList){
		    
			Rect elementRect = element.rect;
			// Elements that are still fading are drawn at the shifted rect from ElementFade
			// instead of their resting rect.
			if ((element.fade != MEElementFade.NONE) && (element.tween !=null) && (!element.tween.IsFinished)){
				elementRect = ElementFade(element);
			}
		
			if (element.type == ELEMENT_TYPE_t.BUTTON || element.type == ELEMENT_TYPE_t.CHECKBOX) {
				// A click only acts while the menu is ACTIVE and ready, and only if
				// element.Active() accepts it; the continue then skips the general draw below for
				// this element.
				if (element.DisplayElement(elementRect, a_editor:false, a_fontRatio:1f, a_disableForSelectBox:false)
					&& (MEMenu.Status == MENU_STATUS_t.ACTIVE) && (MEMenu.IsReady)) {
				
					if(element.Active())
					{
						switch(element.btype)
						{
						case BUTTON_TYPE_t.GOTO_PAGE:
							MEMenu.GotoPage(element.targetComponent as MEPage);
							break;
						case BUTTON_TYPE_t.BACK_PAGE:
							MEMenu.GoBackPage();
							break;
						}
					}
					continue;
				} 
			}
 			// All other elements are drawn disabled for select boxes while any select box on this
 			// page is open.
 			element.DisplayElement(elementRect, a_editor:false, a_fontRatio:1f, a_disableForSelectBox:HasSelectBoxOpened());
		}
	}

	/// <summary>
	/// Offsets the rect by the tween value. LEFT moves x by Value*xMax, so at Value 1 the right
	/// edge reaches 0; RIGHT moves x toward the screen width, reaching it at Value 1. For example,
	/// x=100, width=200 and Value 0.5 on LEFT give x = 100 - 0.5*300 = -50. TOP and BOTTOM do the
	/// same vertically.
	/// </summary>
	Rect ElementFade(MEGUIElement a_element){
		Rect result = new Rect(a_element.rect);
		
		if ((a_element.tween == null) || (a_element.tween.IsFinished)) return result;
		
		switch (a_element.fade) {
			case MEElementFade.LEFT :
		  		result.x -= (a_element.tween.Value * result.xMax);
		  		break;
			case MEElementFade.RIGHT :
				result.x += a_element.tween.Value * (CEngine.Resolution.x - result.x);
				break;
			case MEElementFade.TOP :
				result.y -= (a_element.tween.Value * result.yMax);
				break;
			case MEElementFade.BOTTOM :
				result.y += a_element.tween.Value * (CEngine.Resolution.y - result.y);
				break;
		}
		
		return result;
	}
	

	private void OnDrawGizmos()
	{
		DrawGizmos();
	}
	
	private void OnDrawGizmosSelected()
	{
		DrawGizmos(true);
	}
	
	/// <summary>
	/// Editor view of page links. Each page is a cube, green when selected. A line runs to every
	/// GOTO_PAGE target and stops one unit short of it, ending in a larger green sphere if the
	/// target has a back button and a smaller grey one if not. A selected page with a back button
	/// also gets a red sphere.
	/// </summary>
	private void DrawGizmos(bool a_selected = false)
	{
	    if (a_selected){
			Gizmos.color = Color.green;	
		} else {
			Gizmos.color = Color.grey;
		}
	    
		Gizmos.DrawCube(transform.position, Vector3.one * 2.0f);
		
		foreach(MEGUIElement element in m_elementsList)
		{
			if(element.type == ELEMENT_TYPE_t.BUTTON)
			{
				switch(element.btype)
				{
				case BUTTON_TYPE_t.GOTO_PAGE:
					if(element.targetComponent != null)
					{
						Vector3 vTarget = element.targetComponent.transform.position - transform.position;
						vTarget.Normalize();
						Gizmos.DrawLine(transform.position, element.targetComponent.transform.position-vTarget);
						
						
						Color previousColor = Gizmos.color;
						if(((MEPage)element.targetComponent).HasBackButton()){
							Gizmos.color = Color.green;
							Gizmos.DrawSphere(element.targetComponent.transform.position-vTarget, 0.4f);
						}else{
							Gizmos.color = Color.gray;
							Gizmos.DrawSphere(element.targetComponent.transform.position-vTarget, 0.3f);
						}
						Gizmos.color = previousColor;
					}
					break;
					
				case BUTTON_TYPE_t.BACK_PAGE:
					if(a_selected)
					{
						Color previousColor = Gizmos.color;
						Gizmos.color = Color.red;
						
						Gizmos.DrawSphere(transform.position, 1.2f);
						
						Gizmos.color = previousColor;
					}
					break;
				default:
					break;
				}
			}
		}
	}
		
	public bool HasBackButton()
	{
		foreach(MEGUIElement element in  m_elementsList)
		{
			if(element.type == ELEMENT_TYPE_t.BUTTON && element.btype == BUTTON_TYPE_t.BACK_PAGE)
				return true;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// True if any element currently has its select box open.
	/// </summary>
	public bool HasSelectBoxOpened()
	{
		foreach(MEGUIElement element in m_elementsList)
		{
			if(element.isSelectBoxOpened)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Pages that are not forms skip every check, return true and set formData to an empty
	/// dictionary. Element names must be unique, since Dictionary.Add throws on a duplicate key.
	/// Checkboxes store their selected flag and select boxes their index, both as strings.
	/// </summary>
	public bool SubmitForm()
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		bool bHasFieldMissing = false;
		
		
		if(isForm)
		{
			List<MEGUIElement> equalityFields = new List<MEGUIElement>();
			
			foreach(MEGUIElement element in m_elementsList)
			{
				if( element.type != ELEMENT_TYPE_t.BUTTON
				&&  element.type != ELEMENT_TYPE_t.IMAGE)
				{
					if (element.type == ELEMENT_TYPE_t.TEXTFIELD 
						||  element.type == ELEMENT_TYPE_t.PASSWORDFIELD
						||  element.type == ELEMENT_TYPE_t.TEXTAREA){
						
						if(element.type == ELEMENT_TYPE_t.PASSWORDFIELD && element.equalityForForm)
							equalityFields.Add(element);
						
						// A required text field that is empty is flagged for display and blocks
						// submission; a filled one has its flag cleared.
						if(element.requiredFieldForm && element.text == string.Empty)
						{
							element.showFieldFormRequired = true;
							bHasFieldMissing = true;
						}else{
							element.showFieldFormRequired =false;
						}
						
						data.Add(element.name,element.text);
					}else if(element.type == ELEMENT_TYPE_t.CHECKBOX)
					{
						data.Add(element.name,element.selected.ToString());
					}else if(element.type == ELEMENT_TYPE_t.SELECTBOX)
					{
						data.Add(element.name,element.selectedBoxIndex.ToString());
					}
				}
			}
			
			string passwordComparer = string.Empty;
			bool bHasEquality = true;
			// Every password field marked for equality must match the text of the first one; with
			// zero or one such field the check passes.
			foreach(MEGUIElement element in equalityFields)
			{
				if(element == equalityFields[0])
					passwordComparer = element.text;
				
				if(passwordComparer != element.text)
					bHasEquality = false;
			}
			
			if(!bHasEquality)
			{
				MEMenu.AddPopup(string.Empty,METext.GetText("_FormFieldPwdError"),MEPopupType.Alert);
				
				// On a mismatch those fields are cleared and made required, and the method returns
				// before the missing-field check, leaving formData unchanged.
				foreach(MEGUIElement element in equalityFields)
				{
					element.requiredFieldForm = true;
					element.text = string.Empty;
				}
				
				return false;
			}
		}
		
		// formData is only replaced when no required field is missing.
		if(!bHasFieldMissing)
		{
			MEMenu.formData = data;
		}else
		{
			MEMenu.AddPopup(string.Empty,METext.GetText("_FormFieldMissing"),MEPopupType.Alert);
		}
			
		return !bHasFieldMissing;
	}
}
