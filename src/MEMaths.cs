/*
 * Small geometry helpers, plus an integer 2D vector for grid-style positions.
 */
using System;
using UnityEngine;

public static class MEMaths
{
	/// <summary>
	/// Rect is a struct, so the caller receives a moved copy and its own rect is unchanged.
	/// </summary>
	public static Rect RectMove(Rect a_rect, Vector2 a_move)
	{
		a_rect.x+=a_move.x;
		a_rect.y+=a_move.y;
		return a_rect;
	}
	
	public static Vector2 RectPosition(Rect a_rect)
	{
		return new Vector2(a_rect.x, a_rect.y);
	}
}

[Serializable]
public struct MEVec2
{
	public int x;
	public int y;
	
	public MEVec2(int a_x, int a_y)
	{
		x=a_x;
		y=a_y;
	}
	
	public int Magnitude
	{
		get
		{
			// The length is truncated to an int: (3,4) gives 5, and (1,1) gives 1 instead of about
			// 1.41.
			return (int)Mathf.Sqrt(x*x + y*y);
		}
	}
	
	public Vector2 ToVector2()
	{
		return new Vector2(x, y);
	}
	
	public MEVec2 Up { get { return new MEVec2(x,y+1); }}
	public MEVec2 Down { get { return new MEVec2(x,y-1); }}
	public MEVec2 Left { get { return new MEVec2(x-1,y); }}
	public MEVec2 Right { get { return new MEVec2(x+1,y); }}

	public override string ToString()
	{
		// Uses a dot as the separator, so (2,-3) prints as "2.-3".
		return x+"."+y;
	}
}
