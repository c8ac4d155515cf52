using UnityEngine;

namespace RenneVan
{
    public class AudioFXFadeIn : AudioFXBase
    {
        // fading time
        public float m_FadingTime = 1.0f;
        // Volume animation curve
        public AnimationCurve m_Curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
        // Time since the beginning of the sound
        private float m_Timer = 0.0f;
        // Boolean indicating the effect is active
        private bool m_FxEnable = false;

        /// <summary>
        /// Awake
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Event to listen
            m_AudioEvent.m_AudioPlay += new AudioEventBase.AudioEffect(PlayEvent);
            m_AudioEvent.m_AudioStop += new AudioEventBase.AudioEffect(StopEvent);
            m_AudioEvent.m_AudioPause += new AudioEventBase.AudioEffect(PauseEvent);

            m_FxEnable = false;
            // Start desactivated
            enabled = false;

            // The fade length comes from the last curve key. A last key at 2.0 gives a 2-second
            // fade, and the curve needs at least one key.
            m_FadingTime = m_Curve.keys[m_Curve.length - 1].time;
        }

        /// <summary>
        /// Update
        /// </summary>
        void Update()
        {
            if (false == m_AudioEvent.IsPlaying())
            {
                m_FxEnable = false;
                enabled = false;
                return;
            }
            m_Timer += Time.deltaTime;
            if (m_Timer >= m_FadingTime)
            {
                // The factor ends at exactly 1, since the last evaluated value can fall short of
                // it.
                m_AudioEvent.SetVolume(1.0f);

                m_FxEnable = false;
                enabled = false;
                return;
            }

            // Clamping keeps curve values outside 0..1 from reaching the volume factor.
            m_AudioEvent.SetVolume(Mathf.Clamp01(m_Curve.Evaluate(m_Timer)));
        }

        /// <summary>
        /// Called on destroy
        /// </summary>
        void OnDestroy()
        {
        }

        /// <summary>
        /// Sound is played
        /// </summary>
        /// <param name="i_Audio"></param>
        void PlayEvent(AudioEventBase i_Audio)
        {
            m_Timer = 0.0f;
            // The fade starts silent, because the play event arrives before the source starts.
            m_AudioEvent.SetVolume(0f);
            m_FxEnable = true;
            enabled = true;
        }

        /// <summary>
        /// Sound is stopped
        /// </summary>
        /// <param name="i_Audio"></param>
        void StopEvent(AudioEventBase i_Audio)
        {
            m_FxEnable = false;
            enabled = false;
        }

        /// <summary>
        /// Sound is paused
        /// </summary>
        /// <param name="i_Audio"></param>
        void PauseEvent(AudioEventBase i_Audio)
        {
            if (i_Audio.Paused)
            {
                enabled = false;
            }
            else if (m_FxEnable)
            {
                // Unpausing re-enables the fade only if it had not finished.
                enabled = true;
            }
        }
    }
}
