/*
 * Drives MEMenu pages through the GUI test host. Each test builds a fresh engine run with one page
 * of MEGUIElement rects and binds actions and modifiers to a Probe component. It then steps frames
 * and checks what was drawn or clicked, and the element or probe state that follows. Build must
 * run before With or Probe.Call, because it creates the menu and the probe that the static fields
 * hold. Reinit clears MEMenu's static safe-frame flag, so each new menu sizes its frame for the
 * current screen.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A game component the elements' actions and modifiers are bound to.
public class Probe : MonoBehaviour
{
	/// <summary>
	/// Counts Hit calls; tests read it to tell whether an element's actions ran, and how many
	/// times.
	/// </summary>
	public int hits;
	/// <summary>
	/// Modifiers reach these properties by reflection, using the name passed to Bind. The defaults
	/// are what the first draw is expected to show: Name gives "42", Choice 1 selects "B", and
	/// Progress 0.5 fills half a bar.
	/// </summary>
	public bool On { get; set; } = true;
	public bool Off { get; set; }
	public bool Open { get; set; }
	public bool Pressed { get; set; }
	public string Name { get; set; } = "42";
	public Texture Picture { get; set; }
	public GUIStyle Look { get; set; } = new GUIStyle();
	public List<string> Entries { get; set; } = new List<string> { "A", "B" };
	public int Choice { get; set; } = 1;
	public float Progress { get; set; } = 0.5f;

	public void Hit()
	{
		hits++;
	}

	/// <summary>
	/// Used as an ONGUI modifier method: draws an "Inside" label in the rect it is given and
	/// returns that rect unchanged.
	/// </summary>
	public Rect Content(Rect a_rect)
	{
		GUI.Label(a_rect, "Inside");
		return a_rect;
	}

	/// <summary>
	/// Finds a public method by name through reflection and wraps it in an action on the component;
	/// a name with no public method leaves method null.
	/// </summary>
	public static MEAction Call(Component a_component, string a_method)
	{
		return new MEAction(a_component) { method = a_component.GetType().GetMethod(a_method) };
	}

	/// <summary>
	/// Finds a public property by name through reflection and binds it to the component with the
	/// given modifier type; a missing name leaves property null.
	/// </summary>
	public static MEModifier Bind(Component a_component, string a_property, MODIFIER_TYPE_t a_type)
	{
		return new MEModifier(a_component) { mtype = a_type, property = a_component.GetType().GetProperty(a_property) };
	}
}

public class GUIElementTests
{
	/// <summary>
	/// Build sets both fields and the helpers below share them, so each test's bindings point at
	/// the menu and probe of its own run.
	/// </summary>
	static MEMenu menu;
	static Probe probe;
	/// <summary>
	/// The texture names are what Scene.Drawn matches DrawTexture records against.
	/// </summary>
	static Texture2D pic = new Texture2D(8, 8) { name = "pic" };

	// MEMenu sizes its safe frame once (static): let the next menu size it for its own screen.
	internal static void Reinit()
	{
		// Sets the private static m_initialized back to false. Without this, a menu built after a
		// screen change would keep the frame sized for the earlier screen.
		typeof(MEMenu).GetField("m_initialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
	}

	// A fresh run with one page holding these elements.
	static MEPage Build(System.Action<CEngine> a_setup, params MEGUIElement[] a_elements)
	{
		// The order matters: start the run, clear the frame flag, and only then create the menu,
		// so the menu sizes its frame for this run's screen.
		Scene.Start(a_setup);
		Reinit();
		menu = Scene.Menu();
		probe = menu.gameObject.AddComponent<Probe>();
		return Scene.Page(menu, "Page", a_elements);
	}

	/// <summary>
	/// The text defaults to the name, so labels and buttons can be found by it; pass "" for a field
	/// that starts empty.
	/// </summary>
	static MEGUIElement El(string a_name, ELEMENT_TYPE_t a_type, float a_x, float a_y, float a_w = 200, float a_h = 40, string a_text = null)
	{
		MEGUIElement element = Scene.Element(a_name, a_type, new Rect(a_x, a_y, a_w, a_h));
		element.text = a_text ?? a_name;
		return element;
	}

	static void Type(MEGUIElement a_element, string a_text)
	{
		// Aims at the centre of the element's rect; for example (300, 100, 200, 40) gives (400,
		// 120).
		GUIHost.Type(new Vector2(a_element.rect.x + a_element.rect.width / 2, a_element.rect.y + a_element.rect.height / 2), a_text);
	}

	static MEGUIElement With(MEGUIElement a_element, string a_property, MODIFIER_TYPE_t a_type)
	{
		// Uses the static probe, so With is only valid after Build.
		a_element.modifiers.Add(Probe.Bind(probe, a_property, a_type));
		return a_element;
	}

	[Fact]
	public void ElementsOfEveryTypeDrawAndTextFieldsTakeTyping()
	{
		MEGUIElement image = El("Image", ELEMENT_TYPE_t.IMAGE, 0, 100), bar = El("Bar", ELEMENT_TYPE_t.PROGRESS_BAR, 0, 200);
		image.texture = bar.texture = pic;
		bar.styleName = "box";
		MEGUIElement field = El("field", ELEMENT_TYPE_t.TEXTFIELD, 300, 100), pwd = El("pwd", ELEMENT_TYPE_t.PASSWORDFIELD, 300, 200, a_text: ""), area = El("area", ELEMENT_TYPE_t.TEXTAREA, 300, 300, 200, 100);
		MEGUIElement list = El("list", ELEMENT_TYPE_t.SCROLLING_SELECTBOX, 600, 100, 200, 200), slides = El("slides", ELEMENT_TYPE_t.DIAPOSITIVE, 0, 500, 300, 200);
		list.selecteBoxList = new[] { "One", "Two" };
		slides.diapositives.AddRange(new[] { pic, new Texture2D(4, 4) { name = "pic2" } });
		MEGUIElement pages = El("pages", ELEMENT_TYPE_t.PAGELIST, 600, 400, 200, 200), view = El("view", ELEMENT_TYPE_t.AUTO_SCROLLVIEW, 700, 650, 200, 100);
		pages.style = new GUIStyle(GUI.skin.button);
		// The page holds elements 0 to 11 in this order; index 11 is the Colour select box, which
		// gets its entry after Build.
		MEPage page = Build(null, El("Title", ELEMENT_TYPE_t.TEXT, 0, 0), image, bar, field, pwd, area, list, slides, pages, view, El("Box", ELEMENT_TYPE_t.CHECKBOX, 0, 300), El("Colour", ELEMENT_TYPE_t.SELECTBOX, 0, 400));
		page.m_elementsList[11].selecteBoxList = new[] { "Red" };
		// A page list shows the child pages of its target; "Level 1" is added afterwards and is
		// expected to be drawn as a button.
		pages.targetComponent = page;
		Scene.Page(page, "Level 1");
		// The ONGUI modifier calls Probe.Content inside the auto scroll view, which should draw
		// the "Inside" label.
		view.modifiers.Add(new MEModifier(probe) { mtype = MODIFIER_TYPE_t.ONGUI, method = typeof(Probe).GetMethod("Content") });
		Scene.Frames();
		Assert.NotNull(Scene.Drawn("Label", "Title"));
		Assert.Equal(100f, Scene.Drawn("DrawTexture", "pic").rect.y);
		Assert.NotNull(Scene.Drawn("Label", "Bar"));
		Assert.NotNull(Scene.Drawn("Toggle", "Two"));
		// The second slide is expected at x 300, one element width to the right of the first slide
		// at x 0.
		Assert.Equal(300f, Scene.Drawn("DrawTexture", "pic2").rect.x);
		Assert.NotNull(Scene.Drawn("Button", "Level 1"));
		Assert.NotNull(Scene.Drawn("Label", "Inside"));
		Assert.NotNull(Scene.Drawn("Toggle", "Box"));
		Assert.NotNull(Scene.Drawn("Button", "Red"));
		Type(field, "Bob");
		Type(pwd, "secret");
		Type(area, "Hello\nworld");
		Scene.Frames(1);
		Assert.Equal("Bob", field.text);
		Assert.NotNull(Scene.Drawn("TextField", "Bob"));
		Assert.Equal("secret", pwd.text);
		// The password field draws one asterisk per character: "secret" has six.
		Assert.NotNull(Scene.Drawn("PasswordField", "******"));
		Assert.Equal("Hello\nworld", area.text);
		MEGUIElement edited = El("Edited", ELEMENT_TYPE_t.IMAGE, 0, 0);
		edited.style = new GUIStyle { fontSize = 10 };
		// Drawing twice with the same arguments must leave the assigned style's font size at 10,
		// so no scaled size is kept on the style between draws.
		edited.DisplayElement(edited.rect, true, 2f);
		edited.DisplayElement(edited.rect, true, 2f);
		Assert.Equal(10, edited.style.fontSize);
	}

	[Fact]
	public void CheckboxClickFlipsItAndTheOthersOfItsToggleGroup()
	{
		MEGUIElement music = El("Music", ELEMENT_TYPE_t.CHECKBOX, 0, 0), mute = El("Mute", ELEMENT_TYPE_t.CHECKBOX, 0, 100), hints = El("Hints", ELEMENT_TYPE_t.CHECKBOX, 0, 200);
		// Music and Mute share group 1. Hints sets no group and starts selected.
		music.toggleGroup = mute.toggleGroup = 1;
		mute.selected = hints.selected = true;
		Build(null, music, mute, hints);
		Scene.Frames();
		// Selecting Music clears Mute, and unselecting Music selects Mute again; Hints is outside
		// the group and never changes.
		Scene.Click("Music", "Toggle");
		Assert.True(music.selected);
		Assert.False(mute.selected);
		Scene.Click("Music", "Toggle");
		Assert.False(music.selected);
		Assert.True(mute.selected);
		Assert.True(hints.selected);
	}

	[Fact]
	public void SelectBoxOpensItsListOnClickAndAClickedEntryIsSelected()
	{
		MEGUIElement box = El("Colour", ELEMENT_TYPE_t.SELECTBOX, 100, 100);
		box.selecteBoxList = new[] { "Red", "Green", "Blue" };
		Build(null, box);
		box.actions.Add(Probe.Call(probe, "Hit"));
		Scene.Frames();
		// The list stays closed until the box is clicked.
		Assert.Null(Scene.Drawn("Button", "Green"));
		Scene.Click("Red");
		// The open list stacks entries below the box in steps of the box height, 40: Red at 140,
		// Green at 180, Blue at 220.
		Assert.Equal(220f, Scene.Drawn("Button", "Blue").rect.y);
		Scene.Click("Blue");
		// Clicking Blue sets index 2 and closes the list; the box then shows Blue at its own y of
		// 100.
		Assert.Equal(2, box.selectedBoxIndex);
		Assert.Equal(100f, Scene.Drawn("Button", "Blue").rect.y);
		Assert.Null(Scene.Drawn("Button", "Green"));
		Assert.True(probe.hits > 0);
	}

	[Fact]
	public void ScrollingSelectBoxSelectsTheClickedEntryOnce()
	{
		MEGUIElement list = El("list", ELEMENT_TYPE_t.SCROLLING_SELECTBOX, 600, 100, 200, 200);
		list.selecteBoxList = new[] { "One", "Two", "Three" };
		Build(null, list);
		list.actions.Add(Probe.Call(probe, "Hit"));
		Scene.Frames();
		// Entries are drawn as toggles; one click must select index 1 and run the action exactly
		// once.
		Scene.Click("Two", "Toggle");
		Assert.Equal(1, list.selectedBoxIndex);
		Assert.Equal(1, probe.hits);
	}

	[Fact]
	public void PageListButtonGoesToThatChildPage()
	{
		MEGUIElement pages = El("pages", ELEMENT_TYPE_t.PAGELIST, 600, 400, 200, 200);
		pages.style = new GUIStyle(GUI.skin.button);
		MEPage page = Build(null, pages);
		// Set after Build, because Build is what returns the page whose children the list shows.
		pages.targetComponent = page;
		Scene.Page(page, "Level 1");
		MEPage level2 = Scene.Page(page, "Level 2");
		Scene.Frames();
		Scene.Click("Level 2");
		Assert.Same(level2, MEMenu.pageActive);
	}

	[Fact]
	public void StateModifiersHideLockAndToggleElements()
	{
		MEGUIElement shown = El("Shown", ELEMENT_TYPE_t.TEXT, 0, 0), hidden = El("Hidden", ELEMENT_TYPE_t.TEXT, 0, 100);
		MEGUIElement locked = El("Locked", ELEMENT_TYPE_t.BUTTON, 0, 200), sound = El("Sound", ELEMENT_TYPE_t.BUTTON, 0, 300);
		Build(null, shown, hidden, locked, sound);
		// ENABLE shows the element while On is true, and DISABLE shows it while Off is false.
		// LOCKED locks it while Open is false, drawing a LockedMask box over it and ignoring
		// clicks. ACTIVE draws the button as a toggle.
		With(shown, "On", MODIFIER_TYPE_t.ENABLE);
		With(hidden, "Off", MODIFIER_TYPE_t.DISABLE);
		With(locked, "Open", MODIFIER_TYPE_t.LOCKED).actions.Add(Probe.Call(probe, "Hit"));
		With(sound, "Pressed", MODIFIER_TYPE_t.ACTIVE).actions.Add(Probe.Call(probe, "Hit"));
		Scene.Frames();
		Assert.NotNull(Scene.Drawn("Label", "Shown"));
		Assert.NotNull(Scene.Drawn("Label", "Hidden"));
		Assert.Equal(200f, Scene.Drawn("Box", "LockedMask").rect.y);
		Scene.Click("Locked");
		Assert.Equal(0, probe.hits);
		Assert.Null(Scene.Drawn("Button", "Sound"));
		Scene.Click("Sound", "Toggle");
		Assert.Equal(1, probe.hits);
		// Flipping every bound property hides both labels, removes the mask and lets the locked
		// button run its action.
		probe.On = false;
		probe.Off = probe.Open = true;
		Scene.Frames(1);
		Assert.Null(Scene.Drawn("Label", "Shown"));
		Assert.Null(Scene.Drawn("Label", "Hidden"));
		Assert.Null(Scene.Drawn("Box", "LockedMask"));
		Scene.Click("Locked");
		Assert.Equal(2, probe.hits);
	}

	[Fact]
	public void ValueModifiersFeedTextTextureStyleListsAndProgress()
	{
		MEGUIElement score = El("Score: ", ELEMENT_TYPE_t.TEXT, 0, 0), field = El("field", ELEMENT_TYPE_t.TEXTFIELD, 0, 100, a_text: ""), image = El("Image", ELEMENT_TYPE_t.IMAGE, 0, 200);
		MEGUIElement colour = El("Colour", ELEMENT_TYPE_t.SELECTBOX, 300, 0), bar = El("Bar", ELEMENT_TYPE_t.PROGRESS_BAR, 300, 300), greet = El("Hi ", ELEMENT_TYPE_t.TEXTFIELD, 0, 400);
		bar.texture = pic;
		bar.styleName = colour.styleName = "box";
		Build(null, score, field, image, colour, bar, greet);
		probe.Picture = pic;
		// STYLE replaces the element's style with the same probe.Look instance. TEXT appends Name
		// to the element's own text: "Score: " plus "42".
		With(With(score, "Look", MODIFIER_TYPE_t.STYLE), "Name", MODIFIER_TYPE_t.TEXT);
		With(field, "Name", MODIFIER_TYPE_t.TEXT);
		With(image, "Picture", MODIFIER_TYPE_t.TEXTURE);
		// LIST_VALUES supplies the entries A and B. LIST_SELECTION_VALUES selects index Choice, so
		// 1 shows "B".
		With(With(colour, "Entries", MODIFIER_TYPE_t.LIST_VALUES), "Choice", MODIFIER_TYPE_t.LIST_SELECTION_VALUES);
		With(bar, "Progress", MODIFIER_TYPE_t.NUMERIC_VALUE);
		// modifiers[0] is the TEXT modifier just added; greet is expected to read "Hi 42" after
		// the frames.
		With(greet, "Name", MODIFIER_TYPE_t.TEXT).modifiers[0].m_doNotRepeat = true;
		Scene.Frames();
		Assert.NotNull(Scene.Drawn("Label", "Score: 42"));
		Assert.Equal("Hi 42", greet.text);
		Assert.Same(probe.Look, score.style);
		Assert.Equal(200f, Scene.Drawn("DrawTexture", "pic").rect.y);
		Assert.NotNull(Scene.Drawn("Button", "B"));
		// At a progress of 0.5, the bar's texture is expected to be 101 wide.
		Assert.Equal(101f, GUIHost.Drawn.FindLast(r => r.kind == "DrawTexture").rect.width);
		Type(field, "Bob");
		probe.Choice = 0;
		probe.Progress = 2f;
		Scene.Frames(1);
		// Text typed into the field is written back to Name, which then feeds the score label.
		Assert.Equal("Bob", probe.Name);
		Assert.NotNull(Scene.Drawn("Label", "Score: Bob"));
		Assert.NotNull(Scene.Drawn("Button", "A"));
		// At a progress of 2, the bar is 202 wide: twice its width at 0.5, not four times.
		Assert.Equal(202f, GUIHost.Drawn.FindLast(r => r.kind == "DrawTexture").rect.width);
	}

	[Fact]
	public void FormSubmitBlocksOnMissingFieldOrUnequalPasswordsThenFillsFormDataAndProfile()
	{
		MEGUIElement last = El("LASTNAME", ELEMENT_TYPE_t.TEXTFIELD, 100, 100, a_text: ""), pwd = El("PASSWORD", ELEMENT_TYPE_t.PASSWORDFIELD, 100, 200, a_text: ""), again = El("again", ELEMENT_TYPE_t.PASSWORDFIELD, 100, 300, a_text: "");
		MEGUIElement submit = El("Submit", ELEMENT_TYPE_t.BUTTON, 100, 500);
		// LASTNAME must be filled, and both password fields must be equal.
		last.requiredFieldForm = pwd.equalityForForm = again.equalityForForm = true;
		MEPage form = Build(null, last, pwd, again, El("news", ELEMENT_TYPE_t.CHECKBOX, 100, 400), submit);
		form.isForm = true;
		submit.btype = BUTTON_TYPE_t.GOTO_PAGE;
		submit.targetComponent = Scene.Page(form, "Done");
		// The submit action calls UpdateProfile on MEProfile.Instance.
		submit.actions.Add(Probe.Call(MEProfile.Instance, "UpdateProfile"));
		Scene.Frames();
		Scene.Click("Submit");
		// An empty required field shows this message and keeps the form page active; OK dismisses
		// the message.
		Assert.NotNull(Scene.Drawn("Label", "Un champ obligatoire est vide."));
		Assert.Same(form, MEMenu.pageActive);
		Scene.Click("OK");
		Type(last, "Doe");
		Type(pwd, "pw");
		Type(again, "px");
		Scene.Frames(1);
		Scene.Click("Submit");
		// Unequal passwords show a mismatch message, clear the second field and leave formData
		// empty.
		Assert.NotNull(Scene.Drawn("Label", "Les mots de passe ne correspondent pas."));
		Assert.Equal("", again.text);
		Assert.Empty(MEMenu.formData);
		Scene.Click("OK");
		// Retyping only the second field still gives the mismatch; both fields are retyped before
		// the submit passes.
		Type(again, "pw");
		Scene.Frames(1);
		Scene.Click("Submit");
		Assert.NotNull(Scene.Drawn("Label", "Les mots de passe ne correspondent pas."));
		Scene.Click("OK");
		Type(pwd, "pw");
		Type(again, "pw");
		Scene.Frames(1);
		Scene.Click("Submit");
		// On success the page goes to the target. formData is keyed by element name and holds the
		// field text, with the checkbox stored as "False". The profile gets the last name and
		// password, and the password is not written to PlayerPrefs.
		Assert.Same(submit.targetComponent, MEMenu.pageActive);
		Assert.Equal("Doe", MEMenu.formData["LASTNAME"]);
		Assert.Equal("pw", MEMenu.formData["again"]);
		Assert.Equal("False", MEMenu.formData["news"]);
		Assert.Equal("Doe", MEProfile.GetValue(MEProfile.PROFILE_DATA_t.LASTNAME));
		Assert.Equal("pw", MEProfile.password);
		Assert.False(PlayerPrefs.HasKey("PROFILE_PASSWORD"));
	}

	[Fact]
	public void ElementRectsFitTheSafeFrameOfAWiderOrTallerScreenByTheirAlignment()
	{
		// Runs once with a 2048-wide screen and once with a 1536-tall one. The extra 1024 pixels
		// of width, or 768 of height, shift each element by half, by nothing, or by all of it.
		foreach (bool wide in new[] { true, false })
		{
			MEGUIElement[] elements = new MEGUIElement[5];
			for (int i = 0; i < 5; i++)
			{
				elements[i] = El(((MEGUIAlign)i).ToString(), ELEMENT_TYPE_t.TEXT, 100, 100, 100, 50);
				elements[i].align = (MEGUIAlign)i;
			}
			Build(engine => { if (wide) Screen.width = 2048; else Screen.height = 1536; }, elements);
			Scene.Frames(2);
			// Wide screen: 100 plus 512 gives 612, 100 plus 0 gives 100, and 100 plus 1024 gives
			// 1124. Tall screen: 100 plus 384 gives 484, and 100 plus 768 gives 868. The first
			// alignment centres on both axes, the next two take no shift or the full shift
			// horizontally, and the last two do the same vertically; the other axis stays at 100.
			float[] expected = wide ? new float[] { 612, 100, 1124, 612, 612 } : new float[] { 484, 484, 484, 100, 868 };
			for (int i = 0; i < 5; i++)
			{
				Rect rect = Scene.Drawn("Label", ((MEGUIAlign)i).ToString()).rect;
				Assert.Equal(expected[i], wide ? rect.x : rect.y);
				Assert.Equal(100f, wide ? rect.y : rect.x);
			}
		}
		// Clears the flag again so this test's last screen doesn't size the next menu's frame.
		Reinit();
	}
}
