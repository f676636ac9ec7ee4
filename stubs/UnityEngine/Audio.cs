// Stand-in for Unity's audio: placeholder clips; playing is logged and lasts the clip's length.
namespace UnityEngine
{
	// A placeholder clip: a name and a length (1 s), no samples.
	public class AudioClip : Object
	{
		internal float seconds = 1;
		public float length { get { return seconds; } }
	}

	public class AudioSource : Behaviour
	{
		float playingUntil = -1;

		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool ignoreListenerVolume;
		public float rolloffFactor = 1;

		// Playing from Play until the clip's length has passed, or for ever while looping.
		public bool isPlaying { get { return playingUntil >= 0 && (loop || Time.time < playingUntil); } }

		public void Play()
		{
			if (clip == null) return;
			Log(clip);
			playingUntil = Time.time + clip.length;
		}
		public void Stop() { playingUntil = -1; }
		public void PlayOneShot(AudioClip clip) { if (clip != null) Log(clip); }

		void Log(AudioClip played) { Debug.Log("Audio: " + gameObject.name + " plays " + played.name); }
	}
}
