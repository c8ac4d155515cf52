/*
 * LoadPopup stores a callback and opens the window. Start hands the popup to that callback and
 * clears it. While one load is pending, another LoadPopup returns false and opens nothing.
 */
using DaltaZo;
using TMPro;

/// <summary>
/// The popup of a level that cannot be played yet.
/// </summary>
public class StageLockedPopup : Window
{
	#region Members
	public TextMeshProUGUI m_TitleLabel;
	public TextMeshProUGUI m_MessageLabel;

	public delegate void LoadedCallback(StageLockedPopup ao_Popup);
	private static LoadedCallback m_LoadedCallback = null;
	#endregion

	protected override void Start()
	{
		base.Start();
		if (m_LoadedCallback != null)
		{
			m_LoadedCallback(this);
			m_LoadedCallback = null;
		}
	}

	public void SetInfoPopup(string i_Title, string i_Message)
	{
		m_TitleLabel.text = i_Title;
		m_MessageLabel.text = i_Message;
	}

	public static bool LoadPopup(LoadedCallback ao_Callback)
	{
		// It also fails when no WindowManager exists.
		if (m_LoadedCallback == null && WindowManager.Exists())
		{
			m_LoadedCallback = ao_Callback;
			WindowManager.Instance.AddWindow(WindowID.ID.StageLockedPopup);
			return true;
		}
		return false;
	}
}
