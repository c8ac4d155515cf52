/*
 * Banks are kept by name. Each call finds its bank by scanning all registered handlers and uses
 * the first one whose controller's event table holds the id. With no match the call does nothing,
 * and IsPlaying gives false. String ids are parsed to the enum, and anything unparsable becomes
 * NONE.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace RenneVan
{
    /// <summary>
    /// Keeps the loaded sound banks (each AudioHandler registers its bank) and plays a sound
    /// through the bank whose controller holds its id.
    /// </summary>
    public class AudioManager : Singleton<AudioManager>
    {
        #region Members
        private Dictionary<string, AudioHandler> m_Banks = new Dictionary<string, AudioHandler>();
        #endregion

        #region Unity
        public override void Awake()
        {
            // Set before base.Awake so the singleton keeps this object across scenes.
            m_DontDestroyOnLoad = true;
            base.Awake();
        }
        #endregion

        #region Banks
        public void Register(string i_BankName, AudioHandler i_Handler)
        {
            // The indexer replaces the handler of a name registered again, where Add would throw.
            m_Banks[i_BankName] = i_Handler;
        }

        public void Unregister(string i_BankName)
        {
            m_Banks.Remove(i_BankName);
        }

        private AudioHandler GetBank(AudioID_Global i_ID)
        {
            // When two banks hold the same id, the first found in the dictionary's enumeration
            // wins. A destroyed handler that never unregistered compares equal to null and is
            // skipped.
            foreach (AudioHandler l_Handler in m_Banks.Values)
            {
                if (l_Handler != null && l_Handler.m_controller != null &&
                    l_Handler.m_controller.m_AudioEvents != null && l_Handler.m_controller.m_AudioEvents.ContainsKey(i_ID))
                {
                    return l_Handler;
                }
            }
            return null;
        }

        private AudioID_Global GetID(string i_ID)
        {
            AudioID_Global l_ID;
            // Enum.TryParse is case-sensitive and also accepts numeric strings, so "3" gives the
            // value 3 even if no member has it.
            if (string.IsNullOrEmpty(i_ID) || !Enum.TryParse(i_ID, out l_ID))
            {
                return AudioID_Global.NONE;
            }
            return l_ID;
        }
        #endregion

        #region Sounds
        public void Play(AudioID_Global i_ID, Transform i_Transform = null)
        {
            AudioHandler l_Bank = GetBank(i_ID);
            if (l_Bank != null)
            {
                l_Bank.Play(i_ID, i_Transform);
            }
        }

        public void Play(string i_ID, Transform i_Transform = null)
        {
            // NONE still goes through GetBank, so it plays only if some bank holds NONE.
            Play(GetID(i_ID), i_Transform);
        }

        public void PlayAtTime(AudioID_Global i_ID, Transform i_Transform, float i_StartTime)
        {
            AudioHandler l_Bank = GetBank(i_ID);
            if (l_Bank != null)
            {
                l_Bank.PlayAtTime(i_ID, i_Transform, i_StartTime);
            }
        }

        public void Stop(AudioID_Global i_ID)
        {
            AudioHandler l_Bank = GetBank(i_ID);
            if (l_Bank != null)
            {
                l_Bank.Stop(i_ID);
            }
        }

        public void Pause(AudioID_Global i_ID)
        {
            AudioHandler l_Bank = GetBank(i_ID);
            if (l_Bank != null)
            {
                l_Bank.Pause(i_ID);
            }
        }

        public bool IsPlaying(AudioID_Global i_ID)
        {
            AudioHandler l_Bank = GetBank(i_ID);
            // With no bank, this gives false without asking any handler.
            return l_Bank != null && l_Bank.IsPlaying(i_ID);
        }
        #endregion
    }
}
