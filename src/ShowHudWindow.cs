using UnityEngine;
using DaltaZo;

/// <summary>
/// The screen over the show: the pause button and the parent of the icons the show puts on screen.
/// </summary>
public class ShowHudWindow : Window
{
	#region Members
	[Header("Show Hud")]
	public GameObject m_BtnPause;
	public Transform m_IconsParent;
	#endregion

	#region Show
	/// <summary>Stops the show and opens the pause popup (which lets time run again when it goes).</summary>
	public void OnClick_Pause()
	{
		Time.timeScale = 0f;
		WindowManager.Instance.AddWindow(WindowID.ID.PausePopup);
	}

	/// <summary>The animal may double jump from now on (not in the first show's tutorial).</summary>
	public void ValidDoubleJump()
	{
		Singleton<PropsManager>.Instance.m_DoubleJump = true;
	}
	#endregion
}
