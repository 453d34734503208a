/*
 * Draws a drop-down with immediate-mode GUI calls, so List must run on every GUI pass with the
 * same instance, which keeps the open flag and the selected index between passes. Each pass draws
 * the main button and, while the list is open, one button per entry stacked below it. Clicking an
 * entry stores its index, closes the list and runs every action given to SetActions.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * Drop-down list: a button showing the selected entry; a click opens the entries under it, a click on one selects it
 */
public class MEComboBox
{
	private bool m_isClickedComboButton = false;
	private int m_selectedItemIndex = 0;
	private List<MEAction> m_actions = new List<MEAction>();

	public bool isClickedComboButton { get { return m_isClickedComboButton; } }

	public int List(Rect a_rect, GUIContent a_buttonContent, GUIContent[] a_listContent, GUIStyle a_listStyle)
	{
		if (GUI.Button(a_rect, a_buttonContent.text, MEMenu.GUISkin.button))
			m_isClickedComboButton = !m_isClickedComboButton;

		if (m_isClickedComboButton)
		{
			for (int i = 0; i < a_listContent.Length; ++i)
			{
				// Entry i sits i+1 rows under the main button: for a rect at y 100 with height 30,
				// entry 0 is at y 130 and entry 1 at y 160.
				Rect itemRect = new Rect(a_rect.x, a_rect.y + a_rect.height * (i + 1), a_rect.width, a_rect.height);
				if (GUI.Button(itemRect, a_listContent[i].text, a_listStyle))
				{
					m_selectedItemIndex = i;
					m_isClickedComboButton = false;
					// The index is stored before the actions run, so an action can already read
					// the new selection.
					foreach (MEAction action in m_actions)
						action.ExecuteMethod();
				}
			}
		}
		return m_selectedItemIndex;
	}

	public void SetActions(List<MEAction> a_actions)
	{
		m_actions = a_actions;
	}

	public int GetSelectedItemIndex()
	{
		return m_selectedItemIndex;
	}

	/// <summary>
	/// The index is stored as given, and List returns it until an entry is clicked.
	/// </summary>
	public void SetSelectedItemIndex(int a_index)
	{
		m_selectedItemIndex = a_index;
	}
}
