/*
 * Lets the player pick one animal from the ChooseAnimalElement entries and launches a show with
 * it. Awake picks the labels by whether the game is in the level selector and hands this popup to
 * every element. SelectAnimal toggles the choice and keeps the start button disabled while nothing
 * is chosen. OnClick_Start may stop at a bank-full confirmation; otherwise OnLaunchLevel writes
 * the static ProgressionManager and LoadingWindow fields, takes energy, closes and fires
 * m_OnAnimalSelection. The static m_Theme, shared by every instance, chooses the standard or
 * custom route and is reset to None on close, on park and after a custom launch.
 */
using UnityEngine;
using TMPro;

using RenneVan;
using DaltaZo;
using Nurture;
public class ChooseAnimalPopup : Window
{
    public TextMeshProUGUI m_LabelStart;
    public TextMeshProUGUI m_LabelTitle;
    public EventButton     m_BtnStart;

    public ChooseAnimalElement[] m_Choises;

    public delegate void OnAnimalSelection(AnimalType i_AnimalType);
    public OnAnimalSelection m_OnAnimalSelection;

    /// <summary>
    /// Static, so a theme set before the popup opens survives into it; any value other than None
    /// sends OnLaunchLevel down the custom-show route.
    /// </summary>
    public static TheatreTheme m_Theme            = TheatreTheme.None;
    
    private AnimalType m_CurrentAnimal = AnimalType.None;
    public  AnimalType CurrentAnimal
    {
        get { return m_CurrentAnimal; }
    }

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
        if(Gameflow.Instance.CurrentState == Gameflow.GameState.LevelSelector)
        {
            m_LabelStart.text = LocalizationManager.Instance.GetString(LocID.id_ChooseAnimal_Start);
            // The {0} in the title becomes the one-based level, so m_CurrentLevel 0 shows 1.
            m_LabelTitle.text = LocalizationManager.Instance.GetString(LocID.id_MinigameResult_Title).Replace("{0}", (ProgressionManager.m_CurrentLevel + 1).ToString());
        }
        else
        {
            m_LabelStart.text = LocalizationManager.Instance.GetString(LocID.id_ChooseAnimalNurturePopup_Button);
            m_LabelTitle.text = LocalizationManager.Instance.GetString(LocID.id_ChooseAnimalNurturePopup_Title);
        }

        foreach (ChooseAnimalElement lChoose in m_Choises)
            lChoose.SetPopup(this);

