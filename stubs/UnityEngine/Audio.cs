// Stand-in of Unity's audio (UnityEngine.AudioSource, AudioClip): no sound is made; a source plays its clip for
// the clip's length (looping or not), so isPlaying and time behave as on a device.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Seconds; a placeholder clip lasts one second.</summary>
		public float m_Length = 1f;
		public int frequency = 44100;
		public float length { get { return m_Length; } }
		public int samples { get { return (int)(m_Length * frequency); } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float pitch = 1f;
		public float panStereo;
		bool m_Playing, m_Paused;
		float m_Time;

		/// <summary>A disabled source plays nothing, as on a device.</summary>
		public bool isPlaying { get { return m_Playing && !m_Paused && isActiveAndEnabled; } }
		public float time { get { return m_Time; } set { m_Time = clip != null ? Mathf.Clamp(value, 0f, clip.length) : 0f; } }
		public int timeSamples { get { return clip != null ? (int)(m_Time * clip.frequency) : 0; } set { time = clip != null ? (float)value / clip.frequency : 0f; } }

		/// <summary>Plays from the start; a paused source goes on from where it was.</summary>
		public void Play()
		{
			if (clip == null || !isActiveAndEnabled) return;
			if (m_Playing && m_Paused) { m_Paused = false; return; }
			m_Playing = true; m_Paused = false; m_Time = 0f;
		}
		public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; }
		public void Pause() { if (m_Playing) m_Paused = true; }

		internal override void EngineAwake() { if (playOnAwake) Play(); }
		internal override void EngineTick(float i_DeltaTime, float i_Unscaled)
		{
			if (!m_Playing || m_Paused || clip == null) return;
			m_Time += i_Unscaled * Mathf.Abs(pitch);
			if (m_Time < clip.length) return;
			if (loop && clip.length > 0f) m_Time %= clip.length;
			else { m_Playing = false; m_Time = 0f; }
		}
	}
}
