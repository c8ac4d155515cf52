using UnityEngine;

namespace RenneVan
{
    /// <summary>
    /// The required AudioSource is the one this event drives. Extra simultaneous plays are handed
    /// to pooled copies of this GameObject.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class AudioEvent: AudioEventBase
    {
        // Audio source
        public AudioSource m_MySource;
        // Volume factor controlled by fx
        [HideInInspector]
        public float m_VolumeFactor = 1.0f;
        // Volume
        public float m_Volume = 1.0f;
        // Pitch
        public float m_Pitch = 1.0f;
        // Pan
        public float m_Pan = 0.0f;
        // Boolean indicating if we got an audiosource
        bool m_ContainAudioSource;
        // Boolean to know if pool is created
        bool m_CreatePool;
        // Transform where the sound is played
        Transform m_TargetTransform;
        // Transform
        Transform m_MyTransform;
        // Boolean indicating if audioevent is a clone
        [HideInInspector]
        public bool m_Clone;
        // Boolean indicating if multiple audio event are allowed
        public bool m_AllowMultipleAudio = false;
        // Number of how many instance of audio event can be played simulateneusly
        public int m_AudioInstanceMax = 0;
        // time of the sound
        float m_SampleSecond;

        // Property giving the real volume of the sound
        public float Volume
        {
            get
            {
                // m_Mute comes from the base class. A muted event reports 0 here, so any volume
                // computed from Volume is also 0.
                if (m_Mute)
                    return 0.0f;
                else
                    return m_Volume;
            }
        }

        /// <summary>
        /// Awake
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_MyTransform = transform;

            // Get audiosource to know if we are using the pool
            m_MySource = GetComponent<AudioSource>();
            if (null != m_MySource)
            {
                m_ContainAudioSource = true;
                // The component stays enabled but the source is switched off until a play call
                // turns it on. Start then disables the component again if nothing is playing.
                enabled = true;
                m_MySource.enabled = false;
            }

            // Objects whose name contains "Clone" are treated as pooled copies. They never create,
            // remove or stop the pool and go back to it when they end.
            if (false != gameObject.name.Contains("Clone"))
            {
                m_Clone = true;
            }

            // Samples per second of the clip. For example, 88200 samples over 2 s gives 44100.
            m_SampleSecond = m_MySource.clip.samples / m_MySource.clip.length;
        }

        /// <summary>
        /// Start
        /// </summary>
        void Start()
        {
            // Disable me
            if (null != m_MySource)
            {
                if (false == m_MySource.isPlaying)
                {
                    // This stops Update from polling while idle. ForcePlay and ForcePlayAtTime
                    // enable it again.
                    enabled = false;
                }
            }

            if (false == m_Clone)
            {
                if (m_AllowMultipleAudio)
                {
                    if (0 >= m_AudioInstanceMax)
                    {
                        // A non-positive maximum becomes 1, so the pool holds at least one
                        // instance.
                        m_AudioInstanceMax = 1;
                    }
                    // Only the original registers the pool, keyed by m_EventName. m_CreatePool
                    // records this so OnDestroy only removes a pool that this object added.
                    Singleton<PoolManager>.Instance.AddLoadedPrefabToPool(gameObject, m_EventName, null, m_AudioInstanceMax);
                    m_CreatePool = true;
                }
            }
        }

        /// <summary>
        /// Update
        /// </summary>
        protected void Update()
        {
            if (true == m_ContainAudioSource)
            {
                // If the sound reaches its end and it is not looping and it is not paused
                // then send event and stop itself or destroy itself
                if (false == m_MySource.isPlaying ||
                    m_MySource.timeSamples + (int)(m_SampleSecond*0.0333f) >= m_MySource.clip.samples)
                {
                    // The end test above fires about 0.0333 s before the last sample, so the end
                    // is handled within the final frame. At 44100 samples/s that margin is
                    // (int)(44100 * 0.0333) = 1468 samples. Paused and looping sounds are not
                    // ended here.
                    if (false == Paused && false == IsLooping())
                    {
                        // The event is disabled before listeners hear it ended. Returning to the
                        // pool comes last, after they have run.
                        enabled = false;
                        m_MySource.enabled = false;

                        SendAudioEnded();

                        StopAndReturnToPool();
                    }
                }

                // Move with target
                if (null != m_MyTransform && null != m_TargetTransform)
                {
                    // The event follows its target every frame while it is active.
                    m_MyTransform.position = m_TargetTransform.position;
                }
            }
        }

        /// <summary>
        /// Call when taken from pool
        /// </summary>
        void PoolOnStart()
        {
            // A pooled instance starts idle; a play call re-enables it.
            enabled = false;
            m_MySource.enabled = false;
        }

