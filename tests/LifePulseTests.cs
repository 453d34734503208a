/*
 * Exercises the triggers that act on the player's pulse and capacities. A totem grants its
 * capacity or pulse once until Reset, and a run-capacity totem's grant survives into a new run. A
 * socle feeds the pulse while the player stays inside. The player and triggers are built inactive
 * and activated after setup. Glow reads the alpha of the second material, which is expected to
 * reach 1 when a trigger fires.
 */
using System;
using UnityEngine;
using Xunit;

public class LifePulseTests
{
	// The player with its sprite sheet, activated once set up.
	static Collider NewPlayer()
	{
		GameObject player = new GameObject("Player");
		// Kept inactive so the sprite texture and control text are set before the component
		// activates.
		player.active = false;
		MEMovieClip clip = player.AddComponent<Player>().GetComponent<MEMovieClip>();
		clip.m_texture = new Texture2D(32, 16);
		clip.m_controlFile = new TextAsset("10\n16,16\n16,16,8,16,16,16,8,16\nIDLE,0,0\nRUN,1,1\nJUMP,0,0\nWALL,1,1\nWALL_JUMP,0,0\n");
		player.active = true;
		return player.GetComponent<BoxCollider>();
	}

	// Built as a scene holds it: inactive, a child renderer with two materials (the second one see-through), set up, then activated.
	static T NewTrigger<T>(Action<T> a_setup) where T : Trigger
	{
		GameObject trigger = new GameObject(typeof(T).Name);
		trigger.active = false;
		GameObject mesh = new GameObject("Mesh");
		mesh.transform.parent = trigger.transform;
		// The second material starts fully transparent, with alpha 0, so Glow reads 0 until a
		// trigger lights it.
		mesh.AddComponent<MeshRenderer>().materials = new[] { new Material(Shader.Find("Diffuse")), new Material(Shader.Find("Pulse")) { color = new Color(1, 1, 1, 0) } };
		T component = trigger.AddComponent<T>();
		a_setup(component);
		trigger.active = true;
		return component;
	}

	static float Glow(Trigger a_trigger)
	{
		return a_trigger.GetComponentInChildren<MeshRenderer>().materials[1].color.a;
	}

	static TriggerTotemBaseCapacity RunTotem()
	{
		return NewTrigger<TriggerTotemBaseCapacity>(totem => { totem.m_name = "TotemRun"; totem.m_capacity = TriggerTotem.Capacity.C_RUN; });
	}

	[Fact]
	public void TotemGivesItsCapacityIsSavedAndStaysActivatedInANewRun()
	{
		CEngine engine = Scene.Start();
		Collider player = NewPlayer();
		TriggerTotem totem = RunTotem();
		Scene.Frames(2);
		// The trigger message is sent directly with the player's collider; it grants running and
		// sets the glow to 1.
		totem.SendMessage("OnTriggerEnter", player);
		Assert.True(LifePulse.Player.m_canRun);
		Assert.Equal(1f, Glow(totem));
		// Exiting and starting a new run restores the run capacity, while the trace capacity stays
		// unset.
		engine.ExitGame();
		Scene.NewRun();
		player = NewPlayer();
		totem = RunTotem();
		Scene.Frames(1);
		Assert.True(LifePulse.Player.m_canRun);
		Assert.False(LifePulse.Player.m_canTrace);
		// After LoadState, entering again leaves the glow at 0.
		totem.LoadState();
		totem.SendMessage("OnTriggerEnter", player);
		Assert.Equal(0f, Glow(totem));
	}

	[Fact]
	public void UsedTotemDoesNotFireTwiceUntilReset()
	{
		Scene.Start();
		Collider player = NewPlayer();
		TriggerTotem totem = NewTrigger<TriggerTotem>(t => { t.m_name = "TotemPulse"; t.m_capacity = TriggerTotem.Capacity.C_INCREASE_PULSE; });
		Scene.Frames(1);
		// A collider that is not the player's leaves the pulse at 0.
		totem.SendMessage("OnTriggerEnter", new GameObject("Rock", typeof(BoxCollider)).GetComponent<BoxCollider>());
		Assert.Equal(0f, LifePulse.Player.PulseManager.m_pulse);
		totem.SendMessage("OnTriggerEnter", player);
		totem.SendMessage("OnTriggerEnter", player);
		// The second entry adds nothing: the pulse is 10, not 20.
		Assert.Equal(10f, LifePulse.Player.PulseManager.m_pulse);
		totem.Reset();
		totem.SendMessage("OnTriggerEnter", player);
		// After Reset, the totem fires again and adds another 10.
		Assert.Equal(20f, LifePulse.Player.PulseManager.m_pulse);
	}

	[Fact]
	public void SocleFeedsThePulseWhileThePlayerStaysUntilDrained()
	{
		Scene.Start();
		Collider player = NewPlayer();
		// Sets a short effect duration of 0.09 before activation.
		TriggerSocle socle = NewTrigger<TriggerSocle>(s => s.m_effectDuration = 0.09f);
		Scene.Frames(1);
		socle.SendMessage("OnTriggerEnter", player);
		Assert.Equal(1f, Glow(socle));
		for (int frame = 0; frame < 10; frame++)
		{
			socle.SendMessage("OnTriggerStay", player);
			Scene.Frames(1);
		}
		// Ten frames of staying feed the pulse to 5; entering and staying again afterwards adds
		// nothing.
		Assert.Equal(5f, LifePulse.Player.PulseManager.m_pulse);
		socle.SendMessage("OnTriggerEnter", player);
		socle.SendMessage("OnTriggerStay", player);
		Assert.Equal(5f, LifePulse.Player.PulseManager.m_pulse);
		// The sound was played only once across both entries.
		Assert.Single(socle.audio.played);
	}
}
