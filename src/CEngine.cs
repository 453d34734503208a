/*
 * Central engine component that survives scene loads and gives static access to settings, device
 * type, game state, camera view and screen resolution. Awake configures the physics step, input,
 * locale, movie player, device type and resolution, but only in play mode. Start then checks the
 * network, disables the main camera for GUI-only projects and initialises sound. Every frame,
 * Update and OnGUI drive input and the movie player. The remaining instance methods are thin
 * wrappers that play media, log, quit, load levels, or return plain strings describing files,
 * movie status and input focus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum MEGameState { Game, Menu };
public enum MEDeviceType { Unknow, PC, MAC, Android, iOs, WebBrowser };

[ExecuteInEditMode()]
public class CEngine : MonoBehaviour 
{
	public static CEngineSettings m_settings = null;
	/// <summary>
	/// While playing, the asset is reloaded from Resources on every access. In the editor outside
	/// play mode, it returns whatever m_settings already holds.
	/// </summary>
	public static CEngineSettings Settings
	{
		get 
		{ 
			if (Application.isPlaying)
			{
				m_settings = Resources.Load("CEngineSettings",
					typeof(CEngineSettings)) as CEngineSettings;
			}
			return m_settings; 
		}
	}
	
	private static CEngine m_instance = null;
	private static MEView m_view = null;
	
	// DEBUG
	protected MEConsole m_console	= null;
	
	// MOVIE
	protected MEMovie m_movie		= null;
	
	public bool		m_isGUIOnly = false;
	public bool		m_internetIsRequired = false;
	
	// 
	public float	m_fixedPhysicsUpdateTime = 0.02f; // FPS = 1 / m_fixedPhysicsUpdateTime
	
	
	// Game state
	public static MEGameState	m_gameState = MEGameState.Game;
	
	// Device
	protected static MEDeviceType 	m_deviceType = MEDeviceType.PC;
	
	private static Vector2	m_resolution; // Project resolution
	
	
	// --- --- ---
	public static string PROJECT_NAME { get { return CEngine.Settings.ProjectName; } }
	public string ServerURL { get { return m_settings.ServerURL; } set { m_settings.ServerURL = value; } }
	
	
	public static MEDeviceType DeviceType
	{
		get{ return m_deviceType; }
	}
	
	/// <summary>
	/// Setting the state also sets cursor visibility: the cursor is shown in Game and hidden in any
	/// other state, such as Menu.
	/// </summary>
	public static MEGameState GameState
	{
		get { return m_gameState; }
		set
		{
			m_gameState = value;
			if(m_gameState == MEGameState.Game)
			{
				Screen.showCursor = true;
			}
			else
			{
				Screen.showCursor = false;
			}
		}
	}
	
	/// <summary>
	/// The result is cached from the main camera's MEView component. Without a main camera this
	/// returns null and caches nothing. If the camera has no MEView, the lookup is tried again on
	/// the next access.
	/// </summary>
	public static MEView View
	{
		get 
		{ 
			if(m_view == null)
			{
				if(Camera.mainCamera == null)
					return null;
				m_view = Camera.mainCamera.GetComponent<MEView>();
			}
			return m_view;
		}
	}
	
	public static Vector2 Resolution
	{
		get
		{
			return m_resolution;
		}
	}
	
	public static Rect ScreenSpace
	{
		get 
		{ 
			return new Rect(0, 0, m_resolution.x, m_resolution.y); 
		}
	}
	
	/// <summary>
	/// Normally set in OnEnable. When it is unset, the scene is searched once and the result is
	/// cached.
	/// </summary>
	public static CEngine Instance
	{
		get 
		{ 
			if(m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(CEngine)) as CEngine;
			}
			return m_instance;
		}
	}
	
	#region Behaviour
	void OnEnable()
	{
		m_instance = this;
		
	}
	
	void Awake()
	{
		DontDestroyOnLoad(this);
		// The name is forced back to "CEngine", so the object can still be found under that name
		// after a rename.
		if(name != "CEngine")
		{
			Debug.LogWarning("Engine renamed to : "+name);
			name = "CEngine";
		}
		
		if(Application.isPlaying)
		{
			Time.fixedDeltaTime = m_fixedPhysicsUpdateTime;	// TIME PHYSICS
			// Input init
			
			MEInput.Init();
			MELocale.Init(Settings.DefaultLanguage);
			
			m_movie = MEMovie.Instance;
			
		    // Device type
			switch(Application.platform)
		    {
				case RuntimePlatform.Android:
					m_deviceType = MEDeviceType.Android;
					break;
				case RuntimePlatform.IPhonePlayer:
					m_deviceType = MEDeviceType.iOs;
					break;
				case RuntimePlatform.OSXPlayer:
					m_deviceType = MEDeviceType.MAC;
					break;
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.LinuxPlayer:
					m_deviceType = MEDeviceType.PC;
					break;
				case RuntimePlatform.OSXWebPlayer:
				case RuntimePlatform.WindowsWebPlayer:
					m_deviceType = MEDeviceType.WebBrowser;
					break;
				default:
					m_deviceType = MEDeviceType.Unknow;
					break;
		    }
			
			m_resolution = MEUtilities.GetResolution();
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		MEConsole.Log("NETWORK REQUIRED = "+m_internetIsRequired+", REACHABLE = "+(Application.internetReachability != NetworkReachability.NotReachable), false);
		// A popup is shown only when a connection is required and the device reports no
		// reachability at all.
		if(m_internetIsRequired && Application.internetReachability == NetworkReachability.NotReachable)
		{
			MEMenu.AddPopup(METext.GetText("_networkError"), METext.GetText("_noNetwork"), MEPopupType.Alert);
		}
		
		// In GUI-only mode the main camera stops rendering, so only OnGUI output is drawn.
		if(m_isGUIOnly && Application.isPlaying)
		{
			Camera.mainCamera.enabled = false;
		}
		
		MESound.Instance.Init();
	}
	
	// Update is called once per frame
	void Update () 
	{
		MEInput.Update();
	
		if(m_movie != null)
			m_movie.Update();
	}
	
	void OnGUI () 
	{
		if(m_movie != null)
		{
			// A full-screen movie sets MEMenu's hide flag before the movie draws, so the menu is
			// skipped for that frame.
			if(m_movie.isFullScreen)
				MEMenu.m_hideThisFrame = true;
			m_movie.OnGUI();
		}
	}
	
#endregion
	
	/// <summary>
	/// True whenever Instance can be resolved, including by the scene search.
	/// </summary>
	public static bool isValid
	{
		get
		{
			if(Instance == null)
				return false;
			return true;
		}
	}
	
	// ------------------------------------------------
	
	public void PlayVideo(string a_fileName)
	{
		CEngine.Instance.m_movie.Play(a_fileName, true, true, true);
	}
	
	/// <summary>
	/// Returns the literal string "empty", not null, when there is no movie player.
	/// </summary>
	public string GetCurrentVideoFilename()
	{
		if(CEngine.Instance.m_movie != null)
		{
			return m_movie.FileName;
		}
		return "empty";
	}
	
	/// <summary>
	/// Each file name is followed by a newline, so the result ends with "\n". An empty list gives
	/// an empty string.
	/// </summary>
	public string GetFilesListInDir(string a_directory)
	{
		string str = string.Empty;
		List<string> files = MEData.GetFilesInDirectory(a_directory);
		foreach(string file in files)
		{
			str += file + "\n";
		}
		return str;
	}
	
	public string GetStreamingAssetsFiles()
	{
		string str = string.Empty;
		List<string> files = MEData.GetFilesInDirectory(string.Empty, Application.streamingAssetsPath);
		foreach(string file in files)
		{
			str += file + "\n";
		}
		return str;
	}
	
	public void PlaySound(string a_fileName)
	{
		MESound.PlayFromString(a_fileName);
	}
	
	/// <summary>
	/// Returns null when there is no movie player, unlike the "empty" and "null" strings returned
	/// by the neighbouring getters.
	/// </summary>
	public string GetMovieStatus()
	{
		if(m_movie != null)
		{
			return m_movie.Status.ToString();
		}
		return null;
	}
	
	/// <summary>
	/// Returns the string "null" when nothing has focus, so callers always receive a string.
	/// </summary>
	public string GetInputFocus()
	{
		MEObject o = MEInput.Instance.GetFocusedElement();
		if(o==null)
			return "null";
		return o.name;
	}
	
	public void LogAction(string a_action, string a_value, bool a_logToServer = false)
	{
		MELogs.Log(a_action, a_value, a_logToServer);
	}
	
	public void ExitGame()
	{
		MEConsole.Log("Exiting Game");
		// In the editor, Debug.Break pauses play mode, because Application.Quit has no effect
		// there.
		if(Application.isPlaying && Application.isEditor)
			Debug.Break();
		Application.Quit();
	}
	
	public IEnumerator LoadScene(string a_levelName = "")
	{
		Debug.Log("ERROR ?");
		MEConsole.Log("Loading "+a_levelName, true);
		// For an empty name the coroutine only logs. Otherwise it waits one frame and then logs
		// completion.
		if(a_levelName != string.Empty)
		{
			MEConsole.Log("Loading "+a_levelName, true);
			AsyncOperation async = null;
			yield return async;
			Debug.Log("Loading complete");
		}
	}
	
	/// <summary>
	/// Uses the build index: loading replaces the current scene, and this object survives because
	/// of DontDestroyOnLoad.
	/// </summary>
	public void LoadSceneByIndex(int a_id)
	{
		Application.LoadLevel(a_id);		
	}
	
}