        /// <summary>
        /// OnDestroy
        /// </summary>
        protected override void OnDestroy()
        {
            if (false == m_Clone)
            {
                if (m_AllowMultipleAudio)
                {
                    // Removal needs a pool this object created and a PoolManager that still
                    // exists, since the manager can be destroyed first during teardown.
                    if (0 < m_AudioInstanceMax &&
                        true == m_CreatePool &&
                        false == Singleton<PoolManager>.IsDestroyed())
                    {
                        Singleton<PoolManager>.Instance.RemovePrefabFromPool(m_EventName, gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Begin playing sound (Base class call ActionHandler)
        /// </summary>
        /// <param name="i_Transform">Targetted position of the sound (if NULL the event transform is taken)</param>
        public override void Play(Transform i_Transform = null)
        {
            // A paused event resumes rather than restarting, and i_Transform is ignored in that
            // case.
            if (true == Paused)
            {
                Paused = false;
                ResumeSound();
            }
            else
            {
                m_TargetTransform = (null != i_Transform) ? i_Transform : m_MyTransform;
                if (null != m_TargetTransform)
                    transform.position = m_TargetTransform.position;

                // When the original is already playing and multiple audio is allowed, a pooled
                // clone plays instead and this source is left untouched.
                if (false == PlayFromPool(m_TargetTransform))
                {
                    base.Play(m_TargetTransform);

                    // Send audio event (order of execution)
                    if (false == SendAudioHookPlay())
                    {
                        // The sound is started here only when the play hook returns false.
                        ForcePlay();
                    }
                }
            }
        }

        /// <summary>
        /// Begin playing sound without sending event to other
        /// </summary>
        public void ForcePlay()
        {
            if (true == m_ContainAudioSource)
            {
                // The fx volume factor resets to 1 on each play.
                m_VolumeFactor = 1.0f;
                m_MySource.volume = Volume;
                m_MySource.pitch = m_Pitch;
                m_MySource.panStereo = m_Pan;
                enabled = true;
                m_MySource.enabled = true;

                // Listeners get the play event before the source starts. This lets a fade-in drop
                // the volume to 0 and a random pitch replace m_Pitch before anything is heard.
                SendAudioPlay();
                m_MySource.Play();
            }
        }

        /// <summary>
        /// Begin playing sound (Base class call ActionHandler)
        /// </summary>
        /// <param name="i_Transform">Targetted position of the sound (if NULL the event transform is taken)</param>
        public override void PlayAtTime(Transform i_Transform = null, float i_StartTime = 0.0f)
        {
            if (true == Paused)
            {
                Paused = false;
                ResumeSound();
            } 
            else
            {
                m_TargetTransform = (null != i_Transform) ? i_Transform : m_MyTransform;
                 transform.position = m_TargetTransform.position;

                if (false == PlayFromPool(m_TargetTransform))
                {
                    base.PlayAtTime(m_TargetTransform, i_StartTime);

                    // Send audio event (order of execution)
                    if (false == SendAudioHookPlayAtTime())
                    {
                        ForcePlayAtTime(i_StartTime);
                    }
                }
            }
        }

        /// <summary>
        /// Begin playing sound at time (seconds) without sending event to other
        /// </summary>
        public void ForcePlayAtTime(float i_StartTime = 0.0f)
        {
            if (true == m_ContainAudioSource)
            {
                m_VolumeFactor = 1.0f;
                m_MySource.volume = Volume;
                m_MySource.pitch = m_Pitch;
                m_MySource.panStereo = m_Pan;
                enabled = true;
                m_MySource.enabled = true;

                SendAudioPlayAtTime();
                m_MySource.Play();
                // The start time is set after Play().
                m_MySource.time = i_StartTime;
            }
        }

        /// <summary>
        /// Stop audio event
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            if (false == m_Clone)
            {
                if (true == m_ContainAudioSource)
                {
                    // Only a looping original stops all its clones on Stop. One-shot clones are
                    // left to finish.
                    if (true == m_MySource.loop)
                    {
                        StopAllSounds();
                    }
                }
            }

            // ForceStop runs only when the stop hook returns false.
            if (false == SendAudioStop())
            {
                ForceStop();
            }
        }

        /// <summary>
        /// Pause audio event
        /// </summary>
        public override void Pause()
        {
            base.Pause();

            if (true == m_ContainAudioSource)
            {
                // Paused is only set when the source was actually playing, so a stopped event is
                // never resumed by Play.
                if (true == m_MySource.isPlaying)
                {
                    m_MySource.Pause();
                    Paused = true;
                }
            }
        }

        /// <summary>
        /// Stop themselves when call by effect
        /// </summary>
        public void StopFromFX()
        {
            // Unlike ForceStop, this never stops the looping clones.
            if (true == m_ContainAudioSource)
            {
                m_MySource.Stop();
                Paused = false;
                enabled = false;
                m_MySource.enabled = false;

                SendAudioEnded();
            }
            StopAndReturnToPool();
        }

        /// <summary>
        /// Stop event without sending event
        /// </summary>
        public void ForceStop()
        {
            if (true == m_ContainAudioSource)
            {
                m_MySource.Stop();
                Paused = false;
                enabled = false;
                m_MySource.enabled = false;

                SendAudioEnded();
            }
            StopAndReturnToPool();

            if (false == m_Clone)
            {
                if (true == m_ContainAudioSource)
                {
                    if (true == m_MySource.loop)
                    {
                        StopAllSounds();
                    }
                }
            }
        }

        /// <summary>
        /// Test if the sound is playing
        /// </summary>
        /// <returns>True is playing</returns>
        public override bool IsPlaying()
        {
            if (true == m_ContainAudioSource)
            {
                // A paused event still counts as playing.
                return (m_MySource.isPlaying || Paused);
            }
            else
                return false;
        }

        /// <summary>
        /// Test if sound is playing in loop
        /// </summary>
        public override bool IsLooping()
        {
            if (true == m_ContainAudioSource)
            {
                return m_MySource.loop;
            }
            else
                return false;
        }

        /// <summary>
        /// Set volume factor (Use by Effect)
        /// </summary>
        /// <param name="i_Volume">Factor</param>
        public override void SetVolume(float i_Volume)
        {
            m_VolumeFactor = i_Volume;

            base.SetVolume(i_Volume);

            // The factor scales the mute-aware Volume. For example, factor 0.5 with m_Volume 0.8
            // gives 0.4.
            if (true == m_ContainAudioSource)
                m_MySource.volume = i_Volume * Volume;
        }

        /// <summary>
        /// Set audio time
        /// </summary>
        /// <param name="i_Time">New time</param>
        public override void SetTime(float i_Time)
        {
            base.SetTime(i_Time);

            if (true == m_ContainAudioSource)
                m_MySource.time = i_Time;
        }

        /// <summary>
        /// Mute audio clip
        /// </summary>
        /// <param name="i_Enable">True to mute</param>
        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);

            if (true == m_ContainAudioSource)
            {
                m_MySource.mute = i_Enable;
                // Muting also sets the fx factor to 0, and unmuting sets it to 1. This overwrites
                // any factor a fade was applying.
                if (true == i_Enable)
                {
                    SetVolume(0.0f);
                }
                else
                {
                    SetVolume(1.0f);
                }

                if (false == m_Clone)
                {
                    // Clones are parented under the original while they play, so this reaches the
                    // clones currently in use.
                    for (int i = 0; i < transform.childCount; ++i)
                    {
                        transform.GetChild(i).GetComponent<AudioEvent>().Mute(i_Enable);
                    }
                }
            }
        }

        /// <summary>
        /// Continue Audio
        /// </summary>
        void ResumeSound()
        {
            if (true == m_ContainAudioSource)
            {
                m_MySource.Play();
            }
        }

        /// <summary>
        /// Destroy and do the stop action if clone else not
        /// (called by audio end )
        /// </summary>
        void StopAndReturnToPool()
        {
            // Only clones return to the pool; the original stays where it is.
            if (true == m_Clone)
            {
                Singleton<PoolManager>.Instance.PoolObject(gameObject);
            }
        }

        /// <summary>
        /// Play event by destroy clone to save recreating
        /// </summary>
        /// <returns>True if allow to play</returns>
        bool PlayFromPool(Transform i_Transform = null)
        {
            // Already playing: play another instance taken from the pool
            if (true == IsPlaying() &&
                false == m_Clone &&
                true == m_AllowMultipleAudio)
            {
		        // Try from the pool
                GameObject Clone = Singleton<PoolManager>.Instance.GetObjectForType
                    (m_EventName, m_TargetTransform.position, m_TargetTransform.rotation, true);

                // Stop the clone use the first time
                if (null == Clone)
                {
                    // With no free instance, the first in-use clone is force-stopped so it returns
                    // to the pool. It is then requested again.
                    Clone = Singleton<PoolManager>.Instance.GetUsePoolFirstObject(m_EventName);
                    if (null != Clone)
                    {
                        Clone.GetComponent<AudioEvent>().ForceStop();
                    }

                    Clone = Singleton<PoolManager>.Instance.GetObjectForType
                        (m_EventName, m_TargetTransform.position, m_TargetTransform.rotation, true);
                }

                // Get clone from pool (not need to update position, already done at top)
                if (null != Clone)
                {
                    // Get event parent
                    AudioEvent Parent = Clone.GetComponent<AudioEvent>();

	                // Update mute (do not want the parent flag)
                    Parent.Mute(m_MySource.mute);

                    // Update parent (become its clone while playing)
                    Clone.transform.SetParent(transform);

		            // Play from the parent
		            Parent.Play(i_Transform);
                }

                // True is returned even if no clone was obtained, so the request is dropped
                // instead of restarting the original.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stop all clone sounds playing
        /// </summary>
        void StopAllSounds()
        {
            if (false == m_Clone &&
                true == m_AllowMultipleAudio)
            {
                GameObject[] Audios = Singleton<PoolManager>.Instance.GetUsePoolObject(m_EventName);
                if (null != Audios)
                {
                    foreach (GameObject Audio in Audios)
                    {
                        // Clones have m_Clone set, so their Stop does not call back into
                        // StopAllSounds.
                        Audio.GetComponent<AudioEvent>().Stop();
                    }
                }
            }
        }
    }
}
