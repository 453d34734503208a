/*
 * Exercises the platform player, sprites, backgrounds, movie clips with their control files and
 * animation trees, the view, and GL shapes. Each is built on an inactive object, frames are run,
 * and the test reads back mesh vertices, UVs, colours and private fields. Text resources are
 * written to a per-process temp Resources folder and loaded through Resources.Load, so each Asset
 * call repoints Application.dataPath. Frame checks go through Shown, which turns a quad's UVs back
 * into a frame index. Timings assume 0.02 s frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class WorldTests
{
	/// <summary>
	/// A 20 fps control file whose second line asks for 16×16 frames, so the 32×32 textures used
	/// here give a 2×2 sheet. Its last lines set WALK to frames 0–2 and JUMP to frame 3.
	/// </summary>
	const string Clip4 = "20\n16,16\n16,16,0,0,16,16,0,0,16,16,0,0,16,16,0,0\nWALK,0,2\nJUMP,3,3\n";

	/// <summary>
	/// Its names match the animation names in the control files, and its values are what Play and
	/// PlaySequence receive.
	/// </summary>
	enum Anim { IDLE, WALK, JUMP }

	public class Triangle : MEMeshShape
	{
		void Update()
		{
			// Filled only while empty, so the single red triangle is added on the first Update and
			// not again on later frames.
			if (m_triangles.Count == 0)
				m_triangles.Add(new TriangleCoords { m_coord_0 = new Vector2(0.1f, 0.2f), m_coord_1 = new Vector2(0.5f, 0.9f), m_coord_2 = new Vector2(0.9f, 0.2f), m_background_color = Color.red });
		}
	}

	// Writes a text file into a temp Resources folder, points the data path there, loads it as the program does.
	static TextAsset Asset(string a_name, string a_text)
	{
		// The process id keeps separate test processes from sharing files. dataPath is set to the
		// folder above Resources so Resources.Load finds the file just written, and a later call
		// with the same name overwrites it.
		string dir = Path.Combine(Path.GetTempPath(), "mengine-b-" + Environment.ProcessId, "Resources");
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, a_name + ".txt"), a_text);
		Application.dataPath = Path.GetDirectoryName(dir);
		return Resources.Load(a_name, typeof(TextAsset)) as TextAsset;
	}

	// A component on an object activated after a_set has filled its fields, as a scene file does.
	static T Built<T>(Action<T> a_set, params Type[] a_first) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		// The object stays inactive while components are added and a_set fills fields, so the
		// component's setup on activation sees those fields. a_first types, such as BoxCollider,
		// are added before T.
		go.active = false;
		foreach (Type type in a_first)
			go.AddComponent(type);
		T component = go.AddComponent<T>();
		a_set(component);
		go.active = true;
		return component;
	}

	static MEMovieClip Clip(string a_control, string a_tree = null)
	{
		return Built<MEMovieClip>(clip =>
		{
			clip.m_texture = new Texture2D(32, 32);
			clip.m_controlFile = a_control == null ? null : Asset("clip", a_control);
			clip.m_animationTree = a_tree == null ? null : Asset("tree", a_tree);
		});
	}

	static Mesh MeshOf(Component a_component)
	{
		return a_component.GetComponent<MeshFilter>().mesh;
	}

	// The frame shown, read from the quad's UVs on a sheet of a_cols columns and a_rows rows.
	static int Shown(Component a_sprite, int a_cols, int a_rows)
	{
		Vector2[] uv = MeshOf(a_sprite).uv;
		// Taking the smaller u of the two corners undoes horizontal mirroring, and 1 − v turns the
		// upward UV y into a row counted from the top. On a 2×2 sheet, u 0.5 and v 0.5 give 1 +
		// 1·2 = frame 3.
		return (int)Math.Round(Math.Min(uv[0].x, uv[2].x) * a_cols) + (int)Math.Round((1 - uv[1].y) * a_rows) * a_cols;
	}

	static object Field(object a_target, string a_name)
	{
		return a_target.GetType().GetField(a_name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(a_target);
	}

	[Fact]
	public void PlatformPlayerRunsBoostsRollsJumpsAndWallJumpsShowingItsState()
	{
		Scene.Start();
		MEPlatformPlayer player = Built<MEPlatformPlayer>(p =>
		{
			p.GetComponent<MEMovieClip>().m_texture = new Texture2D(48, 32);
			// The 48×32 texture with 16×16 frames gives 3 columns and 2 rows, and IDLE through
			// WALL_JUMP sit on frames 0 to 4.
			p.GetComponent<MEMovieClip>().m_controlFile = Asset("hero", "10\n16,16\n16,16,8,16,16,16,8,16,16,16,8,16,16,16,8,16,16,16,8,16\nIDLE,0,0\nRUN,1,1\nJUMP,2,2\nWALL,3,3\nWALL_JUMP,4,4\n");
		});
		MEMovieClip clip = player.GetComponent<MEMovieClip>();
		Collider ground = new GameObject("Ground", typeof(BoxCollider)).GetComponent<Collider>();
		Collider wall = new GameObject("Wall", typeof(BoxCollider)).GetComponent<Collider>();
		Rigidbody body = player.rigidbody;
		Scene.Frames(2);
		// A contact with an upward normal counts as ground. The wall later has its normal along
		// −x.
		player.SendMessage("OnCollisionEnter", new Collision(ground, new ContactPoint(Vector3.zero, Vector3.up)));
		Scene.Frames(1);
		Assert.True(player.Grounded);
		Assert.Equal(Color.white, player.renderer.material.color);
		Assert.Equal(0, Shown(player, 3, 2));
		Input.SetKey(KeyCode.RightArrow, true);
		float x = player.transform.position.x;
		Scene.Frames(1);
		// Walking moves 6 units per second. With LeftShift below it is 7.2. LeftControl then
		// starts a roll at x velocity 12, with rotation frozen until the keys are released.
		Assert.Equal(x + 6 * Time.deltaTime, player.transform.position.x, 3);
		Scene.Frames(8);
		Assert.Equal(Color.green, player.renderer.material.color);
		Assert.Equal(1, Shown(player, 3, 2));
		// Facing right sets m_mirrorH, which swaps the u values of corners 0 and 2.
		Assert.True(clip.m_mirrorH);
		Assert.True(MeshOf(player).uv[0].x > MeshOf(player).uv[2].x);
		Input.SetKey(KeyCode.LeftShift, true);
		x = player.transform.position.x;
		Scene.Frames(1);
		Assert.Equal(x + 7.2f * Time.deltaTime, player.transform.position.x, 3);
		Input.SetKey(KeyCode.LeftControl, true);
		Scene.Frames(1);
		Assert.True(player.IsRolling);
		Assert.Equal(12, body.velocity.x, 3);
		Assert.Equal(RigidbodyConstraints.FreezeRotation, body.constraints);
		Input.SetKey(KeyCode.LeftControl, false);
		Input.SetKey(KeyCode.LeftShift, false);
		Input.SetKey(KeyCode.RightArrow, false);
		Scene.Frames(1);
		Assert.False(player.IsRolling);
		Assert.Equal(RigidbodyConstraints.None, body.constraints);
		Input.PressButton("Jump");
		Scene.Frames(2);
		Assert.False(player.Grounded);
		Assert.True(body.velocity.y > 50);
		// Each state has its own colour: white idle, green run, yellow jump, magenta on the wall,
		// and red after the wall jump.
		Assert.Equal(Color.yellow, player.renderer.material.color);
		Assert.Equal(2, Shown(player, 3, 2));
		player.SendMessage("OnCollisionEnter", new Collision(wall, new ContactPoint(Vector3.zero, new Vector3(-1, 0, 0))));
		Scene.Frames(1);
		Assert.Equal(Color.magenta, player.renderer.material.color);
		Assert.Equal(3, Shown(player, 3, 2));
		Input.PressButton("Jump");
		Scene.Frames(2);
		// Jumping off a wall whose normal is −x pushes the player along −x, faster than 30.
		Assert.True(body.velocity.x < -30);
		Assert.Equal(Color.red, player.renderer.material.color);
		Assert.Equal(4, Shown(player, 3, 2));
		// OnCollisionStay with an upward normal grounds the player, just as OnCollisionEnter does.
		player.SendMessage("OnCollisionStay", new Collision(ground, new ContactPoint(Vector3.zero, Vector3.up)));
		Assert.True(player.Grounded);
	}

	[Fact]
	public void SpriteFitsItsTextureOrFrameMirrorsAndRecoloursPixels()
	{
		Scene.Start();
		Texture2D texture = new Texture2D(200, 100);
		texture.SetPixel(3, 4, Color.red);
		texture.SetPixel(150, 60, new Color(1, 0.1f, 0, 0.5f));
		MESprite sprite = Built<MESprite>(s => { s.m_texture = texture; s.m_mirrorH = true; }, typeof(BoxCollider));
		// A 200×100 texture gives a 2×1 quad (100 pixels per unit), and the BoxCollider is fitted
		// to it with centre (1, 0.5). m_mirrorH puts u 1 at corner 0.
		Assert.Equal(new Vector3(2, 1, 0), MeshOf(sprite).vertices[2]);
		Assert.Equal(new Vector2(1, 0), MeshOf(sprite).uv[0]);
		Assert.Equal(new Vector3(1, 0.5f, 0), sprite.GetComponent<BoxCollider>().center);
		Assert.Equal(new Vector3(2, 1, 1), sprite.GetComponent<BoxCollider>().size);
		sprite.Depth = 3;
		Assert.Equal(3, sprite.transform.position.z);
		// Both the pure red pixel and the half-transparent (1, 0.1, 0) one are found, so the
		// colour match is not exact.
		List<pixelInfos> reds = sprite.getPixelColorPositions(Color.red);
		Assert.Equal(new[] { (3, 4), (150, 60) }, reds.ConvertAll(p => (p.m_pos_x, p.m_pos_y)));
		// The new colour lands on the texture the renderer shows and keeps the pixel's 0.5 alpha.
		// The texture passed in keeps its red.
		sprite.setPixelColor(new Color(0, 0, 1, 1), reds);
		Texture2D shown = (Texture2D)sprite.renderer.material.mainTexture;
		Assert.Equal(new Color(0, 0, 1, 0.5f), shown.GetPixel(150, 60));
		Assert.Equal(Color.red, texture.GetPixel(3, 4));
		Texture2D other = new Texture2D(8, 8);
		sprite.SetTexture(other);
		Assert.Same(other, sprite.renderer.material.mainTexture);
		// The frame rect's x and y count in frames of its own size. x 1 with width 50 covers
		// pixels 50–100, so u runs from 0.25 to 0.5, and the quad is 0.5×1 units.
		MESprite framed = Built<MESprite>(s => { s.m_texture = texture; s.m_fullTexture = false; s.m_frameCoord = new FrameCoord(new Rect(1, 0, 50, 100), Vector2.zero); }, typeof(BoxCollider));
		Assert.Equal(new Vector3(0.5f, 1, 0), MeshOf(framed).vertices[2]);
		Assert.Equal(new Vector2(0.25f, 0), MeshOf(framed).uv[0]);
		Assert.Equal(new Vector2(0.5f, 1), MeshOf(framed).uv[2]);
	}

	[Fact]
	public void FixedBackgroundsFitTheScreenByAlignmentAndScrollingBackgroundMovesItsUVs()
	{
		Scene.Start();
		MEFixedBackground Fixed(MEAlignHorizontal a_h, MEAlignVertical a_v)
		{
			MEFixedBackground back = new GameObject("Back", typeof(MEFixedBackground)).GetComponent<MEFixedBackground>();
			back.m_texture = new Texture2D(512, 256);
			back.m_hAlign = a_h;
			back.m_vAlign = a_v;
			return back;
		}
		MEFixedBackground topLeft = Fixed(MEAlignHorizontal.Left, MEAlignVertical.Top), bottomRight = Fixed(MEAlignHorizontal.Right, MEAlignVertical.Bottom);
		MEFixedBackground stretched = Fixed(MEAlignHorizontal.Stretch, MEAlignVertical.Stretch), centred = Fixed(MEAlignHorizontal.Center, MEAlignVertical.Middle);
		MEBackground sky = Built<MEBackground>(b => b.m_material = new Material(Shader.Find("Diffuse")));
		Scene.Frames(11);
		// The corners below are given in units of w.
		float w = 512 / 76.8f;
		void Corners(Component a_back, float a_x0, float a_y0, float a_x1, float a_y1)
		{
			Vector3[] v = MeshOf(a_back).vertices;
			Assert.Equal(new[] { a_x0, a_y0, a_x1, a_y1 }, new[] { v[0].x, v[0].y, v[2].x, v[2].y }, (a, b) => Math.Abs(a - b) < 1e-3);
		}
		// Top-left and bottom-right each span w by w/2 against their corners, and centred spans 2w
		// by w/2 about the origin. Stretched fills −w to w by −5 to 5, the vertical extent the
		// others align against.
		Corners(topLeft, -w, 5 - w / 2, 0, 5);
		Corners(bottomRight, 0, -5, w, w / 2 - 5);
		Corners(stretched, -w, -5, w, 5);
		Corners(centred, -w, -w / 4, w, w / 4);
		Assert.Equal(0.002f, sky.m_material.mainTextureOffset.x, 5);
		Assert.Same(sky.m_material, sky.GetComponent<MeshRenderer>().material);
	}

	[Fact]
	public void MovieClipAdvancesAtTheFileRateWithinItsAnimation()
	{
		Scene.Start();
		MEMovieClip clip = Clip(Clip4);
		// A 32×32 texture with 16×16 frames gives two frames each way.
		Assert.Equal(new Vector2(2, 2), clip.SpriteSheet.framesXY);
		clip.Play(Anim.WALK);
		clip.PlaySequence(new ValueType[] { Anim.JUMP });
		Texture2D sheet = (Texture2D)clip.m_texture;
		sheet.SetPixel(18, 5, Color.red);
		// The clip still shows frame 0, since no frame has run yet.
		Assert.Equal(0, Shown(clip, 2, 2));
		int[] shown = new int[4];
		for (int i = 0; i < 4; i++)
		{
			// At 20 fps a frame lasts 0.05 s, so every 3 frames (0.06 s) advance the clip by one
			// frame. WALK loops 0, 1, 2, and the queued JUMP does not appear within these twelve
			// frames.
			EngineHost.Frames(3);
			shown[i] = Shown(clip, 2, 2);
		}
		Assert.Equal(new[] { 1, 2, 0, 1 }, shown);
		clip.SetAnimation("JUMP");
		EngineHost.Frames(6);
		Assert.Equal(3, Shown(clip, 2, 2));
		// Frame 3 covers sheet pixels x 16–31 and y 0–15. The red pixel set at (18, 5) after
		// loading therefore appears at (2, 5) in the extracted 16-wide frame.
		Texture2D frame = (Texture2D)clip.ExtractCurrentFrame();
		Assert.Equal(16, frame.width);
		Assert.Equal(Color.red, frame.GetPixel(2, 5));
	}

	[Fact]
	public void ControlFileGivesRateHooksFrameCountAndIsFoundByTextureName()
	{
		Scene.Start();
		// The second line asks for 64×16 frames, but the 32-wide texture gives 32×16 frames and
		// two of them. RUN is listed twice, and the later line, frames 1–1, wins.
		MEMovieClip clip = Clip("10\n64,16\n16,16,4,16,16,16,4,16\nRUN,0,0\nRUN,1,1\n");
		Assert.Equal(10, clip.SpriteSheet.m_frameRate);
		Assert.Equal(new Vector2(32, 16), clip.SpriteSheet.frameSize);
		Assert.Equal(2, clip.FrameCount);
		Assert.Equal(new MEVec2(1, 1), clip.SpriteSheet.Animations["RUN"]);
		// The quad is 0.16 units high and runs from −0.04 to 0.12 in x. Mirrored, it starts at
		// −0.12 instead.
		Assert.Equal(new Vector3(-0.04f, 0, 0), MeshOf(clip).vertices[0]);
		Assert.Equal(new Vector3(0.12f, 0.16f, 0), MeshOf(clip).vertices[2]);
		clip.m_mirrorH = true;
		clip.SetFrame(0, true);
		Assert.Equal(-0.12f, MeshOf(clip).vertices[0].x, 5);
		// Without a control file the clip does not play and shows the whole 32×32 texture as 0.32
		// units.
		MEMovieClip still = Clip(null);
		EngineHost.Frames(5);
		Assert.False(still.m_play);
		Assert.Equal(new Vector3(0.32f, 0.32f, 0), MeshOf(still).vertices[2]);
		Texture2D hero = new Texture2D(32, 32) { name = "hero" };
		Asset("hero", Clip4);
		File.Copy(Path.Combine(AppContext.BaseDirectory, "Assets/Resources/LockedMask.png"), Path.Combine(Application.dataPath, "Resources/hero.png"), true);
		// UpdateTexture finds the control file by the texture's name, hero, in the Resources
		// folder, where the png is copied beside hero.txt. The clip then has Clip4's four frames.
		still.UpdateTexture(hero);
		still.SetAnimation("JUMP");
		Assert.Equal(3, Shown(still, 2, 2));
		Assert.Equal(4, still.FrameCount);
		// Frame 4 is past the last index, 3, and the clip keeps showing frame 3.
		still.SetFrame(4);
		Assert.Equal(3, Shown(still, 2, 2));
	}

	[Fact]
	public void AnimationTreePlaysThroughLinkedNodesAndSequencesSkipTheCurrentOne()
	{
		Scene.Start();
		// Each tree line gives a node name, a flag and the node it links to. JUMP has no link.
		MEMovieClip clip = Clip(Clip4, "IDLE,true,WALK\nWALK,false,JUMP\nJUMP,true");
		string Current()
		{
			return ((AnimationNode)Field(clip, "m_currentAnimationNode")).name;
		}
		List<string> Queued()
		{
			return ((List<AnimationNode>)Field(clip, "m_animationSequence")).ConvertAll(node => node.name);
		}
		clip.Play(Anim.IDLE);
		Assert.Equal("IDLE", Current());
		// From IDLE, asking for JUMP first plays the linked WALK and queues JUMP. After WALK's
		// last frame (2), it moves on to JUMP, frame 3.
		clip.Play(Anim.JUMP);
		Assert.Equal("WALK", Current());
		Assert.Equal(new[] { "JUMP" }, Queued());
		EngineHost.Frames(6);
		Assert.Equal(2, Shown(clip, 2, 2));
		EngineHost.Frames(3);
		Assert.Equal("JUMP", Current());
		Assert.Equal(3, Shown(clip, 2, 2));
		// JUMP is already current, so it is dropped from the front of the sequence: IDLE plays and
		// WALK waits.
		clip.PlaySequence(new List<ValueType> { Anim.JUMP, Anim.IDLE, Anim.WALK });
		Assert.Equal("IDLE", Current());
		Assert.Equal(new[] { "WALK" }, Queued());
		EngineHost.Frames(30);
		Assert.Equal("IDLE", Current());
	}

	[Fact]
	public void ViewScrollsWithinItsSpeedZoomsOnDoubleClickAndFollowsItsTarget()
	{
		Scene.Start();
		MEView view = CEngine.View;
		// The world rectangle is centred on the origin, and zoom starts at −1.
		view.SetWorldSize(new Vector2(2048, 768));
		Assert.Equal(new Rect(-1024, -384, 2048, 768), view.m_worldBounds);
		Assert.Equal(-1f, Field(view, "m_zoom"));
		Scene.Frames(25);
		// Without m_canScroll, a drag leaves the view at the origin.
		InputTests.Pointer(0, 0, true);
		InputTests.Pointer(2, 0, true);
		InputTests.Pointer(2, 0, false, 25);
		Assert.Equal(Vector3.zero, view.transform.position);
		view.m_canScroll = true;
		view.m_canZoom = true;
		InputTests.Pointer(0, 0, true);
		InputTests.Pointer(2, 0, true);
		// The 2-unit drag in x moves the view only 0.5 the other way, while the 0.001 drag in y
		// moves it 0.001 × 76.8 = 0.0768.
		InputTests.Pointer(2, 0.001f, true);
		Assert.Equal(-0.5f, view.transform.position.x, 4);
		Assert.Equal(-0.0768f, view.transform.position.y, 4);
		InputTests.Pointer(2, 1, false, 25);
		void DoubleClick()
		{
			InputTests.Pointer(2, 1, true, 2);
			InputTests.Pointer(2, 1, false, 2);
			InputTests.Pointer(2, 1, true, 2);
			InputTests.Pointer(2, 1, false, 2);
			InputTests.Pointer(2, 1, false, 25);
		}
		// A double click at (2, 1) zooms to −1/3 and shifts the view by that point: −0.5 + 2 = 1.5
		// and −0.0768 + 1 = 0.9232. A second double click restores −1.
		DoubleClick();
		Assert.Equal(1.5f, view.transform.position.x, 3);
		Assert.Equal(0.9232f, view.transform.position.y, 4);
		Assert.Equal(-1f / 3, (float)Field(view, "m_zoom"), 5);
		DoubleClick();
		Assert.Equal(-1f, Field(view, "m_zoom"));
		InputTests.Pointer(0, 0, true);
		InputTests.Pointer(0.001f, 0, true);
		Assert.Equal(3.4232f, view.transform.position.x, 4);
		// Once a target is set, the next frame puts the view on the target's position.
		view.m_targetView = new GameObject("Target");
		view.m_targetView.transform.position = new Vector3(4, 3, 0);
		Scene.Frames(1);
		Assert.Equal(new Vector3(4, 3, 0), view.transform.position);
	}

	[Fact]
	public void ShapeTrianglesAreDrawnWithGLAfterTheCameraRenders()
	{
		Scene.Start();
		new GameObject("Shape", typeof(Triangle));
		Scene.Frames(2);
		Assert.NotNull(Camera.main.GetComponent<MEShapeDrawer>());
		// Two primitives are drawn after two frames. The one at index 1 is the triangle, drawn in
		// orthographic mode as red GL triangles at its coordinates with z 0.
		Assert.Equal(2, GL.Drawn.Count);
		GLPrimitive triangle = GL.Drawn[1];
		Assert.Equal(GL.TRIANGLES, triangle.mode);
		Assert.Equal(Color.red, triangle.color);
		Assert.True(triangle.ortho);
		Assert.Equal(new[] { new Vector3(0.1f, 0.2f, 0), new Vector3(0.5f, 0.9f, 0), new Vector3(0.9f, 0.2f, 0) }, triangle.vertices);
	}
}
