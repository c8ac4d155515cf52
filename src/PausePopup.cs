/*
 * Pause window for minigame shows. Opening it flags props as paused and picks which exit button to
 * show from the current game state. Quit and Restart open a confirmation popup. While it is up,
 * this window's children are hidden and m_QuitPopupOpen holds it so the back button can cancel it.
 * Accepting sets LoadingWindow's static next-state, scene and window fields, starts a transition,
 * then stops the current music. A restart without enough energy shows a message instead, and that
 * message can send the player to the nurture area.
 */
using UnityEngine;
using DaltaZo;
using RenneVan;
using TMPro;


public class PausePopup : Window 
{
	[Header("Pause Popup")]
	public TextMeshProUGUI	m_LabelTitle;
	
	[Header("Play Custom Show")]
	public GameObject		m_ExitBtn;
	
	[Header("Play Solo Show")]
	public GameObject 		m_QuitBtn;

	[Header("Play Custom Show")]
	public GameObject 		m_QuitCustomBtn;

	/// <summary>
	/// True only when the window opened in the test-custom-minigame state; a restart then keeps
	/// that state.
	/// </summary>
	private bool			m_CustomShow = false;
	private ConfirmationPopup	m_QuitPopupOpen = null;

	protected override void Awake()
	{
		base.Awake();

		m_LabelTitle.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MinigamePause_Title);

		if(Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.TestCustomMinigame)
		{
			m_CustomShow = true;
		}

		// Example: in TestCustomMinigame only m_ExitBtn shows, in PlayCustomMinigame only
		// m_QuitCustomBtn shows, and in any other state only m_QuitBtn shows. When m_CustomShow is
		// false, the block below overrides the two quit-button lines.
		m_ExitBtn.SetActive(m_CustomShow);
		m_QuitBtn.SetActive(!m_CustomShow);
		m_QuitCustomBtn.SetActive(!m_CustomShow);

