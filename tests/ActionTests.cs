using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ActionTests
{
	public class Board : MonoBehaviour
	{
		public string log = "";
		/// <summary>
		/// A text id, so a property action reading it gets the localized text.
		/// </summary>
		public string Label { get; set; } = "_networkError";
		public int Score { get; set; } = 7;

		public void Add(int a_points, string a_who)
		{
			log += a_who + a_points;
		}

		public int Twice(int a_value)
		{
			return a_value * 2;
		}

		/// <summary>
		/// Every parameter kind with a default except the first. The scale is printed times ten:
		/// 2.5 gives 25.
		/// </summary>
		public string Describe(int a_count, float a_scale = 2.5f, bool a_on = true, JoystickMode a_mode = JoystickMode.ANALOG, uint a_id = 3, string a_tag = "t", Rect a_area = new Rect())
		{
			return a_count + "/" + (int)(a_scale * 10) + "/" + a_on + "/" + a_mode + "/" + a_id + "/" + a_tag + "/" + a_area.width;
		}
	}

	// An action as a scene file gives it: a component, the method's signature and the stored parameters.
	static MEAction Loaded(Component a_component, string a_signature, params ParamData[] a_params)
	{
		MEAction action = new MEAction(a_component);
		typeof(MEAction).GetField("m_signature", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(action, a_signature);
		// With no stored parameters valueParams stays null.
		action.valueParams = a_params.Length > 0 ? a_params : null;
		return action;
	}

	static Board NewBoard()
	{
		return new GameObject("Board", typeof(Board)).GetComponent<Board>();
	}

	[Fact]
	public void PressedIngameButtonRunsItsActionsWithTheirStoredParameters()
	{
		Scene.Start();
		Board board = NewBoard();
		GameObject go = new GameObject("Button");
		// The object stays inactive while the button is set up, so it starts with its texture and
		// actions in place.
		go.active = false;
		go.AddComponent<BoxCollider>();
		MEIngameButton button = go.AddComponent<MEIngameButton>();
		button.m_texture = new Texture2D(100, 100);
		button.m_actions.Add(Loaded(board, "Void Add(Int32, System.String)", new ParamData(typeof(int), 5), new ParamData(typeof(string), "ann")));
		go.active = true;
		Scene.Frames();
		InputTests.Pointer(0.5f, 0.5f, true);
		InputTests.Pointer(0.5f, 0.5f, false, 2);
		Assert.Equal("ann5", board.log);
		// A press and release at (3, 3) must not run the action again, so the log stays "ann5".
		InputTests.Pointer(3, 3, true);
		InputTests.Pointer(3, 3, false, 2);
		Assert.Equal("ann5", board.log);
		Assert.Equal(8, Loaded(board, "Int32 Twice(Int32)", new ParamData(typeof(int), 4)).GetIntValue());
	}

	[Fact]
	public void ParametersAreTypedFromTheMethodWithItsDefaultsAndSetByType()
	{
		Scene.Start();
		MEAction action = new MEAction(NewBoard()) { method = typeof(Board).GetMethod("Describe") };
		Assert.Equal(new[] { typeof(int), typeof(float), typeof(bool), typeof(JoystickMode), typeof(uint), typeof(string), typeof(Rect) }, action.GetParamTypes());
		// Before any value is set, the declared defaults are used, and the int without a default
		// gives 0.
		Assert.Equal("0/25/True/ANALOG/3/t/0", action.GetStringValue());
		action.AddParamValue(typeof(int), 4);
		action.AddParamValue(typeof(bool), false);
		action.AddParamValue(typeof(JoystickMode), JoystickMode.DIGITAL);
		action.AddParamValue(typeof(uint), 8u);
		action.AddParamValue(typeof(Rect), new Rect(0, 0, 9, 9));
		// Values are matched by type; the float and string keep their defaults.
		Assert.Equal("4/25/False/DIGITAL/8/t/9", action.GetStringValue());
		// The bool value is true for a non-zero result: Twice(1) is 2, Twice(0) is 0.
		Assert.True(Loaded(action.component, "Int32 Twice(Int32)", new ParamData(typeof(int), 1)).GetBoolValue());
		Assert.False(Loaded(action.component, "Int32 Twice(Int32)", new ParamData(typeof(int), 0)).GetBoolValue());
	}

	[Fact]
	public void PropertyActionsGetLocalizedValuesAndSetThem()
	{
		Scene.Start();
		Board board = NewBoard();
		MEAction label = new MEAction(board) { property = typeof(Board).GetProperty("Label") };
		Assert.True(label.IsProperty);
		Assert.Equal("Erreur réseau", label.GetStringValue());
		label.SetValue("other");
		Assert.Equal("other", board.Label);
		// A null string property reads as "".
		board.Label = null;
		Assert.Equal("", label.GetStringValue());
		Assert.Same(board.transform, new MEAction(board) { property = typeof(Board).GetProperty("transform") }.GetObjectValue());
		MEAction loaded = Loaded(board, "Label");
		// An action loaded by property name needs m_isProperty set before SetValue writes the
		// property.
		typeof(MEAction).GetField("m_isProperty", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(loaded, true);
		loaded.SetValue("fresh");
		Assert.Equal("fresh", board.Label);
		// A getter given as a method still counts as a property, and its signature is the property
		// name.
		MEAction score = new MEAction(board) { method = typeof(Board).GetProperty("Score").GetGetMethod() };
		Assert.True(score.IsProperty);
		Assert.Equal("Score", score.methodSignature);
		Assert.Equal(7, score.GetIntValue());
	}

	[Fact]
	public void MissingMethodIsLoggedAndGivesDefaults()
	{
		Scene.Start();
		MEAction gone = Loaded(NewBoard(), "Void Gone()");
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			gone.ExecuteMethod();
			Assert.Equal(0, gone.GetIntValue());
			Assert.Equal("", gone.GetStringValue());
			Assert.False(gone.GetBoolValue());
			Assert.Null(gone.GetObjectValue());
			Assert.False(gone.isInit);
			// An action with no component must not throw either.
			new MEAction().ExecuteMethod();
		}
		finally
		{
			Console.SetOut(console);
		}
		// Checked after the console is restored, so a failure prints normally.
		Assert.Contains("Method not found on Board.ActionTests+Board ::: Void Gone()", log.ToString());
	}
}
