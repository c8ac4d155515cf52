using UnityEngine;
using System.Collections.Generic;
using System;

namespace RenneVan
{
    /// <summary>
    /// Each Play call plays one step further along m_Sequence. Optional timers step the index back
    /// down or return it to the start while the component is enabled.
    /// </summary>
    [RequireComponent(typeof(AudioController))]
    public class AudioIncrementalPlay : AudioEventBase
    {
        [Serializable]
        public class SequenceItem
        {
            public AudioEventBase m_AudioEvent;
        }

        /// <summary>
        /// Sequence which mean sound in order
        /// </summary>
        public List<SequenceItem> m_Sequence = new List<SequenceItem>();
        // Time before the index is decremented
        public float m_TimeBeforeDecrement = 2.0f;
        // Time before test sequence reset
        public float m_TimeBeforeReset = 10.0f;
        // Use time before decrement variable
        public bool m_UseDecrementTimer = false;
        // Use time before reset variable
        public bool m_UseResetTimer = false;

        // Current event played
        SequenceItem m_CurrentSequenceItem;
        // Current index
        int m_CurrentIndex = 0;
        // Decrement time work variable
        float m_WorkTimeBeforeDecrement = 0;
        // Reset time work variable
        float m_WorkTimeBeforeReset = 0;

        /// <summary>
        /// Awake
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Work timers start full so the first countdown lasts the whole configured time.
            m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
            m_WorkTimeBeforeReset = m_TimeBeforeReset;
            m_CurrentSequenceItem = null;
            m_CurrentIndex = 0;
            // Start desactivated
            enabled = false;
        }

        /// <summary>
        /// Update
        /// </summary>
        protected void Update()
        {
            // Update runs only while enabled. PlayAudio and a resumed Play enable it; reaching
            // index 0, the reset time or the end of an untimed sound disables it.
            float DeltaTime = Time.deltaTime;

            // While playing music the time before decrement will go down.
            // if we reach value down 0 we have to reset index
            if (true == m_UseDecrementTimer)
            {
                m_WorkTimeBeforeDecrement -= DeltaTime;
                if (m_WorkTimeBeforeDecrement <= 0.0f)
                {
                    // If index has reach 0, we have to stop test this object
                    // but if we have the reset timer, we have to wait reset
                    // to be able reset index to 0
                    // and if we reached 0 reinit time before reset
                    if(--m_CurrentIndex <= 0)
                    {
                        // Clamped at 0 because Play reads m_Sequence[m_CurrentIndex].
                        m_CurrentIndex = 0;
                        m_WorkTimeBeforeReset = m_TimeBeforeReset;
                        enabled = false;
                    }

                    // Refilled so each further step down waits another full m_TimeBeforeDecrement.
                    m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
                }
            }

            // When event is played the time before reset is reset and if we reached 0
            // we reinit index
            if (true == m_UseResetTimer)
            {
                m_WorkTimeBeforeReset -= DeltaTime;
                if (m_WorkTimeBeforeReset <= 0.0f)
                {
                    m_CurrentIndex = 0;
                    m_WorkTimeBeforeReset = m_TimeBeforeReset;
                    m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;

                    // Update object activity (wait reset to reactivate)
                    enabled = false;

                    // stop loop sound
                    if (null != m_CurrentSequenceItem &&
                        true == m_CurrentSequenceItem.m_AudioEvent.IsPlaying() &&
                        true == m_CurrentSequenceItem.m_AudioEvent.IsLooping())
                    {
                        m_CurrentSequenceItem.m_AudioEvent.Stop();
                    }

                    // Cleared so a later Play or Stop no longer touches the event handled here.
                    m_CurrentSequenceItem = null;
                }
            }
        }

