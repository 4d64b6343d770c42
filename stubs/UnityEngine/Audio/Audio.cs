// Stand-in for UnityEngine's AudioSource and AudioClip (plain: plays nothing; a non-looping sound counts as finished at once).
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length => 0f;
	}

	public class AudioSource : Behaviour
	{
		bool _playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get; set; }
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		// Only a looping sound is still heard after Play.
		public bool isPlaying => _playing && loop && clip != null;

		public void Play() { _playing = true; time = 0f; }
		public void Stop() { _playing = false; time = 0f; }
		public void PlayOneShot(AudioClip clip) { }
	}
}
