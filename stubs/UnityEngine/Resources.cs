// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; }
	}

	// Loads dataPath/Resources/<path>.<extension> (or the exact file) as an object of the asked type.
	public static class Resources
	{
		static readonly string[] images = { ".png", ".jpg", ".jpeg" };
		static readonly string[] movies = { ".ogv", ".ogg", ".mov", ".mp4", ".txt" };
		static readonly string[] texts = { ".txt", ".xml" };

		public static Object Load(string path, Type type)
		{
			string p = Path.Combine(Application.dataPath, "Resources", path), dir = Path.GetDirectoryName(p);
			string file = File.Exists(p) ? p : !Directory.Exists(dir) ? null : Directory.GetFiles(dir, Path.GetFileName(p) + ".*")
				.Where(f => Fits(Path.GetExtension(f).ToLowerInvariant(), type)).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
			if (file == null)
			{
				return null;
			}
			Object o = Make(file, type);
			o.name = Path.GetFileNameWithoutExtension(file);
			if (o is ScriptableObject)
			{
				EngineHost.Send(o, "OnEnable");
			}
			return o;
		}

		static bool Fits(string ext, Type type)
		{
			return typeof(MovieTexture).IsAssignableFrom(type) ? movies.Contains(ext)
				: typeof(Texture).IsAssignableFrom(type) ? images.Contains(ext) : type == typeof(TextAsset) ? texts.Contains(ext) : ext != ".meta";
		}

		static Object Make(string file, Type type)
		{
			if (typeof(MovieTexture).IsAssignableFrom(type))
			{
				// No video is decoded: the file's text is read as the duration in seconds, and 1
				// is used when it does not parse.
				return new MovieTexture(float.TryParse(File.ReadAllText(file).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float d) ? d : 1);
			}
			if (typeof(Texture).IsAssignableFrom(type))
			{
				byte[] b = File.ReadAllBytes(file);
				int i = 2;
				if (b[0] == 0x89)
				{
					// Only the size is read from the file and the pixels are left unset, whereas
					// Unity decodes the image.
					return new Texture2D(Big(b, 18), Big(b, 22));
				}
				while (b[i + 1] < 0xC0 || b[i + 1] > 0xCF || b[i + 1] == 0xC4 || b[i + 1] == 0xC8 || b[i + 1] == 0xCC)
				{
					i += 2 + Big(b, i + 2);
				}
				return new Texture2D(Big(b, i + 7), Big(b, i + 5));
			}
			if (type == typeof(AudioClip))
			{
				return new AudioClip();
			}
			if (type == typeof(Font))
			{
				return new Font();
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				Object so = (Object)Activator.CreateInstance(type);
				foreach (string line in File.ReadAllLines(file))
				{
					int colon = line.IndexOf(':');
					FieldInfo f = colon < 0 ? null : type.GetField(line.Substring(0, colon).Trim());
					if (f != null)
					{
						string v = line.Substring(colon + 1).Trim();
						Type t = f.FieldType;
						f.SetValue(so, t.IsEnum ? Enum.Parse(t, v) : t == typeof(bool) ? v == "1" || v.ToLowerInvariant() == "true"
							: t == typeof(string) ? v : Convert.ChangeType(v, t, CultureInfo.InvariantCulture));
					}
				}
				return so;
			}
			return new TextAsset(File.ReadAllText(file));
		}

		// Big-endian 16-bit value at index i (PNG sizes are 32-bit; their low 16 bits are read).
		static int Big(byte[] b, int i)
		{
			return b[i] << 8 | b[i + 1];
		}
	}
}
