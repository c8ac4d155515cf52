using UnityEngine;
using SoldaNor;
using System;

namespace RenneVan
{
    /// <summary>
    /// Holds one sound bank (an AudioController) for this object and registers it with AudioManager
    /// under the bank's name. The bank comes from a child (Object), from a copy of the m_Resource
    /// prefab (Resource) or from an asset bundle (Bundle). Every call below does nothing until the
    /// bank is loaded.
    /// </summary>
    public class AudioHandler : MonoBehaviour
    {
        public enum AudioType
        {
            Resource,
            Bundle,
            Object
        }

        // Audio controller used to play sounds
        public AudioController m_Resource;
        // Bundle name
        public string m_BundleName;
        // Type of sounds
        public AudioType m_AudioType;
        // Sound bank
        [HideInInspector]
        public AudioController m_controller;
		// True register bank
        public bool m_RegisterBank = true;
        // Boolean indicating if the audio controller has been loaded
        bool m_RessourcesLoaded;

        void Awake()
        {
            // Bundle is not handled here: Start requests the bundle, and AssetLoaded finishes the
            // setup.
            switch (m_AudioType)
            {
                case AudioType.Object:
                    m_controller = GetComponentInChildren<AudioController>();
                    m_RessourcesLoaded = true;
                    break;
                case AudioType.Resource:
                    // Without a prefab nothing is loaded, and registration is switched off for
                    // Start and OnDestroy.
                    if (null != m_Resource)
                    {
                        m_controller = Instantiate(m_Resource);
                        m_controller.transform.parent = transform;
                        m_RessourcesLoaded = true;
                    }
                    else
                        m_RegisterBank = false;
                    break;
            }
        }

        void Start()
        {
            // Only a bank that is already loaded registers here. A bundle bank registers later, in
            // AssetLoaded.
            if (m_RegisterBank && m_RessourcesLoaded)
            {
                Singleton<AudioManager>.Instance.Register(m_controller.m_BankName, this);
            }

            // The bundle loads in a coroutine of BundleManager, so the bank arrives after Start
            // returns.
            if (AudioType.Bundle == m_AudioType)
            {
                Singleton<BundleManager>.Instance.LoadBundle(m_BundleName, AssetLoaded);
            }

            // Nothing here runs per frame. A disabled component still gets OnDestroy and still
            // answers the public calls.
            enabled = false;
        }

        void OnDestroy()
        {
            // Exists is checked first so that teardown does not go through Instance when no
            // manager is left.
            if (Singleton<AudioManager>.Exists() &&
                m_RegisterBank && m_RessourcesLoaded)
            {
                // Removal is by bank name, so it also drops another handler that registered the
                // same name later.
                Singleton<AudioManager>.Instance.Unregister(m_controller.m_BankName);
            }
        }

        /// <summary>
        /// Play a sound using ID in string (check inspector bug)
        /// </summary>
        /// <param name="i_ID">Sound ID in string</param>
        /// <param name="i_Transform">Sound Transform</param>
        public void Play(string i_ID, Transform i_Transform = null)
        {
            // An unknown or empty name becomes AudioID_Global.NONE in GetID.
            Play(GetID (i_ID), i_Transform);
        }

        /// <summary>
        /// Play a sound using ID in string (check inspector bug)
        /// </summary>
        /// <param name="i_ID">Sound ID</param>
        /// <param name="i_Transform">Sound Transform</param>
        public void Play(AudioID_Global i_Event, Transform i_Transform = null)
        {
            // Calls made before the bank is loaded, for example while a bundle is still
            // downloading, are dropped.
            if (true == m_RessourcesLoaded)
            {
                m_controller.Play(i_Event, i_Transform);
            }
        }

        /// <summary>
        /// Play a sound using ID in string (check inspector bug)
        /// </summary>
        /// <param name="i_ID">Sound ID in string</param>
        /// <param name="i_Transform">Sound Transform</param>
        public void PlayAtTime(string i_ID, Transform i_Transform = null, float i_StartTime = 0.0f)
        {
            PlayAtTime(GetID(i_ID), i_Transform, i_StartTime);
        }