        UpdateWindow();
    }

    void UpdateWindow()
    {
        // Start stays disabled while no animal is chosen.
        m_BtnStart.disabled = (m_CurrentAnimal == AnimalType.None)? true : false;

        // Hands this popup to each element again after every change of m_CurrentAnimal.
        foreach (ChooseAnimalElement lChoose in m_Choises)
            lChoose.SetPopup(this);
    }


    public void SelectAnimal(AnimalType animal)
    {
        // Reported on every click, including one that clears the choice.
        TutorialManager.Instance.ActionCompleted(TutorialAction.PlayCustom_SelectAnimal);
        // Clicking the chosen animal again resets it to None, which disables start.
        if (m_CurrentAnimal != animal)
        {
            m_CurrentAnimal = animal;
        }
        else
        {
            m_CurrentAnimal = AnimalType.None;
        }

        UpdateWindow();
    }

    public void OnClick_Close()
    {
        m_Theme = TheatreTheme.None;
        Close(false);
    }

    public void OnClick_Start()
    {
        // The full-bank check applies only on the level-selector or custom-shows path and only
        // outside the tutorial.
        if (Gameflow.Instance.CurrentState == Gameflow.GameState.LevelSelector ||
            WindowManager.Instance.GetWindow (WindowID.ID.CustomShowsPopup) != null)
        {
            if (!TutorialManager.Instance.InTutorial ())
            {
                if (ProfileManager.Instance.Gold >= ProfileManager.Instance.GetMaxGold())
                {
                    // When gold is at or above the maximum, a confirmation popup is requested and
                    // OnLaunchLevel is not called here.
                    ConfirmationPopup.LoadPopup(OnBankFullMessageLoad);
                }
                else
                {
                    OnLaunchLevel();
                }
            }
            else
            {
                TutorialManager.Instance.ActionCompleted(TutorialAction.PlayCustom_ClickPlay);
                OnLaunchLevel();
            }
        }
        else
        {
            OnLaunchLevel();
        }
    }


    public void OnLaunchLevel()
    {
        // Falls back to Tropical so that GetScene below always receives a theme.
        if (ProgressionManager.m_CurrentTheme == TheatreTheme.None)
        {
            ProgressionManager.m_CurrentTheme = TheatreTheme.Tropical;
        }

        ProgressionManager.m_CurrentAnimalType = m_CurrentAnimal;

        LevelSelectorWindow.m_LastLevelPlayed  = ProgressionManager.m_CurrentLevel;
        LoadingWindow.m_NextScene              = TheatreThemeScenes.GetScene(ProgressionManager.m_CurrentTheme);
        LoadingWindow.m_NextState              = Gameflow.GameState.Minigame;
        LoadingWindow.m_NextWindow             = WindowID.ID.ShowHudWindow;

        if (Gameflow.Instance.CurrentState == Gameflow.GameState.LevelSelector ||
            WindowManager.Instance.GetWindow(WindowID.ID.CustomShowsPopup) != null)
        {
            // With no custom theme it takes the standard energy cost, removes the level selector
            // and starts the stage transition; with a theme it takes the custom cost, removes the
            // visitor HUD and the custom shows popup, and resets the theme without calling
            // LoadWindow.
            if (m_Theme == TheatreTheme.None)
            {
                // The cost is negated, so the call lowers the animal's energy.
                ProgressionManager.Instance.ModifySeaAnimalEnergy(m_CurrentAnimal, -GameplayValues.Instance.m_EnergyLost_Standard);
                LoadingWindow.m_RemoveWindow = WindowID.ID.LevelSelectorWindow;
                LoadingWindow.LoadWindow(LoadingWindow.LoadingType.TransitionStage);
            }
            else
            {
                ProgressionManager.Instance.ModifySeaAnimalEnergy(m_CurrentAnimal, -GameplayValues.Instance.m_EnergyLost_Custom);
                LoadingWindow.m_RemoveWindow = WindowID.ID.VisitorHUDWindow;
                WindowManager.Instance.RemoveWindow(WindowID.ID.CustomShowsPopup);
                m_Theme = TheatreTheme.None;
            }
        }

        Close(false);

        ProgressionManager.m_CurrentAnimalType = m_CurrentAnimal;

        LevelSelectorWindow lWindow = WindowManager.Instance.GetWindow(WindowID.ID.LevelSelectorWindow) as LevelSelectorWindow;

        AudioManager.Instance.Stop(ProfileManager.Instance.m_CurrentMusic);

        if (lWindow != null)
        {
            // Set only when the level selector window still exists.
            lWindow.mTransitionToGame = true;
        }

        // Fired last, after the popup has closed, with the chosen animal.
        if (m_OnAnimalSelection != null)
            m_OnAnimalSelection(m_CurrentAnimal);
    }

    public void OnBankFullMessageLoad (ConfirmationPopup i_Popup)
    {
    }


    public void OnGoToPark()
    {
        // Clears any custom theme before leaving for the park, so a later popup starts on the
        // standard route.
        m_Theme = TheatreTheme.None;
        Close(false);

        LoadingWindow.m_NextState = Gameflow.GameState.Park;
        LoadingWindow.m_NextScene = SceneID.ID.Gameplay;
        LoadingWindow.LoadWindow(LoadingWindow.LoadingType.TransitionGeneric);

        LoadingWindow.m_RemoveWindow = WindowID.ID.LevelSelectorWindow;
    }
}
