/*
 * Shifts an audio event's pitch by a random offset each time it announces a play.
 */
using UnityEngine;

namespace RenneVan
{
    public class AudioFXRandomPitch : AudioFXBase
    {
        public float m_RandomPichRangeMin = 0.1f;
        public float m_RandomPichRangeMax = 0.1f;

        /// <summary>
        /// Awake
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Event to listen
            m_AudioEvent.m_AudioPlay += new AudioEventBase.AudioEffect(PlayEvent);

            // Start desactivated
            enabled = false;
        }

        /// <summary>
        /// Sound is played
        /// </summary>
        /// <param name="i_Audio"></param>
        void PlayEvent(AudioEventBase i_Audio)
        {
            float RandomPitch = UnityEngine.Random.Range(m_RandomPichRangeMin, m_RandomPichRangeMax);
            // Runs inside ForcePlay after m_Pitch is applied and before the source starts, so it
            // replaces that pitch; for example, pitch 1.0 with the default range of 0.1 to 0.1
            // gives 1.1.
            m_AudioEvent.m_MySource.pitch = m_AudioEvent.m_Pitch + RandomPitch;
        }
    }
}
