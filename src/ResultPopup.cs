using DaltaZo;

/// <summary>
/// After the stars of a show: back to the level map, or on to the nurture area (the stage result tutorial points there).
/// </summary>
public class ResultPopup : Window
{
	#region Members
	[UnityEngine.Header("Result Popup")]
	public UnityEngine.GameObject m_BtnNurture;
	#endregion

	protected override void Start()
	{
		base.Start();
		Singleton<TutorialManager>.Instance.ShowStageResult();
	}

	#region Buttons
	public void OnClick_Continue()
	{
		Close();

		LoadingWindow.m_NextState = Gameflow.GameState.LevelSelector;
		LoadingWindow.m_NextScene = SceneID.ID.Navigation;
		LoadingWindow.m_NextWindow = WindowID.ID.LevelSelectorWindow;
		LoadingWindow.LoadWindow(LoadingWindow.LoadingType.TransitionGeneric);
	}

	public void OnClick_Nurture()
	{
		Singleton<TutorialManager>.Instance.ActionCompleted(TutorialAction.ClickNurture);
		Close();

		LoadingWindow.m_NextState = Gameflow.GameState.Nurture;
		LoadingWindow.m_NextScene = SceneID.ID.NurtureArea;
		LoadingWindow.m_NextWindow = WindowID.ID.NurtureWindow;
		LoadingWindow.LoadWindow(LoadingWindow.LoadingType.TransitionGeneric);
	}
	#endregion
}
