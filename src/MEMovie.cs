/*
 * Plays a movie texture through one shared MEMovie component on the GameObject named "CEngine",
 * and tracks playback in a small status machine. Play looks up a localized MovieTexture on PC and
 * Mac, then either starts it at once or marks it LOADING. Update moves LOADING to PLAYING once the
 * texture is ready and PLAYING to FINISHED when it stops. It also maps a pointer release to pause
 * or resume and a double tap to stop. While playing or paused in full-screen mode, OnGUI draws the
 * frame over the whole screen and hides the menu for that frame.
 */
using UnityEngine;

public enum MEMovieStatus { IDLE, LOADING, PLAYING, PAUSED, STOPPED, FINISHED, ERROR };
public enum MEMovieError { NOERROR, FILENOTFOUND };

public class MEMovie : MonoBehaviour
{
	private const string VIDEO_PATH = "Movies/";
	
	public bool	m_DisplayDebug = false;
	
	private static MEMovie m_instance = null;
	/// <summary>
	/// Finds the "CEngine" object on first use and reuses its MEMovie, adding one if it has none;
	/// with no such object it logs a warning and returns null, so callers must check the result.
	/// </summary>
	public static MEMovie Instance
	{
		get
		{
			if (m_instance == null){
				GameObject goEngine = GameObject.Find("CEngine");
				if(goEngine == null)
				{
					Debug.LogWarning("No CEngine found");
					return null;
				}
				m_instance = goEngine.GetComponent<MEMovie>();
				if(m_instance==null)
				{
					m_instance = goEngine.AddComponent<MEMovie>();
				}
			}			
			return m_instance;
		}
	}
	
	private MEMovieStatus m_movieStatus;
	
	private MovieTexture m_movieTexture;
	private MEMovieError m_movieError = MEMovieError.NOERROR;
	
	private bool m_fullScreen	= true;
	private bool m_canPause		= true;
	private bool m_canSkip		= true;
	
	private string m_curFileName = string.Empty;
	
	public bool canPause{
	get {
			return m_canPause;
		}
	}
	
	public bool canSkip{
	get {
			return m_canSkip;
		}
	}
	
	public MEMovieStatus Status{
	get {
			return m_movieStatus;
		}
	}
	
	/// <summary>
	/// Uses the same condition OnGUI uses to decide whether to draw: full-screen mode was requested
	/// and the movie is playing or paused.
	/// </summary>
	public bool isFullScreen {
		get {
			if (m_fullScreen){
				if (m_movieStatus == MEMovieStatus.PLAYING || m_movieStatus == MEMovieStatus.PAUSED) {
					return true;
				}
			}
			return false;
		}
	}
	
	public string FileName {
		get { 
			return m_curFileName;
		}
	}
	
	/// <summary>
	/// The pause, skip and full-screen flags are stored before the lookup, so a failed call still
	/// changes them. Returns true when a texture was found, whether it is playing or still loading.
	/// Returns false on a missing file or on other device types; on those device types the status
	/// is left unchanged.
	/// </summary>
	public bool Play(string a_fileName, bool a_fullscreen = true, bool a_canPause = true, bool a_canSkip = true)
	{
		m_fullScreen	= a_fullscreen;
		m_canPause		= a_canPause;
		m_canSkip		= a_canSkip;
		
		Debug.Log("Try to play " + a_fileName + " on " + CEngine.DeviceType);
		
		m_curFileName = a_fileName;
		
		switch(CEngine.DeviceType)
		{
			case MEDeviceType.PC :
			case MEDeviceType.MAC :
				
				// The streaming-assets path is tried first, then the bare name; that fallback only
				// runs for names longer than four characters, e.g. "a.ogv" (5) falls back but
				// "a.mv" (4) does not.
				m_movieTexture = MELocale.GetLocaleResource<MovieTexture>(Application.streamingAssetsPath + "/" + a_fileName);
				if (m_movieTexture == null && a_fileName.Length > 4) {
					m_movieTexture = MELocale.GetLocaleResource<MovieTexture>(a_fileName);
				}
							
				if(m_movieTexture!=null){
					if (m_movieTexture.isReadyToPlay){
						m_movieTexture.Play();
						if (m_movieTexture.audioClip != null){
							MESound.Play(m_movieTexture.audioClip);
						}
						m_movieStatus = MEMovieStatus.PLAYING;					
					} else {
						m_movieStatus = MEMovieStatus.LOADING;
					}
					return true;
				}
				else
				{
					MEConsole.Log("[MEMovie] Cannot find "+a_fileName, false);
					
					m_movieError = MEMovieError.FILENOTFOUND;
					m_movieStatus = MEMovieStatus.ERROR;
				}
				break;
			case MEDeviceType.Unknow :
			case MEDeviceType.WebBrowser:
				break;
		}
		return false;
	}
	
