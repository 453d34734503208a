/*
 * Maps text names to localised strings loaded from XML resources through a lazily created
 * singleton. Init reads a shared ids file that links each name to a numeric id, then a file for
 * the language that links each id to its text. Both maps are static and filled by LoadXML.
 * GetText(string) resolves a name to an id and then to a text. Status reports the outcome of the
 * last load; if the requested language fails, the default language is loaded instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public enum METEXT_STATUS_t { UNKNOW, EMPTY, LOADING, READY, NOFILE, XMLERROR, BADIDS };

[ExecuteInEditMode]
public class METext
{
    public const string TEXT_PATH           = "Locale/";

    // --> SINGLETON
	private static METext m_instance;

	/// <summary>
	/// Creating the instance is what allocates both dictionaries, so LoadXML and the lookups reach
	/// them through Instance.
	/// </summary>
	protected METext()
	{
		m_textsIDs = new Dictionary<string, uint>();
        m_texts		= new Dictionary<uint, string>();

		m_status 	= METEXT_STATUS_t.EMPTY;
	}

    static Dictionary<string, uint> m_textsIDs; // NAME => ID
    static Dictionary<uint, string> m_texts;     // ID => TEXT

    private static METEXT_STATUS_t m_status		= METEXT_STATUS_t.UNKNOW;
    public static METEXT_STATUS_t Status { get { return m_status; } }

	#region PROP
	public static METext Instance
	{
		get
		{
			if (m_instance == null)
            {
                m_instance = new METext();
            }
				
			return m_instance;
		}
	}
	#endregion PROP

    /// <summary>
    /// The null checks cover a call made before the singleton has ever been created.
    /// </summary>
    public static void ReInit()
    {
        m_status = METEXT_STATUS_t.EMPTY;
        if (m_texts != null)
        {
            m_texts.Clear();
        }
        if (m_textsIDs != null)
        {
            m_textsIDs.Clear();
        }

        Init(MELocale.Language);
    }

    public static void Init(LANGUAGES a_lang)
    {
        m_status = METEXT_STATUS_t.LOADING;
        // The language file name is the enum member's name in lower case, looked up under
        // TEXT_PATH.
        string file = a_lang.ToString().ToLower();

		if(!Instance.LoadXML(file))
		{   
            // A BADIDS failure keeps its status, and every other failure is reported as NOFILE.
            METEXT_STATUS_t failure = m_status == METEXT_STATUS_t.BADIDS ? METEXT_STATUS_t.BADIDS : METEXT_STATUS_t.NOFILE;
            if (a_lang != CEngine.Settings.DefaultLanguage)
            {
                Debug.LogWarning("Unable to find " + file + ". Switch to default language.");
                Init(CEngine.Settings.DefaultLanguage);
                // Status is set back to the original failure even when the default language
                // loaded, so callers can tell the requested language was missing.
                m_status = failure;
            }
            else
            {
                Debug.LogError("Unable to find " + file + ".");
                m_status = failure;
            }
        }
    }

	private bool LoadXML(string a_file)
	{
        m_textsIDs.Clear();
        m_texts.Clear();

        XmlDocument xmlDoc = MEData.LoadXMLFromPath("Locale/_ids");

        if (xmlDoc == null)
        {
            m_status = METEXT_STATUS_t.XMLERROR;
            return false;
        }
		XmlNodeList xmlNodeList = xmlDoc.GetElementsByTagName("id");
		foreach(XmlNode node in xmlNodeList)
		{
			// A repeated name throws from Dictionary.Add, and a non-numeric id throws from
			// uint.Parse.
			m_textsIDs.Add(node.Attributes["name"].InnerText, uint.Parse(node.Attributes["id"].Value));
        }

        xmlDoc = MEData.LoadXMLFromPath(TEXT_PATH + a_file);

        if (xmlDoc == null)
        {
            m_status = METEXT_STATUS_t.XMLERROR;
            return false;
        }

        xmlNodeList = xmlDoc.GetElementsByTagName("locale");
        foreach (XmlNode node in xmlNodeList)
        {
            m_texts.Add(uint.Parse(node.Attributes["id"].Value), node.Attributes["data"].InnerText);
        }

        // Only the counts are compared, so two files with equal counts but different ids still
        // reach READY.
        if (m_texts.Count == m_textsIDs.Count)
        {
            m_status = METEXT_STATUS_t.READY;
            return true;
        }
        else
        {
            Debug.LogError("Unconsistency between IDs file and Texts file. Please check languages files.");
            m_status = METEXT_STATUS_t.BADIDS;
            return false;
        }
	}
	
	#region FUNCTIONS
	
    public string GetText(uint a_textID)
	{
		string result;

		m_texts.TryGetValue(a_textID, out result);
		
		// An unknown id yields an empty string, never null.
		return result ?? string.Empty;
	}

    public static string GetText(string a_textName)
    {
        uint textID;
        string str = a_textName;

        // A name missing from the ids file is returned unchanged, so callers see the raw key.
        if (Instance != null && m_textsIDs.TryGetValue(a_textName, out textID))
        {
            str = Instance.GetText(textID);
        }

        return str;
    }

    /// <summary>
    /// Reads only the ids resource, so it works whatever the load status is. It returns an empty
    /// list if the resource is missing.
    /// </summary>
    public static List<string> GetTextsList()
    {
        List<string> textList = new List<string>();

        XmlDocument xmlDoc = new XmlDocument();
        // A null resolver stops the parser from fetching external DTDs or entities.
        xmlDoc.XmlResolver = null;
        
        TextAsset textAsset = Resources.Load("Locale/_ids", typeof(TextAsset)) as TextAsset;

        if (textAsset == null)
        {
            return textList;
        }

        System.IO.StringReader reader = new System.IO.StringReader(textAsset.text);
        xmlDoc.Load(reader);

        if (xmlDoc != null)
		{
			XmlNodeList xmlNodeList = xmlDoc.GetElementsByTagName("id");
			foreach(XmlNode node in xmlNodeList)
			{
				textList.Add(node.Attributes["name"].InnerText);
			}
		}

        return textList;
    }
	#endregion FUNCTIONS
}