        /// <summary>
        /// OnDestroy
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_CurrentSequenceItem = null;
        }

        /// <summary>
        /// Play event (Called by the PlayExecute)
        /// </summary>
        public override void Play(Transform i_Transform = null)
        {
            // Resuming from Pause continues the same step: the index is not advanced and no new
            // item starts.
            if (true == Paused)
            {
                // Continue paused event
                for (int I = 0; I < m_Sequence.Count; ++I)
                {
                    if (true == m_Sequence[I].m_AudioEvent.IsPlaying())
                    {
                        m_Sequence[I].m_AudioEvent.Play();
                    }
                }

                Paused = false;

                enabled = true;

                return;
            }

            base.Play();

            if (null == i_Transform)
            {
                i_Transform = transform;
            }

            // Stop loop music
            if (null != m_CurrentSequenceItem &&
                true == m_CurrentSequenceItem.m_AudioEvent.IsLooping())
            {
                m_CurrentSequenceItem.m_AudioEvent.Stop();
            }

            // m_Sequence must not be empty. The steps below and Update keep the index in
            // 0..Count-1.
            m_CurrentSequenceItem = m_Sequence[m_CurrentIndex];

            PlayAudio(m_CurrentSequenceItem, i_Transform);

            // new loop audio (start decrementing)
            if (1 + m_CurrentIndex >= m_Sequence.Count)
            {
                // At the last item this cancels the increment, so the index sticks there. Example
                // with 3 items: 0 -> 1 -> 2 -> 2.
                --m_CurrentIndex;
            }
            ++m_CurrentIndex;

            // Every Play restarts both countdowns, so the decrement and reset times are measured
            // from the latest Play.
            m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
            m_WorkTimeBeforeReset = m_TimeBeforeReset;
        }

        /// <summary>
        /// Stop sound (Called by the StopExecute)
        /// </summary>
        public override void Stop()
        {
            // Stop always goes back to the first item, whatever timers are set.
            m_CurrentIndex = 0;
            Paused = false;
            enabled = false;

            base.Stop();

            // Every sequence event that still reports playing is stopped, not only the current
            // one.
            if (null != m_CurrentSequenceItem)
            {
                for (int I = 0; I < m_Sequence.Count; ++I)
                {
                    if (true == m_Sequence[I].m_AudioEvent.IsPlaying())
                    {
                        m_Sequence[I].m_AudioEvent.Stop();
                    }
                }
            }

            m_CurrentSequenceItem = null;
        }

        /// <summary>
        /// Test if the sequence is playing
        /// </summary>
        /// <returns>True if playing</returns>
        public override bool IsPlaying()
        {
            for (int I = 0; I < m_Sequence.Count; ++I)
            {
                if (true == m_Sequence[I].m_AudioEvent.IsPlaying())
                {
                    return true;
                }
            }

            // With no event sounding, the sequence still counts as playing while a timer keeps it
            // enabled or while it is paused.
            return (enabled || Paused);
        }

        /// <summary>
        /// Pause audio event
        /// </summary>
        public override void Pause()
        {
            base.Pause();

            // Pause only takes effect on a playing sequence, so Paused stays false otherwise.
            if (true == IsPlaying())
            {
                for (int I = 0; I < m_Sequence.Count; ++I)
                {
                    if (true == m_Sequence[I].m_AudioEvent.IsPlaying())
                    {
                        m_Sequence[I].m_AudioEvent.Pause();
                    }
                }

                Paused = true;
                enabled = false;
            }
        }

        /// <summary>
        /// Mute current audio clip
        /// </summary>
        /// <param name="i_Enable"></param>
        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);

            if (true == i_Enable)
            {
                // Muting sets volume 0 on the current item only; unmuting restores no volume here.
                SetVolume(0.0f);
            }
        }

        /// <summary>
        /// Set event volume
        /// </summary>
        /// <param name="i_Volume">Event volume</param>
        public override void SetVolume(float i_Volume)
        {
            // With nothing played yet, or after a reset, the call does nothing.
            if (null == m_CurrentSequenceItem || null == m_CurrentSequenceItem.m_AudioEvent)
                return;

            m_CurrentSequenceItem.m_AudioEvent.SetVolume(i_Volume);
        }

        /// <summary>
        /// Audio end event
        /// </summary>
        /// <param name="i_Event"></param>
        void SoundEnded(AudioEventBase i_Event)
        {
            // Sound ended to keep update for decrement or reset it
            i_Event.m_AudioEnded -= new AudioEnded(SoundEnded);

            // Desactivation to play sound only
            if (false == m_UseDecrementTimer &&
                false == m_UseResetTimer)
            {
                // With no timer in use, Update has nothing left to do once the sound ends.
                enabled = false;
            }

            // End action is call by RenneVan.AudioEventBase::SendAudioEnded()
        }

        /// <summary>
        /// Play audio and activate test sound end
        /// </summary>
        /// <param name="i_Audio">audio to play</param>
        /// <param name="i_Transform">Where to place sound</param>
        void PlayAudio(SequenceItem i_SequenceItem, Transform i_Transform)
        {
            m_CurrentSequenceItem = i_SequenceItem;
            m_CurrentSequenceItem.m_AudioEvent.Play(i_Transform);
            // Removing before adding keeps one subscription when the same event is played again,
            // so SoundEnded runs once per end.
            m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded -= new AudioEnded(SoundEnded);
            m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded += new AudioEnded(SoundEnded);

            // Active to update decrement or reset or wait music end
            if (true == m_UseDecrementTimer || true == m_UseResetTimer)
            {
                // With neither timer set, enabled is left as it was and SoundEnded turns it off
                // after the sound.
                enabled = true;
            }
        }
    }
}
