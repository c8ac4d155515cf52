using DaltaZo;
using TMPro;

/// <summary>
/// Names the stage while the show's intro plays (the PropsManager removes it at the end of the intro).
/// </summary>
public class StartShowPopup : Window
{
	#region Members
	[UnityEngine.Header("Start Show Popup")]
	public TextMeshProUGUI m_LabelTitle;
	#endregion

	protected override void Start()
	{
		base.Start();
		m_LabelTitle.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MinigameResult_Title).Replace("{0}", (ProgressionManager.m_CurrentLevel + 1).ToString());
	}
}
