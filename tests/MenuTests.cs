/*
 * Drives MEMenu through the Scene helpers. Each test rebuilds a two-page menu, runs frames, and
 * then checks the active page, the menu status, the popup queue and what was drawn. Build must run
 * first, because menu, home and options are static and are replaced on every call. Clicks go
 * through Scene.Click, which finds a drawn control by kind and text and then runs frames so input
 * locks and fades can pass. The timing checks rely on 0.02 s per frame, which the tween test bears
 * out: a 1 s linear tween from 10 to 20 reads 15 after 25 frames.
 */
using System;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Shared by every test and reassigned by Build, so a test must call Build before reading them.
	/// Tests in the assembly run one at a time, so these statics are not overwritten mid-test.
	/// </summary>
	static MEMenu menu;
	static MEPage home, options;

	/// <summary>
	/// Puts the button at x 400 with a 200×60 size, so Scene.Click lands at its centre, x 500 and
	/// a_y + 30. a_target stays null for the Back buttons built here.
	/// </summary>
	static MEGUIElement Button(string a_text, BUTTON_TYPE_t a_type, MEPage a_target, float a_y)
	{
		MEGUIElement button = Scene.Element(a_text, ELEMENT_TYPE_t.BUTTON, new Rect(400, a_y, 200, 60));
		button.btype = a_type;
		button.targetComponent = a_target;
		return button;
	}

	// Start page Home with a "Go" button to its child page Options, which has a "Back" button.
	static void Build(Action<CEngine> a_setup = null)
	{
		// The setup callback reaches the engine before it is activated, so flags such as
		// m_internetIsRequired are already set when it starts.
		Scene.Start(a_setup);
		GUIElementTests.Reinit();
		menu = Scene.Menu();
		home = Scene.Page(menu, "Home", Scene.Element("Home page", ELEMENT_TYPE_t.TEXT, new Rect(10, 10, 200, 40)));
		options = Scene.Page(home, "Options", Scene.Element("Options page", ELEMENT_TYPE_t.TEXT, new Rect(10, 10, 200, 40)), Button("Back", BUTTON_TYPE_t.BACK_PAGE, null, 500));
		// Added only after options exists, because this button targets that page. It goes after
		// home's text element.
		home.m_elementsList.Add(Button("Go", BUTTON_TYPE_t.GOTO_PAGE, options, 300));
		// Twenty frames let the start page get past the 0.2 s input lock before any click.
		Scene.Frames();
	}

	static bool Queued(string a_title)
	{
		// GetPopup gives an entry with a null title when nothing matches, so a non-null title
		// means a popup with exactly that title is queued. "Firs" does not match "First" here.
		return MEMenu.GetPopup(a_title).title != null;
	}

	static float Top(string a_kind, string a_text = "")
	{
		return Scene.Drawn(a_kind, a_text).rect.y;
	}

	[Fact]
	public void EngineStartQueuesAndDrawsNetworkErrorAlertWhenInternetIsRequiredAndUnreachable()
	{
		Build(engine => { engine.m_internetIsRequired = true; Application.internetReachability = NetworkReachability.NotReachable; });
		// The alert is raised during engine start, before any page is clicked, and its OK button
		// dismisses it.
		Assert.True(Queued("Erreur réseau"));
		Assert.NotNull(Scene.Drawn("Window", ""));
		Assert.NotNull(Scene.Drawn("Label", "Erreur réseau"));
		Scene.Click("OK");
		Assert.False(MEMenu.IsPopUpActive());
	}

	[Fact]
	public void MenuShowsStartPageGoesToClickedPageAndBack()
	{
		Build();
		Assert.Same(home, MEMenu.pageActive);
		Assert.NotNull(Scene.Drawn("Label", "Home page"));
		Scene.Click("Go");
		Assert.Same(options, MEMenu.pageActive);
		Assert.Null(Scene.Drawn("Label", "Home page"));
		Assert.NotNull(Scene.Drawn("Label", "Options page"));
		Scene.Click("Back");
		Assert.Same(home, MEMenu.pageActive);
		Assert.NotNull(Scene.Drawn("Label", "Home page"));
		Assert.Null(Scene.Drawn("Label", "Options page"));
	}

	[Fact]
	public void GoBackPageFollowsTheHistoryThenTheParentWithoutCycling()
	{
		Build();
		// Extra is a child of home, not of options. The first Back must therefore follow the visit
		// history to options, and the second must go to home rather than return to extra.
		MEPage extra = Scene.Page(home, "Extra", Button("Back", BUTTON_TYPE_t.BACK_PAGE, null, 500));
		options.m_elementsList.Add(Button("Next", BUTTON_TYPE_t.GOTO_PAGE, extra, 300));
		Scene.Click("Go");
		Scene.Click("Next");
		Assert.Same(extra, MEMenu.pageActive);
		Scene.Click("Back");
		Assert.Same(options, MEMenu.pageActive);
		Scene.Click("Back");
		Assert.Same(home, MEMenu.pageActive);
	}

	[Fact]
	public void DelayedPageAppearsAfterItsDelay()
	{
		Build();
		// With a 1 s delay and 0.02 s frames, the 20 frames after this call (0.4 s) leave home
		// active, and 35 more (1.1 s in all) reach options.
		MEMenu.GotoPage(options, 1f);
		Scene.Frames();
		Assert.Same(home, MEMenu.pageActive);
		Scene.Frames(35);
		Assert.Same(options, MEMenu.pageActive);
		Assert.NotNull(Scene.Drawn("Label", "Options page"));
	}

	[Fact]
	public void PageFadesRunFromTheirTweensToCompletion()
	{
		Build();
		options.m_elementsList[0].fade = MEElementFade.LEFT;
		Scene.Click("Go");
		Assert.Equal(MENU_STATUS_t.FADEIN, MEMenu.Status);
		// The LEFT fade starts the 200-wide label off to the left of its x of 10, so mid-fade its
		// x lies between 10 − 200 = −190 and 0.
		Assert.InRange(Scene.Drawn("Label", "Options page").rect.x, -190f, 0f);
		Scene.Frames(35);
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);
		Assert.Equal(10f, Scene.Drawn("Label", "Options page").rect.x);
		Scene.Click("Back");
		// Going back first fades the current page out, and home is not drawn until that 35-frame
		// fade ends.
		Assert.Equal(MENU_STATUS_t.FADEOUT, MEMenu.Status);
		Assert.InRange(Scene.Drawn("Label", "Options page").rect.x, -190f, 0f);
		Assert.Null(Scene.Drawn("Label", "Home page"));
		Scene.Frames(35);
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);
		Assert.NotNull(Scene.Drawn("Label", "Home page"));
		Assert.Null(Scene.Drawn("Label", "Options page"));
		// with the menu's fade-in curve (1 to 0 in 0.5 s), each element m_delayFade after the one before
		menu.m_fadeInCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0));
		options.m_delayFade = 0.5f;
		options.m_elementsList[1].fade = MEElementFade.BOTTOM;
		Scene.Click("Go");
		Assert.InRange(Scene.Drawn("Label", "Options page").rect.x, -190f, 0f);
		// The BOTTOM-faded Back button starts at y 768, below its resting y of 500. It is still
		// between the two after 10 frames, while the label has already settled. 25 more frames
		// bring it to 500 and the menu to ACTIVE.
		Assert.Equal(768f, Top("Button", "Back"));
		Scene.Frames(10);
		Assert.Equal(10f, Scene.Drawn("Label", "Options page").rect.x);
		Assert.InRange(Top("Button", "Back"), 501f, 767f);
		Assert.Equal(MENU_STATUS_t.FADEIN, MEMenu.Status);
		Scene.Frames(25);
		Assert.Equal(500f, Top("Button", "Back"));
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);
	}

	[Fact]
	public void TweenGoesLinearlyOrAlongItsCurveReversedAndDelayed()
	{
		Scene.Start();
		METween linear = new METween(1f, 10f, 20f);
		AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(2, 8));
		METween forward = new METween(curve, false, 0f), reverse = new METween(curve, true, 0f), delayed = new METween(curve, false, 1f);
		Assert.Equal(Time.time + 3f, delayed.EndTime, 3);
		Scene.Frames(25);
		Assert.Equal(15f, linear.Value, 2);
		Assert.Equal(2f, forward.Value, 2);
		Assert.Equal(6f, reverse.Value, 2);
		Assert.Equal(0f, delayed.Value);
		Assert.False(linear.IsFinished);
		Scene.Frames(26);
		Assert.True(linear.IsFinished);
		Assert.Equal(20f, linear.Value);
		Assert.False(delayed.IsFinished);
		Scene.Frames(100);
		Assert.True(delayed.IsFinished);
		Assert.Equal(8f, delayed.Value);
		Assert.Equal(0f, reverse.Value);
	}

	[Fact]
	public void PopupsQueueInAWindowCancelClosesAndOkRunsTheAction()
	{
		Build();
		// Probe counts calls to its Hit method, so hits shows how many popup actions ran.
		Probe probe = menu.gameObject.AddComponent<Probe>();
		MEMenu.AddPopup("Leave?", "Really", MEPopupType.Confirm, Probe.Call(probe, "Hit"));
		MEMenu.AddPopup("Info", "Done", MEPopupType.Alert, Probe.Call(probe, "Hit"));
		Scene.Frames();
		Assert.Equal(MENU_STATUS_t.POPUP, MEMenu.Status);
		Assert.NotNull(Scene.Drawn("Window", ""));
		Assert.NotNull(Scene.Drawn("Label", "Really"));
		Assert.Null(Scene.Drawn("Label", "Done"));
		// While a popup is up, the page's Go button does nothing and home stays active.
		Scene.Click("Go");
		Assert.Same(home, MEMenu.pageActive);
		// Cancel closes the Confirm popup without running its action and brings the next queued
		// popup, the Alert, into view.
		Scene.Click("Annuler");
		Assert.Equal(0, probe.hits);
		Assert.NotNull(Scene.Drawn("Label", "Done"));
		Scene.Click("OK");
		Assert.Equal(1, probe.hits);
		Assert.False(MEMenu.IsPopUpActive());
		Assert.Null(Scene.Drawn("Window", ""));
	}

	[Fact]
	public void DisallowedPopupTypeWaitsAndACriticalPopupIsInsertedBeforeIt()
	{
		Build();
		MEMenu.DisallowPopUpType(MEPopupType.Confirm);
		// The disallowed Confirm stays queued but is not drawn, and the menu stays ACTIVE.
		MEMenu.AddPopup("Later", "", MEPopupType.Confirm);
		Scene.Frames();
		Assert.Null(Scene.Drawn("Window", ""));
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);
		MEMenu.AddPopup("Now", "", MEPopupType.Alert);
		Scene.Frames();
		// The Alert added later is placed at index 0, ahead of the waiting Confirm.
		Assert.Equal(0, MEMenu.GetPopupIndex(MEMenu.GetPopup("Now")));
		Assert.Equal(MENU_STATUS_t.POPUP, MEMenu.Status);
		Assert.NotNull(Scene.Drawn("Label", "Now"));
		Scene.Click("OK");
		// After OK, the Confirm is still queued. It shows only once its type is allowed again.
		Assert.True(Queued("Later"));
		Assert.Null(Scene.Drawn("Window", ""));
		MEMenu.AllowPopUpType(MEPopupType.Confirm);
		Scene.Frames();
		Assert.Equal(MENU_STATUS_t.POPUP, MEMenu.Status);
		Assert.NotNull(Scene.Drawn("Label", "Later"));
	}

	[Fact]
	public void RemovePopupSparesTheDisplayedOneUnlessForcedAndRunsItsAction()
	{
		Build();
		Probe probe = menu.gameObject.AddComponent<Probe>();
		foreach (string title in new[] { "First", "Second", "Third" })
			MEMenu.AddPopup(title, "", MEPopupType.Alert, Probe.Call(probe, "Hit"));
		// After these frames, First is displayed and Second and Third wait behind it.
		Scene.Frames();
		Assert.False(Queued("Firs"));
		// Without force, removing the displayed popup leaves it queued. Removing the waiting
		// Second drops it and runs its action once.
		MEMenu.RemovePopup("First");
		Assert.True(Queued("First"));
		MEMenu.RemovePopup("Second");
		Assert.False(Queued("Second"));
		Assert.Equal(1, probe.hits);
		// Forced removal by "Firs" takes away First as well and runs its action, bringing hits to
		// 2. ClosePopup below closes Third without running its action.
		MEMenu.RemovePopup("Firs", true);
		Assert.False(Queued("First"));
		Assert.Equal(2, probe.hits);
		MEMenu.ClosePopup(MEMenu.GetPopup("Third"));
		Assert.Equal(2, probe.hits);
		Assert.False(MEMenu.IsPopUpActive());
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);
	}

	[Fact]
	public void TransitionPopupShowsThePageTitleAndAClickGoesThere()
	{
		Build();
		// Called twice for the same page. The checks below only need the page's name, Options, and
		// the given text to be drawn.
		menu.ShowPopupTransition(options, "Loading");
		menu.ShowPopupTransition(options, "Loading");
		Scene.Frames();
		Assert.NotNull(Scene.Drawn("Label", "Options"));
		Assert.NotNull(Scene.Drawn("Label", "Loading"));
		// The Input position counts y from the bottom and the GUI event counts from the top, so 68
		// + 700 = 768 describe one point. Press and release are split across frames so both input
		// paths see a full click.
		Input.mousePosition = new Vector3(50, 68, 0);
		Input.SetMouseButton(0, true);
		GUIHost.QueueEvent(EventType.MouseDown, new Vector2(50, 700));
		Scene.Frames(1);
		Input.SetMouseButton(0, false);
		GUIHost.QueueEvent(EventType.MouseUp, new Vector2(50, 700));
		Scene.Frames();
		Assert.Same(options, MEMenu.pageActive);
		Assert.False(MEMenu.IsPopUpActive());
	}

	[Fact]
	public void NotifSlidesInStaysItsTimeThenSlidesOutAndCloses()
	{
		Build();
		// A notif slides in from above the top edge without blocking the menu, which stays ACTIVE.
		MEMenu.AddPopup("Saved", "", MEPopupType.Notif, displayTime: 0.5f);
		Scene.Frames(2);
		Assert.True(Top("Window") < 0);
		Assert.Equal(MENU_STATUS_t.ACTIVE, MEMenu.Status);
		// About 1 s in, the notif rests at y 0. Thirty frames later its 0.5 s display time has
		// passed and it is sliding back up. Fifty more frames remove it.
		Scene.Frames(50);
		Assert.Equal(0f, Top("Window"));
		Scene.Frames(30);
		Assert.True(Top("Window") < 0);
		Scene.Frames(50);
		Assert.False(MEMenu.IsPopUpActive());
		Assert.Null(Scene.Drawn("Window", ""));
	}
}
