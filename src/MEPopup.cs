/*
 * Describes one popup as a value type, along with its display state. The constructor fills in
 * defaults, including localized OK and Cancel labels. Update runs Init the first time, and for
 * notifications drives slide-in, a timed display, slide-out and finally closing through
 * MEMenu.ClosePopup. OnGUI lays out the image, title, text and type-specific buttons, closes the
 * popup on input, and recentres rect on the screen. Because this is a struct, changes made by
 * Update, Init and OnGUI only persist in the instance they are called on, so callers must invoke
 * them on the stored value, not a copy.
 */
using UnityEngine;

[System.Flags]
public enum MEPopupType { Alert = 1, Confirm = 2, Transition = 4, Notif = 8, Load = 16 };
public enum MEPopupState { Init, FadeIn, Showing, FadeOut, Closing };

public struct MEPopup
{
	#region public property
	public int           		id;
    public MEPopupType   		type;
    public GUIContent    		title;
    public GUIContent    		text;
    public GUIContent    		buttonText1;
    public GUIContent    		buttonText2;
	public MEAction				action;
    public Rect          		rect;
    public bool          		overflow;
    public Vector2       		overflowScrollPos;
    public Texture				image;
    public METween       		tween;
    public GUISkin       		skin;
    public float         		closeTimer;
    public MEPopupState			state;
    public GUILayoutOption[]	layoutOptions;
	#endregion
	
	public bool ready;

	#region constructor
	/// <summary>
	/// a_displayTime becomes closeTimer, which Update compares directly with Time.time, so after
	/// Init it is treated as a point in time rather than a duration.
	/// </summary>
	public MEPopup (MEPopupType a_type, string a_title, string a_text, MEAction a_action = null, Texture a_image = null, GUISkin a_skin = null, float a_displayTime = 0, params GUILayoutOption[] a_layoutOptions){		
		id = 0;
		type = a_type;
		title = new GUIContent(a_title);
		text = new GUIContent(a_text);
		buttonText1 = new GUIContent(METext.GetText("OK"));
		buttonText2 = new GUIContent(METext.GetText("_Cancel"));
		rect = new Rect();
		overflow = false;
		overflowScrollPos = Vector2.zero;
		action = a_action;
		image = a_image;
		tween = null;
		skin = a_skin;
		closeTimer = a_displayTime;
		state = MEPopupState.Init;
		layoutOptions = a_layoutOptions;
		ready = false;
	}
	#endregion
	
	/// <summary>
	/// Updates the popup state.
	/// </summary>
    public void Update()
	{		
		// Init runs once and moves the state to FadeIn.
		if (state == MEPopupState.Init) Init();
		switch (type)
		{
		    case MEPopupType.Notif  		:
				// Only Notif popups advance here. A finished slide-in leads to Showing; a finished
				// slide-out leads to Closing, and the popup is closed with false.
				if (tween.IsFinished){
		    		if (state == MEPopupState.FadeIn){
						state = MEPopupState.Showing;
					} else if (state == MEPopupState.FadeOut){
						state = MEPopupState.Closing;
						MEMenu.ClosePopup(this,false);
					}
				}
				if (state == MEPopupState.Showing){
					if (Time.time >= closeTimer){
						state = MEPopupState.FadeOut;
						// The slide-out reverses the slide-in from Init, moving from 0 back to
						// -rect.height; closeTimer is cleared once it is used.
						tween = new METween(1f, 0f, - rect.height);
						closeTimer = 0;
					}
				}
        		break;
		}
	
	}

	/// <summary>
	/// Initializes the popup.
	/// </summary>
	public void Init(){
		if (type == MEPopupType.Notif) {
			// Notifications slide in from -rect.height to 0, using whatever height OnGUI last
			// stored in rect.
			tween = new METween(1f, - rect.height, 0f);
		}
		if ((closeTimer > 0) && (tween != null)){
			// Only popups with a positive display time and a tween get the tween's end time added,
			// so the display countdown starts after the slide-in.
			closeTimer += tween.EndTime;
		}
		state = MEPopupState.FadeIn;
	}
	
