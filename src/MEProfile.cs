/*
 * Keeps one player profile as a map from each PROFILE_DATA_t value to a string, plus a list of
 * named custom fields, and mirrors both in PlayerPrefs under keys starting with "PROFILE_". The
 * first instance to be enabled becomes the singleton: it reloads from PlayerPrefs if a REGISTERED
 * key exists, which only _Save writes, and otherwise creates defaults. Static methods forward to
 * the instance, and typed properties read and write m_data, parsing numbers and enums from the
 * stored strings. Changes stay in memory until Save writes them out.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public enum MENotificationStatus { NEW };

/**
 * Singleton the profile of player
 * The profile is stored in PlayerPrefs
 * You can add custom profile values with SetCustom
 */
public class MEProfile : MonoBehaviour
{
	/// <summary>
	/// Each member's name, through ToString, forms its PlayerPrefs key "PROFILE_&lt;NAME&gt;" and
	/// its lookup key in MEMenu.formData, so renaming a member loses the values stored under the
	/// old name.
	/// </summary>
	public enum PROFILE_DATA_t
	{
		REGISTERED,
		ID,
		LASTNAME,
		FIRSTNAME,
		MAIL,
		PASSWORD,
		PSEUDO,
		DATEBIRTH,
		FB_ID,
		FB_TOKEN,

		FIRSTCONNECT,
		LASTCONNECT,

		AVATAR,

		NOTIFSSTATUS,
		NOTIFSTOKEN,

		OPTIONS_SOUND_EFFECTS_VOLUME,
		OPTIONS_SOUND_MUSIC_VOLUME,

		ACHIEVEMENTS,

		MONEY,
		REGION,

	};

	public enum MEPROFILE_STATUS_t
	{
		UNKNOW,
		LOADING,
		EMPTY,
		CREATING,
		LOADED,
		ERROR,
	};
	/// <summary>
	/// _Reload and _Create both set this to LOADED when they finish; nothing shown sets ERROR or
	/// EMPTY.
	/// </summary>
	protected static MEPROFILE_STATUS_t m_status;

	public enum MEPROFILE_GLOBAL_STATUS_t
	{
		DISCONNECTED,
		CONNECT,
		DISCONNECT,
		LOADING,
		LOGGEDIN,
		ERROR,
	};
	protected static MEPROFILE_GLOBAL_STATUS_t m_global_state;

	/// <summary>
	/// After either _Reload or _Create, the map holds every PROFILE_DATA_t key. The properties
	/// below rely on this, because they index the map directly and would throw on a missing key.
	/// </summary>
	public Dictionary<PROFILE_DATA_t, string> m_data = new Dictionary<PROFILE_DATA_t, string>();
	[Serializable]
	public class CUSTOM_DATA
	{
		public string name;
		public string value;

		public CUSTOM_DATA(string a_name, string a_value)
		{
			name = a_name;
			value = a_value;
		}
	}
	/// <summary>
	/// Lookups are linear searches by name, and SetCustom keeps names unique.
	/// </summary>
	public List<CUSTOM_DATA> m_customFields = new List<CUSTOM_DATA>();

