using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using UnityEngine;

/**
 * Data helpers: PlayerPrefs storage, files and xml
 */
public static class MEData
{
	public enum MEFILE_STATUS { EMPTY, LOADING, READY, NOFILE, XMLERROR, BADIDS, UNKNOW };
	
	/** Get streaming assets path (Android compatible) */
	public static string streamingAssetsPath
	{
		get
		{
			// On Android this is a jar: URL into the package, so the File APIs cannot read it.
			if (Application.platform == RuntimePlatform.Android)
				return "jar:file://" + Application.dataPath + "!/assets";
			else
				return Application.streamingAssetsPath;
		}
	}

    /** Store a string into PlayerPrefs */
    public static void SaveStringValue(string a_key, string a_value, bool a_saveNow = false)
    {
        PlayerPrefs.SetString(a_key, a_value);
        if (a_saveNow)
            Save();
    }

    /** Store a int into PlayerPrefs */
    public static void SaveIntValue(string a_key, int a_value, bool a_saveNow = false)
    {
        PlayerPrefs.SetInt(a_key, a_value);
        if (a_saveNow)
            Save();
    }

    /** Store a float into PlayerPrefs */
    public static void SaveFloatValue(string a_key, float a_value, bool a_saveNow = false)
    {
        PlayerPrefs.SetFloat(a_key, a_value);
        if (a_saveNow)
            Save();
    }

    /** Save PlayerPrefs data into file */
    public static void Save()
    {
        PlayerPrefs.Save();
    }

    /** Erase a key or all PlayerPrefs data */
    public static void CleanSave(string a_key = "")
    {
        // An empty key, which is the default, deletes every PlayerPrefs key, not just one.
        if (a_key == string.Empty)
            PlayerPrefs.DeleteAll();
        else
            PlayerPrefs.DeleteKey(a_key);
    }

    /** Retrieves files' paths of a_directory in a_path, or in the data path if not specified */
    public static List<string> GetFilesInDirectory(string a_directory, string a_path = "")
    {
        // A path that does not exist falls back to the data path, with a warning.
        if (a_path != string.Empty && !Directory.Exists(a_path))
        {
            Debug.LogWarning(a_path + " doesn't exists");
            a_path = string.Empty;
        }

        if (a_path == string.Empty)
            a_path = Application.dataPath;

        List<string> files = new List<string>();
        // The list is never empty. When the directory is empty or missing it holds a message
        // string instead of paths, so callers must tell the two apart.
        a_directory = a_path + "/" + a_directory + "/";
        if (Directory.Exists(a_directory))
        {
            foreach (string file in Directory.GetFiles(a_directory))
                files.Add(file);

            if (files.Count == 0)
                files.Add(a_directory + "is empty dir");
        }
        else
            files.Add("No directory with that name");

        return files;
    }


	/**
	 * Load an xml file into an XmlDocument.
	 * @param [in] a_path path to xml file
	 * @return XmlDocument.
	 */
	public static XmlDocument LoadXMLFromPath(string a_path)
	{
		// The path is relative to a Resources folder, without extension. A missing asset is
		// logged, and LoadXML then returns null.
		TextAsset textAsset = Resources.Load(a_path, typeof(TextAsset)) as TextAsset;

		if (textAsset == null)
		{
			MEConsole.Log("Bug. a_path = " + a_path, true);
		}

		return LoadXML(textAsset);
	}

	/**
	 * Load a xml string into an XmlDocument.
	 * @param [in] a_string xml string
	 * @param [in] a_skipBOM if skipping BOM is needed
	 * @return XmlDocument corresponding from string, can be null
	 */
	public static XmlDocument LoadXML(string a_string, bool a_skipBOM = true)
	{
		XmlDocument doc = new XmlDocument();
		// External DTDs and entities are not fetched while loading.
		doc.XmlResolver = null;
		StringReader txtstream = new StringReader(a_string);

		// Parse errors are logged and give null; this method does not throw them.
		try
		{
			doc.Load(txtstream);
		}
		catch (System.Exception e)
		{
			MEConsole.Log("Parse xml Error = " + e.ToString() + "\n " + e.StackTrace, true);
			return null;
		}

		return doc;
	}

	/** Load a text asset into an XmlDocument */
	public static XmlDocument LoadXML(TextAsset a_textAsset)
	{
		if (a_textAsset == null)
		{
			MEConsole.Log("[MEData] Specified text asset is empty " + a_textAsset, true);
			return null;
		}
		return LoadXML(a_textAsset.text);
	}

	/** Serialize a xml string from class T */
	public static string Serialize<T>(T a_object)
	{
		StringWriter tw = new StringWriter();
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		serializer.Serialize(tw, a_object);
		return tw.ToString();
	}

	/** Parse/Deserialize a xml string to class T */
	public static T Deserialize<T>(string a_string)
	{
		T currentData = default(T);

		// An empty string gives default(T), which is null for classes, without parsing.
		if (a_string == string.Empty)
			return currentData;

		XmlSerializer serializer = new XmlSerializer(typeof(T));
		StringReader sr = new StringReader(a_string);
		currentData = (T)serializer.Deserialize(sr);
		sr.Close();
		return currentData;
	}

	/** Write text into user's file (on platform supporting storage) */
	public static bool WriteToFile(string a_filename, string a_content, string a_path = "")
	{
		if (a_path == string.Empty)
			a_path = Application.persistentDataPath;

		string path = a_path + "/" + a_filename;
		// Any existing file is overwritten. WriteLine adds a line terminator, so ReadFromFile
		// returns the content followed by a newline.
		using (StreamWriter sw = File.CreateText(path))
			sw.WriteLine(a_content);

		Debug.Log("Writing " + a_content.Length + " characters to " + path);
		return true;
	}

	/** Read text from user's file (on platform supporting storage) */
	public static string ReadFromFile(string a_filename, string a_path = "")
	{
		if (a_path == string.Empty)
			a_path = Application.persistentDataPath;
		string path = a_path + "/" + a_filename;

		// Throws if the file does not exist.
		StreamReader sr = new StreamReader(path);
		string filetext = sr.ReadToEnd();
		sr.Close();

		return filetext;
	}

	/** Load an object from file */
	public static T ReadSerializedFile<T>(string a_filename)
	{
		// FileMode.Open throws if the file is missing. The binder limits which types the file can
		// create.
		using (Stream stream = File.Open(Application.persistentDataPath + "/" + a_filename, FileMode.Open))
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			binaryFormatter.Binder = new VersionDeserializationBinder();
			return (T)binaryFormatter.Deserialize(stream);
		}
	}

	/** Save a file that contains at most one instance of an object */
	public static bool SaveSerializedFile<T>(string a_filename, T a_content)
	{
		// serialized in memory first: a failure leaves the file as it was
		MemoryStream stream = new MemoryStream();
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		binaryFormatter.Binder = new VersionDeserializationBinder();
		binaryFormatter.Serialize(stream, a_content);
		File.WriteAllBytes(Application.persistentDataPath + "/" + a_filename, stream.ToArray());
		return true;
	}
}
