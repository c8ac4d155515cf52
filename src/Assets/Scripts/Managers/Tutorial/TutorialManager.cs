using System.Collections.Generic;
using System.IO;
using DravatroSerialization;

/// <summary>
/// Runs the tutorials: the one in progress, the action it waits for, and the tutorials already completed (saved).
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
	#region Members
	public TutorialState m_CurrentState = TutorialState.None;
	public TutorialAction m_CurrentAction = TutorialAction.None;

	private List<int> m_Completed = new List<int>();
	#endregion

	#region Unity
	public override void Awake()
	{
		m_DontDestroyOnLoad = true;
		base.Awake();

		Singleton<SaveGameManager>.Instance.Register(GetType().ToString(), LoadGame, SaveGame, ResetData);
	}
	#endregion

	#region Tutorials
	public bool InTutorial()
	{
		return m_CurrentState != TutorialState.None;
	}

	/// <summary>
	/// True when no tutorial runs, or when the tutorial waits for that action.
	/// </summary>
	public bool IsCurrentAction(TutorialAction i_Action)
	{
		return !InTutorial() || m_CurrentAction == i_Action;
	}

	public void ActionCompleted(TutorialAction i_Action, float i_Delay = 0.0f)
	{
	}

	/// <summary>
	/// The show scene loads the tutorial popup.
	/// </summary>
	public void PreloadPopup()
	{
	}

	/// <summary>
	/// The first show's intro is over.
	/// </summary>
	public void EnterStage1()
	{
	}

	/// <summary>
	/// The player has entered the level map.
	/// </summary>
	public void EnterGame()
	{
	}

	/// <summary>
	/// The daily reward wheel is shown.
	/// </summary>
	public void ShowDailySpin()
	{
	}

	/// <summary>
	/// An animal has gained a level.
	/// </summary>
	public void AnimalLevelUp()
	{
	}

	/// <summary>
	/// The nurture area is shown.
	/// </summary>
	public void ShowNurturing()
	{
	}

	/// <summary>
	/// The fashion window is shown.
	/// </summary>
	public void ShowCustomizeAnimal()
	{
	}

	public bool IsTutorialCompleted(TutorialState i_State)
	{
		return m_Completed.Contains((int)i_State);
	}

	public void CompleteTutorial(TutorialState i_State)
	{
		if (!IsTutorialCompleted(i_State))
		{
			m_Completed.Add((int)i_State);
			Singleton<SaveGameManager>.Instance.SaveAllData();
		}
	}
	#endregion

	#region Save
	private void LoadGame(BinaryReader i_Reader)
	{
		int[] l_Completed = null;
		DravatroSerializer<int[]>.Read(i_Reader, ref l_Completed);
		m_Completed = new List<int>(l_Completed);
	}

	private void SaveGame(BinaryWriter i_Writer)
	{
		DravatroSerializer<int[]>.Write(i_Writer, m_Completed.ToArray());
	}

	private void ResetData()
	{
		m_Completed = new List<int>();
	}
	#endregion
}
