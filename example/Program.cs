using System;
using UnityEngine;

// The host's part (what Unity does): builds a scene around CEngine, runs frames, clicks a button, prints what the GUI drew.
public static class Program
{
	public static void Main()
	{
		new GameObject("CEngine", typeof(CEngine));
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<MEView>();

		GameObject menu = new GameObject(MEMenu.OBJECT_NAME, typeof(MEMenu));
		menu.GetComponent<MEMenu>().m_skin = GUI.skin;
		MEPage home = AddPage(menu, "Home");
		MEPage options = AddPage(home.gameObject, "Options");
		home.m_elementsList.Add(Button("Options", BUTTON_TYPE_t.GOTO_PAGE, options, new Rect(412, 300, 200, 60)));
		options.m_elementsList.Add(Text("Options page"));
		options.m_elementsList.Add(Button("Back", BUTTON_TYPE_t.BACK_PAGE, null, new Rect(412, 500, 200, 60)));

		Run("start");
		Click("Options");
		Run("after clicking Options");
		Click("Back");
		Run("after clicking Back");
	}

	static MEPage AddPage(GameObject a_parent, string a_name)
	{
		GameObject page = new GameObject(a_name);
		page.transform.parent = a_parent.transform;
		return page.AddComponent<MEPage>();
	}

	static MEGUIElement Button(string a_text, BUTTON_TYPE_t a_type, MEPage a_target, Rect a_rect)
	{
		MEGUIElement button = new MEGUIElement(a_text, a_rect);
		button.type = ELEMENT_TYPE_t.BUTTON;
		button.btype = a_type;
		button.targetComponent = a_target;
		return button;
	}

	static MEGUIElement Text(string a_text)
	{
		MEGUIElement text = new MEGUIElement(a_text, new Rect(412, 200, 200, 40));
		text.type = ELEMENT_TYPE_t.TEXT;
		return text;
	}

	// Runs frames (a page change locks the menu's input for 0.2 s) until the menu is ready for input, then prints the active page and the controls drawn.
	static void Run(string a_step)
	{
		EngineHost.Frames(20);
		Console.WriteLine("== " + a_step + ": active page " + MEMenu.pageActive.name);
		foreach (GUIRecord control in GUIHost.Drawn)
			Console.WriteLine("   " + control.kind + " \"" + control.text + "\" " + control.rect);
	}

	// Clicks the drawn button with this text, as a user would: the pointer goes down then up over it.
	static void Click(string a_text)
	{
		GUIRecord button = GUIHost.Drawn.Find(control => control.kind == "Button" && control.text == a_text);
		Console.WriteLine("-> click " + a_text);
		GUIHost.Click(new Vector2(button.rect.x + button.rect.width / 2, button.rect.y + button.rect.height / 2));
	}
}
