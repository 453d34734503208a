using UnityEngine;
using System.Collections.Generic;

public enum MENU_STATUS_t { UNKNOW, ACTIVE, DISABLED, FADEIN, FADEOUT, POPUP };
public enum MEFontStyle { Normal, Bold, Italic };

[ System.Serializable ]
public class FontSize {
  public string name;
  public int    size;
  
  public FontSize( string a_name, int a_size ) {
    name = a_name;
    size = a_size;
  }
};

/// <summary>
/// MEMenu is the general top class for the menu engine
/// </summary>
[ System.Serializable ]
public class MEMenu : MonoBehaviour {
  private static MEMenu m_instance;		///< A reference to the instance in scene.
  private static Vector2 m_screenCenter;

  private MEPage m_pageActive;			  ///< The current active page (ie displayed)
  private MEPage m_pagePrevious;			///< The previous page before current active page
  private MEPage m_pageOldPrevious;     ///< The previous of the previous page before current page
  public MEPage m_startPage;			    ///< The starting page of the menu
  public GUISkin m_skin;				    ///< The GUISkin used to display the menu
  public static Rect m_safeFrame;

  public MEPage m_staticHUD;			///< a fixed hud 

  /// <summary>
  /// Reused every frame. UpdateWindow overwrites all four entries before each window call.
  /// </summary>
  private GUILayoutOption[] m_guiLayoutOptions = new GUILayoutOption[ 4 ];            ///< A buffer used to set the popup size and behaviors
  private GUIStyle imageStyle = new GUIStyle();                                       ///< A the GUIStyle used to display image

  /// <summary>
  /// All listed types start allowed; DisallowPopUpType removes them.
  /// </summary>
  protected MEPopupType m_allowedPopupTypes=  
                                     MEPopupType.Alert | 
                                     MEPopupType.Confirm | 
                                     MEPopupType.Transition | 
                                     MEPopupType.Notif |
                                     MEPopupType.Load;             ///< Variable to allow/disallow popup type (for mobile)
  private List<MEPage> m_pageList = new List<MEPage>();                               ///< A list of pages of the menu

  public AnimationCurve m_fadeInCurve  = new AnimationCurve();                           ///< the curve used to fade in the GUI
  public AnimationCurve m_fadeOutCurve = new AnimationCurve();                           ///< the curve used to fade out the GUI

  /// <summary>
  /// Static reference to the list of MEPopup which be displayed on screen
  /// </summary>
  static List<MEPopup> m_popupList = new List<MEPopup>();                             ///< A list of popup to be displayed

  static MENU_STATUS_t m_menuStatus = MENU_STATUS_t.UNKNOW;	///< The game status of the menu
  /**
     The form to accumulate the context
     Data can be added from inputs (see MEMenu.addData) or 
     from actions (see MEMenu.AddData action)
  */
  public Dictionary< string, string > m_formData = new Dictionary<string, string>();   ///< dictionnary use to transfert form data between element (input boxes) and processing (action) 

  public static string OBJECT_NAME = "MEMenu";	                          ///< the name of the object that should contain the MEMenu
  public static bool m_hideThisFrame = false;     ///< enable/disable the display of the menu

  /// <summary>
  /// Keyed by the Time.time at which the page should be shown.
  /// </summary>
  public static Dictionary<float, MEPage> m_delayedPage = new Dictionary< float, MEPage >();

  public int m_defaultFontSize = 16;                     ///< The default font size used when no size is specified
  public int m_referenceScreenDPI = 160;                 ///< The reference screen DPI used for ratio calculus

  public List<FontSize> m_fontSizes = new List<FontSize>();   ///< The named font sizes

  public static Vector2 m_referenceResolution = new Vector2( 1024, 768 );   ///< the reference resolution fot the image placement

/// <summary>
/// Gets the menu status.
/// </summary>
/// <value>The status.</value>
public static MENU_STATUS_t Status
{
	get
	{
		return m_menuStatus;
	}
}

/// <summary>
/// Global access to the Multiple-platform ratio. Used to keep table/mobile/desktop view as homogeneous as possible
/// </summary>
/// <value>The global ratio.</value>
public static float GlobalRatio
{
	get
	{
		return m_ratio;
	}
}

public float m_referenceScreenSize
{
	get
	{
		// A 1024x768 resolution has a diagonal of 1280 pixels; at 160 DPI this gives 8.
		return m_referenceResolution.magnitude / m_referenceScreenDPI;
	}
}

public static List<FontSize> FontSizes
{
  get { return MEMenu.Instance.m_fontSizes; }
  set { MEMenu.Instance.m_fontSizes = value; }
}

public static int GetFontSize( string a_fontName )
{
  // Returns 0 when no entry has that name; with duplicate names, the first one wins.
  FontSize fs = FontSizes.Find( a_fontSize => { return a_fontSize.name == a_fontName; } );
    
  if ( fs != null )
    return fs.size;
  return 0;  
}

/// <summary>
/// Management of the menu target object
/// </summary>
/// <value>The target object.</value>
protected static Object m_targetObject = null;
/// <summary>
/// Gets or sets the target object of the menu.
/// </summary>
/// <value>The target object.</value>
public static Object TargetObject
{
    get
    { 
        return m_targetObject;
    }
    set
    {
        // The old MEObject target receives SetTargetObject(false) before the new one receives
        // true. Reassigning the same object clears it and then sets it again.
        if( m_targetObject != null
        && m_targetObject is MEObject ) {
            ( m_targetObject as MEObject ).SetTargetObject( false );
        }
        m_targetObject = value;
        if( m_targetObject is MEObject ) {
            ( m_targetObject as MEObject ).SetTargetObject( true );
        }
    }
}

/// <summary>
/// Cooldown for button used to prevent undesired double-clicks
/// </summary>
private static float m_CoolDownTimer = 0.2f;					///< value of the buffer
private static float m_mouseCoolDown = 0f;		///< cooldown value (0f - WAIT, others - READY)
    protected static bool m_blockthisframe = false;

