/*
 * Treats a texture as a grid of frames. ReadControlFile supplies per-frame sizes and hooks, and
 * ComputeFramesCoords places each frame on the grid in pixels with a bottom-left origin. Named
 * inclusive frame ranges drive GetNextFrame and FindAnimationFromFrameID. m_frameCount follows the
 * highest range end.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;

public enum MESpriteType { DEFAULT };

//////////////
/// FRAME COORD
public struct FrameCoord {
	public Rect frame;
	public Vector2 hook;
	
	public FrameCoord(Rect a_frame, Vector2 a_hook) {
		frame = a_frame;
		hook = a_hook;
	}
	
	public float x {
		get {return frame.x;}
		set {frame.x = value;}
	}

	public float y {
		get {return frame.y;}
		set {frame.y = value;}
	}

	public float w {
		get {return frame.width;}
		set {frame.width = value;}
	}
	
	public float h {
		get {return frame.height;}
		set {frame.height = value;}
	}
	
	public float hookX {
		get {return hook.x;}
		set {hook.x = value;}
	}
	
	public float hookY {
		get {return hook.y;}
		set {hook.y = value;}
	}

}

/// <summary>
/// ME sprite sheet.
/// </summary>
[Serializable]
public class MESpriteSheet
{
	public MEVec2 m_textureSize;
	public MEVec2 m_frameSize;
	public Vector2 m_realFrameSize;
	public int m_frameCount;
	public int m_frameRate;
	public FrameCoord[] m_framesCoords;
	
	private int m_frameByRow = 1;
	
	protected Dictionary<string, MEVec2> m_animations = new Dictionary<string, MEVec2>();

	/// <summary>
	/// A frame size larger than the texture is clamped and logged. Example: a 512-wide texture with
	/// 100-wide frames gives 5 frames per row by integer division; a frame width of 0 throws
	/// DivideByZeroException.
	/// </summary>
	public MESpriteSheet(Texture a_texture, MEVec2 a_frameSize, int a_frameRate = 24)
	{
		m_textureSize = new MEVec2(a_texture.width, a_texture.height);
		m_frameSize = a_frameSize;
		m_frameRate = a_frameRate;
				
		if(m_frameSize.x > m_textureSize.x)
		{
			m_frameSize.x = m_textureSize.x;
			MEConsole.Log("[MESpriteSheet] Invalid framesize : "+m_frameSize+" according to texture size ("+m_textureSize+")", false);
		}
		
		if(m_frameSize.y > m_textureSize.y)
		{
			m_frameSize.y = m_textureSize.y;
			MEConsole.Log("[MESpriteSheet] Invalid framesize : "+m_frameSize+" according to texture size ("+m_textureSize+")", false);
		}
		
		m_frameByRow = m_textureSize.x/m_frameSize.x;
		
		m_realFrameSize = new Vector2((float)m_frameSize.x/(float)m_textureSize.x, (float)m_frameSize.y/(float)m_textureSize.y);
	}
	
	public Vector2 frameSize
	{
		get{ return m_frameSize.ToVector2(); }
	}
	
	public Vector2 framesXY
	{
		// Columns, and rows rounded up: 12 frames at 5 per row give 3 rows.
		get{ return new Vector2(m_textureSize.x/m_frameSize.x, (m_frameCount + m_frameByRow - 1) / m_frameByRow); }
	}
	
	public Dictionary<string, MEVec2> Animations
	{
		get{ return m_animations; }
	}

	/// <summary>
	/// Frames fill rows left to right from the top. Example: 256-high texture, 64x64 frames, 4 per
	/// row: frame 5 is column 1, row 1, so x 64 and y 256-64-64 = 128. The row step uses the sheet
	/// frame height, while y also subtracts each frame's own height.
	/// </summary>
	public void ComputeFramesCoords()
	{
		for(int i = 0; i < m_framesCoords.Length; i++)
		{
			FrameCoord curFrameCoord = m_framesCoords[i];
			
			curFrameCoord.x = i % m_frameByRow;
			curFrameCoord.y = i / m_frameByRow;
			
			curFrameCoord.x = curFrameCoord.x * m_frameSize.x;
			curFrameCoord.y = m_textureSize.y - (curFrameCoord.y * frameSize.y) - curFrameCoord.h;
			

			m_framesCoords[i] = curFrameCoord;
		}
	}
	
	/// <summary>
	/// Adds the animation.
	/// </summary>
	public void AddAnimation(string a_name, int a_frameStart, int a_frameEnd)
	{
		// A repeated name replaces the earlier range. Ranges are inclusive, so m_frameCount grows
		// to end + 1 and never shrinks here.
		if(m_animations.ContainsKey(a_name)) { 
			Debug.Log("Replace animation "+a_name); 
			m_animations.Remove(a_name);}
		
		m_animations.Add(a_name, new MEVec2(a_frameStart, a_frameEnd));
		
		if(a_frameEnd+1 > m_frameCount)
		{
			m_frameCount = a_frameEnd+1;
		}
	}
	
	/// <summary>
	/// With no animations the count becomes 0.
	/// </summary>
	public int RecomputeFrameCount()
	{
		int maxFrame = -1;
		foreach(KeyValuePair<string, MEVec2> animation in m_animations)
		{
			if(animation.Value.y > maxFrame)
			{
				maxFrame = animation.Value.y;
			}
		}
		
		m_frameCount = maxFrame + 1;
		return m_frameCount;
	}

	/// <summary>
	/// Throws for an index outside m_framesCoords.
	/// </summary>
	public FrameCoord GetFrameCoord(int a_frameId)
	{
		return m_framesCoords[a_frameId];
	}
	
	/// <summary>
	/// Unknown names give 0; the random pick adds 1 because Random.Range excludes its integer
	/// maximum.
	/// </summary>
	public int GetAnimationStart(string a_animation, bool a_random = false)
	{
		if(!m_animations.ContainsKey(a_animation)) 
		{
			return 0;
		}
		
		if(!a_random)
			return m_animations[a_animation].x;
		
		return UnityEngine.Random.Range(m_animations[a_animation].x, m_animations[a_animation].y + 1);
	}

	public int GetNextFrame(string a_animation, int a_frameID)
	{
		// Pre-increments, then wraps to the start past the end; an unknown name throws
		// KeyNotFoundException.
		if(++a_frameID > m_animations[a_animation].y)
		{
			a_frameID = m_animations[a_animation].x;
		}
		
		return a_frameID;
	}
	
	public FrameCoord GetNextFrameCoord(string a_animation, int a_frameID)
	{
		return GetFrameCoord(GetNextFrame(a_animation, a_frameID));
	}

	/// <summary>
	/// First range in dictionary order holding the frame, or an empty string.
	/// </summary>
	public string FindAnimationFromFrameID(int a_frameID)
	{
		foreach(KeyValuePair<string, MEVec2> entry in m_animations)
		{
			if(a_frameID >= entry.Value.x && a_frameID <= entry.Value.y)
			{
				return entry.Key;
			}
		}
		
		return string.Empty;
	}
}

[Serializable]
public class MESpriteTypePrefab
{
	public MESpriteType type;
	public GameObject prefab;
}
