using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using UnityEngine;
using Xunit;

public class DataTests
{
	// A temp dataPath: a copy of the shipped Assets plus the given (relative path, content) files.
	public static string TempData(params string[] a_files)
	{
		// A new GUID per call keeps every test in its own directory. Files come in (path, content)
		// pairs; an odd last argument is ignored.
		string dir = Path.Combine(Path.GetTempPath(), "me-c-" + Guid.NewGuid().ToString("N")), shipped = Path.Combine(AppContext.BaseDirectory, "Assets");
		var files = Directory.GetFiles(shipped, "*", SearchOption.AllDirectories).Select(f => (path: Path.GetRelativePath(shipped, f), data: File.ReadAllBytes(f)))
			.Concat(Enumerable.Range(0, a_files.Length / 2).Select(i => (path: a_files[2 * i], data: Encoding.UTF8.GetBytes(a_files[2 * i + 1]))));
		foreach (var (path, data) in files)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, path)));
			File.WriteAllBytes(Path.Combine(dir, path), data);
		}
		return dir;
	}

	public static string Texts(params string[] a_texts)
	{
		// Ids count up from 1 in argument order: Texts("a", "b") gives locale 1 "a" and locale 2
		// "b".
		return "<texts>" + string.Concat(a_texts.Select((t, i) => "<locale id=\"" + (i + 1) + "\" data=\"" + t + "\"/>")) + "</texts>";
	}

	// What the engine wrote to its log (Debug/MEConsole) while a_action ran.
	public static string Logged(Action a_action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			a_action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	[Fact]
	public void TextsAndLocaleResourcesFollowTheLanguageAutoPicks()
	{
		string data = TempData("Resources/CEngineSettings.asset", "DefaultLanguage: AUTO", "Resources/Locale/de.xml", Texts("Netzwerkfehler", "b", "c", "d", "OK", "Abbrechen"),
			"Resources/intro.txt", "plain", "Resources/intro_DE.txt", "deutsch", "Resources/hello_DE.wav", "");
		Scene.Start(engine => { Application.dataPath = data; Application.systemLanguage = SystemLanguage.German; });
		Scene.Frames(1);
		Assert.Equal(LANGUAGES.DE, MELocale.Language);
		Assert.Equal(METEXT_STATUS_t.READY, METext.Status);
		Assert.Equal("Netzwerkfehler", METext.GetText("_networkError"));
		Assert.Equal("_unknown", METext.GetText("_unknown"));
		Assert.Equal(new[] { "_networkError", "_noNetwork", "_FormFieldPwdError", "_FormFieldMissing", "OK", "_Cancel" }, METext.GetTextsList());
		Assert.Equal("deutsch", MELocale.GetLocaleResource<TextAsset>("intro").text);
		AudioClip hello = new AudioClip { name = "hello" }, bye = new AudioClip { name = "bye" };
		Assert.Equal("hello_DE", MELocale.GetLocalizedAudioClip(hello).name);
		// A clip with no localized file comes back as the same instance.
		Assert.Same(bye, MELocale.GetLocalizedAudioClip(bye));
		File.WriteAllText(Path.Combine(data, "Resources/Locale/de.xml"), Texts("Netzfehler", "b", "c", "d", "OK", "Abbrechen"));
		// ReInit reloads the rewritten file.
		METext.ReInit();
		Assert.Equal("Netzfehler", METext.GetText("_networkError"));
		Application.systemLanguage = SystemLanguage.English;
		MELocale.Init(LANGUAGES.AUTO);
		Assert.Equal(LANGUAGES.EN, MELocale.Language);
	}

	[Fact]
	public void UnknownLanguageFallsBackToDefaultAndInconsistentFilesReportBadIds()
	{
		string data = TempData("Resources/Locale/en.xml", Texts("Network error"));
		Scene.Start(engine => Application.dataPath = data);
		// No es.xml: status NOFILE, and texts fall back to the French defaults.
		MELocale.Init(LANGUAGES.ES);
		Assert.Equal(METEXT_STATUS_t.NOFILE, METext.Status);
		Assert.Equal("Annuler", METext.GetText("_Cancel"));
		// en.xml has one entry for six ids, so it reports BADIDS and still gives the default for
		// ids it lacks.
		MELocale.Init(LANGUAGES.EN);
		Assert.Equal(METEXT_STATUS_t.BADIDS, METext.Status);
		Assert.Equal("Annuler", METext.GetText("_Cancel"));
		data = TempData("Resources/Locale/fr.xml", Texts("Erreur"));
		Scene.Start(engine => Application.dataPath = data);
		// A short file still supplies the entries it has.
		Assert.Equal(METEXT_STATUS_t.BADIDS, METext.Status);
		Assert.Equal("Erreur", METext.GetText("_networkError"));
		data = TempData("Resources/CEngineSettings.asset", "DefaultLanguage: ES");
		// Internet is required but unreachable, and the language is ES.
		Scene.Start(engine => { Application.dataPath = data; engine.m_internetIsRequired = true; Application.internetReachability = NetworkReachability.NotReachable; });
		Scene.Menu();
		Scene.Frames(1);
		Assert.Equal("", METext.GetText("_networkError"));
		// A window with empty text is drawn in that case.
		Assert.NotNull(Scene.Drawn("Window", ""));
	}

	[Fact]
	public void DataValuesFilesXmlAndBinaryFilesRoundTrip()
	{
		string data = TempData("Saves/slot.txt", "1");
		Scene.Start(engine => Application.dataPath = data);
		MEData.SaveIntValue("coins", 5);
		MEData.SaveFloatValue("volume", 0.5f);
		MEData.SaveStringValue("name", "Ana", true);
		// The new run reads PlayerPrefs back from disk.
		Scene.NewRun(engine => Application.dataPath = data);
		Assert.True(PlayerPrefs.HasKey("coins") && PlayerPrefs.HasKey("volume"));
		Assert.Equal("Ana", PlayerPrefs.GetString("name"));
		MEData.CleanSave("coins");
		Assert.False(PlayerPrefs.HasKey("coins"));
		Assert.True(PlayerPrefs.HasKey("name"));
		MEData.CleanSave();
		Assert.False(PlayerPrefs.HasKey("name"));
		Assert.True(MEData.WriteToFile("notes.txt", "hello"));
		// ReadFromFile gives the text followed by a line break.
		Assert.Equal("hello" + Environment.NewLine, MEData.ReadFromFile("notes.txt"));
		Assert.Equal(new[] { data + "/Saves/slot.txt" }, MEData.GetFilesInDirectory("Saves"));
		// The shipped id list holds 6 ids.
		Assert.Equal(6, MEData.LoadXMLFromPath("Locale/_ids").GetElementsByTagName("id").Count);
		Assert.Equal(new MEVec2(3, 4), MEData.Deserialize<MEVec2>(MEData.Serialize(new MEVec2(3, 4))));
		Assert.True(MEData.SaveSerializedFile("custom.bin", new MEProfile.CUSTOM_DATA("level", "3")));
		Assert.Equal("3", MEData.ReadSerializedFile<MEProfile.CUSTOM_DATA>("custom.bin").value);
		Assert.True(MEData.SaveSerializedFile("customs.bin", new System.Collections.Generic.List<MEProfile.CUSTOM_DATA> { new MEProfile.CUSTOM_DATA("level", "8"), new MEProfile.CUSTOM_DATA("skin", "red") }));
		Assert.Equal(new[] { "8", "red" }, MEData.ReadSerializedFile<System.Collections.Generic.List<MEProfile.CUSTOM_DATA>>("customs.bin").Select(custom => custom.value));
		Assert.True(MEData.SaveSerializedFile("other.bin", new Version(1, 2)));
		// A file holding another type throws rather than returning null.
		Assert.Throws<SerializationException>(() => MEData.ReadSerializedFile<Version>("other.bin"));
	}

	[Fact]
	public void DataReportsMissingDirectoryAndBadXml()
	{
		string data = TempData();
		Scene.Start(engine => Application.dataPath = data);
		Directory.CreateDirectory(data + "/Empty");
		// A missing directory gives a one-item message instead of paths.
		Assert.Equal(new[] { "No directory with that name" }, MEData.GetFilesInDirectory("Missing"));
		// An empty directory gives one marker entry.
		Assert.Equal(new[] { data + "/Empty/is empty dir" }, MEData.GetFilesInDirectory("Empty"));
		// The path that does not exist adds nothing; Locale holds 3 files.
		Assert.Equal(3, MEData.GetFilesInDirectory("Resources/Locale", "/no/such/path").Count(f => f.StartsWith(data)));
		XmlDocument doc = null;
		Assert.Contains("Parse xml Error", Logged(() => doc = MEData.LoadXML("<texts><locale></texts>")));
		Assert.Null(doc);
		Assert.Null(MEData.LoadXMLFromPath("Locale/none"));
		Assert.Null(MEData.Deserialize<string>(""));
	}

	[Fact]
	public void ProfileSavedReloadsInANewRunAndEraseStartsAFreshOne()
	{
		CEngine engine = Scene.Start();
		MEProfile.pseudo = "Neo";
		MEProfile.Money = 42;
		MEProfile.SetCustom("level", "3");
		MEProfile.Save();
		// ExitGame before NewRun so the second run loads what was saved.
		engine.ExitGame();
		engine = Scene.NewRun();
		Assert.Equal("Neo", MEProfile.pseudo);
		Assert.Equal(MEProfile.MEPROFILE_STATUS_t.LOADED, MEProfile.Status);
		Assert.Equal(42, MEProfile.Money);
		Assert.Equal("3", MEProfile.GetCustom("level"));
		string log = Logged(MEProfile.Log);
		Assert.Contains("-PSEUDO ::: Neo", log);
		Assert.Contains("*level ::: 3", log);
		MEProfile.EraseProfile();
		Assert.Equal("", MEProfile.pseudo);
		Assert.Equal(0, MEProfile.Money);
		Assert.Equal("", MEProfile.GetCustom("level"));
		// Erasing also removes the custom keys from PlayerPrefs.
		Assert.False(PlayerPrefs.HasKey("PROFILE_CUSTOMDATALIST") || PlayerPrefs.HasKey("PROFILE_CUSTOM_level"));
		engine.ExitGame();
		Scene.NewRun();
		Assert.Equal("", MEProfile.pseudo);
		// After an erase, a new run still reports LOADED, with empty values.
		Assert.Equal(MEProfile.MEPROFILE_STATUS_t.LOADED, MEProfile.Status);
	}

	[Fact]
	public void LogsCountActionsInAllOrByName()
	{
		CEngine engine = Scene.Start();
		MELogs logs = new MELogs();
		// Counts are read first because earlier logs may already exist.
		int all = logs.GetLogsCount(), opens = logs.GetLogsCount("open");
		engine.LogAction("open", "menu");
		// The third argument sends the log to the server; the send shows in the output.
		Assert.Contains("SendToServer", Logged(() => engine.LogAction("open", "shop", true)));
		MELogs.Log("buy", 5);
		Assert.Equal(all + 3, logs.GetLogsCount());
		Assert.Equal(opens + 2, logs.GetLogsCount("open"));
		Assert.Equal(0, logs.GetLogsCount("none"));
	}

	static MELeveling Leveling(bool a_relative, params int[] a_xp)
	{
		Scene.Start();
		MELeveling leveling = new GameObject("Leveling").AddComponent<MELeveling>();
		leveling.relatif = a_relative;
		leveling.levelXpList.AddRange(a_xp);
		return leveling;
	}

	[Fact]
	public void LevelingRelativeTableGivesLevelsAndRanges()
	{
		// Relative steps 100, 200, 300 add up to thresholds 100, 300 and 600. Below 100 is level
		// 0, and from 600 on is level 3 with no upper bound.
		MELeveling leveling = Leveling(true, 100, 200, 300);
		Assert.Equal(new[] { 0, 0, 1, 1, 2, 3, 3 }, new[] { -5, 99, 100, 299, 300, 600, 5000 }.Select(leveling.GetLevelFromXp));
		Assert.Equal(new Vector2(100, 300), leveling.GetXpRangeFromLevel(1));
		Assert.Equal(new Vector2(600, float.PositiveInfinity), leveling.GetXpRangeFromLevel(3));
		Assert.Equal(600f, leveling.GetXpMaxFromLevel(2));
		Assert.Equal(600, leveling.GetMaxXp());
	}

	[Fact]
	public void LevelingAbsoluteTableGivesLevelsUpToTheLast()
	{
		// Absolute thresholds 0, 100, 300, 600. Below the first xp is still level 1, and any level
		// past the last gives (600, infinity).
		MELeveling leveling = Leveling(false, 0, 100, 300, 600);
		Assert.Equal(new[] { 1, 1, 2, 3, 4, 4 }, new[] { -5, 99, 100, 599, 600, 5000 }.Select(leveling.GetLevelFromXp));
		Assert.Equal(new Vector2(100, 300), leveling.GetXpRangeFromLevel(2));
		Assert.Equal(new Vector2(600, float.PositiveInfinity), leveling.GetXpRangeFromLevel(9));
		Assert.Equal(300f, leveling.GetXpMaxFromLevel(2));
		Assert.Equal(600, leveling.GetMaxXp());
	}
}
