// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	// Plays nothing: records each clip played.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public List<AudioClip> played = new List<AudioClip>();

		public void Play()
		{
			played.Add(clip);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			played.Add(clip);
		}
	}
}
