using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ScrollRect_CenterItem : MonoBehaviour
{
	[System.Serializable]
	public class PID
	{
		public float pFactor,iFactor,dFactor;

		private float integral;
		private float lastError;

		public PID(float _pFactor,float _iFactor,float _dFactor)
		{
			pFactor = _pFactor;
			iFactor = _iFactor;
			dFactor = _dFactor;
		}
		/// <summary>
		/// Each call feeds the error into the running integral and the change since the last error
		/// into the derivative, so this must be called once per frame with the same instance.
		/// </summary>
		public float Update(float setpoint,float actual,float timeFrame)
		{
			float present = setpoint - actual;
			integral += present * timeFrame;
			float deriv = (present - lastError) / timeFrame;
			lastError = present;
			return present * pFactor + integral * iFactor + deriv * dFactor;
		}
	}

	public PID m_PID;
	public float m_Speed=5.0f;
	float m_DistEnd= 1.5f;

	ScrollRect m_ScrollRect;
	List<Transform> m_Panels;
	Transform m_Content;
	Vector3 m_FinalPos;
	bool m_CenterItem;
	bool m_BeingDrag;
	bool m_Horizontal;
	bool m_WaitInit;
	
	Vector2 m_LastPos;

	// Use this for initialization
	void Start ()
	{
		m_Panels = new List<Transform>();
		m_ScrollRect = (ScrollRect)GetComponent(typeof(ScrollRect));

		if(m_ScrollRect!=null)
		{
			m_Content = m_ScrollRect.content;
			if(m_ScrollRect.vertical==true)
			{
				m_Horizontal = false;
			}
			else
			{
				m_Horizontal = true;
			}
		}

		// Until WaitInitDone runs 1.5 seconds later, onValueChanged ignores scroll events.
		Invoke("WaitInitDone",1.5f);
	}

	void Update ()
	{
		if(m_BeingDrag==true)
		{
			if(Input.GetMouseButton(0)==false)
			{
				m_BeingDrag = false;
				m_CenterItem = true;
				// Rebuilding the controller clears its integral and last error, so a new snap
				// doesn't inherit state from the previous one.
				m_PID = new PID(m_PID.pFactor,m_PID.iFactor,m_PID.dFactor);
				
				// The content is shifted by the offset from the chosen panel to the scroll rect,
				// so that panel ends up at the scroll rect's position.
				m_FinalPos = m_Content.position + (m_ScrollRect.transform.position - m_Panels[GetCurrentItem()].position);
			}
		}

		// The panels are the children of the content's first child, and the list is rebuilt
		// whenever their count changes.
		if(m_Panels.Count==0||m_Content.GetChild(0).childCount!=m_Panels.Count)
		{
			m_Panels = new List<Transform>();
			for(int i=0;i<m_Content.GetChild(0).childCount;i++)
			{
				m_Panels.Add(m_Content.GetChild(0).GetChild(i));
			}
		}
		if(m_CenterItem==true)
		{
			if(m_Horizontal==true)
				m_Content.Translate(m_PID.Update(m_FinalPos.x,m_Content.position.x,Time.deltaTime),0f,0f);
			else
				m_Content.Translate(0f,m_PID.Update(m_FinalPos.y,m_Content.position.y,Time.deltaTime),0f);
				
			// Within 1.5 units the content snaps exactly to the target, and the centering stops.
			if(Vector3.Distance(m_FinalPos,m_Content.position)<m_DistEnd)
			{
				m_Content.position = m_FinalPos;
				m_CenterItem = false;
			}
		}
	}
	void WaitInitDone()
	{
		m_WaitInit = true;
	}

	public int GetCurrentItem()
	{
		float PanelPartition = 1f/m_Panels.Count;
		// Vertical uses 1 minus y so that the top panel is index 0; with 4 panels, x = 0.6 gives
		// 0.6 / 0.25 = 2.4, which yields item 2.
		float percentTemp = (m_Horizontal ? m_LastPos.x : 1f - m_LastPos.y)/PanelPartition;
		int current = (int)percentTemp;
		if(current>m_Panels.Count-1)
		{
			current = m_Panels.Count-1;
		}
		if(current<0)
		{
			current = 0;
		}
		return current;
	}
	public void onValueChanged(Vector2 _pos)
	{
		if(m_WaitInit==true)
		{
			// A held mouse button marks a drag and cancels any centering in progress.
			if(Input.GetMouseButton(0)==true)
			{
				m_BeingDrag = true;
				m_CenterItem = false;
			}
			m_LastPos = _pos;
		}
	}

}
