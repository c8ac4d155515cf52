using UnityEngine;
using System.Collections.Generic;
using System;

namespace RenneVan
{
    /// <summary>
    /// Awake and other callbacks also run in the editor.
    /// </summary>
    [ExecuteInEditMode]
    public class AudioEventBase : MonoBehaviour 
    {
        // Delegate for effect events
        public delegate void AudioEffect(AudioEventBase i_Event);
        // Delegate for sound end event
        public delegate void AudioEnded(AudioEventBase i_Event);
        // Delegate for update event
        public delegate void AudioUpdate(AudioEventBase i_Event, float i_deltaTime);

        /// <summary>
        /// An ActionInfo fires when this event's own operation matches m_If. It then applies m_Then
        /// to another event through AudioManager.
        /// </summary>
        public enum ActionIf
        {
            NONE = 0,
            Play,
            PlayAtTime,
            Stop,
            Pause,
        }

        public enum ActionThen
        {
            NONE = 0,
            Play,
            PlayAtTime,
            Stop,
            Pause,
        }

        /// <summary>
        /// Every time a sound is played or stopped, pass by action handler to do some actions
        /// </summary>
        [Serializable]
        public class ActionInfo
        {
            public ActionIf m_If;
            public ActionThen m_Then;
            public AudioID_Global m_AudioEvent;
            [Enum(typeof(AudioID_Global))]
            public string m_sAudioEvent = "NONE";                              // Audio event linked with action (el: play theme song)

            /// <summary>
            /// Call action
            /// </summary>
            public void Action(ActionIf i_Action, float i_StartTime = 0.0f)
            {
                if (i_Action != m_If)
                    return;

                switch (m_Then)
                {
                    case ActionThen.NONE:
                        break;
                    case ActionThen.PlayAtTime:
                        // The start time is used only for PlayAtTime.
                        Singleton<AudioManager>.Instance.PlayAtTime(m_AudioEvent, null, i_StartTime);
                        break;
                    case ActionThen.Play:
                        Singleton<AudioManager>.Instance.Play(m_AudioEvent);
                        break;
                    case ActionThen.Stop:
                        Singleton<AudioManager>.Instance.Stop(m_AudioEvent);
                        break;
                    case ActionThen.Pause:
                        Singleton<AudioManager>.Instance.Pause(m_AudioEvent);
                        break;
                }
            }
        }

        // Edit mode delta time
        protected static float m_EditorDeltatime;

        // Pause
        bool m_Pause = false;
        // Mute boolean
        public bool m_Mute = false;
        // Name of event
        public string m_EventName = string.Empty;
        // action handler
        public List<ActionInfo> m_ActionList;
        // Color for editor gizmo
        public Color m_DisplayColor;

        // Sound has reached its end
        public event AudioEnded m_AudioEnded;
        // Effect hook to play fading out without waiting on effect update
        public event AudioEffect m_AudioEffectHookStop;  
        // Effect hook to play fading in without waiting on effect update
        public event AudioEffect m_AudioEffectHookPlay;
        public event AudioEffect m_AudioEffectHookPlayAtTime;  
        // IO: Event sound is stopped
        public event AudioEffect m_AudioStop;
        // IO: Event sound is plahyed
        public event AudioEffect m_AudioPlay;
        // IO: Event sound is plahyed at time
        public event AudioEffect m_AudioPlayAtTime;
        // IO: Event sound is paused
        public event AudioEffect m_AudioPause;

        // Pause property
        public bool Paused
        {
            get
            {
                return m_Pause;
            }
            // Raises m_AudioPause on every assignment, including false and unchanged values.
            set
            {
                m_Pause = value;
                if (null != m_AudioPause)
                {
                    m_AudioPause(this);
                }
            }
        }

        /// <summary>
        /// Awake
        /// </summary>
        protected virtual void Awake()
        {
            // Action ids are resolved before anything can call Play or Stop. The component then
            // starts disabled, so Update never runs until it is enabled.
            ReplaceActionTargetID();
            // Start desactivated
            enabled = false;
        }

        /// <summary>
        /// When destroyed
        /// </summary>
        protected virtual void OnDestroy()
        {
        }
 
