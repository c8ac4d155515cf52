using DaltaZo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window shown while the game logs in and loads its save: each step of the server fills the bar, and it closes
/// when the save is loaded; the level map under it then shows the loaded save and starts its tutorials.
/// </summary>
public class ServerLoadingWindow : Window
{
	#region Members
	/// <summary>
	/// Drawn from 0 (empty) to 1 (full) as the server steps come in.
	/// </summary>
	public Image m_LoadingFill = null;
	/// <summary>
	/// The bar is full after this many NextStep calls; extra calls leave it full.
	/// </summary>
	public int m_StepCount = 3;

	private int m_Step = 0;
	#endregion

	private static ServerLoadingWindow Current
	{
		get { return Singleton<WindowManager>.Exists() ? Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ServerLoadingWindow) as ServerLoadingWindow : null; }
	}

	public static void NextStep()
	{
		ServerLoadingWindow l_Window = Current;
		// With no WindowManager, or this window not open, the step is dropped.
		if (l_Window != null)
		{
			l_Window.m_Step++;
			// The float cast keeps the division from truncating to 0. With m_StepCount 3, steps 1,
			// 2 and 3 give about 0.33, 0.67 and 1.
			l_Window.m_LoadingFill.fillAmount = Mathf.Clamp01((float)l_Window.m_Step / l_Window.m_StepCount);
		}
	}

	public static void Finish()
	{
		ServerLoadingWindow l_Window = Current;
		if (l_Window != null)
		{
			l_Window.m_LoadingFill.fillAmount = 1.0f;
			l_Window.Close();

			// The map is refreshed and the tutorials are entered only if it is open. Otherwise,
			// closing the loading window is all that happens.
			LevelSelectorWindow l_Map = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LevelSelectorWindow) as LevelSelectorWindow;
			if (l_Map != null)
			{
				l_Map.UpdatePanels();
				Singleton<TutorialManager>.Instance.EnterGame();
			}
		}
	}

	public override bool OnBackButton()
	{
		// Returns true without closing, so back never dismisses the loading bar.
		return true;
	}
}
