/*
 * Blends child audio events by one power value from 0 to m_MaxPower: each BlendAudioEvent owns a
 * power range in which it plays, with optional two-key curves fading it at the range edges, and
 * outside that range it is silenced and stopped. Play and Update re-apply m_BlendPower while
 * playing, so changing the value moves the mix. Volume, mute, pause and stop are passed on to the
 * children, with m_Volume scaling every volume the curves give. m_ContainAudioSource becomes true
 * once any group has an entry, and IsPlaying depends on it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RenneVan
{
	[System.Serializable]
	public class AudioBlendContainer:AudioEventBase
	{
		
		[System.Serializable]
		public class BlendAudioEvent
		{
			public AudioEventBase m_AudioEvent;
			public float m_StartPower;
			public float m_EndPower;
			public AnimationCurve m_StartCurve = new AnimationCurve();
			public AnimationCurve m_EndCurve = new AnimationCurve();
		}
		[System.Serializable]
		public class AudioEventGroup
		{
			public string m_GroupName;
			/// <summary>
			/// Static, so one maximum applies to every group and to the clamp in SetPower.
			/// </summary>
			public static float m_MaxPower = 100f;
			public List<BlendAudioEvent> m_BlendAudioEvents = new List<BlendAudioEvent>();

			/// <summary>
			/// Splits 0..max into equal slices in list order, e.g. four events get [0,25], [25,50],
			/// [50,75] and [75,100]; neighbours share a boundary, so at exactly 25 both play.
			/// </summary>
			public void AjustBlendAudioEvents()
			{
				for(int index = 0;index<m_BlendAudioEvents.Count;index++)
				{
					m_BlendAudioEvents[index].m_StartPower = Mathf.Clamp((float)index/(float)m_BlendAudioEvents.Count*m_MaxPower,0,m_MaxPower);
					m_BlendAudioEvents[index].m_EndPower = Mathf.Clamp((float)(index+1)/(float)m_BlendAudioEvents.Count*m_MaxPower,0,m_MaxPower);
				}
			}
		}
		
		private bool m_ContainAudioSource;
		private bool m_IsPlaying;
		public float m_BlendPower;
		private float m_Volume = 1f;
		[SerializeField]
		public List<AudioEventGroup> m_AudioEventGroupList = new List<AudioEventGroup>();

		protected override void Awake ()
		{
			base.Awake ();
			m_IsPlaying = false;
			CheckForAudioSource();
		}

		protected override void OnDestroy ()
		{

		}
		
		/// <summary>
		/// A paused container resumes its children instead of restarting; otherwise applying the
		/// power starts the children whose range contains it.
		/// </summary>
		public override void Play (Transform i_Transform=null)
		{
			if(Paused)
			{
				Paused = false;
				ResumeSound();
				return;
			}
			if(!IsPlaying())
			{
				if(!m_IsPlaying)
				{
					m_IsPlaying = true;
				}
				SetPower(m_BlendPower);
			}
			base.Play(null);
		}
		
		/// <summary>
		/// Re-applies the power each frame so edits to the public m_BlendPower take effect.
		/// </summary>
		public void Update()
		{
			if(IsPlaying())
			{
				SetPower(m_BlendPower);
			}
		}
		
		public override void Stop ()
		{
			m_IsPlaying = false;
			base.Stop ();
			for(int i = 0;i<m_AudioEventGroupList.Count;i++)
			{
				for(int j = 0;j<m_AudioEventGroupList[i].m_BlendAudioEvents.Count;j++)
				{
					if(m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null && m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.IsPlaying())
					{
						m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.Stop();
					}
				}
			}
		}
		
		/// <summary>
		/// Paused is only set when entries exist, so a container without entries is never marked
		/// paused.
		/// </summary>
		public override void Pause ()
		{
			base.Pause ();
			if(m_ContainAudioSource)
			{
				for(int i = 0;i<m_AudioEventGroupList.Count;i++)
				{
					for(int j = 0;j<m_AudioEventGroupList[i].m_BlendAudioEvents.Count;j++)
					{
						if(m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
						{
							m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.Pause();
						}
					}
				}
				Paused = true;
			}
		}
		
		/// <summary>
		/// With no entries this rescans the groups and returns whether any have entries now.
		/// </summary>
		public override bool IsPlaying ()
		{
			if(m_ContainAudioSource)
			{
				return !Paused && m_IsPlaying;
			}
			else
			{
				return CheckForAudioSource();
			}
		}
		
		public override void SetVolume (float i_Volume)
		{
			base.SetVolume (i_Volume);
			m_Volume = i_Volume;
			SetPower(m_BlendPower);
		}
		
		/// <summary>
		/// The clamped value is stored even when muted or stopped, e.g. 130 becomes 100, so a later
		/// Play or unmute uses it.
		/// </summary>
		public void SetPower(float i_Power)
		{
			m_BlendPower = Mathf.Clamp(i_Power,0,AudioEventGroup.m_MaxPower);
			if(!m_Mute && IsPlaying())
			{
				for(int i = 0;i<m_AudioEventGroupList.Count;i++)
				{
					for(int j = 0;j<m_AudioEventGroupList[i].m_BlendAudioEvents.Count;j++)
					{
						if(m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
						{
							UpdateBlendAudioEventVolume(m_AudioEventGroupList[i].m_BlendAudioEvents[j]);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Muting silences the children without stopping them; unmuting recomputes their volumes
		/// from the power.
		/// </summary>
		public override void Mute (bool i_Enable)
		{
			base.Mute (i_Enable);
			if(m_ContainAudioSource)
			{
				if(i_Enable)
				{
					for(int i = 0;i<m_AudioEventGroupList.Count;i++)
					{
						for(int j = 0;j<m_AudioEventGroupList[i].m_BlendAudioEvents.Count;j++)
						{
							if(m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
							{
								m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.SetVolume(0);
							}
						}
					}
				}
				else
				{
					SetPower(m_BlendPower);
				}
			}
		}
		
		/// <summary>
		/// Only ever sets m_ContainAudioSource to true; removing entries later does not reset it.
		/// </summary>
		private bool CheckForAudioSource()
		{
			for(int i = 0;i<m_AudioEventGroupList.Count;i++)
			{
				if(m_AudioEventGroupList[i].m_BlendAudioEvents.Count>0)
				{
					m_ContainAudioSource = true;
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// The end curve wins when it has exactly two keys and the power lies between their times,
		/// then the start curve under the same test, otherwise full m_Volume. Example: range 0–50
		/// with end-curve keys at 40 and 50: power 45 uses the end curve, power 20 plays at
		/// m_Volume.
		/// </summary>
		private void UpdateBlendAudioEventVolume(BlendAudioEvent i_AudioEvent)
		{
			if(IsInRange(m_BlendPower,i_AudioEvent.m_StartPower,i_AudioEvent.m_EndPower))
			{
				if(!i_AudioEvent.m_AudioEvent.IsPlaying())
				{
					i_AudioEvent.m_AudioEvent.Play();
				}
				
				if(i_AudioEvent.m_EndCurve.keys.Length == 2 && IsInRange(m_BlendPower,i_AudioEvent.m_EndCurve[0].time,i_AudioEvent.m_EndCurve[1].time))
				{
					i_AudioEvent.m_AudioEvent.SetVolume(m_Volume*i_AudioEvent.m_EndCurve.Evaluate(m_BlendPower));
				}
				else if(i_AudioEvent.m_StartCurve.keys.Length == 2 && IsInRange(m_BlendPower,i_AudioEvent.m_StartCurve[0].time,i_AudioEvent.m_StartCurve[1].time))
				{
					i_AudioEvent.m_AudioEvent.SetVolume(m_Volume*i_AudioEvent.m_StartCurve.Evaluate(m_BlendPower));
				}
				else
				{
					i_AudioEvent.m_AudioEvent.SetVolume(m_Volume);
				}
			}
			else
			{
				i_AudioEvent.m_AudioEvent.SetVolume(0);
				if(i_AudioEvent.m_AudioEvent.IsPlaying())
				{
					i_AudioEvent.m_AudioEvent.Stop();
				}
			}
		}
		
		private bool IsInRange(float i_Value,float i_Min,float i_Max)
		{
			// Both ends are inclusive.
			return i_Value>=i_Min && i_Value <=i_Max;
		}
		
		/// <summary>
		/// Every child is restarted first; SetPower then stops those outside the range and sets the
		/// rest's volumes.
		/// </summary>
		private void ResumeSound()
		{
			if(m_ContainAudioSource)
			{
				for(int i = 0;i<m_AudioEventGroupList.Count;i++)
				{
					for(int j = 0;j<m_AudioEventGroupList[i].m_BlendAudioEvents.Count;j++)
					{
						if(m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent != null)
						{
							m_AudioEventGroupList[i].m_BlendAudioEvents[j].m_AudioEvent.Play();
						}
					}
				}
			}
		    SetPower(m_BlendPower);
		}
	}
}
