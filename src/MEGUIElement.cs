/*
 * Defines the enums and a serializable element class that draws one menu widget through Unity's
 * immediate-mode GUI, branching on the element type. Init must run first: it resolves the
 * rectangle from a page preset, picks a skin style, translates the text and prepares scroll areas.
 * After that the caller invokes DisplayElement on every GUI event. It calls CheckModifiers, which
 * decides whether the element is hidden, locked or enabled and also refreshes its texture, style,
 * list and numeric value. It then draws the widget and reports whether it was clicked or changed.
 * Active runs form submission, toggle-group updates and the attached actions, and Reinit
 * recomputes text auto-scrolling. The scroll offset, content rectangle, tween, drag flag and
 * scroll speed persist across calls so that dragging, momentum and animated scrolling carry on
 * from one frame to the next.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Within this class only the page list assigns a value here, GOTO_PAGE for the buttons it
/// generates; the copy constructor carries the field over.
/// </summary>
public enum BUTTON_TYPE_t { CUSTOM_FUNCTION, GOTO_PAGE, BACK_PAGE };
/// <summary>
/// CheckModifiers reads ENABLE, DISABLE, LOCKED, TEXTURE, LIST_SELECTION_VALUES, LIST_VALUES,
/// ACTIVE, STYLE and NUMERIC_VALUE. TEXT is read by GetDynamicTextValue and written back by the
/// text inputs. The IMAGE and AUTO_SCROLLVIEW branches handle ONGUI.
/// </summary>
public enum MODIFIER_TYPE_t { ENABLE, DISABLE, LOCKED, TEXT, TEXTURE, STYLE, LIST_VALUES, LIST_SELECTION_VALUES, ACTIVE, NUMERIC_VALUE, ONGUI };
public enum MEElementFade { NONE, LEFT, RIGHT, TOP, BOTTOM };
public enum MEGUIAlign { NONE, LEFT, RIGHT, TOP, BOTTOM };

/// <summary>
/// Each value has its own branch in DisplayElement's switch; Init chooses a default style or a
/// scroll setup for some of them.
/// </summary>
public enum ELEMENT_TYPE_t { BUTTON, TEXT, IMAGE, TEXTFIELD, PASSWORDFIELD, CHECKBOX, SELECTBOX, AUTO_SCROLLVIEW, DIAPOSITIVE, SCROLLING_SELECTBOX, PAGELIST, TEXTAREA, PROGRESS_BAR };
/// <summary>
/// CheckModifiers returns exactly one of these values, and callers compare it with ==, so the
/// values are not combined as flags.
/// </summary>
public enum ELEMENT_STATE_t { DISABLED=0x00, ENABLED=0x01, LOCKED=0x04 };
public enum SCROLLVIEW_TYPE_t { AUTO, MANUAL };

/// <summary>
/// Unity serializes the public fields and the field marked SerializeField. The combo box, hover
/// texture and protected scroll state are not serialized, so they start from their initializers
/// after loading.
/// </summary>
[System.Serializable]
public class MEGUIElement
{
	public string					name = string.Empty;
	/// <summary>
	/// Init replaces this with its translation plus any one-time modifier suffix, and the text
	/// inputs store the user's edits here.
	/// </summary>
	public string					text = string.Empty;
	/// <summary>
	/// Holds the checkbox state, and for a button with an ACTIVE modifier the toggle value returned
	/// on the last pass.
	/// </summary>
	public bool						selected = false;
	/// <summary>
	/// Refreshed from the ACTIVE modifier on every CheckModifiers pass; it is the state a
	/// toggle-style button is drawn with.
	/// </summary>
	protected bool					m_activated = false;
	/// <summary>
	/// Entries for both selectbox kinds; a LIST_VALUES modifier replaces the whole array. The copy
	/// constructor assigns the same array reference, so a copy and its source share it until it is
	/// replaced.
	/// </summary>
	public string[]					selecteBoxList = new string[0];
    public int                      selectedBoxIndex = 0;
    public bool                     selecteBoxCollapsed = false;
    /// <summary>
    /// Created for SELECTBOX elements by the copy constructor and again by Init; every use checks
    /// for null first.
    /// </summary>
    private MEComboBox              m_comboBox;
    /// <summary>
    /// Created lazily as a 2x2 texture and used as the hover background of the selectbox list
    /// style.
    /// </summary>
    private Texture2D               m_listHover;
	public ELEMENT_TYPE_t			type;
    public BUTTON_TYPE_t            btype = BUTTON_TYPE_t.CUSTOM_FUNCTION;
	public UnityEngine.Component	targetComponent;
	public UnityEngine.Texture		texture;
	public List<UnityEngine.Texture> diapositives = new List<UnityEngine.Texture>();
	/// <summary>
	/// Design rectangle used by Init and CheckModifiers for size calculations; DisplayElement draws
	/// in the rectangle passed to it instead.
	/// </summary>
	public Rect						rect = new Rect();  
	public List<MEAction>			actions = new List<MEAction>();
	public List<MEModifier>			modifiers = new List<MEModifier>();
    public string                   styleName = string.Empty;
    public MEElementFade            fade;
    /// <summary>
    /// Drives animated scrolling: each pass reads Value into the scroll offset, and the tween is
    /// dropped once IsFinished is true.
    /// </summary>
    public METween                  tween;
	/// <summary>
	/// Swapped for a scaled copy during an editor DisplayElement call and restored before it
	/// returns.
	/// </summary>
	public GUIStyle					style;
    public MEGUIAlign               align;
    // SCROLLVIEW & SELECTBOX
    protected  Vector2  scroll = Vector2.zero;
	/// <summary>
	/// Content rectangle of the scroll views, sized by Init, by Layout passes or by ONGUI modifiers
	/// depending on the type.
	/// </summary>
	protected  Rect		scrollRect = new Rect();
    /// <summary>
    /// Progress fraction for PROGRESS_BAR, refreshed from a NUMERIC_VALUE modifier.
    /// </summary>
    protected  float    value = 0;
    // TEXTFIELD
    public  int         maxLength = 100;
	// SCROLLVIEW
	public bool			canScroll = false; 
    /// <summary>
    /// For TEXT it selects scroll-view drawing. For the list and slide types it marks a drag or
    /// animation in progress, so entry clicks are ignored and slides snap on release.
    /// </summary>
    protected bool      mustScroll = false;
    /// <summary>
    /// For TEXT a nonzero value makes Init start an auto-scroll whose sign sets the direction. For
    /// dragged lists it holds the last drag delta and decays toward zero as momentum.
    /// </summary>
    public float        scrollSpeed = 0;
    // BUTTON
    public  bool        submitForm = true;
    // -- CHECKBOX en GRoupe
    [SerializeField]
    private int         m_toggleGroup = -1;

    public  bool        equalityForForm = false;
    /// <summary>
    /// When set, the text inputs draw a "*" just right of the field.
    /// </summary>
    public  bool        requiredFieldForm = false;
    /// <summary>
    /// Colors that asterisk red, for marking a required field that was left empty.
    /// </summary>
    public  bool        showFieldFormRequired = false;

    /// <summary>
    /// The display text starts out equal to the name, and the rectangle defaults to all zeros.
    /// </summary>
    public MEGUIElement(string a_name, Rect a_rect = new Rect())
	{
        name = a_name;
        text = a_name;
        rect = a_rect;
	}
    
    /// <summary>
    /// Actions and modifiers are copied one by one through their own copy constructors, and the
    /// slide list is copied into a new list that holds the same textures. Style, scroll state and
    /// tween are not copied, so Init is still needed. With a null argument every field keeps its
    /// initializer.
    /// </summary>
    public MEGUIElement(MEGUIElement a_element = null) {
		if(a_element != null){
			name = a_element.name;
			text = a_element.text;
			maxLength = a_element.maxLength;
			selected = a_element.selected;
			type = a_element.type;
			btype = a_element.btype;
			targetComponent = a_element.targetComponent;
			texture = a_element.texture;
			rect = a_element.rect;
			actions = new List<MEAction>();
			modifiers = new List<MEModifier>();
			foreach(MEAction ac in a_element.actions)
			{
				actions.Add(new MEAction(ac));
			}
			foreach(MEModifier mo in a_element.modifiers)
			{
				modifiers.Add(new MEModifier(mo));
			}
			fade = a_element.fade;
			styleName = a_element.styleName;
			align = a_element.align;

			// Gives a copied selectbox a combo box before Init runs; Init replaces it with one
			// wired to the actions.
			if(type == ELEMENT_TYPE_t.SELECTBOX)
				m_comboBox = new MEComboBox();

            requiredFieldForm = a_element.requiredFieldForm;
            selecteBoxCollapsed = a_element.selecteBoxCollapsed;
            selectedBoxIndex = a_element.selectedBoxIndex;
            selecteBoxList = a_element.selecteBoxList;
            submitForm = a_element.submitForm;
            diapositives = new List<UnityEngine.Texture>(a_element.diapositives);
            m_toggleGroup = a_element.m_toggleGroup;
            canScroll = a_element.canScroll;
            scrollSpeed = a_element.scrollSpeed;
		}
	}
	
	/// <summary>
	/// Must be called from OnGUI on every event. Returns true for a button click, a checkbox change
	/// or a toggle button switching on. It returns false when the element is disabled, locked or
	/// MEMenu is not ready. a_fontRatio scales fonts only in editor mode, and a_disableForSelectBox
	/// greys out the inputs while drawing them.
	/// </summary>
	public bool DisplayElement(Rect a_rect, bool a_editor=false, float a_fontRatio=1, bool a_disableForSelectBox=false)
	{
		bool result = false;

		// Evaluating the modifiers first also applies their side effects (texture, style, lists,
		// progress value) before anything is drawn.
		ELEMENT_STATE_t state = CheckModifiers();
		if(state == ELEMENT_STATE_t.DISABLED)
			return result;

		// In editor mode a scaled copy stands in for the style during this call only, e.g.
		// fontSize 20 with ratio 0.5 becomes 10; the original is put back just before returning.
		GUIStyle unscaledStyle = style;
		if(a_editor && style != null)
		{
			style = new GUIStyle(style);
			style.fontSize = (int)(style.fontSize * a_fontRatio);
		}


        Vector2 vectResult = Vector2.zero;
        switch (type)
        {
            case ELEMENT_TYPE_t.IMAGE:
                // A zero width or a missing texture draws nothing.
                if (a_rect.width != 0 && texture != null)
                {
                    foreach (MEModifier mo in modifiers)
                    {
                        // During Layout events an ONGUI modifier supplies the draw rectangle; on
                        // other events its method is invoked instead.
                        if (mo.mtype == MODIFIER_TYPE_t.ONGUI)
                        {
                            if (Event.current.type == EventType.layout)
                            {
                                a_rect = mo.GetRectValue();
                            }
                            else
                            {
                                mo.ExecuteMethod();
                            }
                        }
                    }

                    GUI.DrawTexture(a_rect, texture);
                }
                break;
            case ELEMENT_TYPE_t.PROGRESS_BAR:
                if (a_rect.width != 0 && texture != null)
                {
                    DrawProgressBar(a_rect, texture, value, text, style);
                }
                break;
                
            case ELEMENT_TYPE_t.DIAPOSITIVE:
                // The editor shows a labelled placeholder with the first slide over it, instead of
                // the scrolling strip.
                if (a_editor && a_rect.width != 0)
                {
                    GUI.Box(a_rect, "Diapositive", "Button");
                    if (diapositives.Count > 0)
                    {
                        GUI.DrawTexture(a_rect, diapositives[0]);
                    }
                }
                else
                {
                    if (diapositives != null && diapositives.Count > 0)
                    {
                        vectResult = GUI.BeginScrollView(a_rect, scroll, scrollRect, false, false);
                        // A different offset from the scroll view means the user moved it, so
                        // snapping is armed for the release.
                        if (vectResult != scroll)
                        {
                            mustScroll = true;
                        }

                        int i = 0;
                        foreach (Texture tex in diapositives)
                        {
                            // Slides sit side by side one view width apart, e.g. with width 300
                            // the third slide starts at x 600.
                            Rect rect = new Rect(i * a_rect.width, 0, a_rect.width, a_rect.height);
                            GUI.DrawTexture(rect, tex);
                            ++i;
                        }

                        GUI.EndScrollView();

                        // A press inside the view follows the pointer horizontally. The break
                        // leaves the switch, skipping snapping and tweening for this event.
                        if ((Event.current.isMouse) && Event.current.type == EventType.MouseDown)
                        {
                            if (MEInput.OldPointerInputs.position != Vector2.zero)
                            {
                                if (a_rect.Contains(MEInput.OldPointerInputs.position))
                                {
                                    scroll.x -= ((MEInput.CurPointerInputs.position - MEInput.OldPointerInputs.position)).x;
                                    break;
                                }
                            }
                        }

                        // On release, snaps to the nearest slide. With width 300 and scroll.x 470,
                        // (int)(470/300)=1 gives 300; 470%300=170 is over 150, so the target is
                        // 600. The move is tweened from 470 over 0.2.
                        if ((mustScroll && !MEInput.IsMouseDown()) || (Event.current.isMouse && Event.current.type == EventType.MouseUp))
                        {
                            scroll = vectResult;
                            float snappedScroll = (int)(scroll.x / a_rect.width);
                            snappedScroll = snappedScroll * a_rect.width;
                            if (scroll.x % a_rect.width > 0.5f * a_rect.width)
                            {
                                snappedScroll += a_rect.width;
                            }
                            tween = new METween(0.2f, scroll.x, snappedScroll);
                            mustScroll = false;
                        }
                        else if (tween != null)
                        {
                            scroll.x = tween.Value;
                            if (tween.IsFinished)
                            {
                                tween = null;
                            }
                        }
                        else
                        {
                            scroll = vectResult;
                        }
                    }
                }
                break;

            case ELEMENT_TYPE_t.SCROLLING_SELECTBOX:

                // An empty or null list draws nothing at all.
                if (selecteBoxList == null || selecteBoxList.Length == 0)
                    break;

                scroll = GUI.BeginScrollView(a_rect, scroll, scrollRect);
                {
                    int i = 0;
                    foreach (string entry in selecteBoxList)
                    {
                        // The current entry draws as on. Another entry that returns true becomes
                        // selected, unless a drag or animation is under way, so scrolling does not
                        // pick entries by accident.
                        if (GUILayout.Toggle(i == selectedBoxIndex, entry, style, GUILayout.Width(scrollRect.width)))
                        {
                            if (selectedBoxIndex != i && !mustScroll)
                            {
                                selectedBoxIndex = i;
                                foreach (MEAction action in actions)
                                {
                                    action.ExecuteMethod();
                                }

                                // Centers the chosen entry. With content height 488 (+12 is 500),
                                // 10 entries, index 4 and a 200-high view: 500*0.4-100 gives 100.
                                float targetScroll = (scrollRect.height + 12) * ((float)selectedBoxIndex / selecteBoxList.Length) - a_rect.height * 0.5f;
                                tween = new METween(0.2f, scroll.y, targetScroll);
                            }
                        }
                        ++i;
                    }

                    // The content height is measured from the last layout rectangle during Layout
                    // only; the width leaves 18 for the scrollbar.
                    if (Event.current.type == EventType.layout)
                    {
                        scrollRect = new Rect(0, 0, a_rect.width - 18, GUILayoutUtility.GetLastRect().yMax);
                    }
                }
                GUI.EndScrollView();

                // Dragging and momentum are applied only on Layout events, once per layout pass
                // rather than on every event.
                if (Event.current.type == EventType.layout)
                {
                    if (MEInput.IsMouseDown())
                    {
                        if (MEInput.OldPointerInputs.position != Vector2.zero)
                        {
                            if (a_rect.Contains(MEInput.CurPointerInputs.guiPosition))
                            {
                                // The last drag delta is kept as momentum for after release, and
                                // any movement marks a drag so toggles ignore it.
                                scrollSpeed = MEInput.guiDelta.y;
                                scroll.y += scrollSpeed;

                                if (MEInput.guiDelta != Vector2.zero)
                                {
                                    mustScroll = true;
                                }
                                // Leaves the switch while dragging, so momentum decay and tweening
                                // wait until release.
                                break;
                            }
                        }
                    }


                    // Momentum shrinks by 1 per Layout pass; starting at 3, the offset moves by 2,
                    // then 1, then 0.
                    if (scrollSpeed != 0)
                    {
                        if (scrollSpeed > 0)
                            scrollSpeed--;
                        else
                            scrollSpeed++;
                        scroll.y += scrollSpeed;
                        mustScroll = true;
                    }
                    else
                    {
                        // Once momentum is spent and the pointer is up, entry clicks are accepted
                        // again.
                        if (!MEInput.IsMouseDown())
                        {
                            mustScroll = false;
                        }
                    }
                }

                // An active tween overrides the offset and keeps clicks blocked until it finishes.
                if (tween != null)
                {
                    scroll.y = tween.Value;
                    mustScroll = true;
                    if (tween.IsFinished)
                    {
                        tween = null;
                        mustScroll = false;
                    }
                }

                break;

            case ELEMENT_TYPE_t.PAGELIST:
                if (targetComponent != null)
                {
                    // Falls back to the skin's "button" style when none was set.
                    if (style == null)
                        style = new GUIStyle("button");

                    vectResult = GUI.BeginScrollView(a_rect, scroll, scrollRect, false, false);

                    if (vectResult != scroll)
                    {
                        scroll = vectResult;
                        mustScroll = true;
                    }

                    float calcHeight = 0;

                    // GetComponentsInChildren also returns a page on the target's own object,
                    // which the loop skips; the view height is shared among the other pages. E.g.
                    // height 400 with 5 pages found gives 100 each.
                    MEPage[] pages = targetComponent.GetComponentsInChildren<MEPage>();
                    float height = scrollRect.height / (pages.Length - 1);
                    foreach (MEPage page in pages)
                    {
                        if (page != targetComponent)
                        {
                            // A temporary button is built and initialised on every pass for each
                            // page, and its DisplayElement result decides navigation.
                            MEGUIElement element = new MEGUIElement(page.GetPageTitle());
                            element.type = ELEMENT_TYPE_t.BUTTON;
                            element.btype = BUTTON_TYPE_t.GOTO_PAGE;
                            element.style = style;
                            element.Init(null);

                            // A click only navigates when no drag is under way.
                            if (element.DisplayElement(new Rect(0, calcHeight, scrollRect.width, height)) && !mustScroll)
                            {
                                MEMenu.GotoPage(page);
                            }
                            calcHeight += height;
                        }
                    }
                    GUI.EndScrollView();

                    // Vertical drags move the list during Layout events, and releasing the pointer
                    // clears the drag flag.
                    if (Event.current.type == EventType.layout)
                    {
                        if (MEInput.IsMouseDown())
                        {
                            if (a_rect.Contains(MEInput.CurPointerInputs.guiPosition))
                            {
                                if (MEInput.guiDelta != Vector2.zero)
                                {
                                    scroll.y += MEInput.guiDelta.y;
                                    mustScroll = true;
                                }
                            }
                        }

                        if (mustScroll && !MEInput.IsMouseDown())
                        {
                            mustScroll = false;
                        }
                    }
                }
                break;

			case ELEMENT_TYPE_t.TEXT:
                // A zero width switches to automatic GUILayout placement.
                if (a_rect.width != 0)
                {
                    // mustScroll is set by Init when the text overflows or auto-scrolls.
                    if (mustScroll)
                    {
                        if (tween != null)
                        {
                            // For auto-scroll the view is 18 wider but clipped by a group of the
                            // original size, so the scrollbar is pushed outside and hidden.
                            Rect scrollingRect = new Rect(0, 0, a_rect.width + 18, a_rect.height);
                            GUI.BeginGroup(a_rect);
                            {
                                scroll = GUI.BeginScrollView(scrollingRect, scroll, scrollRect);
                                GUI.Label(scrollRect, GetDynamicTextValue(), style);
                                GUI.EndScrollView();
                            }
                            GUI.EndGroup();
                            scroll.y = tween.Value;
                            // When the auto-scroll ends, the tween is dropped and Active runs the
                            // element's actions.
                            if (tween.IsFinished)
                            {
                                tween = null;
                                Active();
                            }
                        }
                        else
                        {
                            scroll = GUI.BeginScrollView(a_rect, scroll, scrollRect);
                            {
                                GUI.Label(scrollRect, GetDynamicTextValue(), style);
                            }
                            GUI.EndScrollView();

                            // Without a tween, mouse drags that start inside the text scroll it
                            // vertically.
                            if (Event.current.isMouse)
                            {
                                if (MEInput.OldPointerInputs.position != Vector2.zero)
                                {
                                    if (a_rect.Contains(MEInput.OldPointerInputs.guiPosition))
                                    {
                                        scroll.y += MEInput.guiDelta.y;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        GUI.Label(a_rect, GetDynamicTextValue(), style);
                    }
                }
                else
                {
                    GUILayout.Label(GetDynamicTextValue(), style);
                }
                break;

            case ELEMENT_TYPE_t.TEXTFIELD:
                if (style == null)
                {
                    style = new GUIStyle(MEMenu.GUISkin.textField);
                }


                if (a_editor)
                {
                    GUI.Box(a_rect, text, style);
                }
                else
                {
                    if (a_disableForSelectBox)
                    {
                        GUI.enabled = false;
                    }

					// The height is fitted to the text, and the field is moved to stay vertically
					// centered. With a 30-high rect and fixedHeight 20, y moves down by 5.
					style.fixedHeight = style.CalcSize(new GUIContent(text)).y;

					Rect rectForm = a_rect;
					rectForm.y -= (style.fixedHeight - a_rect.height) / 2;
					string newText = GUI.TextField(rectForm, text, maxLength, style);

                    if (a_disableForSelectBox)
                    {
                        GUI.enabled = true;
                    }

                    // An edit is pushed to every TEXT modifier that is a property, so the bound
                    // value follows the field.
                    if (!newText.Equals(text))
                    {
                        text = newText;
                        foreach (MEModifier modifier in modifiers)
                        {
                            if (modifier.mtype == MODIFIER_TYPE_t.TEXT)
                            {
                                if (modifier.IsProperty)
                                {
                                    modifier.SetValue(text);
                                }
                            }
                        }
                    }
                }

                // The asterisk is drawn in a rect of the same size placed immediately to the right
                // of the field.
                if (requiredFieldForm)
                {
                    Rect triggerRect = a_rect;
                    triggerRect.x += triggerRect.width;

                    GUIStyle requiredFieldLabelStyle = new GUIStyle(MEMenu.GUISkin.label);
                    if(showFieldFormRequired)
						requiredFieldLabelStyle.normal.textColor = Color.red;
					
					requiredFieldLabelStyle.alignment = TextAnchor.MiddleLeft;

                    GUI.Label(triggerRect, new GUIContent("*"), requiredFieldLabelStyle);
                }
                break;

            case ELEMENT_TYPE_t.PASSWORDFIELD:
                if (style == null)
                {
                    // This takes the skin's own textField style rather than a copy.
                    style = MEMenu.GUISkin.textField;
                }

                if (a_editor)
                {
                    GUI.Box(a_rect, text, style);
                }
                else
                {
                    if (a_disableForSelectBox)
                    {
                        GUI.enabled = false;
                    }

                    // At runtime, a repeating TEXT modifier's value is what the field displays, so
                    // each edit goes through SetValue and is read back on the next pass.
                    string newText = GUI.PasswordField(a_rect, GetDynamicTextValue(), '*', maxLength, style);

                    if (a_disableForSelectBox)
                    {
                        GUI.enabled = true;
                    }

                    if (newText != text)
                    {
                        text = newText;
                        foreach (MEModifier modifier in modifiers)
                        {
                            if (modifier.mtype == MODIFIER_TYPE_t.TEXT)
                            {
                                if (modifier.IsProperty)
                                {
                                    modifier.SetValue(text);
                                }
                            }
                        }

                    }
                }
                if (requiredFieldForm)
                {
                    Rect triggerRect = a_rect;
                    triggerRect.x += triggerRect.width;

                    GUIStyle requiredFieldLabelStyle = new GUIStyle(MEMenu.GUISkin.label);
                    if (showFieldFormRequired)
                    {
                        requiredFieldLabelStyle.normal.textColor = Color.red;
                    }
                    GUI.Label(triggerRect, new GUIContent("*"), requiredFieldLabelStyle);
                }
                break;

            case ELEMENT_TYPE_t.TEXTAREA:
                if (style == null)
                {
                    style = MEMenu.GUISkin.textArea;
                }

                if (a_editor)
                {
                    GUI.Box(a_rect, text, style);
                }
                else
                {
                    if (a_disableForSelectBox)
                    {
                        GUI.enabled = false;
                    }

                    string newText = GUI.TextArea(a_rect, GetDynamicTextValue(), maxLength, style);
                    if (newText != text)
                    {
                        text = newText;
                        foreach (MEModifier modifier in modifiers)
                        {
                            if (modifier.mtype == MODIFIER_TYPE_t.TEXT)
                            {
                                if (modifier.IsProperty)
                                {
                                    modifier.SetValue(text);
                                }
                            }
                        }
                    }

                    if (a_disableForSelectBox)
                    {
                        GUI.enabled = true;
                    }


                }

                if (requiredFieldForm)
                {
                    Rect triggerRect = a_rect;
                    triggerRect.x += triggerRect.width;
                    // Centers the asterisk vertically; e.g. a rect at y 100, 80 high, with a
                    // 20-high asterisk puts it at y 130.
                    triggerRect.y = a_rect.y + a_rect.height / 2 - MEMenu.GUISkin.label.CalcHeight(new GUIContent("*"), 20) / 2;

                    GUIStyle requiredFieldLabelStyle = new GUIStyle(MEMenu.GUISkin.label);
                    if (showFieldFormRequired)
                    {
                        requiredFieldLabelStyle.normal.textColor = Color.red;
                    }
                    GUI.Label(triggerRect, new GUIContent("*"), requiredFieldLabelStyle);
                }
                break;

            case ELEMENT_TYPE_t.BUTTON:
                if (a_editor)
                {
                    // The editor marks submit buttons with a "(Submit)" line under the caption.
                    if (submitForm)
                    {
                        GUI.Box(a_rect, GetDynamicTextValue() + "\n(Submit)", style);
                    }
                    else
                    {
                        GUI.Box(a_rect, GetDynamicTextValue(), style);
                    }
                }
                else
                {
                    if (a_disableForSelectBox)
                    {
                        GUI.enabled = false;
                    }

                    bool exists = false;
                    bool previousSelected = false;
                    // Any ACTIVE modifier turns the button into a toggle that shows m_activated.
                    foreach (MEModifier mo in modifiers)
                    {
                        if (mo.mtype == MODIFIER_TYPE_t.ACTIVE)
                        {
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                    {
                        if (a_rect.width != 0)
                        {
                            result = GUI.Button(a_rect, GetDynamicTextValue(), style);
                        }
                        else
                        {
                            result = GUILayout.Button(GetDynamicTextValue(), style);
                        }
                    }
                    else
                    {
                        previousSelected = selected;
                        if (a_rect.width != 0)
                        {
                            selected = GUI.Toggle(a_rect, m_activated, GetDynamicTextValue(), style);
                        }
                        else
                        {
                            selected = GUILayout.Toggle(m_activated, GetDynamicTextValue(), style);
                        }
                        // Reports true only on the pass where the toggle becomes on: when selected
                        // goes from false to true.
                        result = selected && previousSelected != selected;
                    }

                    if (a_disableForSelectBox)
                    {
                        GUI.enabled = true;
                    }
                }
                break;

            case ELEMENT_TYPE_t.CHECKBOX:
                if (a_editor)
                {
                    GUI.Box(a_rect, string.Empty, style);
                }
                else
                {
                    bool previousSelected = selected;
                    if (a_rect.width != 0)
                    {
                        selected = GUI.Toggle(a_rect, selected, GetDynamicTextValue(), style);
                    }
                    else
                    {
                        selected = GUILayout.Toggle(selected, GetDynamicTextValue(), style);
                    }
                    // True on any change, whether checked or unchecked.
                    result = previousSelected != selected;
                }
                break;

            case ELEMENT_TYPE_t.SELECTBOX:
                if (a_editor)
                {
                    GUI.Box(a_rect, string.Empty, style);
                }
                else
                {
                    // The GUIContent list is rebuilt on each pass from the current entries, which
                    // a LIST_VALUES modifier may have changed.
                    GUIContent[] comboBoxList = new GUIContent[selecteBoxList.Length];
                    for (int i = 0; i < selecteBoxList.Length; ++i)
                    {
                        comboBoxList[i] = new GUIContent(selecteBoxList[i]);
                    }

                    if (m_listHover == null)
                        m_listHover = new Texture2D(2, 2);
                    GUIStyle listStyle = new GUIStyle();
                    listStyle.normal.textColor = Color.white;
                    listStyle.onHover.background =
                    listStyle.hover.background = m_listHover;
                    listStyle.padding.left =
                    listStyle.padding.right =
                    listStyle.padding.top =
                    listStyle.padding.bottom = 4;

                    // The combo box is consulted only while the index is in range, and the index
                    // it returns becomes the new selection.
                    if (selectedBoxIndex < comboBoxList.Length && m_comboBox != null)
                        selectedBoxIndex = m_comboBox.List(a_rect, new GUIContent(comboBoxList[selectedBoxIndex]), comboBoxList, listStyle);

                    // While the combo box reports its button as clicked, Active runs, which for a
                    // selectbox also locks inputs.
                    if (m_comboBox != null && m_comboBox.isClickedComboButton)
                        Active();
                }
                break;

			case ELEMENT_TYPE_t.AUTO_SCROLLVIEW:

				GUIStyle vertStyle = new GUIStyle(MEMenu.GUISkin.verticalScrollbar);
				// The content comes from ONGUI modifiers: on Layout events they return the content
				// rect used as scrollRect, and on other events they draw inside the view.
				scroll = GUI.BeginScrollView(a_rect, scroll, scrollRect, MEMenu.GUISkin.horizontalScrollbar, vertStyle);

                foreach(MEModifier mo in modifiers){
                	if(mo.mtype == MODIFIER_TYPE_t.ONGUI){
                		if(Event.current.type == EventType.layout){
 							scrollRect = mo.GetRectValue();
                		}
                		else{
                			mo.ExecuteMethod();
                		}
                	}
                }

				GUI.EndScrollView();

				if(Event.current.type == EventType.layout )
				{
		            if(MEInput.IsMouseDown())
		            {
		                if(MEInput.OldPointerInputs.position != Vector2.zero)
		                {
		                    if(a_rect.Contains(MEInput.OldPointerInputs.guiPosition))
		                    {
		                        // Drags inside the view scroll at half the pointer delta; the
		                        // break skips momentum while the pointer is held.
		                        scrollSpeed = MEInput.guiDelta.y / 2f;
		                        scroll.y += scrollSpeed;
		                        break;
		                    }
		                }
		            }


		            // Momentum drops by 0.5 per Layout pass and snaps to 0 inside (-1, 1). From 3
		            // the offset moves 2.5, 2, 1.5, 1, then stops.
		            if(scrollSpeed != 0)
		            {
		                if(scrollSpeed > 0)
		                    scrollSpeed-=0.5f;
		                else 
		                    scrollSpeed+=0.5f;

		                if(scrollSpeed > 0f && scrollSpeed < 1){
		                	scrollSpeed = 0;
		                }
		                if(scrollSpeed < 0f && scrollSpeed > -1f){
		                	scrollSpeed = 0;
		                }

		                scroll.y += scrollSpeed;
		            }
		        }
                break;
        }

            if (state == ELEMENT_STATE_t.LOCKED)
            {
                // Locked elements still draw, with a "LockedMask" texture loaded from Resources
                // boxed over them.
                Texture mask = Resources.Load("LockedMask", typeof(Texture)) as Texture;
                GUI.Box(a_rect, mask);
            }

        // Locked elements and an unready menu never report a click or change.
        if (!MEMenu.IsReady || state == ELEMENT_STATE_t.LOCKED)
            result = false;
		if(a_editor && unscaledStyle != null)
			style = unscaledStyle;
		return result;
	}

    /// <summary>
    /// Returns text unchanged unless the game is playing and a TEXT modifier exists; only the first
    /// one found is used. A one-shot modifier adds its translated value only when forced, which
    /// Init does once. A repeating one is skipped when forced, but otherwise replaces text for
    /// input fields or is appended translated for other types.
    /// </summary>
    private string GetDynamicTextValue(bool a_forceUpdate=false)
    {
        string result = text;
        if (Application.isPlaying)
        {
            MEModifier modifier = modifiers.Find(a_modifier => a_modifier.mtype == MODIFIER_TYPE_t.TEXT);
            if (modifier != null)
            {
                if (a_forceUpdate || modifier.m_doNotRepeat)
                {
                    if(modifier.m_doNotRepeat && a_forceUpdate){
                        result += METext.GetText(modifier.GetStringValue());
                    } 
                }
                else
                {
	                if(type == ELEMENT_TYPE_t.TEXTFIELD ||
	                	type == ELEMENT_TYPE_t.PASSWORDFIELD ||
	                	type == ELEMENT_TYPE_t.TEXTAREA)
	                {
	                	result = modifier.GetStringValue();
	                }
	                else{
                		result += METext.GetText(modifier.GetStringValue());
	                }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// On form pages a submit button must pass SubmitForm; if that fails it returns false and no
    /// actions run. Otherwise it updates the toggle group, runs every action in order, locks inputs
    /// for a selectbox and returns true.
    /// </summary>
    public bool Active()
    {
        if (MEMenu.pageActive.isForm)
        {
            if (type == ELEMENT_TYPE_t.BUTTON)
            {
                if (MEMenu.pageActive.isForm && submitForm)
                {
                    if (MEMenu.pageActive.SubmitForm() == false)
                        return false;
                }
            }
        }

        // Every other checkbox in the same group on the active page takes the inverse of this one.
        // Checking this one unchecks them, and unchecking it checks them all.
        if (type == ELEMENT_TYPE_t.CHECKBOX && m_toggleGroup != -1)
        {
            foreach (var el in MEMenu.pageActive.m_elementsList)
            {
                if (el != this && el.type == ELEMENT_TYPE_t.CHECKBOX)
                {
                    if (el.toggleGroup == m_toggleGroup)
                        el.selected = !this.selected;                   
                }
            }
        }


        foreach (MEAction action in actions)
        {
            action.ExecuteMethod();
        }

        if (type == ELEMENT_TYPE_t.SELECTBOX)
        {
            MEMenu.LockInputs(0);
        }

        return true;
    }


    /// <summary>
    /// Must run after type, rect, texture and styleName are set and before DisplayElement; it needs
    /// MEMenu.GUISkin. Order matters: the rect is settled first, then the style, then the text, and
    /// the final switch sizes scroll areas from that rect, style and text.
    /// </summary>
    public void Init(MEPage a_preset)
    {
        if (a_preset != null)
        {
			Rect rectPreset = a_preset.GetRect(this);
			// A preset width of 0 means the page has no rectangle for this element.
			if(rectPreset.width > 0)
			{
				rect = rectPreset;
			}
        }

		// A named style found in the skin takes priority. Its fixedWidth, when positive, sets both
		// the width and the height of the rect, with the height taken from fixedHeight whatever
		// its value.
		if(styleName != string.Empty && MEMenu.GUISkin.FindStyle(styleName) != null){
			style = MEMenu.GUISkin.GetStyle(styleName);
			if(style.fixedWidth > 0)
			{
                rect.width = style.fixedWidth;
                rect.height = style.fixedHeight;
            }
		}
		else
		{
	        switch (type)
	        {
				case ELEMENT_TYPE_t.TEXT:

					style = MEMenu.GUISkin.label;
					break;

				case ELEMENT_TYPE_t.SCROLLING_SELECTBOX:

					// Falls back to a copy of the skin button if the skin has no "Scrolling
					// Selectbox" style.
					style = MEMenu.GUISkin.FindStyle("Scrolling Selectbox");
					if (style == null)
						style = new GUIStyle(MEMenu.GUISkin.button);
					break;

	            case ELEMENT_TYPE_t.BUTTON:

                    // A copy, so that putting the texture into its backgrounds does not change the
                    // shared skin button; zero borders stretch the whole texture.
                    style = new GUIStyle(MEMenu.GUISkin.button);
	                if (texture != null)
	                {
	                    style.normal.background = (Texture2D)texture;
	                    style.border.bottom = 0;
	                    style.border.top = 0;
	                    style.border.left = 0;
	                    style.border.right = 0;
	                    style.active.background = (Texture2D)texture;
	                    style.hover.background = (Texture2D)texture;
	                }
					break;

	            case ELEMENT_TYPE_t.IMAGE:
					break;

	            case ELEMENT_TYPE_t.TEXTFIELD:
					style = new GUIStyle(MEMenu.GUISkin.textField);
					break;


	            case ELEMENT_TYPE_t.PASSWORDFIELD:
					// These branches take the skin's shared style objects rather than copies.
					style = MEMenu.GUISkin.textField;
					break;

	            case ELEMENT_TYPE_t.TEXTAREA:
					style = MEMenu.GUISkin.textArea;
					break;

	            case ELEMENT_TYPE_t.CHECKBOX:
					style = MEMenu.GUISkin.toggle;
					break;

	            case ELEMENT_TYPE_t.SELECTBOX:
					style = MEMenu.GUISkin.box;
					break;
	                
	            case ELEMENT_TYPE_t.DIAPOSITIVE:
					// The content is one view width per slide, e.g. 4 slides at width 300 gives
					// 1200; the height is 18 smaller.
					scrollRect = new Rect(0, 0, diapositives.Count * rect.width, rect.height - 18);
					break;

                case ELEMENT_TYPE_t.PAGELIST:
                    // Runs only when a style is already set. Each row is 4 times the tallest title
                    // height plus borders, padding and margins; e.g. rows of 30 with 5 pages found
                    // give a content height of 120.
                    if (targetComponent != null && style != null)
                    {
                        scrollRect = new Rect(0, 0, rect.width - 16, 0);
                        MEPage[] pages = targetComponent.GetComponentsInChildren<MEPage>();
                        float max = 0;
                        foreach (MEPage page in pages)
                        {
                            max = Mathf.Max(max, 4 * style.CalcHeight(new GUIContent(page.GetPageTitle()), scrollRect.width) + style.border.top + style.border.bottom + style.padding.top + style.padding.bottom + style.margin.top + style.margin.bottom);
                        }
                        scrollRect.height = max * (pages.Length - 1);
                    }
                    break;
            }
		}
		// Translation comes first; then a one-shot TEXT modifier's value is appended once and kept
		// in text.
		text = METext.GetText(text);
		text = GetDynamicTextValue(true);



        switch (type)
        {
            case ELEMENT_TYPE_t.TEXT:
                // A TEXT element scrolls when canScroll is on and its text is taller than the rect
                // plus vertical margins, or when an auto-scroll speed is set. The content is 16
                // narrower to leave room for a scrollbar.
                if ((canScroll && style.CalcHeight(new GUIContent(text), rect.width) > rect.height + style.margin.top + style.margin.bottom) || scrollSpeed != 0)
                {
                    mustScroll = true;
                    scrollRect = rect;
                    scrollRect.width -= 16;
                    scrollRect.height = style.CalcHeight(new GUIContent(text), scrollRect.width);

                    if (scrollSpeed != 0)
                    {
                        ComputeAutoScroll();
                    }
                }
                break;

            case ELEMENT_TYPE_t.SELECTBOX:
                // Replaces any earlier combo box with one wired to this element's actions.
                m_comboBox = new MEComboBox();
                m_comboBox.SetActions(actions);
                break;
                
			case ELEMENT_TYPE_t.AUTO_SCROLLVIEW:
                // Each ONGUI modifier gets its parameters reset to one Rect: the view rect, 18
                // narrower for the scrollbar.
                for(int i = 0; i < modifiers.Count; i++)
                {
                	if(modifiers[i].mtype == MODIFIER_TYPE_t.ONGUI){
                		scrollRect.Set(0, 0, rect.width - 18, rect.height);

                		modifiers[i].ResetParams();
                		modifiers[i].AddParamValue(typeof(Rect), scrollRect);
                	}
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Undoes the 2*rect.height padding ComputeAutoScroll added, then recomputes it, so repeated
    /// calls keep the height stable. Content 500 with rect 100 goes 700, 500, then 700 again.
    /// </summary>
    public void Reinit()
    {
        switch (type)
        {
            case ELEMENT_TYPE_t.TEXT:

                if (scrollSpeed != 0)
                {
                    scrollRect.height -= rect.height * 2;
                    ComputeAutoScroll();
                }
                break;

            case ELEMENT_TYPE_t.SCROLLING_SELECTBOX:
	            break;
            default:
                break;
        }
    }

    /// <summary>
    /// Needs a nonzero scrollSpeed, since the tween duration is the content height divided by its
    /// magnitude. Positive speeds scroll from 0 to content plus view height; negative ones start at
    /// the content height and scroll back to 0. Content 500, view 100 and speed 50 give a duration
    /// argument of 10, run from 0 to 600, and leave scrollRect 700 high.
    /// </summary>
    protected void ComputeAutoScroll()
    {
        if (scrollSpeed > 0)
        {
            tween = new METween(scrollRect.height / scrollSpeed, 0, scrollRect.height + rect.height);
        }
        else
        {
            tween = new METween(scrollRect.height / Mathf.Abs(scrollSpeed), scrollRect.height + rect.height, 0);
            scroll.y = scrollRect.height;
        }
        // Padding the content by a view height on each side lets the text scroll fully into and
        // out of view.
        scrollRect.height += rect.height * 2;
    }

    /// <summary>
    /// Reads every modifier in order. A true DISABLE always wins, even over a LOCKED seen earlier.
    /// A false LOCKED applies only while the result is still ENABLED. A false ENABLE disables only
    /// if nothing else changed the result, so LOCKED outranks it. The other types update fields as
    /// side effects.
    /// </summary>
    private ELEMENT_STATE_t CheckModifiers()
    {
        ELEMENT_STATE_t result = ELEMENT_STATE_t.ENABLED;
        ELEMENT_STATE_t enableResult = ELEMENT_STATE_t.ENABLED;
        foreach (MEModifier modifier in modifiers)
        {
            switch (modifier.mtype)
            {
                case MODIFIER_TYPE_t.ENABLE:
                    if (!modifier.GetBoolValue())
                    {
                        enableResult = ELEMENT_STATE_t.DISABLED;
                    }
                    break;
                case MODIFIER_TYPE_t.DISABLE:
                    if (modifier.GetBoolValue())
                    {
                        result = ELEMENT_STATE_t.DISABLED;
                    } 
                    break;
                case MODIFIER_TYPE_t.LOCKED:
                    if (!modifier.GetBoolValue())
                    {
                        if (result == ELEMENT_STATE_t.ENABLED)
                        {
                            result = ELEMENT_STATE_t.LOCKED;
                        }
                    }
                    break;
                case MODIFIER_TYPE_t.TEXTURE:
                    texture = modifier.GetObjectValue() as Texture;
                    break;
                case MODIFIER_TYPE_t.LIST_SELECTION_VALUES:
                    // When the bound index changes, a tween brings the entry into view. With a row
                    // height of 30 (42 with spacing), index 5 and rect height 200, the target is
                    // 210-120, or 90; style must be set here.
                    int val = modifier.GetIntValue();
                    if (val != selectedBoxIndex)
                    {
                        mustScroll = true;
                        selectedBoxIndex = val;
                        float height = style.CalcHeight(new GUIContent(text), rect.width);
                        float targetScroll = (height + 12f) * selectedBoxIndex - rect.height * 0.6f;
                        tween = new METween(0.2f, scroll.y, targetScroll);
                    }

					if(m_comboBox != null)
					{
						m_comboBox.SetSelectedItemIndex(selectedBoxIndex);
					}
                    break;
                case MODIFIER_TYPE_t.LIST_VALUES:
                    List<string> list = modifier.GetListValuesReturned();
                    // A null list keeps the previous entries.
                    if (list != null)
                    {
                        selecteBoxList = list.ToArray();
                    }
                    break;
                 case MODIFIER_TYPE_t.ACTIVE:
                     m_activated = modifier.GetBoolValue();
                    break;

                case MODIFIER_TYPE_t.STYLE:
                     style = modifier.GetStyleValue();
                     break;

                case MODIFIER_TYPE_t.NUMERIC_VALUE:
                    value = modifier.GetFloatValue();
                    break;
                default:
                    break;
            }
        }

        if(enableResult != ELEMENT_STATE_t.ENABLED && result == ELEMENT_STATE_t.ENABLED)
        {
            result =  ELEMENT_STATE_t.DISABLED;
        }

        return result;
    }

    /// <summary>
    /// The combo box's own index is preferred when one exists, as it follows clicks in the open
    /// list.
    /// </summary>
    public int getRealSelectedIndexOnComboBox()
    {
        if (m_comboBox != null)
            return m_comboBox.GetSelectedItemIndex();
        return selectedBoxIndex;
    }

    /// <summary>
    /// Active reads this on the other checkboxes of the page to find group members.
    /// </summary>
    public int toggleGroup { get { return m_toggleGroup; } set { m_toggleGroup = value; } }
	/// <summary>
	/// False for elements without a combo box.
	/// </summary>
	public bool isSelectBoxOpened { get { if(m_comboBox != null) return m_comboBox.isClickedComboButton; else return false; } }

    /// <summary>
    /// Draws the frame box, then fills the area inside the style borders in proportion to progress,
    /// capped at 1. The fill starts 1 left of the border and is 2 wider. Width 200 with 5-wide
    /// borders at progress 0.5 gives a fill of 96. With a null style only the empty box is drawn.
    /// </summary>
    public static void DrawProgressBar(Rect a_rect, Texture texture, float a_progress, string a_text, GUIStyle a_style)
    {
        GUI.Box(a_rect, string.Empty, a_style);

        if(a_style != null)
        {
            Rect texRect = new Rect(a_rect.x + a_style.border.left - 1, a_rect.y + a_style.border.top, Mathf.Min(a_progress, 1) * (a_rect.width - a_style.border.left - a_style.border.right+2) , a_rect.height - a_style.border.top - a_style.border.bottom);
            GUI.DrawTexture(texRect, texture);
            GUI.Label(a_rect, a_text);
        }
    }
}