	/// <summary>
	/// Raises the GUI event.
	/// </summary>
    public void OnGUI()
    {
        if (skin != null) // use the popup skin if defined
        {
            // The popup's own skin is swapped in here and replaced by MEMenu.GUISkin at the end of
            // OnGUI.
            GUI.skin = skin;
        }
        
        if (layoutOptions != null && layoutOptions.Length > 0) {
			GUILayout.BeginHorizontal(layoutOptions);
        }else if (type == MEPopupType.Notif)
		{
			GUILayout.BeginHorizontal(GUILayout.ExpandWidth(true));
		}else
		{
			// The default layout uses the last rect's width minus the box borders as its minimum
			// width, and 30% of the screen height as its minimum height.
			GUILayout.BeginHorizontal(GUILayout.MinWidth(rect.width - (MEMenu.GUISkin.box.border.left + MEMenu.GUISkin.box.border.right)),
	            GUILayout.MinHeight(UnityEngine.Screen.height * 0.3f),
				GUILayout.ExpandWidth(true),
				GUILayout.MaxWidth(rect.width)); 
		}
        
        if (image != null)
        {
	        if (skin == null)
	        {
	            GUILayout.Box(image, "PopUp Image",
					GUILayout.MaxHeight(rect.height / 1.5f),
					GUILayout.MaxWidth(rect.width / 3)
				);
	        }else
	        {
				GUILayout.Box(image,
					GUILayout.MaxHeight(rect.height / 1.5f),
					GUILayout.MaxWidth(rect.width / 3)
				);
	        }
        }
        GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
        if (skin == null)
        {
            // The menu skin's label style is centred only for these two labels and then reset to
            // upper-left, because the style object is shared.
            GUIStyle labelStyle = MEMenu.GUISkin.GetStyle("Label") ;
            labelStyle.alignment = TextAnchor.UpperCenter;
            GUILayout.Label(title);
            GUILayout.Label(text);
            labelStyle.alignment = TextAnchor.UpperLeft;
        }else
        {
          	GUILayout.Label(title);
			GUILayout.Label(text);       
        }
		// The rect of the last label is the fallback size. Each button branch below replaces it
		// with the last laid-out rect when the popup does not close.
		Rect boundingRect = GUILayoutUtility.GetLastRect();
		
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        switch (type)
        {
            case MEPopupType.Transition:
                // A left-button mouse event closes the popup with true. Otherwise a mouse-down
                // from MEInput outside the layout pass closes it with false. Both need MEMenu to
                // be ready.
                if (Event.current.isMouse && Event.current.button == 0 && MEMenu.IsReady)
                {
                    MEMenu.ClosePopup(this, true);
                }
				else if (MEInput.IsMouseDown() && Event.current.type != EventType.Layout && MEMenu.IsReady)
                {
                    MEMenu.ClosePopup(this, false);
                } else {
					boundingRect = GUILayoutUtility.GetLastRect();
				}
                break;
            case MEPopupType.Alert:
                GUILayout.BeginHorizontal();
                if (GUILayout.Button(buttonText1) && MEMenu.IsReady)
                {
                    MEMenu.ClosePopup(this, true);
                }
                else
                {
					boundingRect = GUILayoutUtility.GetLastRect();
				}
                GUILayout.EndHorizontal();
                break;
            case MEPopupType.Confirm:
                GUILayout.BeginHorizontal();
                if (GUILayout.Button(buttonText1) && MEMenu.IsReady)
                {
                    MEMenu.ClosePopup(this, true);
                }
                else if (type == MEPopupType.Confirm && GUILayout.Button(buttonText2) && MEMenu.IsReady)
                {
                    MEMenu.ClosePopup(this, false);
                }
                else
                {
					boundingRect = GUILayoutUtility.GetLastRect();
				}
                GUILayout.EndHorizontal();
                break;
            case MEPopupType.Notif:                
                break;
            case MEPopupType.Load:                
                break;
        }
		
		Vector2 center = MEUtilities.GetScreenCenter();
		// The popup is recentred using the size measured in this pass, so the next frame's minimum
		// width and the Notif tween heights use this size.
		rect.Set(center.x-boundingRect.width/2, center.y-boundingRect.height/2, boundingRect.width,boundingRect.height);
        GUI.skin = MEMenu.GUISkin;
	}
}
