// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	// A dictionary read from persistentDataPath/PlayerPrefs.txt on first use (one "key\ttype\tvalue" line each) and written by Save().
	public static class PlayerPrefs
	{
		static Dictionary<string, object> cache;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Data
		{
			get
			{
				if (cache == null)
				{
					cache = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] p = line.Split('\t', 3);
							string v = Regex.Unescape(p[2]);
							cache[p[0]] = p[1] == "int" ? int.Parse(v) : p[1] == "float" ? float.Parse(v, CultureInfo.InvariantCulture) : v;
						}
					}
				}
				return cache;
			}
		}

		public static bool HasKey(string key)
		{
			return Data.ContainsKey(key);
		}

		public static string GetString(string key)
		{
			return Data.TryGetValue(key, out object v) && v is string s ? s : "";
		}

		public static void SetString(string key, string value)
		{
			Data[key] = value;
		}

		public static void SetInt(string key, int value)
		{
			Data[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			Data[key] = value;
		}

		public static void DeleteKey(string key)
		{
			Data.Remove(key);
		}

		public static void DeleteAll()
		{
			Data.Clear();
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> e in Data)
			{
				string type = e.Value is int ? "int" : e.Value is float ? "float" : "string";
				string v = string.Format(CultureInfo.InvariantCulture, "{0}", e.Value);
				lines.Add(e.Key + "\t" + type + "\t" + v.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n"));
			}
			File.WriteAllLines(FilePath, lines);
		}

		internal static void Reset()
		{
			cache = null;
		}
	}
}