	/// <summary>
	/// Only the object's name is passed on, so it is looked up exactly like a file name.
	/// </summary>
	public bool Play(Object a_file, bool a_fullscreen = true, bool a_canPause = true, bool a_canSkip = true){
		return Play(a_file.name, a_fullscreen, a_canPause, a_canSkip);
	}

	// Update is called once per frame
	public void Update () {
		switch (m_movieStatus){
		case MEMovieStatus.PLAYING:
			// Any stop of the texture while the status is PLAYING counts as the movie having
			// finished.
			if (!m_movieTexture.isPlaying){
				m_movieStatus = MEMovieStatus.FINISHED;
			}
			// A release pauses here and, in the PAUSED branch, resumes, so each tap toggles
			// playback. Once Pause has switched the status to PAUSED, the Stop call below does
			// nothing in the same frame, since Stop requires PLAYING.
			if (MEInput.CurPointerInputs.state == POINTER_STATE_t.RELEASED && m_canPause){
				Pause();
			}
			if (MEInput.CurPointerInputs.state == POINTER_STATE_t.DOUBLE && m_canSkip){
				Stop();
			}
			break;
		case MEMovieStatus.PAUSED :
			if (MEInput.CurPointerInputs.state == POINTER_STATE_t.RELEASED && m_canPause){
				Resume();
			}
		break;
		case MEMovieStatus.LOADING :
			if (m_movieTexture.isReadyToPlay){
				m_movieTexture.Play();
				MESound.Play(m_movieTexture.audioClip);
				m_movieStatus = MEMovieStatus.PLAYING;
			}
		break;
		}
	}
	
	public void OnGUI ()
	{
		if (m_fullScreen){
			if (m_movieStatus == MEMovieStatus.PLAYING || m_movieStatus == MEMovieStatus.PAUSED) {
				GUI.DrawTexture(new Rect(0f, 0f, MEUtilities.GetResolution().x, MEUtilities.GetResolution().y), m_movieTexture, ScaleMode.ScaleAndCrop);
				// MEPage.OnGUI returns early on this flag, so menu pages are not drawn over the
				// movie.
				MEMenu.m_hideThisFrame = true;
			}	
		}
	}
		
	public void Pause()
	{
		// The guards in Pause, Resume and Stop hold the flags given to Play even for outside
		// callers.
		if(!m_canPause) return;

		if (m_movieStatus == MEMovieStatus.PLAYING){
			m_movieTexture.Pause();
			m_movieStatus = MEMovieStatus.PAUSED;
		}
	}
	
	public void Resume(){
		if(!m_canPause) return;
		
		if (m_movieStatus == MEMovieStatus.PAUSED){
			m_movieTexture.Play();
			m_movieStatus = MEMovieStatus.PLAYING;
		}
	}
	
	public void Stop(){
		if(!m_canSkip) return;
		
		if (m_movieStatus == MEMovieStatus.PLAYING){
			m_movieTexture.Stop();
			m_movieStatus = MEMovieStatus.STOPPED;
		}
	}
	
	public MEMovieError movieError { get { return m_movieError; } }
}
