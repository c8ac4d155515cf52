using System.Collections;
using System.Collections.Generic;
using System.IO;
using DaltaZo;
using DravatroSerialization;
using UnityEngine;

/// <summary>
/// Runs the tutorials: the one in progress (one at a time, on the tutorial popup), the action it waits for, and the
/// tutorials already completed (saved). A finished tutorial hands on to the one it names next.
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
	#region Members
	public TutorialState m_CurrentState = TutorialState.None;
	public TutorialAction m_CurrentAction = TutorialAction.None;

	private List<int> m_Completed = new List<int>();
	private BaseTutorial m_Tutorial = null;
	private TutorialPopup m_Popup = null;
	#endregion

	#region Unity
	public override void Awake()
	{
		m_DontDestroyOnLoad = true;
		base.Awake();

		Singleton<SaveGameManager>.Instance.Register(GetType().ToString(), LoadGame, SaveGame, ResetData);
	}

	public void Update()
	{
		if (m_Tutorial == null)
		{
			return;
		}

		m_Tutorial.Update();
		if (m_Tutorial.IsFinished())
		{
			TutorialState l_Next = m_Tutorial.NextState();
			m_Tutorial = null;
			m_CurrentState = TutorialState.None;
			m_CurrentAction = TutorialAction.None;
			if (!StartTutorial(l_Next))
			{
				WindowManager.Instance.RemoveWindow(WindowID.ID.TutorialPopup);
				m_Popup = null;
			}
		}
	}

	public void LateUpdate()
	{
		if (m_Tutorial != null)
		{
			m_Tutorial.LateUpdate();
		}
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

	/// <summary>
	/// The player did that: the tutorial in progress goes on from it (after the delay).
	/// </summary>
	public void ActionCompleted(TutorialAction i_Action, float i_Delay = 0.0f)
	{
		if (m_Tutorial == null)
		{
			return;
		}

		if (i_Delay > 0.0f)
		{
			StartCoroutine(ProceedLater(m_Tutorial, i_Action, i_Delay));
		}
		else
		{
			m_Tutorial.Proceed(i_Action);
		}
	}

	private IEnumerator ProceedLater(BaseTutorial i_Tutorial, TutorialAction i_Action, float i_Delay)
	{
		yield return new WaitForSeconds(i_Delay);
		if (m_Tutorial == i_Tutorial)
		{
			i_Tutorial.Proceed(i_Action);
		}
	}

	/// <summary>
	/// The show scene loads the tutorial popup (when the first show's tutorial is still to come).
	/// </summary>
	public void PreloadPopup()
	{
		if (!IsTutorialCompleted(TutorialState.Stage1))
		{
			OpenPopup();
		}
	}

	/// <summary>
	/// The first show's intro is over.
	/// </summary>
	public void EnterStage1()
	{
		StartTutorial(TutorialState.Stage1);
	}

	/// <summary>
	/// The player has entered the level map, logged in: the first of its tutorials not yet completed (the stage result's
	/// once the first show's is, when the result popup did not complete it).
	/// </summary>
	public void EnterGame()
	{
		if (!Singleton<LoginManager>.Instance.m_IsLoggedIn)
		{
			return;
		}
		if (!StartTutorial(TutorialState.ChooseTrainer) && !StartTutorial(TutorialState.StageSelector) && IsTutorialCompleted(TutorialState.Stage1))
		{
			StartTutorial(TutorialState.StageResult);
		}
	}

	/// <summary>
	/// The result popup of a show is shown: the stage result's tutorial, once the first show's is completed.
	/// </summary>
	public void ShowStageResult()
	{
		if (IsTutorialCompleted(TutorialState.Stage1))
		{
			StartTutorial(TutorialState.StageResult);
		}
	}

	/// <summary>
	/// The daily reward wheel is shown.
	/// </summary>
	public void ShowDailySpin()
	{
		StartTutorial(TutorialState.DailySpin);
	}

	/// <summary>
	/// An animal has gained a level.
	/// </summary>
	public void AnimalLevelUp()
	{
		StartTutorial(TutorialState.AnimalLevelUp);
	}

	/// <summary>
	/// The nurture area is shown.
	/// </summary>
	public void ShowNurturing()
	{
		StartTutorial(TutorialState.Nurturing);
	}

	/// <summary>
	/// The fashion window is shown.
	/// </summary>
	public void ShowCustomizeAnimal()
	{
		StartTutorial(TutorialState.CustomizeAnimal);
	}

	/// <summary>
	/// Starts that tutorial on the popup, unless it is None or completed or another one runs.
	/// </summary>
	private bool StartTutorial(TutorialState i_State)
	{
		if (i_State == TutorialState.None || InTutorial() || IsTutorialCompleted(i_State))
		{
			return false;
		}

		m_CurrentState = i_State;
		m_Tutorial = CreateTutorial(i_State);
		OpenPopup();
		m_Tutorial.Init(m_Popup, i_State);
		return true;
	}

	private static BaseTutorial CreateTutorial(TutorialState i_State)
	{
		switch (i_State)
		{
			case TutorialState.StageSelector:
				return new StageSelectorTutorial();
			case TutorialState.Stage1:
				return new Stage1Tutorial();
			case TutorialState.StageResult:
				return new StageResultTutorial();
			case TutorialState.Nurturing:
				return new NurturingTutorial();
			case TutorialState.ChooseTrainer:
				return new ChooseTrainerTutorial();
			case TutorialState.CustomizeAnimal:
				return new CustomizeAnimalTutorial();
			case TutorialState.DailySpin:
				return new DailySpinTutorial();
			default:
				return new AnimalLevelUpTutorial();
		}
	}

	private void OpenPopup()
	{
		if (m_Popup == null)
		{
			m_Popup = (TutorialPopup)WindowManager.Instance.AddWindow(WindowID.ID.TutorialPopup);
		}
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
