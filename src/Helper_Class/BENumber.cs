using UnityEngine;

namespace BE
{
	/// <summary>
	/// A number shown animated: ChangeTo sets a target (kept between min and max) and Update, called each frame by its owner,
	/// moves the shown value to it over DURATION seconds, calling Start once, Change each step and End on arrival.
	/// </summary>
	public class BENumber
	{
		public enum IncType
		{
			VALUE,
		}

		public delegate void Callback();

		/// <summary>Seconds a change takes to reach its target.</summary>
		private const float DURATION = 1f;

		#region Members
		public Callback m_CallbackChange_Start;
		public Callback m_CallbackChange;
		public Callback m_CallbackChange_End;

		private IncType m_Type;
		private float m_Min;
		private float m_Max;
		private float m_Current;
		private float m_From;
		private float m_Target;
		private float m_Elapsed;
		private bool m_Changing;
		#endregion

		public BENumber(IncType i_Type, int i_Min, int i_Max, int i_Value)
		{
			m_Type = i_Type;
			m_Min = i_Min;
			m_Max = i_Max;
			m_Current = m_Target = Mathf.Clamp(i_Value, m_Min, m_Max);
		}

		#region Value
		public float Current()
		{
			return m_Current;
		}

		public void MaxSet(int i_Max)
		{
			m_Max = i_Max;
			if (m_Target > m_Max)
			{
				ChangeTo(i_Max);
			}
		}

		/// <summary>Starts moving the shown value from where it is to i_Value.</summary>
		public void ChangeTo(int i_Value)
		{
			m_Target = Mathf.Clamp(i_Value, m_Min, m_Max);
			m_From = m_Current;
			m_Elapsed = 0f;
			if (!m_Changing && m_Target != m_Current)
			{
				m_Changing = true;
				if (m_CallbackChange_Start != null) m_CallbackChange_Start();
			}
		}

		public void Update()
		{
			if (!m_Changing)
			{
				return;
			}

			m_Elapsed += Time.deltaTime;
			float l_Ratio = Mathf.Clamp01(m_Elapsed / DURATION);
			m_Current = Mathf.Lerp(m_From, m_Target, l_Ratio);
			if (m_CallbackChange != null) m_CallbackChange();

			if (l_Ratio >= 1f)
			{
				m_Current = m_Target;
				m_Changing = false;
				if (m_CallbackChange_End != null) m_CallbackChange_End();
			}
		}
		#endregion
	}
}
