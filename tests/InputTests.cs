/*
 * Checks MEInput pointer handling frame by frame. It covers mouse and touch states, double-click
 * timing, dragging an MEObject with drop validation, input locking by menu pages, and joystick
 * direction. Pointer turns a world point into screen pixels, sets the button, steps EngineHost
 * frames and returns the state MEInput reports. Crate counts mouse-downs and decides whether a
 * drop is accepted.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class InputTests
{
	/// <summary>
	/// A test MEObject: it counts MEMouseDown calls, and the test sets valid to accept or refuse
	/// drops.
	/// </summary>
	public class Crate : MEObject
	{
		public int downs;
		public bool valid = true;

		public override void MEMouseDown()
		{
			downs++;
		}

		public override bool IsDropPositionValid()
		{
			return valid;
		}
	}

	// MEInput keeps its pointer states and click timer in statics: cleared as at an application's start.
	internal static void Fresh()
	{
		// Each tuple names a private static field of MEInput and its starting value, including a
		// 0.4 double-click delay.
		foreach (var (name, value) in new (string, object)[] { ("m_curPointerInputs", new POINTER_INPUTS_s()), ("m_oldPointerInputs", new POINTER_INPUTS_s()), ("m_lastClicTimer", 0f), ("m_checkDouble", false), ("m_isDragActive", false), ("m_doubleClicDelay", 0.4f) })
			typeof(MEInput).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	// The mouse at a world point (camera at the origin, 76.8 pixels a unit), button held or not, for one frame.
	internal static POINTER_STATE_t Pointer(float a_x, float a_y, bool a_down, int a_frames = 1)
	{
		// The screen centre (512, 384) maps to the world origin; for example, world (3, 1) becomes
		// (742.4, 460.8).
		Input.mousePosition = new Vector3(512 + a_x * 76.8f, 384 + a_y * 76.8f, 0);
		Input.SetMouseButton(0, a_down);
		EngineHost.Frames(a_frames);
		return MEInput.CurPointerInputs.state;
	}

	static Crate NewCrate()
	{
		return new GameObject("Crate", typeof(BoxCollider), typeof(Crate)).GetComponent<Crate>();
	}

	[Fact]
	public void PressedObjectGetsMouseDownIsDraggedAndDroppedOrPutBack()
	{
		Scene.Start();
		Crate crate = NewCrate();
		Scene.Frames();
		// The press lands on the crate at the origin; a small step and then a large move are
		// expected to start a drag with a single mouse-down.
		Pointer(0, 0, true);
		Pointer(0.2f, 0, true);
		Pointer(3, 1, true);
		Assert.True(MEInput.IsDragging);
		Assert.Equal(1, crate.downs);
		// Releasing for two frames with a valid drop leaves the crate at (3, 1).
		Pointer(3, 1, false, 2);
		Assert.Equal(3, crate.transform.position.x, 3);
		Assert.Equal(1, crate.transform.position.y, 3);
		// With drops refused, the crate follows the pointer to (-2, -2), but on release it returns
		// to (3, 1).
		crate.valid = false;
		Pointer(3, 1, true);
		Pointer(3.2f, 1, true);
		Pointer(-2, -2, true);
		Assert.Equal(-2, crate.transform.position.x, 3);
		Pointer(-2, -2, false, 2);
		Assert.Equal(2, crate.downs);
		Assert.Equal(3, crate.transform.position.x, 3);
		Assert.Equal(1, crate.transform.position.y, 3);
		Assert.False(MEInput.IsDragging);
	}

	[Fact]
	public void MouseStatesAndDoubleClickTiming()
	{
		Scene.Start();
		Scene.Frames(25);
		// A single click moves through PRESSED, DOWN and RELEASED, then EMPTY.
		Assert.Equal(POINTER_STATE_t.PRESSED, Pointer(0, 0, true));
		Assert.Equal(POINTER_STATE_t.DOWN, Pointer(0, 0, true));
		Assert.Equal(POINTER_STATE_t.RELEASED, Pointer(0, 0, false));
		Assert.Equal(POINTER_STATE_t.EMPTY, Pointer(0, 0, false));
		Assert.Equal(POINTER_STATE_t.PRESSED, Pointer(0, 0, true));
		Pointer(0, 0, true);
		// A second click soon after the first releases as DOUBLE.
		Assert.Equal(POINTER_STATE_t.DOUBLE, Pointer(0, 0, false));
		Pointer(0, 0, false, 25);
		Pointer(0, 0, true, 2);
		Pointer(0, 0, false, 20);
		Pointer(0, 0, true, 2);
		// A second click that comes after 20 released frames is a plain RELEASED.
		Assert.Equal(POINTER_STATE_t.RELEASED, Pointer(0, 0, false));
		Pointer(0, 0, false, 25);
		Pointer(0, 0, true, 2);
		Pointer(0, 0, false, 2);
		Pointer(0, 0, true, 12);
		// So is a second click whose button is held for 12 frames.
		Assert.Equal(POINTER_STATE_t.RELEASED, Pointer(0, 0, false));
	}

	[Fact]
	public void TouchPhasesAndMultiTouch()
	{
		Scene.Start(engine => SystemInfo.deviceType = DeviceType.Handheld);
		Assert.Equal(POINTER_TYPE_t.TOUCH, MEInput.PointerType);
		Vector2 a = new Vector2(100, 200), b = new Vector2(300, 400);
		// Sets this frame's touches, steps one frame and returns the resulting state.
		POINTER_STATE_t Touches(params Touch[] a_touches)
		{
			Input.SetTouches(a_touches);
			EngineHost.Frame();
			return MEInput.CurPointerInputs.state;
		}
		Scene.Frames(40);
		Assert.Equal(POINTER_STATE_t.PRESSED, Touches(new Touch(TouchPhase.Began, a, 1)));
		Assert.Equal(a, MEInput.CurPointerInputs.position);
		Assert.Equal(POINTER_STATE_t.DOWN, Touches(new Touch(TouchPhase.Moved, b, 1)));
		// The delta is b minus a: (300, 400) minus (100, 200) gives (200, 200).
		Assert.Equal(new Vector2(200, 200), MEInput.delta);
		Assert.Equal(POINTER_STATE_t.DOWN, Touches(new Touch(TouchPhase.Stationary, b, 1)));
		Assert.Equal(POINTER_STATE_t.RELEASED, Touches(new Touch(TouchPhase.Ended, b, 1)));
		// After Ended, the first empty frame reports UP and the next reports EMPTY.
		Assert.Equal(POINTER_STATE_t.UP, Touches());
		Assert.Equal(POINTER_STATE_t.EMPTY, Touches());
		Scene.Frames(40);
		// Two touches report MULTI_PRESSED, with the second touch in position2.
		Assert.Equal(POINTER_STATE_t.MULTI_PRESSED, Touches(new Touch(TouchPhase.Stationary, a, 1), new Touch(TouchPhase.Began, b, 1)));
		Assert.Equal(b, MEInput.CurPointerInputs.position2);
		Assert.Equal(POINTER_STATE_t.MULTI_DOWN, Touches(new Touch(TouchPhase.Moved, a, 1), new Touch(TouchPhase.Moved, b, 1)));
		Assert.Equal(POINTER_STATE_t.MULTI_DOWN, Touches(new Touch(TouchPhase.Moved, a, 1), new Touch(TouchPhase.Moved, b, 1)));
		Assert.Equal(POINTER_STATE_t.RELEASED, Touches());
		// With zoom allowed, a double tap reports DOUBLE and moves the view's x to b's world x:
		// (300 - 512) / 76.8, about -2.76.
		CEngine.View.m_canZoom = true;
		Scene.Frames(40);
		Touches(new Touch(TouchPhase.Began, b, 1));
		Touches(new Touch(TouchPhase.Ended, b, 1));
		Touches(new Touch(TouchPhase.Began, b, 2));
		Assert.Equal(POINTER_STATE_t.DOUBLE, Touches(new Touch(TouchPhase.Ended, b, 2)));
		Touches();
		Assert.Equal((b.x - 512) / 76.8f, CEngine.View.transform.position.x, 3);
	}

	[Fact]
	public void MenuElementsAndLockingPagesLockPointerInput()
	{
		Scene.Start();
		MEMenu menu = Scene.Menu();
		MEGUIElement go = Scene.Element("Go", ELEMENT_TYPE_t.BUTTON, new Rect(0, 0, 200, 100));
		MEPage hud = Scene.Page(menu, "Hud", go);
		// Hud does not lock input, so a press outside Go reaches the crate.
		hud.m_lockInput = false;
		go.btype = BUTTON_TYPE_t.GOTO_PAGE;
		go.targetComponent = Scene.Page(hud, "Locked");
		Crate crate = NewCrate();
		Scene.Frames();
		// World (-6, 4.5) is screen (51.2, 729.6). In GUI coordinates, counted from the top, that
		// is y = 768 - 729.6 = 38.4, which lies inside Go's rect (0, 0, 200, 100), so the state is
		// GUILOCKED.
		Assert.Equal(POINTER_STATE_t.GUILOCKED, Pointer(-6, 4.5f, true));
		Pointer(-6, 4.5f, false, 2);
		Assert.Equal(POINTER_STATE_t.PRESSED, Pointer(0, 0, true));
		Pointer(0, 0, false, 2);
		Assert.Equal(1, crate.downs);
		Scene.Click("Go");
		Assert.Equal("Locked", MEMenu.pageActive.name);
		// The Locked page keeps its default input lock, so even a press at the centre is GUILOCKED
		// and the crate gets no second mouse-down.
		Assert.Equal(POINTER_STATE_t.GUILOCKED, Pointer(0, 0, true));
		Assert.Equal(1, crate.downs);
	}

	[Fact]
	public void JoystickGivesArrowKeysOrAxesToMEInput()
	{
		Scene.Start();
		MEJoystick joystick = new GameObject("Pad", typeof(MEJoystick)).GetComponent<MEJoystick>();
		Assert.Same(joystick, MEInput.Joystick);
		Input.SetKey(KeyCode.LeftArrow, true);
		Input.SetKey(KeyCode.UpArrow, true);
		Input.SetAxis("Horizontal", 0.5f);
		Scene.Frames(1);
		// In the default mode, the arrow keys give (-1, 1) and the 0.5 horizontal axis is ignored.
		Assert.Equal(new Vector2(-1, 1), MEInput.Joystick.Direction);
		joystick.m_mode = JoystickMode.ANALOG;
		Input.SetAxis("Vertical", -0.25f);
		Scene.Frames(1);
		// ANALOG mode reads the Horizontal and Vertical axes directly.
		Assert.Equal(new Vector2(0.5f, -0.25f), MEInput.Joystick.Direction);
		Object.Destroy(joystick.gameObject);
		// Destroying the pad clears MEInput.Joystick.
		Assert.Null(MEInput.Joystick);
	}
}
