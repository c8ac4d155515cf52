using System;
using System.Collections.Generic;
using UnityEngine;

namespace DaltaZo
{
	/// <summary>
	/// Opens the windows by id (the view Windows/&lt;id&gt; of Resources) under the "Windows" root, ordered by their layer,
	/// keeps the open ones, and sends the back key to the top one.
	/// </summary>
	public class WindowManager : Singleton<WindowManager>
	{
		#region Members
		public Camera m_UICamera;

		private Transform m_Root;
		private List<Window> m_Windows = new List<Window>();
		private Dictionary<Window, WindowID.ID> m_IDs = new Dictionary<Window, WindowID.ID>();
		private int m_CurrentLoadWindows = 0;
		#endregion

		#region Properties
		public Camera UICamera
		{
			get { return m_UICamera; }
		}

		/// <summary>
		/// The windows opened and not yet Idle.
		/// </summary>
		public int CurrentLoadWindows
		{
			get { return m_CurrentLoadWindows; }
		}
		#endregion

		#region Unity
		public override void Awake()
		{
			m_DontDestroyOnLoad = true;
			base.Awake();

			m_Root = new GameObject("Windows").transform;
			m_Root.SetParent(transform);
			if (m_UICamera == null)
			{
				m_UICamera = new GameObject("UICamera").AddComponent<Camera>();
				m_UICamera.orthographic = true;
				m_UICamera.transform.SetParent(transform);
			}
		}

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && m_Windows.Count > 0)
			{
				m_Windows[m_Windows.Count - 1].OnBackButton();
			}
		}
		#endregion

		#region Windows
		public Window AddWindow(WindowID.ID i_ID, Action<Window> i_Callback = null)
		{
			GameObject l_View = Resources.Load<GameObject>("Windows/" + i_ID);
			if (l_View == null)
			{
				Debug.LogError("WindowManager: no view for " + i_ID);
				return null;
			}

			m_CurrentLoadWindows++;
			GameObject l_Object = Instantiate(l_View, m_Root);
			l_Object.name = i_ID.ToString();
			Window l_Window = l_Object.GetComponent<Window>();
			m_IDs[l_Window] = i_ID;

			// Keep the windows ordered by layer, the newest on top of its layer
			int l_Index = m_Windows.Count;
			while (l_Index > 0 && m_Windows[l_Index - 1].GetLayer() > l_Window.GetLayer())
			{
				l_Index--;
			}
			m_Windows.Insert(l_Index, l_Window);
			l_Object.transform.SetSiblingIndex(l_Index);

			if (i_Callback != null)
			{
				i_Callback(l_Window);
			}
			return l_Window;
		}

		public Window GetWindow(WindowID.ID i_ID)
		{
			foreach (Window l_Window in m_Windows)
			{
				if (m_IDs[l_Window] == i_ID)
				{
					return l_Window;
				}
			}
			return null;
		}

		public void RemoveWindow(WindowID.ID i_ID)
		{
			Window l_Window = GetWindow(i_ID);
			if (l_Window != null)
			{
				l_Window.Close();
			}
		}

		/// <summary>
		/// A window has finished opening (or closes before it had).
		/// </summary>
		public void WindowCreate()
		{
			m_CurrentLoadWindows = Mathf.Max(0, m_CurrentLoadWindows - 1);
		}

		/// <summary>
		/// A window has finished closing.
		/// </summary>
		public void FinalizeRemoveWindow(Window i_Window)
		{
			m_Windows.Remove(i_Window);
			m_IDs.Remove(i_Window);
		}
		#endregion
	}
}
