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

		public byte[] bytes { get; }
		public string error { get; }
		public bool isDone { get { return Time.frameCount > frame; } }
		public AssetBundle assetBundle { get { return bytes == null ? null : bundle ??= new AssetBundle(bytes); } }
	}

	// A zip file whose entries load as TextAssets.
	public class AssetBundle : Object
	{
		readonly ZipArchive zip;
		readonly List<Object> loaded = new List<Object>();

		internal AssetBundle(byte[] data)
		{
			zip = new ZipArchive(new MemoryStream(data));
		}

		public static AssetBundle CreateFromFile(string path)
		{
			return File.Exists(path) ? new AssetBundle(File.ReadAllBytes(path)) { name = Path.GetFileNameWithoutExtension(path) } : null;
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
