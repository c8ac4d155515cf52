// Stand-in of Unity's audio (UnityEngine.AudioSource, AudioClip, AudioListener): no sound is made; a source plays its clip for
// the clip's length (looping or not), so isPlaying and time behave as on a device.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Seconds; a placeholder clip lasts one second.</summary>
		public float m_Length = 1f;
		public int frequency = 44100;
		public int channels = 2;
		public float length { get { return m_Length; } }
		public int samples { get { return (int)(m_Length * frequency); } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name, m_Length = (float)lengthSamples / frequency, channels = channels, frequency = frequency }; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public bool ignoreListenerPause;
		public float volume = 1f;
		public float pitch = 1f;
		public float panStereo;
		public float spatialBlend;
		public int priority = 128;
		public float minDistance = 1f, maxDistance = 500f;
		bool m_Playing, m_Paused;
		float m_Time, m_Delay;

		/// <summary>A disabled source plays nothing, as on a device.</summary>
		public bool isPlaying { get { return m_Playing && !m_Paused && isActiveAndEnabled; } }
		public float time { get { return m_Time; } set { m_Time = clip != null ? Mathf.Clamp(value, 0f, clip.length) : 0f; } }
		public int timeSamples { get { return clip != null ? (int)(m_Time * clip.frequency) : 0; } set { time = clip != null ? (float)value / clip.frequency : 0f; } }

		/// <summary>Plays from the start; a paused source goes on from where it was.</summary>
		public void Play()
		{
			if (clip == null || !isActiveAndEnabled) return;
			if (m_Playing && m_Paused) { m_Paused = false; return; }
			m_Playing = true; m_Paused = false; m_Time = 0f; m_Delay = 0f;
		}
		public void Play(ulong delay) { Play(); m_Delay = clip != null ? (float)delay / clip.frequency : 0f; }
		public void PlayDelayed(float delay) { Play(); m_Delay = delay; }
		public void PlayOneShot(AudioClip c, float volumeScale = 1f) { }
		public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; }
		public void Pause() { if (m_Playing) m_Paused = true; }
		public void UnPause() { m_Paused = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }

		internal override void EngineAwake() { if (playOnAwake) Play(); }
		internal override void EngineTick(float i_DeltaTime, float i_Unscaled)
		{
			if (!m_Playing || m_Paused || clip == null) return;
			float dt = i_Unscaled * Mathf.Abs(pitch);
			if (m_Delay > 0f) { m_Delay -= i_Unscaled; return; }
			m_Time += dt;
			if (m_Time < clip.length) return;
			if (loop && clip.length > 0f) m_Time %= clip.length;
			else { m_Playing = false; m_Time = 0f; }
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