        /// <summary>
        /// Begins playing audio event (call action handler)
        /// </summary>
        /// <param name="i_Transform">Position of sound clip</param>
        public virtual void Play(Transform i_Transform = null)
        {
            UpdateAction(ActionIf.Play);
        }

        /// <summary>
        /// Begins playing event audio (call action handler) at time
        /// </summary>
        /// <param name="i_Transform">Position of sound clip</param>
        /// <param name="i_StartTime">Start time in seconds</param>
        public virtual void PlayAtTime(Transform i_Transform = null, float i_StartTime = 0.0f)
        {
            UpdateAction(ActionIf.PlayAtTime, i_StartTime);
        }

        /// <summary>
        /// Stop audio event
        /// </summary>
        public virtual void Stop()
        {
            UpdateAction(ActionIf.Stop);
        }

        /// <summary>
        /// Pause audio event
        /// </summary>
        public virtual void Pause()
        {
            UpdateAction(ActionIf.Pause);
        }

        /// <summary>
        /// Test if sound is playing
        /// </summary>
        public virtual bool IsPlaying()
        {
            // The base type never reports playing or looping; subclasses override these.
            return false;
        }

        /// <summary>
        /// Test if sound is playing in loop
        /// </summary>
        public virtual bool IsLooping()
        {
            return false;
        }

        /// <summary>
        /// Mute/Unmute clip
        /// </summary>
        /// <param name="i_Enable">true is mute</param>
        public virtual void Mute(bool i_Enable)
        {
            m_Mute = i_Enable;
        }

        /// <summary>
        /// Set volume of the sound clip
        /// </summary>
        /// <param name="i_Volume">New volume value</param>
        public virtual void SetVolume(float i_Volume)
        {
        }

        /// <summary>
        /// Set time of the sound clip
        /// </summary>
        /// <param name="i_Time">New time</param>
        public virtual void SetTime(float i_Time)
        {
        }

        /// <summary>
        /// Send sound end event (called by audio event)
        /// </summary>
        protected bool SendAudioEnded()
        {
            // Returns whether any listener received the event.
            if (null != m_AudioEnded)
            {
                m_AudioEnded(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Send audio stopped event (called by audio event)
        /// </summary>
        protected bool SendAudioStop()
        {
            // m_AudioStop is always raised; the return value reflects only the stop hook.
            if (null != m_AudioStop)
            {
                m_AudioStop(this);
            }

            if (null != m_AudioEffectHookStop)
            {
                m_AudioEffectHookStop(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Send audio played event (called by audio event)
        /// </summary>
        protected bool SendAudioHookPlay()
        {
            if (null != m_AudioEffectHookPlay)
            {
                m_AudioEffectHookPlay(this);
                return true;
            }
            return false;
        }

        protected bool SendAudioHookPlayAtTime()
        {
            if (null != m_AudioEffectHookPlayAtTime)
            {
                m_AudioEffectHookPlayAtTime(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Send audio played event (called by audio event)
        /// </summary>
        protected void SendAudioPlay()
        {
            if (m_AudioPlay != null)
            {
                m_AudioPlay(this);
            }
        }

        protected void SendAudioPlayAtTime()
        {
            if (m_AudioPlayAtTime != null)
            {
                m_AudioPlayAtTime(this);
            }
        }

        /// <summary>
        /// Call action handle
        /// </summary>
        void UpdateAction(ActionIf i_Action, float i_StartTime = 0.0f)
        {
            if (null != m_ActionList)
            {
                // Actions run from last to first in the list.
                for (int I = m_ActionList.Count - 1; I >= 0; --I)
                {
                    m_ActionList[I].Action(i_Action, i_StartTime);
                }
            }
        }

        /// <summary>
        /// Transform string id targets into id (check inspector bug)
        /// </summary>
        void ReplaceActionTargetID()
        {
            if (null != m_ActionList)
            {
                foreach (ActionInfo Action in m_ActionList)
                {
                    try
                    {
                        // Names that do not match an AudioID_Global member fall back to NONE
                        // instead of failing Awake.
                        Action.m_AudioEvent = (AudioID_Global)Enum.Parse(typeof(AudioID_Global), Action.m_sAudioEvent);
                    }
                    catch
                    {
                        Action.m_AudioEvent = AudioID_Global.NONE;
                    }
                }
            }
        }
    }
}
