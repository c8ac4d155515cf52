/*
 * Runs a scene or window transition as a timed queue of steps. Callers set the static targets
 * (next scene, window to add, window to remove, state, callback) and call the static LoadWindow.
 * Start builds the queue, and WindowIdle runs one step at a time, pausing while a scene loads
 * asynchronously. Each step clears the static it used. EndLoading passes the next state to
 * Gameflow and closes the window, and WindowClosed resets m_AddWindowBefore to true.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using DaltaZo;

public class LoadingWindow : Window
{
    /// <summary>
    /// A queued step whose delay counts down only while it is first in the queue, then its callback
    /// runs.
    /// </summary>
    private class Action
    {
        public float m_Timer;
        public Callback m_Callback;

        public Action(float i_Timer, Callback i_Callback)
        {
            m_Timer = i_Timer;
            m_Callback = i_Callback;
        }
    }

    public delegate void Callback();

    public enum LoadingType
    {
        Loading,
        TransitionStage,
        TransitionGeneric
    }

    /// <summary>
    /// Each static is read by one queued step and reset there to None or null, so a value set for
    /// one transition does not carry into the next.
    /// </summary>
    public static Callback m_Callback = null;
    public static Gameflow.GameState m_NextState = Gameflow.GameState.None;
    public static WindowID.ID m_NextWindow = WindowID.ID.None;
    public static WindowID.ID m_RemoveWindow = WindowID.ID.None;
    public static SceneID.ID m_NextScene = SceneID.ID.None;
    public static AsyncOperation m_AsyncOperation = null;
    /// <summary>
    /// True adds m_NextWindow during the queue; false defers it to WindowClosed.
    /// </summary>
    public static bool m_AddWindowBefore = true;

    public TextMeshProUGUI m_LabelLoading = null;
    public Image m_LoadingFill = null;

    private float m_Timer = 0.0f;
    /// <summary>
    /// Scales every step delay; at 1.0 the delays are in seconds.
    /// </summary>
    private float m_DisplayTime = 1.0f;
    List<Action> m_Actions = new List<Action>();

    protected override void Start()
    {
        base.Start();

        // Time.deltaTime drives the step timers, so a time scale of 0 would stall the queue.
        Time.timeScale = 1;

        if (m_LoadingFill != null)
        {
            m_LoadingFill.fillAmount = 0;
        }

        m_LabelLoading.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Loading);

        m_Actions.Clear();

        // Delays add up because only the head counts down. Steps fire at about 0, 0.18, 0.48, 0.68
        // (LoadWindow), 0.98 and 1.38 seconds, or at 0, 0.18, 0.48, 0.78 and 1.18 without
        // LoadWindow, plus any wait on the async load.
        m_Actions.Add(new Action(0, new Callback(StartLoading)));
        m_Actions.Add(new Action(m_DisplayTime * 0.18f, new Callback(RemoveWindow)));
        m_Actions.Add(new Action(m_DisplayTime * 0.30f, new Callback(LoadScene)));

        if (m_AddWindowBefore)
        {
            m_Actions.Add(new Action(m_DisplayTime * 0.20f, new Callback(LoadWindow)));
        }

        m_Actions.Add(new Action(m_DisplayTime * 0.30f, new Callback(UserCallback)));
        m_Actions.Add(new Action(m_DisplayTime * 0.40f, new Callback(EndLoading)));
    }

    private bool IsMenuTypeState(Gameflow.GameState i_State)
    {
        return i_State == Gameflow.GameState.LevelSelector || i_State == Gameflow.GameState.None;
    }

    protected override void WindowOpened()
    {
        base.WindowOpened();

        // When a scene change is pending, Navigation is loaded in single mode as soon as the
        // window opens, which replaces the loaded scenes. The real target loads later in
        // LoadScene.
        if (m_NextScene != SceneID.ID.None)
        {
            SceneManager.LoadScene(SceneID.ID.Navigation.ToString());
        }
    }

    protected override void WindowIdle()
    {
        base.WindowIdle();

        // No step advances during an async load. At most one step fires per frame, and a zero
        // delay still waits for the first idle frame.
        if (m_AsyncOperation == null || m_AsyncOperation.isDone)
        {
            if (m_Actions.Count > 0)
            {
                m_Actions[0].m_Timer -= Time.deltaTime;

                if (m_Actions[0].m_Timer <= 0.0f)
                {
                    m_Actions[0].m_Callback();
                    m_Actions.RemoveAt(0);
                }
            }
        }
    }

    protected override void WindowClosed()
    {
        // In deferred mode the window is added here instead of in the queue. The flag is then
        // reset, so the next transition defaults to adding during the queue.
        if (!m_AddWindowBefore)
        {
            LoadWindow();
        }

        m_AddWindowBefore = true;
    }

    protected override void Update()
    {
        base.Update();

        if (m_LoadingFill != null && m_AsyncOperation != null)
        {
            // The fill follows the async load's progress, between 0 and 1.
            m_LoadingFill.fillAmount = m_AsyncOperation.progress;
        }
    }

    private void StartLoading()
    {
        Gameflow.Instance.StartLoading();
    }

    private void LoadScene()
    {
        if (m_NextScene != SceneID.ID.None)
        {
            // The operation is stored statically so WindowIdle can wait on it; clearing
            // m_NextScene prevents a second load.
            m_AsyncOperation = SceneManager.LoadSceneAsync(m_NextScene.ToString());
            m_NextScene = SceneID.ID.None;
        }
    }

    private void LoadWindow()
    {
        if (m_NextWindow != WindowID.ID.None)
        {
            WindowManager.Instance.AddWindow(m_NextWindow);
            m_NextWindow = WindowID.ID.None;
        }
    }

    private void RemoveWindow()
    {
        if (m_RemoveWindow != WindowID.ID.None)
        {
            WindowManager.Instance.RemoveWindow(m_RemoveWindow);
            m_RemoveWindow = WindowID.ID.None;
        }
    }

    private void UserCallback()
    {
        if (m_Callback != null)
        {
            m_Callback();
            m_Callback = null;
        }
    }

    private void EndLoading()
    {
        // Unused assets are unloaded before Gameflow is told that loading finished in m_NextState.
        // The state and the operation are then reset for the next transition.
        Resources.UnloadUnusedAssets();

        Gameflow.Instance.FinishLoading(m_NextState);

        m_NextState = Gameflow.GameState.None;
        m_AsyncOperation = null;

        Close();
    }

    private void EndLoading_Callback()
    {
        Close();
    }

    /// <summary>
    /// Does nothing on back except return true.
    /// </summary>
    public override bool OnBackButton()
    {
        return true;
    }

    /// <summary>
    /// Maps i_Type to the window ID to open: the loading window, the generic transition or the
    /// stage transition.
    /// </summary>
    public static void LoadWindow(LoadingType i_Type)
    {
        switch (i_Type)
        {
            case LoadingType.Loading:
                WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow);
                break;

            case LoadingType.TransitionGeneric:
                WindowManager.Instance.AddWindow(WindowID.ID.TransitionScreen_Generic);
                break;

            case LoadingType.TransitionStage:
                WindowManager.Instance.AddWindow(WindowID.ID.TransitionScreen_Stage);
                break;
        }
    }
}