		if(!m_CustomShow)
		{
			if(Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.PlayCustomMinigame)
			{
				m_QuitCustomBtn.SetActive(true);
				m_QuitBtn.SetActive(false);
			}
			else
			{
				m_QuitBtn.SetActive(true);
				m_QuitCustomBtn.SetActive(false);
			}
		}
		// Cleared only by OnClick_Resume; the quit, restart and nurture exits leave this flag set.
		Singleton<PropsManager>.Instance.m_IsPaused = true;
	}
	
	void OnDestroy()
	{
		// Restores normal game speed whenever the window goes away, whether by resume or by scene
		// transition.
		Time.timeScale = 1f;
	}
	
	/// <summary>
	/// Hides every child of this window while a confirmation popup sits on top; ActivateObjs undoes
	/// it when the popup is cancelled.
	/// </summary>
	void DeactivateObjs()
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}
	
	void ActivateObjs()
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).gameObject.SetActive(true);
		}
	}
	
	public void OnClick_Resume()
	{
		Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.PausePopup);
		Singleton<PropsManager>.Instance.m_IsPaused = false;
	}
	
	public void OnClick_Quit()
	{
		ConfirmationPopup.LoadPopup(OnConfirmQuitLoad);
	}
	
	public void OnClick_Restart()
	{
		ConfirmationPopup.LoadPopup(OnConfirmRestartLoad);
	}
	
	public void OnConfirmQuitLoad(ConfirmationPopup i_Popup)
	{
		DeactivateObjs();
		
		string l_Title = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MinigameQuit_Title);
		string l_Message = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MinigameQuit_Message);
		
		i_Popup.SetInfoPopup(l_Title,
		                     l_Message,
		                     string.Empty,
		                     string.Empty);
		
		i_Popup.callback_Accept = OnAcceptQuit;
		i_Popup.callback_Cancel = OnCancelConfirmation;
		m_QuitPopupOpen = i_Popup;
		// The popup's back button is routed here, so one handler covers both windows.
		i_Popup.callback_BackButton = OnBackButton;
	}

	public override bool OnBackButton()
	{
		// During a tutorial the back press is swallowed; true is returned in every case.
		if(!Singleton<TutorialManager>.Instance.InTutorial())
		{		
			if(m_QuitPopupOpen != null)
			{
				m_QuitPopupOpen.OnClick_Cancel();
			}
			else
			{
				OnClick_Resume();
			}
		}
		return true;
	}
	
	public void OnAcceptQuit()
	{
		// Resets the current animal's XP progression, but only when ProgressionManager exists.
		if(Singleton<ProgressionManager>.Exists() == true)
		{
			ProgressionManager.SeaAnimal l_SeaAnimal = Singleton<ProgressionManager>.Instance.GetSeaAnimal(ProgressionManager.m_CurrentAnimalType);

			l_SeaAnimal.mCurrent_XP_Progression = 0;
		}
		
		// Three exits: a normal show returns to the level selector, a test custom show only
		// removes the HUD and closes, and a played custom show loads the park in the gameplay
		// scene.
		if(Singleton<Gameflow>.Instance.CurrentState != Gameflow.GameState.PlayCustomMinigame)
		{
			if(!m_CustomShow)
			{
				// LoadingWindow reads these static fields, so they must be set before LoadWindow,
				// which takes only the transition type.
				LoadingWindow.m_RemoveWindow = WindowID.ID.ShowHudWindow;
				Close();
			
				LoadingWindow.m_NextState = Gameflow.GameState.LevelSelector;
				LoadingWindow.m_NextScene = SceneID.ID.Navigation;
				LoadingWindow.m_NextWindow = WindowID.ID.LevelSelectorWindow;
				LoadingWindow.LoadWindow(LoadingWindow.LoadingType.TransitionGeneric);
			}
			else
			{
				Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.ShowHudWindow);
				Close();
			}
		}
		else
		{
			LoadingWindow.m_RemoveWindow = WindowID.ID.ShowHudWindow;
			Close();
		
			LoadingWindow.m_NextState = Gameflow.GameState.Park;
			LoadingWindow.m_NextScene = SceneID.ID.Gameplay;
			LoadingWindow.LoadWindow(LoadingWindow.LoadingType.TransitionGeneric);
		}
		Singleton<AudioManager>.Instance.Stop(Singleton<ProfileManager>.Instance.m_CurrentMusic);
	}
	
	public void OnConfirmRestartLoad(ConfirmationPopup i_Popup)
	{
		DeactivateObjs();
		
		string l_Title = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MinigameRestart_Title);
		string l_Message = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MinigameRestart_Message);
		
		i_Popup.SetInfoPopup(l_Title,
		                     l_Message,
		                     string.Empty,
		                     string.Empty);
		
		i_Popup.callback_Accept = OnAcceptRestart;
		i_Popup.callback_Cancel = OnCancelConfirmation;
		m_QuitPopupOpen = i_Popup;
		i_Popup.callback_BackButton = OnBackButton;
	}

	public void OnAcceptRestart()
	{
		bool l_Restart = true;
		
		// Example: in Minigame with energy 3 and a standard cost of 5, neither charge branch
		// applies and the state is not TestCustomMinigame. So l_Restart becomes false and the
		// no-energy message appears. TestCustomMinigame restarts with no energy charge.
		if(Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.Minigame &&
		   Singleton<ProgressionManager>.Instance.GetSeaAnimal(ProgressionManager.m_CurrentAnimalType).m_Energy >= 
		   Singleton<GameplayValues>.Instance.m_EnergyLost_Standard)
		{
			Singleton<ProgressionManager>.Instance.ModifySeaAnimalEnergy(ProgressionManager.m_CurrentAnimalType,
			                                                             -Singleton<GameplayValues>.Instance.m_EnergyLost_Standard);
		}
		else if(Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.PlayCustomMinigame &&
		   Singleton<ProgressionManager>.Instance.GetSeaAnimal(ProgressionManager.m_CurrentAnimalType).m_Energy >= 
		   Singleton<GameplayValues>.Instance.m_EnergyLost_Custom)
		{
			Singleton<ProgressionManager>.Instance.ModifySeaAnimalEnergy(ProgressionManager.m_CurrentAnimalType,
			                                                             -Singleton<GameplayValues>.Instance.m_EnergyLost_Custom);
		}
		else if(Singleton<Gameflow>.Instance.CurrentState != Gameflow.GameState.TestCustomMinigame)
		{
			l_Restart = false;
		}
		
		if(l_Restart)
		{
			LoadingWindow.m_RemoveWindow = WindowID.ID.ShowHudWindow;
			// Restarts the same state in the current theme's scene, apart from the two overrides
			// below.
			LoadingWindow.m_NextState = Singleton<Gameflow>.Instance.CurrentState;
			Close();

			LoadingWindow.m_NextWindow = WindowID.ID.ShowHudWindow;
			LoadingWindow.m_NextScene = TheatreThemeScenes.GetScene(ProgressionManager.m_CurrentTheme);

			if(m_CustomShow)
			{
				LoadingWindow.m_NextState = Gameflow.GameState.TestCustomMinigame;
			}
			
			if(Singleton<Gameflow>.Instance.CurrentState == Gameflow.GameState.PlayCustomMinigame)
			{
				LoadingWindow.m_NextState = Gameflow.GameState.PlayCustomMinigame;
			}

			LoadingWindow.LoadWindow(LoadingWindow.LoadingType.TransitionStage);

			Singleton<AudioManager>.Instance.Stop(Singleton<ProfileManager>.Instance.m_CurrentMusic);
		}
		else
		{
			MessagePopup.LoadPopup(OnEnergyMessageLoad);
		}
	}
	
	public void OnEnergyMessageLoad(MessagePopup i_Popup)
	{
		string l_Title = Singleton<LocalizationManager>.Instance.GetString(LocID.id_NoEnergy_Title);
		string l_Message = Singleton<LocalizationManager>.Instance.GetString(LocID.id_NoEnergy_Message);
		
		i_Popup.SetInfoPopup(l_Title,
		                     l_Message,
		                     Singleton<LocalizationManager>.Instance.GetString(LocID.id_AnimalSelector_Nurture),
		                     true);
		
		// Binds the bool overload, so how the message ends decides whether the player leaves for
		// the nurture area.
		i_Popup.callbackEnd = OnCancelConfirmation;
	}
	
	public void OnCancelConfirmation(bool i_SelectOption)
	{
		ActivateObjs();
		m_QuitPopupOpen = null;

		// True leaves for the nurture area and resets XP progression the same way a quit does.
		if(i_SelectOption)
		{
			Close();
			
			if(Singleton<ProgressionManager>.Exists() == true)
			{
				ProgressionManager.SeaAnimal l_SeaAnimal = Singleton<ProgressionManager>.Instance.GetSeaAnimal(ProgressionManager.m_CurrentAnimalType);
				
				l_SeaAnimal.mCurrent_XP_Progression = 0;
			}
			
			LoadingWindow.m_RemoveWindow = WindowID.ID.ShowHudWindow;
			LoadingWindow.m_NextState = Gameflow.GameState.Nurture;
			LoadingWindow.m_NextScene = SceneID.ID.NurtureArea;
			LoadingWindow.m_NextWindow = WindowID.ID.NurtureWindow;
			LoadingWindow.LoadWindow(LoadingWindow.LoadingType.TransitionGeneric);
			
			Singleton<AudioManager>.Instance.Stop(Singleton<ProfileManager>.Instance.m_CurrentMusic);
		}
	}
	
	/// <summary>
	/// Used as the confirmation popup's cancel callback; it only restores the hidden children and
	/// clears the open-popup reference.
	/// </summary>
	public void OnCancelConfirmation()
	{
		ActivateObjs();
		m_QuitPopupOpen = null;
	}
}
