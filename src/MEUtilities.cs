using UnityEngine;

/**
 * Screen helpers: resolution, safe frame and conversion of rects laid out on the menu's reference resolution
 */
public static class MEUtilities
{
	public static Vector2 GetResolution()
	{
		return new Vector2(Screen.width, Screen.height);
	}

	public static Vector2 GetScreenCenter()
	{
		return GetResolution() / 2f;
	}

	/** The largest rect of the reference aspect ratio, centred on the screen */
	public static Rect GetSafeFrame(Vector2 a_referenceResolution)
	{
		Vector2 res = GetResolution();
		float scale = Mathf.Min(res.x / a_referenceResolution.x, res.y / a_referenceResolution.y);
		float width = a_referenceResolution.x * scale;
		float height = a_referenceResolution.y * scale;
		return new Rect((res.x - width) / 2f, (res.y - height) / 2f, width, height);
	}

	/** Diagonal of a screen in inches */
	public static float GetScreenDiagonal(Vector2 a_size, float a_dpi)
	{
		return Mathf.Sqrt(a_size.x * a_size.x + a_size.y * a_size.y) / a_dpi;
	}

	/** A rect laid out on the reference resolution, in screen pixels: scaled into the safe frame, kept to the side named by the alignment */
	public static Rect ConvertRect(Rect a_rect, Vector2 a_resolution, Rect a_safeFrame, MEGUIAlign a_align)
	{
		Vector2 reference = MEMenu.m_referenceResolution;
		float scale = a_safeFrame.width / reference.x;
		Rect result = new Rect(a_safeFrame.x + a_rect.x * scale, a_safeFrame.y + a_rect.y * scale, a_rect.width * scale, a_rect.height * scale);
		switch (a_align)
		{
			case MEGUIAlign.LEFT:
				result.x = a_rect.x * scale;
				break;
			case MEGUIAlign.RIGHT:
				result.x = a_resolution.x - (reference.x - a_rect.x) * scale;
				break;
			case MEGUIAlign.TOP:
				result.y = a_rect.y * scale;
				break;
			case MEGUIAlign.BOTTOM:
				result.y = a_resolution.y - (reference.y - a_rect.y) * scale;
				break;
		}
		return result;
	}
}
