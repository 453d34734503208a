/*
 * Keeps a list of named asset bundles, loads them from the streaming assets folder and records
 * each bundle's state as it goes through LOADING to LOADED or ERROR. A compressed bundle is
 * fetched asynchronously through WWW in a coroutine, while an uncompressed bundle is read
 * synchronously from the file system. The manager lives as a component on the CEngine object and
 * is added there on first access if it is missing. Lookups by an unknown name register a new
 * entry. GetAssetBundle returns null until a bundle is loaded and starts loading it on the first
 * request.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class MEBundle
{
	public string name;
	public enum BundleState
	{
		UNKNOW = 0,
		LOADING,
		LOADED,
		ERROR
	};
	protected BundleState state = BundleState.UNKNOW;
	[HideInInspector]
	public AssetBundle AssetBundle;
	public bool isLocal = true;
	public bool isCompressed = true;
	
	public MEBundle(string a_name)
	{
		name = a_name;
	}
	
	public bool IsLoaded
	{
		get { return state == BundleState.LOADED; }
	}
	
	public bool isLoading
	{
		get { return state == BundleState.LOADING; }
	}
	
	public void SetState(BundleState a_state)
	{
		state = a_state;
	}
	
	public string path
	{
		get
		{
			string path = name;
			if(Application.platform == RuntimePlatform.Android)
			{
				path = Application.streamingAssetsPath + "/" + name + ".unity3d";
			}
			// WEB PLAYER
			else if(Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
			{
				string tmpPath = Application.absoluteURL;
				tmpPath = tmpPath.Substring(0,tmpPath.LastIndexOf('/'));
				path = tmpPath + "/StreamingAssets/" + name + ".unity3d";
			}
			// PC, MAC
			else
			{
				path = "file://" + Application.streamingAssetsPath + "/" + name + ".unity3d";
			}
			return path;
		}
	}
}

public class MEBundleManager : MonoBehaviour 
{
	public List<MEBundle>	m_assetBundles		= new List<MEBundle>();
	protected static MEBundleManager m_instance	= null;
	
	public static MEBundleManager Instance
	{
		get
		{
			if(m_instance == null)
			{
				m_instance = CEngine.Instance.GetComponent<MEBundleManager>();
				if(m_instance == null)
				{
					m_instance = CEngine.Instance.gameObject.AddComponent<MEBundleManager>();
				}
			}
			return m_instance;
		}
	}
	
	void OnEnable()
	{
		if(m_instance == null)
		{
			m_instance = this;
		}
	}
	
	/// <summary>
	/// For a compressed bundle this returns false right away, and the outcome shows later in the
	/// bundle's state once the coroutine finishes. For an uncompressed bundle it returns true only
	/// after a successful synchronous load, or when the bundle was already loaded.
	/// </summary>
	public bool LoadBundle(MEBundle a_bundle, bool a_autoLoad = true)
	{
		if(a_bundle.IsLoaded)
		{
			MEConsole.Log(a_bundle + " already loaded");
			return true;
		}
		a_bundle.SetState(MEBundle.BundleState.LOADING);
		
		MEConsole.Log("LOAD BUNDLE === "+a_bundle.path);
		if(a_bundle.isCompressed)
		{
			StartCoroutine(LoadBundleFromWWW(a_bundle.path, a_autoLoad));
		}
		else
		{
			string filePath = a_bundle.path.Replace("file://", string.Empty);
			if(!File.Exists(filePath))
			{
				Debug.Log(a_bundle.path);
				MEConsole.Log("[MEBundleManager] Bundle asset " + a_bundle.name + " not found - "+a_bundle.path, true);
				a_bundle.SetState(MEBundle.BundleState.ERROR);
				return false;
			}
			Object[] readObjects = {};
			a_bundle.AssetBundle = AssetBundle.CreateFromFile(filePath);
			if(a_bundle.AssetBundle == null)
			{
				MEConsole.Log("Bundle is empty/null", true);
				a_bundle.SetState(MEBundle.BundleState.ERROR);
				return false;
			}
			
			a_bundle.SetState(MEBundle.BundleState.LOADED);
			
			// When autoLoad is false, the bundle is opened but its assets are not loaded up front.
			if(a_autoLoad)
			{
				readObjects = a_bundle.AssetBundle.LoadAll();
				MEConsole.Log("Loaded "+readObjects.Length+" assets in "+a_bundle.AssetBundle.name, true);
			}
			return true;
		}
		return false;
	}
	
	public IEnumerator LoadBundleFromWWW(string a_filePath, bool a_autoLoad = true)
	{
		WWW www = new WWW(a_filePath);
		yield return www;
		yield return new WaitForEndOfFrame();
		MEConsole.Log("Bundle LOADING LoadBundleFromWWW", false);
		
		// The coroutine receives only the path, so the entry is found by matching its path. If
		// nothing matches, a new entry named after the path is created.
		MEBundle bundle = GetBundle(a_filePath);
		
		if(www.isDone && www.error == null)
		{
			MEConsole.Log("AssetBundle Finished loading: " + www.bytes.Length, false);
			bundle.AssetBundle = www.assetBundle;
			
			if(bundle.AssetBundle == null)
			{
				MEConsole.Log("AssetBundle returned error != " + www.assetBundle, true);
				bundle.SetState(MEBundle.BundleState.ERROR);
			}
			else
			{
			
				Object[] assets = new Object[0];
				
				if(a_autoLoad)
				{
					assets = bundle.AssetBundle.LoadAll();
					MEConsole.Log("Loaded "+assets.Length+" assets in "+bundle.AssetBundle.name, true);
				}
				
				bundle.SetState(MEBundle.BundleState.LOADED);
			}
		}
		else
		{
			MEConsole.Log("Bundle "+bundle.name + " returned error : " + www.error, true);
			bundle.SetState(MEBundle.BundleState.ERROR);
		}
		// The WWW is disposed on success and on failure alike, after the asset bundle reference
		// has been taken.
		www.Dispose();
	}
	
	/// <summary>
	/// Matches either the name or the computed path. When nothing matches, a new entry in the
	/// UNKNOW state is appended, so this never returns null.
	/// </summary>
	protected MEBundle GetBundle(string a_name)
	{
		MEBundle bundle = m_assetBundles.Find(
			(MEBundle a_bundle) => { 
				if(a_bundle.name == a_name || a_bundle.path == a_name)
					return true; 
				return false; });
		
		if(bundle == null)
		{
			bundle = new MEBundle(a_name);
			MEBundleManager.Instance.m_assetBundles.Add(bundle);
		}
		return bundle;
	}
	
	/// <summary>
	/// Callers must poll this method: a load without autoLoad is started on the first call, and
	/// null is returned while the bundle is missing or still loading.
	/// </summary>
	public AssetBundle GetAssetBundle(string a_name)
	{
		MEBundle bundle = GetBundle(a_name);
		
		if(bundle != null && !bundle.isLoading)
		{
			if(!bundle.IsLoaded)
			{
				LoadBundle(bundle, false);
				return null;
			}
			return bundle.AssetBundle;
		}
		return null;
	}
	
	public static bool LoadBundle(string a_name)
	{
		MEBundle bundle = MEBundleManager.Instance.GetBundle(a_name);
		return MEBundleManager.Instance.LoadBundle(bundle);
	}
	
	/// <summary>
	/// The state is reset to UNKNOW, so a later LoadBundle reloads the bundle. With a_unloadAll
	/// set, Unity also destroys the objects already loaded from it.
	/// </summary>
	public static void UnloadBundle(string a_name, bool a_unloadAll = true)
	{
		MEBundle bundle = MEBundleManager.Instance.GetBundle(a_name);
		
		if(bundle != null)
		{
			if(bundle.AssetBundle != null)
				bundle.AssetBundle.Unload(a_unloadAll);
			
			bundle.SetState(MEBundle.BundleState.UNKNOW);
		}
	}
}
