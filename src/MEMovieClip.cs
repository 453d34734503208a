/*
 * Plays frame animations from a sprite sheet on the quad that MESprite builds. OnEnable parses the
 * control text into an MESpriteSheet: frame rate, frame size, per-frame sizes and hooks, and named
 * frame ranges. When an animation tree is given, it also builds named nodes with loop flags and
 * undirected links between them. Update steps m_curFrame through the current range at the sheet's
 * frame rate and passes each frame to SetFrameCoord. Play and PlaySequence fill a queue of nodes;
 * a non-looping node that reaches its last frame pulls the next one from that queue. Frame and
 * animation calls all go through m_spriteSheet, so the control file must be read first.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

/// <summary>
/// The BoxCollider is needed because MESprite.UpdateCollider fetches one whenever m_physics is set.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class MEMovieClip : MESprite
{
	/// <summary>
	/// Lines are the frame rate, then "width,height" of a frame, then a flat comma list of
	/// width,height,hookX,hookY per frame, then one "name,firstFrame,lastFrame" line per animation
	/// up to the first empty line.
	/// </summary>
	public TextAsset m_controlFile;
	/// <summary>
	/// One "name,loop,linkedName,..." line per node; loop goes through bool.Parse, and linked names
	/// that match no node are dropped.
	/// </summary>
	public TextAsset m_animationTree;
	/// <summary>
	/// Cleared by OnEnable when the texture or control file is missing, and set by SetFrame to its
	/// a_play argument.
	/// </summary>
	public bool m_play = true;
	
	////// PROTECTED ATTRIBUTS AND PROPERTIES
	protected MESpriteSheet m_spriteSheet;
	/// <summary>
	/// ReadControlFile sets this to the first animation listed.
	/// </summary>
	protected string m_curAnimation;
	/// <summary>
	/// Absolute frame index into the sheet, not an offset within the current animation.
	/// </summary>
	protected int m_curFrame;
	
	protected List<AnimationNode> m_animationNodeList = new List<AnimationNode>();
	protected List<AnimationLink> m_animationLinkList;
	/// <summary>
	/// Queue of nodes still to play, consumed from the front by _NextAnimationInSequence.
	/// </summary>
	protected List<AnimationNode> m_animationSequence = new List<AnimationNode>();
	protected AnimationNode m_currentAnimationNode;
	
	/// <summary>
	/// Seconds since the last frame step; reset to 0 on each step, so any overshoot is dropped.
	/// </summary>
	protected float m_frameTime;
	
	public int FrameCount
	{
		get{ return m_spriteSheet.m_frameCount; }
	}
	
	public MESpriteSheet SpriteSheet
	{
		get { return m_spriteSheet; }
	}
	
	/// <summary>
	/// Rebuilds the sheet and mesh from scratch, which is why UpdateTexture calls it again. The
	/// frame size is copied into m_frameCoord before base.OnEnable because that method, with
	/// m_fullTexture false, sizes the first quad and UVs from m_frameCoord; frame 0 is then applied
	/// through SetFrameCoord.
	/// </summary>
	void OnEnable()
	{
		if(isValid)
		{
			m_fullTexture = false;
			ReadControlFile();
			
			if(m_animationTree != null)
			{
				_ReadAnimationTreeFile();
			}
	
		 	m_frameCoord.frame.width = m_spriteSheet.m_frameSize.x;
		 	m_frameCoord.frame.height = m_spriteSheet.m_frameSize.y;
			
			base.OnEnable();
			
			SetFrameCoord(m_spriteSheet.GetFrameCoord(0));
		}
		else
		{
			// Without a control file the whole texture is shown as one static image.
			m_fullTexture = true;
			m_play = false;
			base.OnEnable();
		}
	}
	
	void Update()
	{
		if(!m_play) return ;
		
		m_frameTime += Time.deltaTime;
		// Example: at a frame rate of 12 the threshold is about 0.083 s, so at 60 updates per
		// second a frame advances every fifth or sixth update; a frame rate of 0 gives an infinite
		// threshold and the clip never advances.
		if(m_spriteSheet != null && m_frameTime > (1f / m_spriteSheet.m_frameRate))
		{
			m_frameTime = 0;
			// A non-looping node at the last frame of its range hands over to the next queued node
			// instead of wrapping; with an empty queue this check repeats each step and the clip
			// holds that frame.
			if(m_currentAnimationNode != null && !m_currentAnimationNode.loop && m_curFrame == m_spriteSheet.Animations[m_curAnimation].y)
			{
				_NextAnimationInSequence();
				return ;
			}
			// GetNextFrame wraps past the range end back to its start, e.g. range 10..13 goes 13
			// -> 10.
			m_curFrame = m_spriteSheet.GetNextFrame(m_curAnimation, m_curFrame);
			SetFrameCoord(m_spriteSheet.GetFrameCoord(m_curFrame));
		}
	}

	/// <summary>
	/// With no control file passed, the overload below looks one up in Resources under the
	/// texture's name.
	/// </summary>
	public virtual void UpdateTexture(Texture a_texture)
	{
		UpdateTexture(a_texture, null, null);
	}

	/// <summary>
	/// A null texture makes the call do nothing. A control file that is neither passed nor found
	/// keeps the previous m_controlFile, and a null a_animationFile keeps m_animationTree.
	/// </summary>
	public virtual void UpdateTexture(Texture a_texture, TextAsset a_controlFile = null, TextAsset a_animationFile = null)
	{
		if(a_texture != null)
		{
			m_texture = a_texture;
			
			if(m_material != null) m_material.SetTexture("_MainTex", m_texture);
			
			if(a_controlFile == null) a_controlFile=(Resources.Load(m_texture.name, typeof(TextAsset)) as TextAsset);
			
			if(a_controlFile != null) m_controlFile = a_controlFile;
			if(a_animationFile != null) m_animationTree = a_animationFile;
			
			OnEnable();
		}
	}
	
	/// <summary>
	/// A different name restarts playback at that animation's first frame; the current name keeps
	/// the running frame.
	/// </summary>
	public void SetAnimation(string a_animation)
	{
		if(m_curAnimation == a_animation)
			return ;
		 
		m_curAnimation = a_animation;
		SetFrame(0, true);
	}
	
	/// <summary>
	/// a_frameID counts from the start of m_curAnimation when one is set, and from 0 for an unknown
	/// name; e.g. with "walk" on 10..19, SetFrame(3) shows frame 13. The bound check compares
	/// a_frameID itself with m_frameCount, and m_play has already changed when it fails.
	/// </summary>
	public void SetFrame(int a_frameID, bool a_play = false)
	{
		m_play = a_play;
		if(a_frameID >= m_spriteSheet.m_frameCount)
		{
			Debug.LogWarning("You're trying to set a frame outside the spritesheet : " + a_frameID + " on "+name);
			return ;
		}
		
		if(m_curAnimation != string.Empty)
			m_curFrame = m_spriteSheet.GetAnimationStart(m_curAnimation) + a_frameID;
		else
			m_curFrame = a_frameID;
		
		SetFrameCoord(m_spriteSheet.GetFrameCoord(m_curFrame));
		
		// While playing, the animation is re-derived from the absolute frame, taking the first
		// range in dictionary order that holds it.
		if(m_play)
			m_curAnimation = m_spriteSheet.FindAnimationFromFrameID(m_curFrame);
	}
	
	/// <summary>
	/// Returns false when the name has no node or names the node already current, which makes
	/// _NextAnimationInSequence skip that entry.
	/// </summary>
	private bool _SetCurrentAnimation(string a_animationName, bool a_loop)
	{
		AnimationNode animationNode = _GetAnimationNodeByName(a_animationName);
		if(animationNode != null && animationNode != m_currentAnimationNode)
		{
			m_currentAnimationNode = animationNode;
			SetAnimation(a_animationName);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// a_anim is a ValueType so an enum value can be passed and matched by its ToString name. The
	/// queue holds the target node, preceded by any transition found by _GetAnimationSequence; null
	/// searches for an empty name.
	/// </summary>
	public void Play(ValueType a_anim = null)
	{
		List<AnimationNode> sequence;
		
		if(a_anim == null)
		{
			sequence = _GetAnimationSequence(string.Empty);
		}
		else
		{
			sequence = _GetAnimationSequence(a_anim.ToString());
		}
		
		_PlaySequence(sequence);
	}
	
	/// <summary>
	/// Names with no node are left out, and the rest replace whatever is still queued.
	/// </summary>
	public void PlaySequence(ValueType[] a_animSequence)
	{
		List<AnimationNode> sequence = new List<AnimationNode>();
		
		for(int i = 0; i < a_animSequence.Length; i++)
		{
			AnimationNode node = _GetAnimationNodeByName(a_animSequence[i].ToString());
			if(node != null)
			{
				sequence.Add(node);
			}
		}
		
		_PlaySequence(sequence);
	}
	
	public void PlaySequence(List<ValueType> a_animSequence)
	{
		PlaySequence(a_animSequence.ToArray());
	}
	
	private void _PlaySequence(List<AnimationNode> a_animSequence)
	{
		// The list object itself becomes the queue and is emptied by later calls.
		m_animationSequence = a_animSequence;
		foreach(AnimationNode node in a_animSequence)
		{
			Debug.Log("ANIM SEQ == "+node.name);
		}
		
		_NextAnimationInSequence();
	}
	
	/// <summary>
	/// Pops nodes until one becomes current; each rejected node recurses to the next, and an empty
	/// queue leaves the current animation running.
	/// </summary>
	private void _NextAnimationInSequence()
	{
		if(m_animationSequence.Count > 0)
		{
			AnimationNode curNode = m_animationSequence[0];
			m_animationSequence.RemoveAt(0);
			
			if(_SetCurrentAnimation(curNode.name, curNode.loop))
			{
				return ;
			}
			else
			{
				_NextAnimationInSequence();
			}
		}
	}
	
	/// <summary>
	/// A neighbour of the target counts as a transition when some link also ties it to the current
	/// node, and each one found is put before the target. Example: links idle-startRun and
	/// startRun-run with idle current give [startRun, run]. A direct current-target link adds
	/// nothing, and among several transitions the later-found ones come first.
	/// </summary>
	private List<AnimationNode> _GetAnimationSequence(string a_animationName)
	{	
		AnimationNode currentAnimationNode = m_currentAnimationNode;
		
		AnimationNode animationNode = _GetAnimationNodeByName(a_animationName);
		
		List<AnimationNode> animSequence = new List<AnimationNode>();
		if(animationNode != null)
			animSequence.Add(animationNode);
		
		if(currentAnimationNode != null && animationNode != null)
		{
	 		foreach(AnimationLink link in m_animationLinkList)
			{
				if(link.Contains(animationNode))
				{
					AnimationNode foundAnimationNode = link.GetLinkedNodeWith(animationNode);
					
					foreach(AnimationLink backLink in m_animationLinkList)
					{
						if(backLink.Contains(foundAnimationNode) && backLink.GetLinkedNodeWith(foundAnimationNode) == currentAnimationNode)
						{
							animSequence.Insert(0, foundAnimationNode);
							break ;
						}
					}
				}
			}
		}
		
		return animSequence;
	}
	
	/// <summary>
	/// Linear search returning the first node with that exact name, or null.
	/// </summary>
	private AnimationNode _GetAnimationNodeByName(string a_animationName)
	{
		foreach(AnimationNode animNode in m_animationNodeList)
		{
			if(animNode.name == a_animationName)
			{
				return animNode;
			}
		}
		return null;
	}
	
	public bool isValid
	{
		get
		{
			return m_texture != null && m_controlFile != null;
		}
	}
	
	/// <summary>
	/// Numbers go through int.Parse and float.Parse, so malformed text throws. Example: coords
	/// "64,64,32,0,64,48,32,0" yield frames 64x64 and 64x48, both hooked at (32,0); a value count
	/// that is not a multiple of four throws IndexOutOfRangeException.
	/// </summary>
	public void ReadControlFile()
	{
		string fullText = m_controlFile.text;
		StringReader reader = new StringReader(fullText);
		
		string nextLine = reader.ReadLine(); // FPS
		int frameRate = int.Parse(nextLine);
		
		nextLine = reader.ReadLine(); // Frame size
		string[] frameSize = nextLine.Split(',');
		
		// The constructor's 24 frames per second is overwritten by the parsed rate on the next
		// line.
		m_spriteSheet = new MESpriteSheet(m_texture, new MEVec2(int.Parse(frameSize[0]), int.Parse(frameSize[1])), 24);
		m_spriteSheet.m_frameRate = frameRate;

		nextLine = reader.ReadLine(); // Frame coords
		string[] framesCoordsString = nextLine.Split(',');
		List<FrameCoord> framesCoords = new List<FrameCoord>();
		for(int i = 0; i < framesCoordsString.Length; i+= 4)
		{
			framesCoords.Add(new FrameCoord(new Rect(0, 0, float.Parse(framesCoordsString[i]), float.Parse(framesCoordsString[i+1])), new Vector2(float.Parse(framesCoordsString[i+2]), float.Parse(framesCoordsString[i+3]))));
		}
		m_spriteSheet.m_framesCoords = framesCoords.ToArray();

		nextLine = reader.ReadLine(); // Animation
		
		while(nextLine != null && nextLine != string.Empty)
		{
			string[] animData = nextLine.Split(',');
			// Only the first animation line sets m_curAnimation.
			if(m_spriteSheet.Animations.Count == 0)
				m_curAnimation = animData[0];
			m_spriteSheet.AddAnimation(animData[0], int.Parse(animData[1]), int.Parse(animData[2]));
			
			nextLine = reader.ReadLine();
		}
		
		m_spriteSheet.ComputeFramesCoords();
	}

	
	/// <summary>
	/// Two passes let a node link to names defined on later lines: the first creates every node,
	/// the second resolves names into AnimationLink objects. Lines with fewer than two comma fields
	/// are skipped.
	/// </summary>
	private void _ReadAnimationTreeFile()
	{
		string fullText = m_animationTree.text;
		StringReader reader = new StringReader(fullText);
		
		m_animationNodeList = new List<AnimationNode>();
		m_animationLinkList = new List<AnimationLink>();
		
		Dictionary<AnimationNode, List<string>> linkedNames = new Dictionary<AnimationNode, List<string>>();

		string nextLine = reader.ReadLine(); // Anim Data
		
		while(nextLine != null)
		{
			string[] animData = nextLine.Split(',');
			if(animData.Length > 1)
			{
				AnimationNode animNode = new AnimationNode(animData[0], bool.Parse(animData[1]));
				List<string> linkList = new List<string>();
				for(int i = 2; i < animData.Length; i ++)
				{
					linkList.Add(animData[i]);
				}
				linkedNames.Add(animNode, linkList);
				m_animationNodeList.Add(animNode);
			}
			nextLine = reader.ReadLine();
		}

		foreach(KeyValuePair<AnimationNode, List<string>> entry in linkedNames)
		{
			foreach(string animationName in entry.Value)
			{
				AnimationNode linkedAnimNode = _GetAnimationNodeByName(animationName);
				
				if(linkedAnimNode != null)
				{
					m_animationLinkList.Add(new AnimationLink(entry.Key, linkedAnimNode));
				}
			}
		}
		
	}
	
	/// <summary>
	/// Copies one frame into a new Texture2D using the sheet's pixel coordinates, whose y counts
	/// from the bottom as GetPixels expects; m_texture must be a Texture2D with read access.
	/// </summary>
	public Texture ExtractFrame(int a_frameId)
	{
		FrameCoord frameCoord = m_spriteSheet.GetFrameCoord(a_frameId);
		
		Texture2D baseTexture = m_texture as Texture2D;
		
		Texture2D frameTexture = new Texture2D((int)frameCoord.w, (int)frameCoord.h);
		
		frameTexture.SetPixels(baseTexture.GetPixels((int)frameCoord.x, (int)frameCoord.y, (int)frameCoord.w, (int)frameCoord.h));
		frameTexture.Apply();
		
		return frameTexture;
	}
	
	public Texture ExtractCurrentFrame()
	{
		return ExtractFrame(m_curFrame);
	}
}

/// <summary>
/// A node's loop flag decides whether Update wraps its range or hands over to the next queued node.
/// </summary>
public class AnimationNode
{
	public string name;
	public bool loop;
	
	public AnimationNode(string a_name, bool a_loop)
	{
		name = a_name;
		loop = a_loop;
	}
	
	public override string ToString()
	{
		return "AnimationNode : "+name+", loop : "+loop;
	}
}

/// <summary>
/// The lookups below ignore which end is input, so links act as undirected.
/// </summary>
public class AnimationLink
{
	public AnimationNode input;
	public AnimationNode output;
	
	public AnimationLink(AnimationNode a_input, AnimationNode a_output)
	{
		input = a_input;
		output = a_output;
	}
	
	public bool Contains(AnimationNode a_node)
	{
		return input == a_node || output == a_node;
	}
	
	/// <summary>
	/// Returns the other end, or null when a_node is on neither end.
	/// </summary>
	public AnimationNode GetLinkedNodeWith(AnimationNode a_node)
	{
		if(a_node == input)
			return output;
		else if(a_node == output)
			return input;
		
		return null;
	}
	
	public override string ToString()
	{
		return "AnimationLink : "+input.name+", "+output.name;
	}
}
