using UnityEngine;

namespace RenneVan
{
    /// <summary>
    /// Turns a hooked stop into a fade: volume follows m_Curve over time, and the sound stops when
    /// the curve ends.
    /// </summary>
    public class AudioFadeOut : AudioFXBase
    {
        // fading time
        public float m_FadingTime = 1.0f;
        // Volume animation curve
        public AnimationCurve m_Curve = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.0f);
        // Time since the end of the sound
        private float m_Timer = 0.0f;
        // Boolean indicating the effect is active
        private bool m_FxEnable = false;
        // Volume precision
        private float m_VolumePrecision = 0.05f;

        /// <summary>
        /// Awake
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Events to listen
            m_AudioEvent.m_AudioEffectHookStop += new AudioEventBase.AudioEffect(EffectHookStopEvent);
            m_AudioEvent.m_AudioPlay += new AudioEventBase.AudioEffect(PlayEvent);
            m_AudioEvent.m_AudioPause += new AudioEventBase.AudioEffect(PauseEvent);
            m_AudioEvent.m_AudioStop += new AudioEventBase.AudioEffect(StopEvent);

            m_FxEnable = false;
            // Start desactivated
            enabled = false;

            // The fade length is the time of the curve's last key, which replaces the inspector
            // value, so m_Curve needs at least one key.
            m_FadingTime = m_Curve.keys[m_Curve.length - 1].time;
        }

        /// <summary>
        /// Update
        /// </summary>
        void Update()
        {
            // A sound that ended on its own drops the fade.
            if (false == m_AudioEvent.IsPlaying())
            {
                m_FxEnable = false;
                enabled = false;
                return;
            }
            // m_Timer counts down the fade time that is left. The curve is read at the elapsed
            // time, m_FadingTime - m_Timer.
            m_Timer -= Time.deltaTime;
            if (m_Timer <= 0.0f && m_FxEnable)
            {
                m_AudioEvent.StopFromFX();

                m_FxEnable = false;
                enabled = false;
                return;
            }

            // Example: with the default linear curve over 1 s and m_Timer 0.25, the curve is read
            // at 0.75, giving volume 0.25.
            m_AudioEvent.SetVolume(Mathf.Clamp01(m_Curve.Evaluate(m_FadingTime - m_Timer)));
        }

        /// <summary>
        /// Called on destroy
        /// </summary>
        void OnDestroy()
        {
        }

        /// <summary>
        /// Force stopped sound
        /// </summary>
        /// <param name="i_Audio"></param>
        void EffectHookStopEvent(AudioEventBase i_Audio)
        {
            // A second stop hook during a fade stops the sound at once.
            if (true == m_FxEnable)
            {
                m_FxEnable = false;
                enabled = false;
                m_AudioEvent.StopFromFX();
            }
            else
            {
                // This if for paused sound using effect
                // The effect need to jump at the current time
                // Depending of where we are we take the current sample
                float CurrentVolume = 1.0f;
                float CurrentTime = 0.0f;
                float MinTime = 0.0f;
                float MaxTime = m_FadingTime;
                bool EffectConfigured = false;

                // Binary search over [0, m_FadingTime] for the curve time whose volume matches
                // m_VolumeFactor within 0.05. It assumes a falling curve. Example with the linear
                // curve and factor 0.6: 0.5 gives 0.5 (too low), 0.25 gives 0.75 (too high), 0.375
                // gives 0.625 (a match), so m_Timer = 0.625. It also ends when the midpoint can no
                // longer move past a bound.
                while (false == EffectConfigured)
                {
                    CurrentTime = ((MaxTime - MinTime) / 2.0f) + MinTime;
                    CurrentVolume = m_Curve.Evaluate(CurrentTime);

                    if (true == IsVolumeEqualToVolumeFactor(CurrentVolume) || CurrentTime == MinTime || CurrentTime == MaxTime)
                    {
                        m_Timer = m_FadingTime - CurrentTime;
                        EffectConfigured = true;
                    }
                    else if (CurrentVolume < m_AudioEvent.m_VolumeFactor)
                    {
                        MaxTime = CurrentTime;
                    }
                    else
                    {
                        MinTime = CurrentTime;
                    }
                }

                m_FxEnable = true;
                // A paused sound keeps the fade armed without running it. PauseEvent turns it back
                // on when the sound resumes.
                if (true == m_AudioEvent.Paused)
                {
                    enabled = false;
                }
                else
                {
                    enabled = true;
                }
            }
        }

        /// <summary>
        /// Test if sound is colose to start
        /// </summary>
        /// <returns></returns>
        bool IsVolumeEqualToVolumeFactor(float i_Volume)
        {
            return i_Volume >= m_AudioEvent.m_VolumeFactor - m_VolumePrecision &&
                   i_Volume <= m_AudioEvent.m_VolumeFactor + m_VolumePrecision;
        }

        /// <summary>
        /// Sound is played
        /// </summary>
        /// <param name="i_Audio"></param>
        void PlayEvent(AudioEventBase i_Audio)
        {
            // A new play cancels a fade in progress.
            m_FxEnable = false;
            enabled = false;
        }

        /// <summary>
        /// Sound is stopped
        /// </summary>
        /// <param name="i_Audio"></param>
        void StopEvent(AudioEventBase i_Audio)
        {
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
                enabled = true;
            }
        }
    }
}