        /// <summary>
        /// Play a sound using ID in enum
        /// </summary>
        /// <param name="i_ID">Sound ID</param>
        /// <param name="i_Transform">Sound Transform</param>
        public void PlayAtTime(AudioID_Global i_Event, Transform i_Transform = null, float i_StartTime = 0.0f)
        {
            if (true == m_RessourcesLoaded)
            {
                m_controller.PlayAtTime(i_Event, i_Transform, i_StartTime);
            }
        }

        /// <summary>
        /// Stop a sound using ID
        /// </summary>
        /// <param name="i_ID">ID of the sound in string to stop</param>
        public void Stop(string i_ID)
        {
            Stop(GetID(i_ID));
        }

        /// <summary>
        /// Stop a sound using ID
        /// </summary>
        /// <param name="i_ID">ID of the sound to stop</param>
        public void Stop(AudioID_Global i_Event)
        {
            if (true == m_RessourcesLoaded)
            {
                m_controller.Stop(i_Event);
            }
        }

        /// <summary>
        /// Pause a asound uning ID
        /// </summary>
        /// <param name="i_ID">ID of the sound in string to stop</param>
        public void Pause(string i_ID)
        {
            Pause(GetID(i_ID));
        }

        /// <summary>
        /// Pause a asound uning ID
        /// </summary>
        /// <param name="i_ID">ID of the sound to stop</param>
        public void Pause(AudioID_Global i_Event)
        {
            if (true == m_RessourcesLoaded)
            {
                m_controller.Pause(i_Event);
            }
        }

        /// <summary>
        /// Test if the sound is playing using ID
        /// </summary>
        /// <param name="i_ID">Targetted sound</param>
        /// <returns>True if is playing</returns>
        public bool IsPlaying(string i_ID)
        {
            return (IsPlaying(GetID(i_ID)));
        }

        /// <summary>
        /// Test if the sound is playing using ID
        /// </summary>
        /// <param name="i_ID">Targetted sound</param>
        /// <returns>True if is playing</returns>
        public bool IsPlaying(AudioID_Global i_Event)
        {
            if (true == m_RessourcesLoaded)
            {
                return m_controller.IsPlaying(i_Event);
            }
            // A handler with no loaded bank reports false.
            return false;
        }

        /// <summary>
        /// Test if the sound is playing in loop using ID
        /// </summary>
        /// <param name="i_ID">Targetted sound</param>
        /// <returns>True if is playing</returns>
        public bool IsLooping(string i_ID)
        {
            return (IsLooping(GetID(i_ID)));
        }

        /// <summary>
        /// Test if the sound is playing in loop using ID
        /// </summary>
        /// <param name="i_ID">Targetted sound</param>
        /// <returns>True if is playing</returns>
        public bool IsLooping(AudioID_Global i_Event)
        {
            if (true == m_RessourcesLoaded)
            {
                return m_controller.IsLooping(i_Event);
            }
            return false;
        }

        /// <summary>
        /// Asset loaded from bundle
        /// </summary>
        /// <param name="i_GameObject">Bundle</param>
        void AssetLoaded(GameObject i_GameObject)
        {
            // BundleManager passes null when the download fails. The handler then stays unloaded,
            // and all calls stay no-ops.
            if (null == i_GameObject)
                return;

            // If the bundle's object has no AudioController, m_controller becomes null and nothing
            // is registered.
            m_controller = i_GameObject.GetComponent<AudioController>();
            if (null != m_controller)
            {
                // Parenting it here ties the bank's object to this handler's hierarchy.
                m_controller.transform.parent = transform;
                m_RessourcesLoaded = true;
                if (m_RegisterBank)
                {
                    Singleton<AudioManager>.Instance.Register(m_controller.m_BankName, this);
                }
            }
        }

        AudioID_Global GetID(string i_ID)
        {
            try
            {
                // Enum.Parse is case-sensitive and also accepts numeric strings. Null, empty or
                // unknown names throw and give NONE.
                return (AudioID_Global)Enum.Parse(typeof(AudioID_Global), i_ID);
            }
            catch
            {
                return AudioID_Global.NONE;
            }
        }
    }
}
