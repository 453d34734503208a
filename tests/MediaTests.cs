/*
 * Covers asset bundles, movie playback, sounds and assorted CEngine calls, each against a
 * temporary data folder. Bundles writes zip files with a .unity3d extension under StreamingAssets.
 * StartWithRawBundle registers an uncompressed "raw" bundle on a MEBundleManager before the engine
 * starts. The tests then check when bundles become available, and how missing or broken files end
 * loading.
 */
using System.IO;
using System.IO.Compression;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MediaTests
{
	/// <summary>
	/// Each name becomes a zip holding one text entry, "hi " plus the name; the data folder path is
	/// returned.
	/// </summary>
	static string Bundles(params string[] a_names)
	{
		string data = DataTests.TempData();
		Directory.CreateDirectory(data + "/StreamingAssets");
		foreach (string name in a_names)
		{
			using (ZipArchive zip = ZipFile.Open(data + "/StreamingAssets/" + name + ".unity3d", ZipArchiveMode.Create))
			{
				using (StreamWriter entry = new StreamWriter(zip.CreateEntry("hello.txt").Open()))
				{
					entry.Write("hi " + name);
				}
			}
		}
		return data;
	}

	static CEngine StartWithRawBundle(string a_data)
	{
		return Scene.Start(engine =>
		{
			Application.dataPath = a_data;
			// The raw bundle is added during engine setup, so the manager lists it from the start.
			engine.gameObject.AddComponent<MEBundleManager>().m_assetBundles.Add(new MEBundle("raw") { isCompressed = false });
		});
	}

	[Fact]
	public void BundlesLoadCompressedOverFramesAndUncompressedFromTheFileThenUnload()
	{
		StartWithRawBundle(Bundles("pack", "raw"));
		MEBundleManager manager = MEBundleManager.Instance;
		MEBundleManager.LoadBundle("pack");
		// A compressed load is not ready in the same frame or after one frame; it is ready after
		// the second.
		Assert.Null(manager.GetAssetBundle("pack"));
		Scene.Frames(1);
		Assert.Null(manager.GetAssetBundle("pack"));
		Scene.Frames(1);
		AssetBundle pack = manager.GetAssetBundle("pack");
		Assert.Equal("hi pack", ((TextAsset)pack.LoadAll()[0]).text);
		// An uncompressed load returns true and is available at once, under its own name.
		Assert.True(MEBundleManager.LoadBundle("raw"));
		Assert.Equal("raw", manager.GetAssetBundle("raw").name);
		MEBundleManager.UnloadBundle("pack");
		// The == null check uses Unity's equality, which is true for a destroyed object.
		Assert.True(pack == null);
		Assert.Null(manager.GetAssetBundle("pack"));
		Scene.Frames(2);
		Assert.NotNull(manager.GetAssetBundle("pack"));
	}

	[Fact]
	public void MissingOrBrokenBundleEndsInError()
	{
		// No bundle files are written here, and junk holds plain text rather than a zip.
		string data = Bundles();
		File.WriteAllText(data + "/StreamingAssets/junk.unity3d", "not a bundle");
		StartWithRawBundle(data);
		MEBundleManager manager = MEBundleManager.Instance;
		MEBundleManager.LoadBundle("none");
		MEBundleManager.LoadBundle("junk");
		Scene.Frames(2);
		MEBundle raw = manager.m_assetBundles[0];
		// There is no raw file in this folder, so loading fails and the bundle is not left
		// loading.
		Assert.False(manager.LoadBundle(raw));
		Assert.False(raw.isLoading);
		raw.name = "junk";
		// Renamed to the broken junk file, it fails too.
		Assert.False(manager.LoadBundle(raw));
		Assert.All(manager.m_assetBundles, bundle => Assert.False(bundle.IsLoaded || bundle.isLoading));
	}

	static void Mouse(bool a_down, int a_frames = 1)
	{
		Input.SetMouseButton(0, a_down);
		Scene.Frames(a_frames);
	}

	[Fact]
	public void MoviePlaysFullScreenOverTheMenuAndADoubleClickSkipsIt()
	{
		// Sets the private static click timer to -1 before the run starts.
		typeof(MEInput).GetField("m_lastClicTimer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1f);
		string data = DataTests.TempData("StreamingAssets/intro.txt", "2");
		CEngine engine = Scene.Start(e => Application.dataPath = data);
		Scene.Page(Scene.Menu(), "Home", Scene.Element("Start", ELEMENT_TYPE_t.BUTTON, new Rect(10, 10, 100, 40))).m_lockInput = false;
		Scene.Frames();
		engine.PlayVideo("intro");
		Scene.Frames(1);
		Assert.Equal("PLAYING", engine.GetMovieStatus());
		Assert.Equal("intro", engine.GetCurrentVideoFilename());
		// The movie is drawn over the whole 1024 by 768 screen, and the menu's Start button is not
		// drawn.
		Assert.Equal(new Rect(0, 0, 1024, 768), Scene.Drawn("DrawTexture", "intro").rect);
		Assert.Null(Scene.Drawn("Button", "Start"));
		Input.mousePosition = new Vector3(600, 300, 0);
		Mouse(true, 2);
		Mouse(false);
		// MEMovie.Update runs twice a frame (CEngine calls it too): the release pauses and resumes at once.
		Assert.Equal("PLAYING", engine.GetMovieStatus());
		Mouse(false, 30);
		// Two quick clicks stop the movie and bring the menu back.
		Mouse(true, 2);
		Mouse(false, 2);
		Mouse(true, 2);
		Mouse(false);
		Assert.Equal("STOPPED", engine.GetMovieStatus());
		Assert.NotNull(Scene.Drawn("Button", "Start"));
		engine.PlayVideo("intro");
		// Played again, it reports FINISHED after 101 frames.
		Scene.Frames(101);
		Assert.Equal("FINISHED", engine.GetMovieStatus());
		engine.PlayVideo("missing");
		// An unknown name reports ERROR, with FILENOTFOUND as the reason.
		Assert.Equal("ERROR", engine.GetMovieStatus());
		Assert.Equal(MEMovieError.FILENOTFOUND, MEMovie.Instance.movieError);
	}

	[Fact]
	public void SoundPlaysAClipByName()
	{
		string data = DataTests.TempData("Resources/click.wav", "");
		CEngine engine = Scene.Start(e => Application.dataPath = data);
		Scene.Frames(1);
		engine.PlaySound("click");
		// An unknown clip name plays nothing, so only "click" is recorded.
		engine.PlaySound("none");
		Assert.Equal("click", Assert.Single(engine.GetComponent<AudioSource>().played).name);
	}

	[Fact]
	public void EngineCallsListFilesNameTheFocusLoadLevelsAndExit()
	{
		string data = DataTests.TempData("StreamingAssets/a.txt", "1");
		CEngine engine = Scene.Start(e => Application.dataPath = data);
		Scene.Menu();
		GameObject box = new GameObject("Box", typeof(BoxCollider), typeof(MEObject));
		box.transform.position = new Vector3(0, 0, 10);
		Scene.Frames(1);
		// When nothing is under the pointer, the focus is reported as the string "null".
		Assert.Equal("null", engine.GetInputFocus());
		Input.mousePosition = new Vector3(512, 384, 0);
		// A press at the screen centre hits the box placed at z 10 in front of the view.
		Mouse(true);
		Assert.Equal("Box", engine.GetInputFocus());
		Mouse(false, 2);
		Assert.Equal("null", engine.GetInputFocus());
		Assert.Equal(data + "/StreamingAssets/a.txt\n", engine.GetFilesListInDir("StreamingAssets"));
		// The streaming-assets listing joins the folder and file name with a double slash.
		Assert.Equal(data + "/StreamingAssets//a.txt\n", engine.GetStreamingAssetsFiles());
		Assert.Contains("Loading complete", DataTests.Logged(() => { engine.StartCoroutine(engine.LoadScene("Level")); Scene.Frames(1); }));
		engine.LoadSceneByIndex(2);
		// Loading level 2 destroys the box but keeps the same engine instance.
		Assert.Equal(2, Application.loadedLevel);
		Assert.True(box == null);
		Assert.Same(engine, CEngine.Instance);
		engine.ExitGame();
		Assert.True(Application.isQuitting);
		// RectMove offsets the position by the vector and keeps the size: (1, 1) plus (2, 4) gives
		// (3, 5).
		Assert.Equal(new Rect(3, 5, 4, 4), MEMaths.RectMove(new Rect(1, 1, 4, 4), new Vector2(2, 4)));
		Assert.Equal(new Vector2(1, 1), MEMaths.RectPosition(new Rect(1, 1, 4, 4)));
		// The magnitude of (3, 4) is 5. Up adds 1 to y, giving (3, 5), whose text joins x and y
		// with a dot as "3.5". Left then Down gives (2, 3).
		Assert.Equal(5, new MEVec2(3, 4).Magnitude);
		Assert.Equal("3.5", new MEVec2(3, 4).Up.ToString());
		Assert.Equal(new Vector2(2, 3), new MEVec2(3, 4).Left.Down.ToVector2());
	}
}
