/*
 * Plays one-shot sound effects at the static VolumeEffect level through a single AudioSource on
 * the CEngine object. Instance finds the MESound component there, or adds it. Play creates the
 * AudioSource through Init on first use. PlayFromString looks a clip up by name through MELocale
 * and plays nothing when no clip is found.
 */
using UnityEngine;

/**
 * Sound player: plays the engine's sound effects through an AudioSource on the CEngine object
 */
public class MESound : MonoBehaviour
{
	private static MESound m_instance = null;
	public static MESound Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = CEngine.Instance.GetComponent<MESound>();
			if (m_instance == null)
				m_instance = CEngine.Instance.gameObject.AddComponent<MESound>();
			return m_instance;
		}
	}

	public static float VolumeEffect { get; set; } = 1f;
	public static float VolumeMusic { get; set; } = 1f;

	private AudioSource m_source = null;

	public void Init()
	{
		m_source = GetComponent<AudioSource>();
		if (m_source == null)
			m_source = gameObject.AddComponent<AudioSource>();
	}

	public static void Play(AudioClip a_clip)
	{
		if (Instance.m_source == null)
			Instance.Init();
		Instance.m_source.PlayOneShot(a_clip, VolumeEffect);
	}

	public static void PlayFromString(string a_name)
	{
		AudioClip clip = MELocale.GetLocaleResource<AudioClip>(a_name);
		if (clip != null)
			Play(clip);
	}
}
