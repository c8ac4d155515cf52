/*
 * Drives the stage map. On Awake it refreshes gate states and creates a LevelScrollPanel in every
 * level slot. It scrolls the map to the last played or highest unlocked stage and may trigger a
 * stage panel automatically. It also starts the park music and hooks the gold HUD to
 * ProfileManager's gold animation. Starting a stage or the nurture area writes return and next
 * targets into SelectAnimalWindow and LoadingWindow statics, then opens the generic transition.
 * Static fields keep the last played stage and a pending gate stage across these scene changes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using RenneVan;
using DaltaZo;
using BE;

public class LevelSelectorWindow : Window
{
    /// <summary>
    /// Lower bound of the scroll content's y; AnchorContentToLevelPosition clamps into the range
    /// from this value to 0.
    /// </summary>
    public const float MAX_SCROLL_UP = -8367.0f;

    /// <summary>
    /// One slot per level, indexed by level number; Awake clones m_PrefabLevel into each one.
    /// </summary>
    public Transform[] m_Levels = null;
    public GameObject m_PrefabLevel = null;
    public ScrollRect m_ScrollRect = null;
    public RectTransform m_BtnExit = null;
    public RectTransform m_BtnNurture = null;

    public bool mTransitionToGame = false;

    /// <summary>
    /// Filled in level order, so index 0 is level 0; GetStage1Panel relies on that.
    /// </summary>
    public List<LevelScrollPanel> m_LevelsScrollPanels = new List<LevelScrollPanel>();

    [Header("Coin window")]
    public TextMeshProUGUI m_CoinCount = null;
    public Image m_IconCoins = null;

    /// <summary>
    /// Static, so it survives the scene change into a stage. A value of -1 makes Awake anchor on
    /// the highest unlocked stage.
    /// </summary>
    public static int m_LastLevelPlayed = -1;

    /// <summary>
    /// A pending level whose panel CreateLevel triggers once and then resets to -1.
    /// </summary>
    public static int m_GateLevel = -1;
    public static int m_AllStarLevel = -1;
    /// <summary>
    /// Static, so Awake resets it to true on every visit to this screen.
    /// </summary>
    public static bool m_CanSelectLevel = true;

    //SCROLLVIEW
    private void AnchorContentToLevelPosition(RectTransform rTransform)
    {

        // Worked example: a level at y 1000 in a parent at y 2000 gives (3000 - 400) * -1 = -2600.
        // A sum under 400 clamps to 0, and a result below -8367 clamps to MAX_SCROLL_UP. Only y
        // changes; x is kept.
        Vector2 panelPos = ((RectTransform)(rTransform.transform.parent)).anchoredPosition;
        Vector2 vPos = m_ScrollRect.content.anchoredPosition;

        vPos.y = Mathf.Clamp((rTransform.anchoredPosition.y + panelPos.y - 400.0f) * -1.0f, MAX_SCROLL_UP, 0.0f);

        m_ScrollRect.content.anchoredPosition = vPos;
    }

    protected override void Awake()
    {
        base.Awake();

        m_CanSelectLevel = true;

        int currentLevel = 0;
        // CheckGatesStates runs before GetCurrentLevel and before CreateLevel reads gate info.
        ProgressionManager.Instance.CheckGatesStates();
        int currentHighestUnlockedLevel = ProgressionManager.Instance.GetCurrentLevel();

        // Every slot gets a panel, locked or not. Only unlocked levels with data can become the
        // scroll anchor. With m_LastLevelPlayed at -1, each unlocked level re-anchors in turn, so
        // the highest one wins. Otherwise only the last played level does, and if it lies above
        // the unlocked range the scroll is left where it was.
        for (currentLevel = 0; currentLevel < m_Levels.Length; currentLevel++)
        {
            if (currentLevel <= currentHighestUnlockedLevel)
            {
                if (currentLevel == m_LastLevelPlayed || m_LastLevelPlayed == -1)
                {
                    if (DataManager.Instance.LevelProgressionDatas.GetLevel(currentLevel) != null)
                    {
                        AnchorContentToLevelPosition(m_Levels[currentLevel] as RectTransform);
                    }
                }
            }

            m_LevelsScrollPanels.Add(CreateLevel(m_Levels[currentLevel], currentLevel));
        }

        //CALLBACKS
        Gameflow.Instance.RegisterCallback(Gameflow.GameState.LevelSelector, Gameflow.CallbackType.Exit, new Gameflow.Callback(OnGameflowExit));

        TutorialManager.Instance.ActionCompleted(TutorialAction.StageSelector_EnterStageSelector, 0.0f);

        // Park music starts only if it is not already playing, so coming back does not restart it.
        // Other tracks are then stopped and mus_park is recorded as the current music.
        if (!AudioManager.Instance.IsPlaying(AudioID_Global.mus_park))
        {
            AudioManager.Instance.Play(AudioID_Global.mus_park);
        }

        ApplicationManager.Instance.StopMusicExept(AudioID_Global.mus_park);
        ProfileManager.Instance.m_CurrentMusic = AudioID_Global.mus_park;

        TutorialManager.Instance.EnterGame();
        InitCoinHud();
    }

    protected override void Start()
    {
        base.Start();

        ShopManager.Instance.PlayerLogin();
    }

    /// <summary>
    /// During a tutorial the press is ignored. Otherwise the first press loads the quit
    /// confirmation. A press while a ConfirmationPopup is already shown calls its OnClick_Accept.
    /// Returns true either way.
    /// </summary>
    public override bool OnBackButton()
    {
        if (!TutorialManager.Instance.InTutorial())
        {
            AudioManager.Instance.Play(AudioID_Global.ui_clic);

            ConfirmationPopup popup = (WindowManager.Instance.GetWindow(WindowID.ID.ConfirmationPopup) as ConfirmationPopup);

            if (popup == null)
            {
                ConfirmationPopup.LoadPopup(OnConfirmationQuitLoad);
            }
            else
            {
                popup.OnClick_Accept();
            }
        }

        return true;
    }

    public void OnConfirmationQuitLoad(ConfirmationPopup i_Popup)
    {
        string title = Singleton<LocalizationManager>.Instance.GetString(LocID.id_ExitAppPopup_Title);
        string body = Singleton<LocalizationManager>.Instance.GetString(LocID.id_ExitAppPopup_Message);

        i_Popup.SetInfoPopup(title, body, string.Empty, string.Empty);
        // Accepting quits the app. The popup's back button is routed to OnBackButton, which finds
        // the popup open and calls its OnClick_Accept.
        i_Popup.callback_Accept = OnAcceptQuit;
        i_Popup.callback_BackButton = OnBackButton;
    }

    public void OnAcceptQuit()
    {
        Application.Quit();
    }

    public void InitCoinHud()
    {
        // OnDestroy removes the same three handlers. The direct Update_Coin call shows the value
        // before any change fires.
        m_IconCoins.sprite = Singleton<AssetManager>.Instance.GetResourceTypeIcon(ResourceType.Gold);

        ProfileManager.m_GoldAnim.m_CallbackChange += Update_Coin;
        ProfileManager.m_GoldAnim.m_CallbackChange_Start += Update_Coin_Start;
        ProfileManager.m_GoldAnim.m_CallbackChange_End += Update_Coin_End;

        Update_Coin();
    }

    /// <summary>
    /// Clones the level prefab into the slot and resets local scale and position, since SetParent
    /// keeps world values. A matching m_GateLevel triggers the panel and is consumed. Otherwise, an
    /// unlocked level with zero stars whose gate is still locked but has its condition done is
    /// triggered too. Levels above the current level are only created.
    /// </summary>
    private LevelScrollPanel CreateLevel(Transform i_Parent, int i_Level)
    {
        var newItem = Instantiate(m_PrefabLevel);
        var newTransform = newItem.transform;
        newTransform.SetParent(i_Parent);
        newTransform.localScale = Vector3.one;
        newTransform.localPosition = Vector3.zero;

        var scrolLevel = newTransform.GetComponent<LevelScrollPanel>();
        scrolLevel.SetLevel(i_Level, this);

        if (LevelSelectorWindow.m_GateLevel == i_Level)
        {
            LevelSelectorWindow.m_GateLevel = -1;

            scrolLevel.OnClick_Panel();
        }
        else if (i_Level <= ProgressionManager.Instance.GetCurrentLevel())
        {
            ProgressionManager.Gate gateInfo = ProgressionManager.Instance.GetGateLevel(i_Level);

            if (ProgressionManager.Instance.GetStarsForLevel(i_Level) == 0)
            {
                if (gateInfo != null)
                {
                    if (!gateInfo.m_Unlocked && gateInfo.m_ConditionDone)
                    {
                        scrolLevel.OnClick_Panel();
                    }
                }
            }
        }

        return scrolLevel;
    }

    public void UpdatePanels()
    {
        for (int i = 0; i < m_LevelsScrollPanels.Count; i++)
        {
            m_LevelsScrollPanels[i].UpdatePanel();
        }
    }

    /// <summary>
    /// Gold handlers are removed unconditionally; the TravelPopup removal and the Gameflow
    /// unregister are guarded by Exists checks. The unregister passes a new delegate over the same
    /// method and target, which compares equal to the one registered in Awake.
    /// </summary>
    private void OnDestroy()
    {
        ProfileManager.m_GoldAnim.m_CallbackChange -= Update_Coin;
        ProfileManager.m_GoldAnim.m_CallbackChange_Start -= Update_Coin_Start;
        ProfileManager.m_GoldAnim.m_CallbackChange_End -= Update_Coin_End;

        if (WindowManager.Exists())
        {
            WindowManager.Instance.RemoveWindow(WindowID.ID.TravelPopup);
        }

        if (Gameflow.Exists())
        {
            Gameflow.Instance.UnregisterCallback(Gameflow.GameState.LevelSelector, Gameflow.CallbackType.Exit, new Gameflow.Callback(OnGameflowExit));
        }

    }

    /// <summary>
    /// Return target is this window in Navigation and next target is the nurture window in
    /// NurtureArea, with the animal selector scene loaded first. Assigning m_RemoveWindow after
    /// LoadWindow still works because LoadingWindow builds its step queue in Start and reads the
    /// field only when its RemoveWindow step fires.
    /// </summary>
    public void OnClick_Nurturing()
    {
        RemoveTitle();

        TutorialManager.Instance.ActionCompleted(TutorialAction.ClickNurture, 0.0f);

        SelectAnimalWindow.SetPrevious(WindowID.ID.LevelSelectorWindow, SceneID.ID.Navigation, Gameflow.GameState.LevelSelector);
        SelectAnimalWindow.SetNext(WindowID.ID.NurtureWindow, SceneID.ID.NurtureArea, Gameflow.GameState.Nurture);

        LoadingWindow.m_NextScene = SceneID.ID.AnimalSelector;
        LoadingWindow.m_NextWindow = WindowID.ID.SelectAnimalWindow;
        LoadingWindow.m_NextState = Gameflow.GameState.AnimalSelector;

        LoadingWindow.LoadWindow(LoadingWindow.LoadingType.TransitionGeneric);

        LoadingWindow.m_RemoveWindow = WindowID.ID.LevelSelectorWindow;
    }

    /// <summary>
    /// The last played level is recorded, and Awake anchors the map to it on return while it is
    /// unlocked. The level's theme picks the scene for the minigame step through
    /// TheatreThemeScenes. The energy cost is the standard value.
    /// </summary>
    public void PlayLevel(int level)
    {
        RemoveTitle();

        LevelSelectorWindow.m_LastLevelPlayed = level;

        ProgressionManager.m_CurrentLevel = level;
        ProgressionManager.m_CurrentTheme = DataManager.Instance.LevelProgressionDatas.GetLevelData(level).m_Theme;

        SelectAnimalWindow.m_EnergyLost = GameplayValues.Instance.m_EnergyLost_Standard;
        SelectAnimalWindow.SetPrevious(WindowID.ID.LevelSelectorWindow, SceneID.ID.Navigation, Gameflow.GameState.LevelSelector);
        SelectAnimalWindow.SetNext(WindowID.ID.ShowHudWindow, TheatreThemeScenes.GetScene(ProgressionManager.m_CurrentTheme), Gameflow.GameState.Minigame);

        LoadingWindow.m_NextScene = SceneID.ID.AnimalSelector;
        LoadingWindow.m_NextWindow = WindowID.ID.SelectAnimalWindow;
        LoadingWindow.m_NextState = Gameflow.GameState.AnimalSelector;
        LoadingWindow.m_RemoveWindow = WindowID.ID.LevelSelectorWindow;
        LoadingWindow.LoadWindow(LoadingWindow.LoadingType.TransitionGeneric);
    }

    public void RemoveTitle()
    {
        if (WindowManager.Instance.GetWindow(WindowID.ID.TitleWindow) != null)
        {
            WindowManager.Instance.RemoveWindow(WindowID.ID.TitleWindow);
        }
    }

    /// <summary>
    /// RectTransform of the level 0 panel, or null before any panel exists.
    /// </summary>
    public RectTransform GetStage1Panel
    {
        get
        {
            if (m_LevelsScrollPanels != null && m_LevelsScrollPanels.Count > 0)
                return m_LevelsScrollPanels[0].GetComponent<RectTransform>();

            return null;
        }
    }

    /// <summary>
    /// Registered in Awake for exit from the LevelSelector state, so leaving that state closes this
    /// window.
    /// </summary>
    public void OnGameflowExit()
    {
        Close();
    }

    public void Update_Coin_Start()
    {
        if (WindowManager.Instance.GetWindow(WindowID.ID.ShopPopup) || WindowManager.Instance.GetWindow(WindowID.ID.MessagePopup) || WindowManager.Instance.GetWindow(WindowID.ID.MessagePopup))
        {
            return;
        }
    }

    /// <summary>
    /// Same int truncation as the fashion screen: 12.7 shows as "12".
    /// </summary>
    public void Update_Coin()
    {
        m_CoinCount.text = ((int)ProfileManager.m_GoldAnim.Current()).ToString();
    }

    public void Update_Coin_End()
    {
        if (WindowManager.Instance.GetWindow(WindowID.ID.ShopPopup) || WindowManager.Instance.GetWindow(WindowID.ID.MessagePopup) || WindowManager.Instance.GetWindow(WindowID.ID.MessagePopup))
        {
            return;
        }
    }

    public void OnClick_Notifications()
    {
        WindowManager.Instance.AddWindow(WindowID.ID.NotificationsPopup);
    }

    public void OnClick_Shop()
    {
        WindowManager.Instance.AddWindow(WindowID.ID.ShopPopup);
    }

    public void OnClick_Options()
    {
        WindowManager.Instance.AddWindow(WindowID.ID.OptionPopup);
    }

    public void OnClick_Ads()
    {
        WindowManager.Instance.AddWindow(WindowID.ID.AdsPopup);
    }
}