	/// Singleton pattern
	protected static MEProfile m_instance = null;
	/// <summary>
	/// The instance comes from a component on CEngine.Instance's object, and one is added if none
	/// exists, so the first access can create the profile component.
	/// </summary>
	public static MEProfile Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = CEngine.Instance.GetComponent<MEProfile>();
			if (m_instance == null)
				m_instance = CEngine.Instance.gameObject.AddComponent<MEProfile>();
			return m_instance;
		}
	}

	public static MEPROFILE_STATUS_t Status
	{
		get
		{
			return m_status;
		}
	}
	public static MEPROFILE_GLOBAL_STATUS_t GlobalState
	{
		get
		{
			return m_global_state;
		}
		set
		{
			m_global_state = value;
		}
	}


	/// on enable
	void OnEnable()
	{
		// A later instance finds the singleton already set and does nothing, leaving its own
		// m_data empty.
		if (m_instance == null)
		{
			m_instance = this;

			if (PlayerPrefs.HasKey("PROFILE_" + PROFILE_DATA_t.REGISTERED.ToString()))
				_Reload();
			else
				_Create();
		}
	}


	public static void Reload()
	{
		Instance._Reload();
	}
	protected void _Reload()
	{
		m_status = MEPROFILE_STATUS_t.LOADING;

		foreach (PROFILE_DATA_t data in Enum.GetValues(typeof(PROFILE_DATA_t)))
		{
			// PlayerPrefs returns an empty string for a missing key, so every enum key still gets
			// an entry.
			string loadedValue = PlayerPrefs.GetString("PROFILE_" + data.ToString());
			if (loadedValue == null)
			{
				Debug.LogWarning(data + " cannot be reloaded");
				loadedValue = string.Empty;
			}

			// The indexer overwrites entries, so reloading over a filled map does not throw.
			m_data[data] = loadedValue;
		}

		// custom datakeys
		if (PlayerPrefs.HasKey("PROFILE_CUSTOMDATALIST"))
		{
			string customs = PlayerPrefs.GetString("PROFILE_CUSTOMDATALIST");
			// _Save joined the names with commas, so a name that contains a comma would come back
			// as separate names. An empty piece is ignored by SetCustom.
			string[] customsLoaded = customs.Split(',');
			foreach (string customData in customsLoaded)
				SetCustom(customData, PlayerPrefs.GetString("PROFILE_CUSTOM_" + customData));
		}

		// The last-connect date is written to PlayerPrefs at once, while every other change waits
		// for Save.
		m_data[PROFILE_DATA_t.LASTCONNECT] = DateTime.Today.ToShortDateString();
		PlayerPrefs.SetString("PROFILE_" + PROFILE_DATA_t.LASTCONNECT.ToString(), DateTime.Today.ToShortDateString());

		MEConsole.Log("[MEProfile] Loaded", false);
        m_status = MEPROFILE_STATUS_t.LOADED;
	}

	/** Call instance's creation, if not defined, it takes default values */
	public static void Create()
	{
		Instance._Create();
	}
	protected void _Create()
	{
		m_status = MEPROFILE_STATUS_t.CREATING;

		// Add throws on a key that already exists, so m_data must be empty here; EraseProfile
		// clears it before calling Create.
		foreach (PROFILE_DATA_t data in Enum.GetValues(typeof(PROFILE_DATA_t)))
			m_data.Add(data, string.Empty);

		m_data[PROFILE_DATA_t.LASTCONNECT] = DateTime.Today.ToShortDateString();
		m_data[PROFILE_DATA_t.FIRSTCONNECT] = DateTime.Today.ToShortDateString();
		// The volumes are copied from MESound's current values, so the volume getters find text
		// that parses as a float.
		m_data[PROFILE_DATA_t.OPTIONS_SOUND_EFFECTS_VOLUME] = MESound.VolumeEffect.ToString();
		m_data[PROFILE_DATA_t.OPTIONS_SOUND_MUSIC_VOLUME] = MESound.VolumeMusic.ToString();
		// "0" lets Money parse on a new profile.
		m_data[PROFILE_DATA_t.MONEY] = "0";
		m_status = MEPROFILE_STATUS_t.LOADED;
	}

	/** Save profile data into PlayerPrefs */
	public static void Save()
	{
		Instance._Save();
	}
	protected void _Save()
	{
		// Every key is written, including empty values.
		foreach (KeyValuePair<PROFILE_DATA_t, string> data in m_data)
			PlayerPrefs.SetString("PROFILE_" + data.Key.ToString(), data.Value);
		// the password stays in memory: it is never stored in clear
		PlayerPrefs.DeleteKey("PROFILE_" + PROFILE_DATA_t.PASSWORD.ToString());

		// custom datakeys
		if (m_customFields.Count > 0)
		{
			// For example, fields "level" and "score" give the list "level,score", and each value
			// goes under "PROFILE_CUSTOM_<name>".
			string customList = null;
			foreach (CUSTOM_DATA custom in m_customFields)
			{
				if (customList == null)
					customList = custom.name;
				else
					customList = customList + "," + custom.name;

				PlayerPrefs.SetString("PROFILE_CUSTOM_" + custom.name, custom.value);
			}
			PlayerPrefs.SetString("PROFILE_CUSTOMDATALIST", customList);
		}

		// OnEnable reads this marker to choose between reload and create.
		PlayerPrefs.SetString("PROFILE_" + PROFILE_DATA_t.REGISTERED.ToString(), "OK");
		MEConsole.Log("[MEProfile] Save", true);
	}

	/** Erase the profile and PlayerPrefs stored datas */
	public static void EraseProfile(bool a_notifications = false)
	{
		// erase profile data
		foreach (PROFILE_DATA_t data in Enum.GetValues(typeof(PROFILE_DATA_t)))
			PlayerPrefs.DeleteKey("PROFILE_" + data.ToString());
		// Custom keys are found through the in-memory list, so only the names currently held are
		// deleted.
		foreach (CUSTOM_DATA custom in Instance.m_customFields)
			PlayerPrefs.DeleteKey("PROFILE_CUSTOM_" + custom.name);
		PlayerPrefs.DeleteKey("PROFILE_CUSTOMDATALIST");

		// clean
		Instance.m_data.Clear();
		Instance.m_customFields.Clear();
		// The defaults exist only in memory; REGISTERED stays absent until Save, so the next first
		// OnEnable also creates a new profile.
		Create();

		MEConsole.Log("[MEProfile] Profile erased", true);
	}
	
	// call when profile data has changed
	public static void UpdateProfile()
	{
		Instance._UpdateProfile();
	}
	protected void _UpdateProfile()
	{
		// Only entries whose key equals an enum member name are copied, and the result is saved at
		// once.
		if (MEMenu.formData != null)
		{
			foreach (PROFILE_DATA_t data in Enum.GetValues(typeof(PROFILE_DATA_t)))
			{
				if (MEMenu.formData.ContainsKey(data.ToString()))
					m_data[data] = MEMenu.formData[data.ToString()];
			}
			Save();
		}
	}

	/** Get value from value type */
	public static string GetValue(PROFILE_DATA_t a_value)
	{
		return Instance._GetValue(a_value);
	}
	protected string _GetValue(PROFILE_DATA_t a_value)
	{
		// Unlike the properties, a missing key returns an empty string instead of throwing.
		if (m_data.ContainsKey(a_value))
			return m_data[a_value];
		return string.Empty;
	}




	/// ------------------------ PROFILE FIELDS ----------------------------

	public static string id
	{
		get { return Instance.m_data[PROFILE_DATA_t.ID]; }
		set { Instance.m_data[PROFILE_DATA_t.ID] = value; }
	}
	public static string mail
	{
		get { return Instance.m_data[PROFILE_DATA_t.MAIL]; }
		set { Instance.m_data[PROFILE_DATA_t.MAIL] = value; }
	}
	public static string password
	{
		get { return Instance.m_data[PROFILE_DATA_t.PASSWORD]; }
		// The password is kept only in memory, because _Save deletes its stored key.
		set { Instance.m_data[PROFILE_DATA_t.PASSWORD] = value; }
	}
    public static string lastName
	{
		get { return Instance.m_data[PROFILE_DATA_t.LASTNAME]; }
		set { Instance.m_data[PROFILE_DATA_t.LASTNAME] = value; }
	}
    public static string firstName
	{
		get { return Instance.m_data[PROFILE_DATA_t.FIRSTNAME]; }
		set { Instance.m_data[PROFILE_DATA_t.FIRSTNAME] = value; }
	}
	public static string pseudo
	{
		get { return Instance.m_data[PROFILE_DATA_t.PSEUDO]; }
		set { Instance.m_data[PROFILE_DATA_t.PSEUDO] = value; }
	}
    public static string dateBirth
    {
        get { return Instance.m_data[PROFILE_DATA_t.DATEBIRTH]; }
        set { Instance.m_data[PROFILE_DATA_t.DATEBIRTH] = value; }
    }

    /** Get player Facebook Id */
	public static string FacebookID
	{
		get { return Instance.m_data[PROFILE_DATA_t.FB_ID]; }
		set { Instance.m_data[PROFILE_DATA_t.FB_ID] = value; }
	}

    /** Get Facebook's player token */
	public static string FacebookToken
	{
		get { return Instance.m_data[PROFILE_DATA_t.FB_TOKEN]; }
		set { Instance.m_data[PROFILE_DATA_t.FB_TOKEN] = value; }
	}

    /** Get player's creation date */
	public static string CreationDate { get { return Instance.m_data[PROFILE_DATA_t.FIRSTCONNECT]; } }

    /** Get player's last connection date */
	public static string LastConnexion { get { return Instance.m_data[PROFILE_DATA_t.LASTCONNECT]; } }

	public static string Avatar
	{
        get { return Instance.m_data[PROFILE_DATA_t.AVATAR]; }
        set { Instance.m_data[PROFILE_DATA_t.AVATAR] = value; }
	}

    /** Get player's notification status */
	public static MENotificationStatus NotifsStatus
	{
		get
		{
			// An empty value means NEW; a stored "NEW" parses to NEW; any text that names no
			// member makes Enum.Parse throw.
			if (GetValue(PROFILE_DATA_t.NOTIFSSTATUS) != string.Empty)
				return (MENotificationStatus)Enum.Parse(typeof(MENotificationStatus), GetValue(PROFILE_DATA_t.NOTIFSSTATUS));
			else
				return MENotificationStatus.NEW;
		}
		set { Instance.m_data[PROFILE_DATA_t.NOTIFSSTATUS] = value.ToString(); }
	}

    /** Get player's notification token */
	public static string NotifsToken
	{
		get { return Instance.m_data[PROFILE_DATA_t.NOTIFSTOKEN]; }
		set { Instance.m_data[PROFILE_DATA_t.NOTIFSTOKEN] = value; }
	}

    /** Get/Set effects volume,  if not defined, defaut value is 1 */
	public static float Options_Effects_Volume
	{
		get { 
			// The default of 1 applies only when the key is absent, which after _Reload or _Create
			// it is not; an empty stored value would fail to parse.
			if (Instance.m_data.ContainsKey(PROFILE_DATA_t.OPTIONS_SOUND_EFFECTS_VOLUME))
				return float.Parse(Instance.m_data[PROFILE_DATA_t.OPTIONS_SOUND_EFFECTS_VOLUME]);
			else
				return 1f;
		}
		set { Instance.m_data[PROFILE_DATA_t.OPTIONS_SOUND_EFFECTS_VOLUME] = value.ToString(); }
	}
    /** Get/Set music volume */
	public static float Options_Music_Volume
	{
		// ToString and float.Parse both use the current culture, so the value reads back correctly
		// on the same device settings.
		get { return float.Parse(Instance.m_data[PROFILE_DATA_t.OPTIONS_SOUND_MUSIC_VOLUME]); }
		set { Instance.m_data[PROFILE_DATA_t.OPTIONS_SOUND_MUSIC_VOLUME] = value.ToString(); }
	}
    /** Get/Set user money */
	public static int Money 
	{
		get { return int.Parse(Instance.m_data[PROFILE_DATA_t.MONEY]); }
		set { Instance.m_data[PROFILE_DATA_t.MONEY] = value.ToString(); }
	}
    /** Get/Set user's region */
	public static string Region
	{
		get { return Instance.m_data[PROFILE_DATA_t.REGION]; }
		set { Instance.m_data[PROFILE_DATA_t.REGION] = value; }
	}

    /** Gets a custom field */
	public static string GetCustom(string a_name)
	{
		if (Instance.m_customFields.Count != 0)
		{
			// Find returns the first field with that exact name, or null, which falls through to
			// an empty string.
			CUSTOM_DATA val = Instance.m_customFields.Find(delegate(CUSTOM_DATA a_custom) { return a_name == a_custom.name; });
			if (val != null) return val.value;
		}
		
		return string.Empty;
	}
    /** Sets a custom field */
	public static void SetCustom(string a_name, string a_value)
	{
		// An empty name is ignored, and an existing name is updated in place, so names stay
		// unique.
		if (a_name == string.Empty) return;

		CUSTOM_DATA val = Instance.m_customFields.Find(delegate(CUSTOM_DATA a_custom) { return a_name == a_custom.name; });
		if (val != null)
			val.value = a_value;
        else
            Instance.m_customFields.Add(new CUSTOM_DATA(a_name, a_value));
	}

	public static bool AreNotificationsRegistered
	{
		// This checks the saved PlayerPrefs key, not the in-memory token, so it reflects only what
		// Save has written.
		get { return PlayerPrefs.HasKey("PROFILE_" + PROFILE_DATA_t.NOTIFSTOKEN.ToString()); }
	}



	/// log the current profile
	public static void Log()
	{
		MEConsole.Log("Profile common data =", false);
		// GetValue is used so that a missing key prints as empty instead of throwing.
		foreach (PROFILE_DATA_t data in Enum.GetValues(typeof(PROFILE_DATA_t)))
			MEConsole.Log("     -" + data.ToString() + " ::: " + GetValue(data), false);

		MEConsole.Log("Profile custom data =", false);
		foreach (CUSTOM_DATA custom in Instance.m_customFields)
			MEConsole.Log("     *" + custom.name + " ::: " + custom.value, false);
	}
}
