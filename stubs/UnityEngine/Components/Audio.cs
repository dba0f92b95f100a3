// Plain stand-in for Unity's AudioClip and AudioSource: no sound is played. An AudioSource holds its settings
// and is playing from Play until Stop.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool playOnAwake = true;

		bool mPlaying;

		public bool isPlaying { get { return mPlaying; } }

		public void Play() { mPlaying = true; }
		public void Stop() { mPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
	}
}