    public static float m_fixedUpdateTime = 0.2f;


    public static bool IsReady
    {
        // Exact comparison with zero works because Update clamps the cooldown at 0 with Mathf.Max.
        get { return m_mouseCoolDown == 0f; }
    }


    public static void LockInputs( float a_forceValue = 0f ) {
        // The cooldown is only ever extended, never shortened. A force of 0.5 with a cooldown of 0
        // gives 0.5. With no force and 0.1 left, it is raised to 0.2. With 0.3 left, it stays at
        // 0.3.
        if( a_forceValue > m_mouseCoolDown ) {
            m_mouseCoolDown = a_forceValue;
        }
        else if( m_mouseCoolDown < m_CoolDownTimer ) {
            m_mouseCoolDown = m_CoolDownTimer;
        }
    }

    public static void BlockPageTransitions() {
        m_blockthisframe = true;
    }

    /// <summary>
    /// Provide access to the status of the menu singleton
    /// </summary>
    /// <value><c>true</c> if is init; otherwise, <c>false</c>.</value>
    protected static bool m_initialized = false;	///< TRUE if the is already initialized, false otherwise
    public static bool IsInit
    {
        get { return m_initialized; }
    }
    
    protected static float m_ratio = 1;		///< the current ratio between expected screen resolution (reference resolution) and real/current resolution
    
    /// <summary>
    /// Provides the page list of the Menu
    /// </summary>
    /// <value>The m_page list.</value>
    public List< MEPage > PageList
    {
        get{
            // Outside play mode the list is filled lazily from child pages; at runtime Init
            // rebuilds it.
            if( !Application.isPlaying && m_pageList.Count == 0 ) {
                MEPage[] pages = GetComponentsInChildren< MEPage >( false );
                foreach( MEPage page in pages ) {
                    m_pageList.Add( page );
                }
            }
            return m_pageList;
        }
    }

