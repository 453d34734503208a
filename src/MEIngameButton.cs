/*
 * A non-draggable sprite that runs each listed action in order after the base mouse-down handling.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class MEIngameButton : MESprite
{
	public List<MEAction> m_actions = new List<MEAction>();

	void Start()
	{
		m_draggable = false;
	}

	public override void MEMouseDown()
	{
		base.MEMouseDown();
		foreach (MEAction action in m_actions)
			action.ExecuteMethod();
	}
}
