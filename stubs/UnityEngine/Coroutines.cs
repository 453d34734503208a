// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class WaitForEndOfFrame
	{
	}

	public class AsyncOperation
	{
		public bool isDone { get; set; }
	}

	// Reads file:// URLs and plain paths at once; isDone from the next frame on.
	public class WWW
	{
		readonly int frame = Time.frameCount;
		AssetBundle bundle;

		public WWW(string url)
		{
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			if (File.Exists(path))
			{
				bytes = File.ReadAllBytes(path);
			}
			else
			{
				error = "File not found: " + path;
			}
		}

		public byte[] bytes { get; private set; }
		public string error { get; }
		public bool isDone { get { return Time.frameCount > frame; } }
		public AssetBundle assetBundle { get { return bundle ??= AssetBundle.Open(bytes); } }

		// Releases the downloaded data; a bundle already taken stays loaded.
		public void Dispose()
		{
			bytes = null;
		}
	}

	// A zip file whose entries load as TextAssets.
	public class AssetBundle : Object
	{
		readonly ZipArchive zip;
		readonly List<Object> loaded = new List<Object>();

		AssetBundle(ZipArchive zip)
		{
			this.zip = zip;
		}

		// Null for no data or data that is not a bundle (not a zip), as Unity gives.
		internal static AssetBundle Open(byte[] data)
		{
			try
			{
				return data == null ? null : new AssetBundle(new ZipArchive(new MemoryStream(data)));
			}
			catch (InvalidDataException)
			{
				return null;
			}
		}

		public static AssetBundle CreateFromFile(string path)
		{
			AssetBundle bundle = File.Exists(path) ? Open(File.ReadAllBytes(path)) : null;
			if (bundle != null)
			{
				bundle.name = Path.GetFileNameWithoutExtension(path);
			}
			return bundle;
		}

		public Object[] LoadAll()
		{
			foreach (ZipArchiveEntry e in zip.Entries.Where(e => e.Name != ""))
			{
				using (StreamReader r = new StreamReader(e.Open()))
				{
					loaded.Add(new TextAsset(r.ReadToEnd()) { name = Path.GetFileNameWithoutExtension(e.Name) });
				}
			}
			return loaded.ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				loaded.ForEach(Destroy);
			}
			zip.Dispose();
			Destroy(this);
		}
	}
}