  /// <summary>
  /// Provides a safe default GUISkin
  /// </summary>
  /// <value>The G U I skin.</value>
public static GUISkin GUISkin
{
    get
    {
        // Falls back to the active GUI.skin and stores it, so the warning is logged only once.
        if( Instance.m_skin == null ) { 
            MEConsole.Log( "No GUI Skin set", true );
            Instance.m_skin = GUI.skin;
        }
        return Instance.m_skin;
    }
}

/// <summary>
/// Instance the unique MEMenu if exists or create new.
/// </summary>
public static MEMenu Check()
{
    // Unlike Instance, this always searches by name and replaces the cached reference.
    GameObject meObj = GameObject.Find( MEMenu.OBJECT_NAME );
    if( meObj == null ) {
        meObj = new GameObject( MEMenu.OBJECT_NAME, typeof( MEMenu ) );
        
    }
    m_instance = meObj.GetComponent< MEMenu >();
    return m_instance;
}

public static float ReferenceScreenDPI
{
	get
	{
		// Reads m_instance directly without creating it, so an instance must already exist.
		return m_instance.m_referenceScreenDPI;
	}
}

/// <summary>
/// Gets the size of the reference screen.
/// </summary>
/// <value>The size of the reference screen.</value>
public static float ReferenceScreenSize
{
	get
	{
		return m_instance.m_referenceScreenSize;
	}
}

/// <summary>
/// initialize the instance
/// </summary>
private void Awake()
{
    m_instance = this;
}



public static Font TryMobileFont( Font a_font, MEFontStyle a_style ) {
    if( a_font == null ) {
        a_font = GUISkin.font;
    }

    // Looks under Resources for a styled variant, e.g. "Fonts/<name>_Bold", and falls back to the
    // given font.
    Font f = ( Resources.Load( "Fonts/" + a_font.name + "_" + a_style.ToString(), typeof( Font ) ) ) as Font;
    if( f != null ) {
        return f;
    }
    return a_font;
}

public RectOffset RectOffsetRatio( RectOffset a_rectOffset, float a_ratio ) {
    // Scales the given RectOffset in place and returns the same object. The int cast truncates,
    // e.g. 5 at a ratio of 1.5 gives 7.
    a_rectOffset.left = ( int )( a_rectOffset.left * a_ratio );
    a_rectOffset.right = ( int )( a_rectOffset.right * a_ratio );
    a_rectOffset.top = ( int )( a_rectOffset.top * a_ratio );
    a_rectOffset.bottom = ( int )( a_rectOffset.bottom * a_ratio );

    return a_rectOffset;
}

/// <summary>
/// Prepares a GUIstyle by expending it with the GLOBAL ratio
/// </summary>
/// <param name="a_style">The GUIstyle to scale.</param>
/// <param name="a_ratio">The ratio to apply</param>
private GUIStyle PrepareStyle( GUIStyle a_style, float a_ratio )
{
	//create a copy of the style
  GUIStyle style = new GUIStyle( a_style );

  if( style.fontSize == 0 ) {
      // A font size of 0 means none is set, so the default is scaled instead: 16 at 1.5 gives 24.
      style.fontSize = ( int )( m_defaultFontSize * a_ratio ); }
  else {
      style.fontSize = ( int )( style.fontSize * a_ratio );
  }

  // If font not set, use default font
  if( a_style.font == null ) {
      style.font = GUISkin.font;
  }
  // Padding is rescaled only when it differs from the border; when they match, it keeps the copied
  // values.
  if( style.padding.left   != style.border.left
   || style.padding.right  != style.border.right
   || style.padding.top    != style.border.top
   || style.padding.bottom != style.border.bottom ) {
      style.padding = RectOffsetRatio( a_style.padding, a_ratio );
  }
    
  style.margin = RectOffsetRatio( a_style.margin, a_ratio );
    
	return style;
}

/// <summary>
/// Init the display of the GUISkin by scaling the sizes
/// </summary>
private void Init()
{	
  m_pageList.Clear();                                 // Get all pages in the scene 
  MEPage[] pages = GetComponentsInChildren< MEPage >( false ); 
  foreach( MEPage page in pages ) {
    m_pageList.Add( page );
  }

  m_safeFrame = MEUtilities.GetSafeFrame( m_referenceResolution );	
  // For 1024x768 at 160 DPI the reference size is 1280 / 160 = 8, so a computed diagonal of 12
  // gives a ratio of 1.5.
  m_ratio = MEUtilities.GetScreenDiagonal( new Vector2( m_safeFrame.width, m_safeFrame.height ), m_referenceScreenDPI ) / m_referenceScreenSize;
  // The ratio never goes below 0.5, so styles shrink to at most half size.
  m_ratio = Mathf.Max( 0.5f, m_ratio );

    if( m_ratio >= 2f ) {
        // On a device whose DPI is below the reference, a ratio of 2 or more is reset to 1. The
        // editor keeps the computed value.
        if( !Application.isEditor && Screen.dpi < m_referenceScreenDPI ) {
            m_ratio = 1f;
        }
    }

  // The skin is scaled only on the first Init. UpdateWindow calls Init every frame a popup is
  // shown, so scaling again would compound the ratio on styles that are already scaled.
  if( !m_initialized && GUISkin != null ) {
      Instance.PrepareGUISkin( ref m_skin );
  }
  GUI.skin = GUISkin;
  
  m_screenCenter = MEUtilities.GetScreenCenter();
  // Rebuilt from the skin style on each Init so the ratio multiplication below does not accumulate
  // across repeated calls.
  imageStyle = new GUIStyle( ( GUIStyle )"PopUp Image" );
  imageStyle.fixedWidth *= m_ratio;
  imageStyle.fixedHeight *= m_ratio;
  
  m_initialized = true;
}


public GUISkin PrepareGUISkin( ref GUISkin a_skin ) {
  a_skin.box                = PrepareStyle( a_skin.box,                m_ratio );
  a_skin.button             = PrepareStyle( a_skin.button,             m_ratio );
  a_skin.toggle             = PrepareStyle( a_skin.toggle,             m_ratio );
  a_skin.label              = PrepareStyle( a_skin.label,              m_ratio );
  a_skin.textField          = PrepareStyle( a_skin.textField,          m_ratio );
  a_skin.textArea           = PrepareStyle( a_skin.textArea,           m_ratio );
  a_skin.window             = PrepareStyle( a_skin.window,             m_ratio );
  a_skin.horizontalSlider   = PrepareStyle( a_skin.horizontalSlider,   m_ratio );
  a_skin.horizontalSliderThumb = PrepareStyle( a_skin.horizontalSliderThumb, m_ratio );
  a_skin.verticalSlider     = PrepareStyle( a_skin.verticalSlider,     m_ratio );
  a_skin.verticalSliderThumb =   PrepareStyle( a_skin.verticalSliderThumb, m_ratio );
  a_skin.horizontalScrollbar =   PrepareStyle( a_skin.horizontalScrollbar, m_ratio );
  a_skin.horizontalScrollbarThumb = PrepareStyle( a_skin.horizontalScrollbarThumb, m_ratio );
  a_skin.horizontalScrollbarLeftButton = PrepareStyle( a_skin.horizontalScrollbarLeftButton, m_ratio );
  a_skin.horizontalScrollbarRightButton = PrepareStyle( a_skin.horizontalScrollbarRightButton, m_ratio );
  a_skin.verticalScrollbar   =  PrepareStyle( a_skin.verticalScrollbar, m_ratio );
  a_skin.verticalScrollbarThumb = PrepareStyle( a_skin.verticalScrollbarThumb, m_ratio );
  a_skin.verticalScrollbarUpButton = PrepareStyle( a_skin.verticalScrollbarUpButton, m_ratio );
  a_skin.verticalScrollbarDownButton = PrepareStyle( a_skin.verticalScrollbarDownButton, m_ratio );
  a_skin.scrollView           = PrepareStyle( a_skin.scrollView, m_ratio );

    for( int i = 0; i < a_skin.customStyles.Length; ++i ) {
        a_skin.customStyles[ i ] = PrepareStyle( a_skin.customStyles[ i ], m_ratio );
    }

    return a_skin;
}

/// <summary>
/// Start this instance.
/// Automaticaly set the first page of the menu
/// </summary>
void Start()
{
	if( m_startPage == null ) {
	  // Without an assigned start page, the first MEPage found among the children is used.
	  m_startPage = GetComponentInChildren< MEPage >();
	}
	
	if( m_startPage != null ) {
     m_menuStatus = MENU_STATUS_t.ACTIVE;
     GotoPage( m_startPage );
  }
	else {
	  m_menuStatus =  MENU_STATUS_t.UNKNOW;
	}
}

public void Update() {
    m_hideThisFrame = false;

  //Cooldown for button use
  if( m_mouseCoolDown > 0f ) {
    m_mouseCoolDown = Mathf.Max( 0f, m_mouseCoolDown - Time.deltaTime );	//we use deltaTime to take Pause time into account
  }

  if( m_delayedPage != null && m_delayedPage.Count > 0 ) {
      // Only one due page is handled per frame. The loop breaks right after Remove because the
      // enumerator cannot continue once the dictionary has changed; other due pages wait for later
      // frames.
      foreach( KeyValuePair<float, MEPage> kvp in m_delayedPage ) {
          if( Time.time >= kvp.Key ) {
              Debug.Log( "Delayed GoToPage " + kvp.Value.name );
              m_delayedPage.Remove( kvp.Key );
              GotoPage( kvp.Value );
              break;
          }
      }
  }
 }

/// <summary>
/// Gets the instance.
/// </summary>
/// <value>The instance.</value>
    public static MEMenu Instance	//Singleton access
{

    get
    { //If menu not in scene, create one
    		if( m_instance == null ) {
    		    GameObject meObj = GameObject.Find( MEMenu.OBJECT_NAME );
    		    if( meObj == null ) {
    		        meObj = new GameObject( MEMenu.OBJECT_NAME, typeof( MEMenu ) );
    		    }
    		    m_instance = meObj.GetComponent< MEMenu >();
    		}
    		return m_instance;
	  }
}

/// <summary>
/// Returns the page's index, or -1 for null. A page already in the list keeps its index. A
/// persistent HUD page replaces m_staticHUD even when it is already registered.
/// </summary>
public static int RegisterPage( MEPage a_page ) {
    if( a_page == null ) {
        return -1;
    }

    if( a_page.m_PersistantHUD ) {
        MEMenu.Instance.m_staticHUD = a_page;
    }

    if( MEMenu.Instance.m_pageList.Contains( a_page ) ) {
        return MEMenu.Instance.m_pageList.IndexOf( a_page );
    }

    MEMenu.Instance.m_pageList.Add( a_page );
    return ( MEMenu.Instance.m_pageList.Count - 1 );
}


/// <summary>
/// Gets the current active page
/// </summary>
/// <value>The m_page active.</value>
public static MEPage pageActive
{
	get { return Instance.m_pageActive; }
} 

/// <summary>
/// Goes to the page at the given index of the page list
/// </summary>
public static void GotoPage( int a_pageId ) 
{
	// An index at or past the list count is ignored.
	if( a_pageId < Instance.m_pageList.Count ) {
		GotoPage( Instance.m_pageList[  a_pageId ] );
	}
}

public static void GotoPage( string a_name ) {
    MEPage page = GetPage( a_name );
    if( page != null ) {
        GotoPage( page );
    }
}

/// <summary>
/// Deactivates (or fades out) the active page and activates the given page
/// </summary>
/// 
public static void GotoPage( MEPage a_page ) {
    if( a_page == null || a_page == Instance.m_pageActive ) {
        return;
    }

    if( m_blockthisframe ) {
        Debug.LogWarning( "No page change this frame" );
        return;
    }

    if( Instance.m_pageActive != null ) {
        if( Instance.m_pageActive.HasFade ) {
            m_menuStatus = MENU_STATUS_t.FADEOUT;
            Instance.m_pageActive.StartFadeOut();
        }
        else {
            Instance.m_pageActive.Desactive();
        }

        Instance.m_pageOldPrevious = Instance.m_pagePrevious;
        Instance.m_pagePrevious =  Instance.m_pageActive;
    }

    // Navigating directly cancels every delayed page still waiting.
    m_delayedPage.Clear();
    Instance.m_pageActive = a_page;

    // When the old page is fading out, the new page is not activated here. FadeOutCompleted
    // deactivates the previous page and activates this one once the fade ends.
    if( m_menuStatus != MENU_STATUS_t.FADEOUT ) {
        a_page.Active();
    }
    if( a_page.m_lockInput ) {
        MEInput.GUILockInputs();
    }
    else {
        MEInput.GUIUnlockInputs();
    }
    LockInputs();
}


public static void GotoPage( MEPage a_page, float a_delay ) {
    
    // Input locking applies at once, not when the delayed page appears.
    if( a_page.m_lockInput ) {
        MEInput.GUILockInputs();
    }
    else {
        MEInput.GUIUnlockInputs();
    }
    LockInputs();

    float displayTime = Time.time + a_delay;    
    // The key is the absolute time of display, so two requests that land on the same time keep
    // only the last page. Any immediate GotoPage(MEPage) clears all pending entries.
    m_delayedPage[ displayTime ] = a_page;
}

/// <summary>
/// Shortcut to goto a page by its name.
/// </summary>
/// <param name="a_string">the name of the page</param>
public void GotoPageNamed( string a_string ) {
  
  MEPage page = GetPage( a_string );
  if( page != null ) {
    GotoPage( page );
  }
  else {
    Debug.LogWarning( "Unable to find " +  a_string + " page" );
  }
}

/// <summary>
/// Gets a page by its name
/// </summary>
/// <returns>The page.</returns>
/// <param name="a_name">the name of the page</param>
public static MEPage GetPage( string a_name ) {
    return Instance.m_pageList.Find( page => { return page.name == a_name; } );
}

/// <summary>
/// Goback Page is used to return to the previous page.
/// If no previous page, go to page root.  BE CAREFUL NOT TO CREATE A CYCLE
/// </summary>
public static void GoBackPage() {
    // The previous page is used only when it is not a child of the active page, and the page
    // before it exists and differs from the active page. This stops A to B back to A ping-pong.
    // Otherwise the parent MEPage in the hierarchy is used. An active page is required.
    if( Instance.m_pagePrevious != null
     && Instance.m_pagePrevious.transform.parent != Instance.m_pageActive.transform
     && Instance.m_pageOldPrevious != null 
     && Instance.m_pageOldPrevious != Instance.m_pageActive ) {
         GotoPage( Instance.m_pagePrevious );
    }
    else if( Instance.m_pageActive.transform.parent != null ) {
        MEPage page = Instance.m_pageActive.transform.parent.GetComponent< MEPage >();
        if( page != null ) {
            GotoPage( page );
        }
    }
}

public bool TestGUIElements( Vector2 a_position ) {
    // During a popup or a fade, every position counts as over the GUI, so input below the menu
    // stays blocked.
    if( Status == MENU_STATUS_t.POPUP ) {
        return true;
    }
    
    if( m_pageActive != null && m_menuStatus != MENU_STATUS_t.DISABLED ) {
        if( m_menuStatus == MENU_STATUS_t.FADEIN || m_menuStatus == MENU_STATUS_t.FADEOUT ) {
            return true;
        }

        Vector2 resolution = MEUtilities.GetResolution();
        // Flips y between bottom-up input and top-down element rects. With a resolution height of
        // 768, y 100 becomes 668.
        a_position.y = resolution.y - a_position.y;

        foreach( MEGUIElement element in m_pageActive.m_elementsList ) {
            if( element.rect.Contains( a_position ) ) {
                return true;
            }
        }
    }
    
    return false;
}

/// <summary>
/// DEBUG - Update the hierarchy of the whole tree.
/// </summary>
public void UpdateHierarchy()
{
  if( transform.childCount > 0 ) {
    int jump = 10;
    int level = 0;
    for( int i = 0; i < transform.childCount; ++i ) {
      Transform t = transform.GetChild( i );
      // Integer division centres the row: 5 children spaced 10 apart get x offsets of -20, -10, 0,
      // 10 and 20.
      t.localPosition = transform.position + new Vector3( ( i - transform.childCount / 2 ) * jump, level, 0 ); 
    }
  }
    
  for( int i = 0; i < transform.childCount; ++i ) {
    transform.GetChild( i ).SendMessage( "UpdateHierarchy", SendMessageOptions.DontRequireReceiver );    	
  }
}

public void StartFadeIn() {
    m_menuStatus = MENU_STATUS_t.FADEIN;
}

public void FadeInCompleted()
{
    m_menuStatus = MENU_STATUS_t.ACTIVE;
}

public void FadeOutCompleted() {
    if( m_pageActive != null) {
        // m_pagePrevious was set when the fade began. It is deactivated before the new active page
        // is activated.
        m_menuStatus = MENU_STATUS_t.FADEIN;
        MEMenu.Instance.m_pagePrevious.Desactive();
        MEMenu.Instance.m_pageActive.Active();
    }
    else {
        m_menuStatus = MENU_STATUS_t.UNKNOW;
    }
}

/// <summary>
/// Use for Popup only.  Used internally.
/// </summary>
void OnGUI() {
    // The page-change block lasts until the next GUI pass.
    m_blockthisframe = false;
	if( !m_initialized ) {
		Init();
	}

	DisplayPopUp();
}


public void ShowPopupTransition( MEPage a_page, string a_description ) {
    if( m_popupList != null ) {
        // Iterates a copy because ClosePopup removes entries from m_popupList.
        foreach( MEPopup popup in new List<MEPopup>( m_popupList ) ) {
            if( popup.type == MEPopupType.Transition ) {
                ClosePopup( popup );
            }
        }
    }
    ShowPopupTransition( a_page, a_description, null );

}

public void ShowPopupTransition( MEPage a_page, string a_description, Texture a_image )
{
    if( a_page != null ) {
        MEAction action = new MEAction();
            action.component = this; 
            System.Type[] args = { typeof( MEPage ) };
            action.method = this.GetType().GetMethod( "GotoPage", args );
            action.AddParamValue( typeof( MEPage ), a_page );

            AddPopup( a_page.GetPageTitle(), 
               METext.GetText( a_description ), 
               MEPopupType.Transition, action, a_image );
    }
}

/// <summary>
/// Closes the popup.
/// Do not call it, it's the internal function of the popup
/// </summary>
public static void ClosePopup( MEPopup popup, bool a_execute = false )
{
    MEConsole.Log( "[MEMenu] ClosePopup " + popup.title.text );
    // Resume page state
    m_menuStatus = MENU_STATUS_t.ACTIVE;
    LockInputs();

    // The action runs before the popup leaves the list.
    if( a_execute && popup.action != null ) {
        popup.action.ExecuteMethod();
    }
  
	m_popupList.Remove( popup );
}

public static bool IsPopUpActive()
{
    return m_popupList.Count > 0;
}


/// <summary>
/// Adds a popup.
/// </summary>
/// <param name="a_title">A_title.</param>
/// <param name="a_message">A_message.</param>
/// <param name="a_type">A_type.</param>
/// <param name="a_action">An a_action.</param>
/// <param name="a_image">An a_image.</param>
/// <param name="a_skin">A_skin.</param>
/// <param name="displayTime">If set to <c>true</c> display time.</param>
/// <param name="a_layoutOptions">An a_layout options.</param>
public static void AddPopup( string a_title, string a_message, MEPopupType a_type, 
    MEAction a_action = null, Texture a_image = null, 
    GUISkin a_skin = null, float displayTime = 0f, params GUILayoutOption[] a_layoutOptions )
{
    MEPopup p = new MEPopup( a_type, a_title, a_message, a_action, a_image, a_skin, displayTime, a_layoutOptions );
    bool match = true;
    bool processed = false;
	  if( m_popupList.Count > 0 ) {		// Check place for insert NOT APPEND - Critical pop-up must first displayed
        // A new popup is inserted ahead of the first queued popup whose type is currently
        // disallowed, so allowed popups are shown before blocked ones. If none is blocked, it is
        // appended below.
        foreach( MEPopup popup in m_popupList ) {
            if( ( popup.type & m_instance.m_allowedPopupTypes ) != popup.type )
            {
                Debug.LogError( "Insert" );
                m_popupList.Insert( m_popupList.IndexOf( popup ), p );
                 match = false;
                 processed = true;
                break;
            }

        }
	}
	else {
	    match = false;
	    processed = true;
		m_popupList.Add( p );	
	}

	if( !processed ) {
        m_popupList.Add( p );
	    processed = true;
	}

	// Status becomes POPUP and inputs lock only when the new popup went into an empty list or was
	// inserted, its type is allowed, and it is not a Notif. A popup appended behind others leaves
	// the status untouched.
	if( !match 
      && IsAllowedPopUpType( a_type ) 
      && a_type != MEPopupType.Notif ) {
      m_menuStatus = MENU_STATUS_t.POPUP;
      LockInputs();
    }
}
        
/// <summary>
/// Removes a popup depending on its title.
/// </summary>
/// <param name="a_title">the title of the popup to remove</param>
/// <param name="forceIfDisplayed">Force deletion even if the Popup is displayed</param>
public static void RemovePopup( string a_title, bool forceIfDisplayed = false ) {
    MEConsole.Log( "[MEMenu] RemovePopup " + a_title );
	  // Matches by substring, so every popup whose title contains a_title is closed and each runs
	  // its action. The displayed popup at index 0 is skipped unless forced.
	  List< MEPopup > popups = m_popupList.FindAll( popup => { return popup.title.text.Contains( a_title ); } );
    foreach( MEPopup popup in popups ) {
        if( forceIfDisplayed || !MEMenu.IsDisplayed( popup ) ) {
            ClosePopup( popup, true );
        }
    }
}
        
public static MEPopup GetPopup( string a_title ) {
    // Exact title match. Returns the first match, or null.
    return m_popupList.Find( popup => { return popup.title.text == a_title; } );
}

/// <summary>
/// Determines whether the specified  a_popup is the current displayed popup.
/// </summary>
/// <returns><c>true</c> if the specified a_popup is displayed; otherwise, <c>false</c>.</returns>
/// <param name="a_popup">The popup to test.</param>
public static bool IsDisplayed( MEPopup a_popup ) {
    // Displayed means first in the list; only the head popup is drawn.
    if( m_popupList.Count != 0 
     && m_popupList.Contains( a_popup ) 
     && m_popupList.IndexOf( a_popup ) == 0 ) {
        return true;
    }
    return false;
}

public static int GetPopupIndex( MEPopup a_popup ) {
  return m_popupList.IndexOf( a_popup );
}

public static void ReplacePopup( MEPopup popup, int a_index ) {
  if( m_popupList.Count > 0 && a_index < m_popupList.Count ) {
    m_popupList[ a_index ] = popup;
  }
}

/// <summary>
/// Display the popup window
/// </summary>
public void DisplayPopUp()
{
	if( m_hideThisFrame ) {
		return;
	}
  
	if( m_popupList.Count > 0 ) {
		// At most one closing popup is removed from the head per pass.
		if( m_popupList[ 0 ].state == MEPopupState.Closing ) {
			m_popupList.RemoveAt( 0 );
			if( m_popupList.Count == 0 ) {
				return;
			}
		}
		
		MEPopup popup = m_popupList[ 0 ];
		// A disallowed head popup is neither drawn nor removed, so it holds back every popup
		// behind it.
		if( ( popup.type & m_allowedPopupTypes ) == popup.type ) {
			
			UpdateWindow( ref popup );  
			Rect rect;
			if( popup.skin != null ) {
				rect = GUILayout.Window( popup.id, popup.rect, DisplayPopup, string.Empty, popup.skin.window, m_guiLayoutOptions );
			}
			else {
				rect = GUILayout.Window( popup.id, popup.rect, DisplayPopup, string.Empty, m_guiLayoutOptions );
			}

			// Re-centred every frame. Until the popup is ready, its rect takes the size produced
			// by the layout pass.
			popup.rect.center = m_screenCenter;
			if( !popup.ready ) {
				popup.rect = rect;
			}
			
			popup.Update();

			// May be required to update popup ,eg: after a tweening
			m_popupList[ 0 ] = popup;    
		}    
     }
}

public static void DisallowPopUpType( MEPopupType a_type ) {
    if( IsAllowedPopUpType( a_type ) ) {
        // XOR runs only after the full type is confirmed allowed, so it clears those bits and
        // never sets them.
        m_instance.m_allowedPopupTypes ^= a_type;
    }
}

public static void AllowPopUpType( MEPopupType a_type ) {
    m_instance.m_allowedPopupTypes |= a_type;

    if( m_popupList.Count > 0 ) {
        // Status returns to POPUP only when the head popup's type equals the re-allowed type
        // exactly.
        if( m_popupList[ 0 ].type == a_type
         && IsAllowedPopUpType( a_type )
         && a_type != MEPopupType.Notif ) {
            m_menuStatus = MENU_STATUS_t.POPUP;
        }
    }
}

public static bool IsAllowedPopUpType( MEPopupType a_type ) {
    return ( m_instance.m_allowedPopupTypes & a_type ) == a_type;
}

/// <summary>
/// Sizes the popUp according its content
/// </summary>
/// <param name="window">A popup.</param>
private void UpdateWindow( ref MEPopup window ) {
	Init();		//the m_screenCenter must be recalcualte if orientation has changed.  
  Vector2 basicDimensions = Vector2.zero;
    
	if( window.skin != null && window.skin.window.normal.background != null ) {
		basicDimensions.Set( window.skin.window.normal.background.width + window.skin.window.padding.left + window.skin.window.padding.right, 
							window.skin.window.normal.background.height + window.skin.window.padding.top + window.skin.window.padding.bottom );
		basicDimensions.y *= 1.2f;	//Slight Height adjustement on popup - Previously hard-coded.
	}
		
	// The width is at least 30% of the safe frame width, e.g. 307.2 for a width of 1024.
	basicDimensions.x = Mathf.Max( basicDimensions.x, m_safeFrame.width * 0.30f );	//width
		
	//Calculate the size of the Window
	
	GUIStyle contentStyle = new GUIStyle( GUISkin.GetStyle( "PopUp Content" ) );
	
	// Measuring without wrap gives the single-line width of the title and text.
	contentStyle.wordWrap = false;
    Vector2 baseDimensions = contentStyle.CalcSize( window.title );     //test only title    
	contentStyle.wordWrap = true;
	
	if( window.text.text != string.Empty ) {
		contentStyle.wordWrap = false;
		Vector2 textSize = contentStyle.CalcSize( window.text );
		contentStyle.wordWrap = true;
		
		baseDimensions.x = Mathf.Max( baseDimensions.x, textSize.x );
	}

	//limite/scale the width to the screen size * %scalefactor
    baseDimensions.x = Mathf.Min( baseDimensions.x, m_safeFrame.width * 0.90f );

	//limite/scale the height to the screen size * %scalefactor
	if( window.image != null ) {
        // An image adds 100 to the width, still capped at 90% of the safe frame.
        baseDimensions.x = Mathf.Min( baseDimensions.x + 100, m_safeFrame.width * 0.90f );
	}
	
	baseDimensions.y = GUISkin.label.CalcHeight( window.text, baseDimensions.x );  
    // The wrapped text height is doubled, then capped at 80% of the safe frame. A height of 40
    // becomes 80; with a frame height of 768 the cap is 614.4.
    baseDimensions.y = Mathf.Min( baseDimensions.y * 2, m_safeFrame.height * 0.80f );
	baseDimensions.x = Mathf.Max( baseDimensions.x, basicDimensions.x );
	baseDimensions.y = Mathf.Max( baseDimensions.y, basicDimensions.y );
	
	m_guiLayoutOptions[ 0 ] = GUILayout.MinWidth ( baseDimensions.x );                      //viewBox.x
	m_guiLayoutOptions[ 1 ] = GUILayout.MaxWidth ( m_safeFrame.width  * 0.80f );              //viewBox.x
	m_guiLayoutOptions[ 2 ] = GUILayout.MinHeight( baseDimensions.y );                      //viewBox.x
	m_guiLayoutOptions[ 3 ] = GUILayout.MaxHeight( m_safeFrame.height * 0.80f );              //viewBox.y
	
	if ( window.type == MEPopupType.Notif ) {
        m_guiLayoutOptions[ 1 ] = GUILayout.MaxWidth( m_safeFrame.width * 0.6f );       //Special case - title only so max 60% width
		m_guiLayoutOptions[ 3 ] = GUILayout.MaxHeight( m_safeFrame.height * 0.1f );     //Special case - always 1 liner, 10%
		window.rect.xMax = m_safeFrame.width;
		// Notifs are centred horizontally and, when they have a tween, take their y from it. They
		// return before the ready step below.
		window.rect.x = m_screenCenter.x - (window.rect.width) / 2.0f;
	  window.layoutOptions = m_guiLayoutOptions;

        if( window.tween != null ) {
            window.rect.y = window.tween.Value;
        }

        return;
	}
	
	if ( ! window.ready ) {
		// On the first frame the width is 0, so the popup is parked at the screen's far corner
		// until the layout pass gives it a size. The next frame then marks it ready.
		if ( window.rect.width == 0.0f ) {
			window.rect.x = Screen.width;
			window.rect.y = Screen.height;
		}
		else {
			window.ready = true;
		}
	}
}

private void DisplayPopup( int a_id ) {
	// The window id is used as the index into m_popupList; an out-of-range id draws nothing.
	if( a_id < 0 || a_id >= m_popupList.Count ) {
		return;
	}
	
	m_popupList[ a_id ].OnGUI();
}

public string GetMenuStatus() {
  return m_menuStatus.ToString();
}


public static Dictionary< string, string > formData {
    get { return Instance.m_formData; }
    set { Instance.m_formData = value; }
}
} /// End class MEMenu

/// <summary>
/// A Modifier object to modify the component's 
/// </summary>
[ System.Serializable ]
public class MEModifier : MEAction {
  public MODIFIER_TYPE_t mtype;        ///< the type of modification
  public bool m_doNotRepeat; //do not repeat the display after a TabSwitch
  
  #region Constructor
  /// <summary>
  /// Initializes a new instance of the <see cref="MEModifier"/> class.
  /// </summary>
  /// <param name="a_component">A_component.</param>
  public MEModifier( Component a_component ) : base( a_component ) {
  }
  
  /// <summary>
  /// Initializes a new instance of the <see cref="MEModifier"/> class by copying a MEModifier.
  /// </summary>
  /// <param name="modifier">Modifier.</param>
  public MEModifier( MEModifier a_modifier = null ) : base(a_modifier) {
    // Fields are copied only when a source modifier is given.
    if( a_modifier != null ) {
        mtype = a_modifier.mtype;
      m_doNotRepeat = a_modifier.m_doNotRepeat;
    }
  }
  #endregion
  

}
