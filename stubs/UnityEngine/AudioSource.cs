// Stand-in for UnityEngine.AudioSource (the Unity engine is not available here). Nothing is heard; it keeps
// what it was told. Clips are blank (no length), so only a looping clip is still playing after Play.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }

		// The clip last started by Play or PlayOneShot.
		public AudioClip lastPlayedClip { get; private set; }

		public bool isPlaying { get { return m_Playing && loop && isActiveAndEnabled; } }

		public void Play()
		{
			if (clip == null || !isActiveAndEnabled)
			{
				return;
			}
			m_Playing = true;
			lastPlayedClip = clip;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip == null || !isActiveAndEnabled)
			{
				return;
			}
			lastPlayedClip = clip;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}
}
