/*
 * Maps AudioID_Global values to the AudioEventBase components under this object, matching each
 * event's m_EventName against the enum names, and forwards play, stop, pause and queries by ID. An
 * ID with no event is ignored, and queries for it return false. Awake builds the map and then
 * disables the component.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RenneVan
{
	public class AudioController : MonoBehaviour
	{
		public Dictionary<AudioID_Global,AudioEventBase> m_AudioEvents;
		public string m_BankName = string.Empty;

		private void Awake()
		{
			BuildEventsDic();
			enabled = false;
		}

		public void Play(AudioID_Global i_ID,Transform  i_Transform = null)
		{
			AudioEventBase _AudioEvent;
			if(m_AudioEvents.TryGetValue(i_ID,out _AudioEvent))
			{
				_AudioEvent.Play(i_Transform);
			}
		}
		
		public void PlayAtTime(AudioID_Global i_ID,Transform i_Transform = null,float i_StartTime = 0)
		{
			AudioEventBase _AudioEvent;
			if(m_AudioEvents.TryGetValue(i_ID,out _AudioEvent))
			{
				_AudioEvent.PlayAtTime(i_Transform,i_StartTime);
			}
		}
		
		public void Stop(AudioID_Global i_ID)
		{
			AudioEventBase _AudioEvent;
			if(m_AudioEvents.TryGetValue(i_ID,out _AudioEvent))
			{
				_AudioEvent.Stop();
			}
		}
		
		public void Pause(AudioID_Global i_ID)
		{
			AudioEventBase _AudioEvent;
			if(m_AudioEvents.TryGetValue(i_ID,out _AudioEvent))
			{
				_AudioEvent.Pause();
			}
		}
		
		public bool IsPlaying(AudioID_Global i_ID)
		{
			AudioEventBase _AudioEvent;
			if(m_AudioEvents.TryGetValue(i_ID,out _AudioEvent))
			{
				return _AudioEvent.IsPlaying();
			}
			else
			{
				return false;
			}
		}
		
		public bool IsLooping(AudioID_Global i_ID)
		{
			AudioEventBase _AudioEvent;
			if(m_AudioEvents.TryGetValue(i_ID,out _AudioEvent))
			{
				return _AudioEvent.IsLooping();
			}
			else
			{
				return false;
			}
		}
		
		private void BuildEventsDic()
		{
			if(m_AudioEvents != null)
			{
				m_AudioEvents.Clear();
			}
			else
			{
				m_AudioEvents = new Dictionary<AudioID_Global, AudioEventBase>();
			}
			// Includes components on this object itself as well as on its children.
			AudioEventBase[] _AudioEvents = this.GetComponentsInChildren<AudioEventBase>();
			
			foreach(AudioEventBase _AudioEvent in _AudioEvents)
			{
				// Names that fail to parse, and duplicate IDs that make Add throw, are swallowed;
				// the first event found for an ID keeps it.
				try{
					AudioID_Global _ID = (AudioID_Global) System.Enum.Parse(typeof(AudioID_Global),_AudioEvent.m_EventName);
					m_AudioEvents.Add(_ID,_AudioEvent);
				}
				catch(System.Exception)
				{
				}
			}
		}
		
		/// <summary>
		/// Rebuilds the map so edits made in the Inspector reach the lookup.
		/// </summary>
		public void ValueChangeInInspector()
		{
			BuildEventsDic();
		}
	}
}
