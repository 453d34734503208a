using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Does the host's part for the tests, as example/Program.cs does: a scene around CEngine run by the host loop.
public static class Scene
{
	// A new run: the stand-in reset (what was saved to the PlayerPrefs file stays), the engine's statics and MEInput's pointer states cleared, CEngine and a main camera with MEView built.
	public static CEngine NewRun(Action<CEngine> a_setup = null)
	{
		// Clearing the host first means a test never sees objects or time left by the test before
		// it.
		EngineHost.Reset();
		((List<MEPopup>)typeof(MEMenu).GetField("m_popupList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		MEMenu.m_delayedPage.Clear();
		MEInput.GUIUnlockInputs();
		InputTests.Fresh();
		GameObject engine = new GameObject("CEngine");
		// Kept inactive so a_setup can fill CEngine's fields before it wakes; it starts when
		// activated below.
		engine.active = false;
		CEngine cengine = engine.AddComponent<CEngine>();
		if (a_setup != null)
			a_setup(cengine);
		engine.active = true;
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<MEView>();
		return cengine;
	}

	// A new run with nothing saved before it.
	public static CEngine Start(Action<CEngine> a_setup = null)
	{
		EngineHost.Reset();
		// Saving the cleaned data writes an empty save, because NewRun keeps whatever the
		// PlayerPrefs file already holds.
		MEData.CleanSave();
		MEData.Save();
		return NewRun(a_setup);
	}

	public static MEMenu Menu()
	{
		MEMenu menu = new GameObject(MEMenu.OBJECT_NAME, typeof(MEMenu)).GetComponent<MEMenu>();
		menu.m_skin = GUI.skin;
		return menu;
	}

	public static MEPage Page(Component a_parent, string a_name, params MEGUIElement[] a_elements)
	{
		GameObject page = new GameObject(a_name);
		page.transform.parent = a_parent.transform;
		MEPage mepage = page.AddComponent<MEPage>();
		mepage.m_elementsList.AddRange(a_elements);
		return mepage;
	}

	public static MEGUIElement Element(string a_name, ELEMENT_TYPE_t a_type, Rect a_rect)
	{
		MEGUIElement element = new MEGUIElement(a_name, a_rect);
		element.type = a_type;
		return element;
	}

	// Enough frames for a page change's input lock (0.2 s) to pass.
	public static void Frames(int a_count = 20)
	{
		EngineHost.Frames(a_count);
	}

	public static GUIRecord Drawn(string a_kind, string a_text)
	{
		return GUIHost.Drawn.Find(control => control.kind == a_kind && control.text == a_text);
	}

	// Clicks the drawn control of this kind and text at its centre, then runs frames.
	public static void Click(string a_text, string a_kind = "Button")
	{
		GUIRecord control = Drawn(a_kind, a_text);
		// Fails with the kind and text rather than with a null reference.
		Assert.True(control != null, a_kind + " \"" + a_text + "\" is not drawn");
		// A rect of (10, 20, 100, 30) is clicked at (60, 35).
		GUIHost.Click(new Vector2(control.rect.x + control.rect.width / 2, control.rect.y + control.rect.height / 2));
		Frames();
	}
}
