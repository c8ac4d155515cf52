/*
 * Runs one minigame level: it loads the level's timeline, creates every prop of every sequence up
 * front and hides it, then plays the sequences one at a time. Update counts down each sequence's
 * start delay and, once the character is in the water, either drops in the shuffled props
 * (SpawnProps, SetProp) or opens a gesture (CreateGesture, BeginAcrobatics, SetNextAcrobaticStep).
 * Props that must be cleared are tracked in m_ActiveProps; CompleteProp removes them, and when
 * none are left CompleteWaveTransition scores the wave by its elapsed time, changes the
 * spectators, may hand out fish, and then either arms the next sequence or shows the result
 * window. m_SequanceIndex and m_GestureIndex are the shared cursor into the timeline, and
 * m_WaitingOnNextSequance marks the gap between waves. The class also freezes and resumes time
 * around ads and app focus changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RenneVan;
using DaltaZo;
using SpilGames.Unity;
using SpilGames.Unity.Implementations;
using UnityEngine;
using Nurture;
using UnityEngine.EventSystems;
using SpilGames.Unity.Utils;

//Controlador principal da classe PropsManager.
public class PropsManager : Singleton<PropsManager>
{
    //Caminho para o asset de fases.
    public const string assetPath = "Minigame/Levels/";

    //Timeline atual.
    TimelineContainer m_Timeline = null;

    //Index da sequencia atual.
    private int m_SequanceIndex = 0;

    //Index do gesto atual.
    private int m_GestureIndex = 0;

    //Flag para aguardar a proxima sequencia.
    private bool m_WaitingOnNextSequance = false;

    //Flag do modo do gestos.
    [HideInInspector]
    public bool m_InGestureMode = false;

    //Timer para a próxima sequência.
    private float m_Timer = 0f;

    //Timer da sequência cronometrada.
    private float m_SequanceTimer = 0f;

    //Número de espectadores somados na última sequência.
    private int m_SpectatorChangeRef = 0;

    //Controlador derivado de Acrobatics Container.
    AcrobaticsContainer m_AcrobaticsContainer = null;

    //Contador de interações do jogador ainda aguardadas.
    private int m_WaitingCount = 0;

    //Flag para adiar as dicas enquanto algo acessório esta acontecendo
    private bool m_WaitingForInput = false;

    //Constantes do minigame.
    public static MinigameConstants constants;

    //Referência para o personagem atual.
    public MinigameCharacter m_CurrentCharacter = null;

    //Controlador de movimento do jogador.
    public MovementController m_Controller = null;

    //Referencia para o FashionManager.
    public FashionManager m_FashionManager = null;

    //Posição para onde o jogador deve retornar após coletar um prop.
    public Vector3 m_CharacterReturnPosition;

    //Posição onde o personagem ficará no modo de "surfando" na água.
    public Vector3 m_SplashPosition;

    //Posição para onde o personagem deve voltar durante o gesto.
    public Vector3 m_ReturnPositionGesture;

    //Posição do jogador em modo gesto.
    public Vector3 m_GesturePosition;

    //Posição final do jogador.
    public Vector3 m_EndPosition;

    //Handler dos espectadores.
    public SpectatorHandler m_SpectatorHandler = null;

    //Prefab do EventSystem
    public EventSystem m_EventSystem = null;

    //Curva de animação do surgimento.
    public AnimationCurve m_SpawningCurve = null;

    //Curva de animação do desaparecimento.
    public AnimationCurve m_DespawnCurve = null;

    //Posição onde o Fish deve ser instanciado.
    public Transform m_FishStartPosition = null;

    //Referência para o LevelData.
    public LevelData m_LevelData = null;

    //Máscara de colisão dos gestos.
    public LayerMask m_GestureMask;

    //Referência para o AcrobaticsHandler.
    public AcrobaticsHandler m_AcrobaticsHandler;

    //Posições de origem dos confetes.
    public Transform[] m_ConfettiPositions = null;

    //Cor padrão da cadeira.
    public Color m_SeatDefaultColor;

    //modelo da cadeira.
    public GameObject m_SeatVisual = null;

    //Nível Atual.
    public GameObject m_CurrentLevel = null;

    //Referência para o MinigameTrainer.
    public MinigameTrainer m_Trainer = null;

    //Cache da referência para o objeto que contém a iluminação do show.
    private GameObject m_FxSpotlight = null;

    /// <summary>
    /// Props the player still has to clear in the current wave, mapped to their data.
    /// CompleteWaveTransition starts when this becomes empty, so every entry added here must
    /// eventually pass through CompleteProp. Dictionary.Add throws if the same object is registered
    /// twice.
    /// </summary>
    private Dictionary<GameObject, PropData> m_ActiveProps = new Dictionary<GameObject, PropData>();
    /// <summary>
    /// Props that stay in the scene but do not block the end of the wave. CompleteWaveTransition
    /// scales them away, skipping entries that are null or inactive.
    /// </summary>
    private List<GameObject> m_PersistentProps = new List<GameObject>();

    /// <summary>
    /// Countdown in unscaled seconds used by Update while the time scale is zero; each time it runs
    /// out, the focus and pause handlers are called to resume, and it is set back to 2.
    /// </summary>
    private float m_TimerUnpause = 2f;

    public Vector3 m_LevelBounds = new Vector3(-12,-6,12);
    /// <summary>
    /// Coins of the current wave. When CompleteProp removes the last one, OnAllCoinsCollected fires
    /// with COIN_BONUS_CONSTANT.
    /// </summary>
    private List<GameObject> m_CoinList = new List<GameObject>();

    /// <summary>
    /// Props that have reported the end of their spawn in the current sequence. CompleteSpawn
    /// empties it once the count reaches the sequence's prop count.
    /// </summary>
    public List<Prop> m_PropsSpawned = new List<Prop>();

    /// <summary>
    /// Keyed by sequence index from 0 to sequence count minus 1. Start fills it with the already
    /// instantiated, inactive props of each sequence.
    /// </summary>
    public Dictionary<int, List<Prop>> m_SequanceObjects = new Dictionary<int, List<Prop>>();
    /// <summary>
    /// Set by the focus and pause handlers; while true, Update stops the sequence timer.
    /// </summary>
    private bool m_Paused = false;
    /// <summary>
    /// Becomes true only after every prop of the current sequence has called CompleteSpawn, and is
    /// reset at the start of SpawnProps.
    /// </summary>
    public bool m_SpawningPhaseComplete;

    /// <summary>
    /// World coordinates that SetProp applies to props locked to the surface, bottom, left or
    /// right.
    /// </summary>
    public static float m_SurfacePosition = 2.5f;
    public static float m_BottomPosition = -16.4f;
    public static float m_LeftPosition = -17.5f;
    public static float m_RightPosition = 13.5f;

    public static float m_ZDragCustomProp = -10f;

    /// <summary>
    /// While true, Update ignores touch and mouse input in gesture mode.
    /// </summary>
    public bool m_IsPaused = false;

    /// <summary>
    /// Filled lazily by Update once the HUD window exists, together with m_CameraIcons.
    /// </summary>
    [HideInInspector]
    public Transform m_ParentIcons;

    [HideInInspector]
    public Camera m_CameraIcons;
    /// <summary>
    /// The equipped lower fashion item, looked up only once (guarded by m_CheckLower) the first
    /// time CompleteProp scores a non-fish prop during a wave.
    /// </summary>
    FashionLower m_EquipFashionLower = null;
    bool m_CheckLower = true;

    /// <summary>
    /// Stops the sequence timer; SetNextAcrobaticStep sets it back to false when a gesture's
    /// acrobatics end.
    /// </summary>
    [HideInInspector]
    public bool m_TimerStopped = false;

    [HideInInspector]
    public bool m_DoubleJump = false;

    /// <summary>
    /// Bonus passed to OnAllCoinsCollected when the wave's last coin is cleared.
    /// </summary>
    public int COIN_BONUS_CONSTANT = 100;

    public delegate void onWaveCompletion();
    public event onWaveCompletion OnWaveCompletion;

    public delegate void onAllCoinsCollected(int coins);
    public event onAllCoinsCollected OnAllCoinsCollected;

    public delegate void onGestureCompleted(int coins, String text);
    public event onGestureCompleted OnGestureCompleted;

    public delegate void onPropComplete(PropData propBase, bool dontApplyMultiplier);
    /// <summary>
    /// Raised by CompleteProp with the completed prop's data, only for props in m_ActiveProps and
    /// only when the caller asks for score.
    /// </summary>
    public event onPropComplete OnPropComplete;

    public delegate void onAddedSpawnComplete();
    /// <summary>
    /// Raised by CompleteSpawn once all props of the current sequence have finished spawning.
    /// </summary>
    public event onAddedSpawnComplete OnAddedSpawnComplete;

    public static MinigameConstants m_Constants
    {
        get
        {
            // Loaded from Resources on first access. If the asset cannot be loaded, the field
            // stays null and the load is tried again on every access.
            if (constants == null)
            {
                constants = (MinigameConstants)Resources.Load("Minigame/MinigameConstants");
            }
            return constants;
        }
    }

    public override void Awake()
    {
        base.Awake();
        // The ad handlers are subscribed here and removed in OnDestroy, so they live exactly as
        // long as this object.
        Spil.Instance.OnAdStarted += AdOpened;
        Spil.Instance.OnAdFinished += AdFinished;
    }
    public void AdOpened()
    {
        // A zero time scale freezes scaled-time gameplay during the ad; music and crowd sound are
        // paused separately because they do not follow the time scale here.
        Time.timeScale = 0;
        AudioManager.Instance.Pause(ProfileManager.Instance.m_CurrentMusic);
        m_SpectatorHandler.PauseCheeringSound();
    }
    public void AdFinished(SpilAdFinishedResponse response)
    {
        // Restores normal speed and the music stored in the profile when the ad ends, whatever its
        // result.
        Time.timeScale = 1;
        AudioManager.Instance.Play(ProfileManager.Instance.m_CurrentMusic);
        m_SpectatorHandler.RestartCheeringSound();
    }
    //Funcao que configura o timeline na fase atual.
    public void SetTimeline(TimelineContainer timeline)
    {
        m_Timeline = timeline;
        // Arms Update so that the first sequence starts when its start delay has run out.
        m_WaitingOnNextSequance = true;

        if (timeline.m_Timeline.m_Sequences.Count > 0)
        {
            // m_SequanceIndex is still 0 on the first call, so this reads the first sequence's
            // delay. With no sequences the timer keeps its value, and Update never starts anything
            // because it also requires a count above 0.
            m_Timer = timeline.m_Timeline.m_Sequences[m_SequanceIndex].startDelay;
        }

        m_SpectatorHandler.InitialNumberOfSpectators = timeline.m_Timeline.m_InitialNumberOfSpectators;
        // The initial spectator count comes from the timeline and the maximum is reset, so
        // SetProp's later decrements start from a fresh limit.
        m_SpectatorHandler.ResetMaxSpectator();
    }

    // Use this for initialization
    public void Start()
    {
        //Carrega a referência para o FashionManger.
        m_FashionManager = FashionManager.Instance;

        //Carrega a referência para o EventSystem.
        EventSystem eventSystem = FindObjectOfType(typeof(EventSystem)) as EventSystem;

        //Carrega a timeline inicial do manager.
        TimelineContainer levelTimeline = FindObjectOfType<TimelineContainer>();

        // Music is started and recorded in the profile so the ad and focus handlers can pause and
        // resume the same track.
        TutorialManager.Instance.PreloadPopup();

        AudioManager.Instance.Play(AudioID_Global.mus_tropical_stage);
        ProfileManager.Instance.m_CurrentMusic = AudioID_Global.mus_tropical_stage;
        ApplicationManager.Instance.StopMusicExept(AudioID_Global.mus_tropical_stage);

        // With no TimelineContainer already in the scene, the level is built from the progression
        // data for the current level; otherwise the scene's own timeline is used with an empty
        // LevelData.
        if (levelTimeline == null)
        {
            if (DataManager.Instance.LevelProgressionDatas != null)
            {
                // If the progression data is missing, m_LevelData keeps whatever was assigned in
                // the Inspector, and its prefab is instantiated below.
                m_LevelData = DataManager.Instance.LevelProgressionDatas.GetLevel(ProgressionManager.m_CurrentLevel).Load<LevelData>();
            }

            // The level prefab is placed 3.75 units along +X. Its timeline is taken from its
            // children.
            GameObject level = Instantiate(m_LevelData.levelPrefab, Vector3.right * 3.75f, Quaternion.identity);
            m_CurrentLevel = level;
            SetTimeline(level.GetComponentInChildren<TimelineContainer>());
            // The "(Clone)" suffix Unity adds to instantiated objects is removed so the tracked
            // name matches the prefab. The boolean is false here and true in the scene-timeline
            // branch.
            Spil.Instance.TrackLevelStartEvent(level.name.Replace("(Clone)", string.Empty), false);
        }
        else
        {
            m_LevelData = new LevelData();
            SetTimeline(levelTimeline);
            m_CurrentLevel = levelTimeline.gameObject;
            Spil.Instance.TrackLevelStartEvent(levelTimeline.name.Replace("(Clone)", string.Empty), true);
        }

        // An EventSystem is created from the prefab only when the scene has none, so UI input
        // works without creating a second one.
        if (eventSystem == null) Instantiate(m_EventSystem, Vector3.zero, Quaternion.identity);

        Renderer meshRenderer = m_SeatVisual.GetComponent<Renderer>();
        // Only the fourth material slot of the seat renderer gets the default colour; this throws
        // if the renderer has fewer than four materials.
        meshRenderer.materials[3].SetColor("_MainColor", m_SeatDefaultColor);

        // Nothing is pre-instantiated and no popup callback is registered when no timeline was
        // found.
        if (m_Timeline == null) return;

        GameObject timelineObjectsParent = new GameObject("TimelineObjects");
        GameObject iconsParent = new GameObject("IconsParent");

        // Each prop of each sequence is loaded now, parented under "TimelineObjects" and
        // deactivated, so SpawnProps only has to enable and place existing objects.
        for (int i = 0; i < m_Timeline.m_Timeline.m_Sequences.Count; i++)
        {
            m_SequanceObjects.Add(i, new List<Prop>());

            for (int j = 0; j < m_Timeline.m_Timeline.m_Sequences[i].props.Count; j++)
            {
                Prop prop = m_Timeline.m_Timeline.m_Sequences[i].props[j];
                prop.LoadObject(true);

                m_SequanceObjects[i].Add(prop);
                prop.instantiatedObject.transform.SetParent(timelineObjectsParent.transform);

                prop.instantiatedObject.SetActive(false);
            }
        }
        // Unregistered in OnDestroy; the start popup is added each time the Minigame state is
        // entered.
        Gameflow.Instance.RegisterCallback(Gameflow.GameState.Minigame, Gameflow.CallbackType.Enter, AddStartShowPopup);
    }

    void AddStartShowPopup()
    {
        // Level 0 gets no start popup; EndOfIntro sends it to the tutorial instead.
        if (ProgressionManager.m_CurrentLevel != 0 && Gameflow.Instance.CurrentState == Gameflow.GameState.Minigame)
        {
            WindowManager.Instance.AddWindow(WindowID.ID.StartShowPopup);
        }
    }

    /// <summary>
    /// Unity passes true when the app gains focus. Gaining focus with no pause popup open resumes
    /// time and crowd sound; losing focus either opens the pause popup through the HUD's pause
    /// button or freezes time directly.
    /// </summary>
    public void OnApplicationFocus(bool pause)
    {
        ShowHudWindow m_ShowHudWindow = WindowManager.Instance.GetWindow(WindowID.ID.ShowHudWindow) as ShowHudWindow;
        PausePopup m_PausePopup = WindowManager.Instance.GetWindow(WindowID.ID.PausePopup) as PausePopup;

        if (pause && m_PausePopup == null)
        {
            if (m_PausePopup == null)
            {
                Time.timeScale = 1f;
                m_Paused = false;
            }
            m_SpectatorHandler.RestartCheeringSound();
        }
        else if (!pause)
        {
            // The pause popup is used only on levels above 0, when the HUD is open and its pause
            // button is visible; in any other case time is frozen without a popup.
            if (m_PausePopup == null && m_ShowHudWindow != null && m_ShowHudWindow.m_BtnPause.activeInHierarchy && ProgressionManager.m_CurrentLevel > 0)
            {
                m_ShowHudWindow.m_BtnPause.GetComponent<Animator>().SetTrigger("Bounce");
                m_ShowHudWindow.OnClick_Pause();
            }
            else
            {
                Time.timeScale = 0f;
                m_Paused = true;
            }
            m_SpectatorHandler.PauseCheeringSound();
        }
    }

    /// <summary>
    /// Same logic as OnApplicationFocus with the flag inverted: pause true freezes, pause false
    /// resumes, and an open pause popup keeps the game frozen.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        ShowHudWindow m_ShowHudWindow = WindowManager.Instance.GetWindow(WindowID.ID.ShowHudWindow) as ShowHudWindow;
        PausePopup m_PausePopup = WindowManager.Instance.GetWindow(WindowID.ID.PausePopup) as PausePopup;

        if (!pause && m_PausePopup == null)
        {
            if (m_PausePopup == null)
            {
                Time.timeScale = 1f;
                m_Paused = false;
            }
            m_SpectatorHandler.RestartCheeringSound();
        }
        else if(pause)
        {
            if (m_PausePopup == null && m_ShowHudWindow != null && m_ShowHudWindow.m_BtnPause.activeInHierarchy && ProgressionManager.m_CurrentLevel > 0)
            {
                m_ShowHudWindow.m_BtnPause.GetComponent<Animator>().SetTrigger("Bounce");
                m_ShowHudWindow.OnClick_Pause();
            }
            else
            {
                Time.timeScale = 0f;
                m_Paused = true;
            }
            m_SpectatorHandler.PauseCheeringSound();
        }
       
    }
    /// <summary>
    /// Grants the prop quantity unlocked by the current level, if any, and saves the DataManager
    /// data right away. Returns false when the level unlocks nothing.
    /// </summary>
    public bool AddPropQuantity()
    {
        bool added = false;
        PropUnlockDatas.Data data = DataManager.Instance.PropUnlockDatas.GetData(ProgressionManager.m_CurrentLevel);

        if (data != null)
        {
            // The quantity is added, not assigned, so each call adds the unlock amount again.
            DataManager.Instance.m_CustomQtyRef[data.m_Data.name] += data.m_Quantity;
            added = true;
            SaveServerManager.Instance.SaveSpecific(typeof(DataManager).ToString());
        }
        return added;
    }

    public override void OnDestroy()
    {
        Gameflow.Instance.UnregisterCallback(Gameflow.GameState.Minigame, Gameflow.CallbackType.Enter, AddStartShowPopup);
        // Time scale is global in Unity, so it is set back to 1 here; otherwise a frozen minigame
        // would leave the next scene frozen.
        Time.timeScale = 1f;
        Spil.Instance.OnAdStarted -= AdOpened;
        Spil.Instance.OnAdFinished -= AdFinished;
    }

    //Define o personagem a interagir com a fase atual.
    public void SetCharacter(MinigameCharacter character)
    {
        // Subscribes to the character's acrobatics step event and freezes its controls; EndOfIntro
        // unfreezes them.
        m_CurrentCharacter = character;
        m_CurrentCharacter.OnAcrobaticsStepReached += OnAcrobaticsStepReached;
        m_CurrentCharacter.FreezeControls = true;
        // The fashion manager is pointed at this character before equipping, so the current
        // animal's items go onto it.
        m_FashionManager.m_Character = character.gameObject.GetComponent<FashionCharacter>();
        m_FashionManager.EquipCurrentAnimal();
    }

    //Funcao chamada no final do loop em que a rotina de intro do jogo
    //repete a animacao dos quatro para finalizar, o personagem orinetado
    //na cadeira, comemorando.
    public void EndOfIntro()
    {
        m_Trainer.EndOfIntro();
        //Libera o personagem para andar pela fase.
        m_CurrentCharacter.FreezeControls = false;

        // Only the first Tropical level in the Minigame state enters the tutorial; every other
        // start removes the start popup and lets the HUD check double jump.
        if (ProgressionManager.m_CurrentLevel == 0 && ProgressionManager.m_CurrentTheme == TheatreTheme.Tropical && Gameflow.Instance.CurrentState == Gameflow.GameState.Minigame)
        {
            TutorialManager.Instance.EnterStage1();

        }
        else
        {
            WindowManager.Instance.RemoveWindow(WindowID.ID.StartShowPopup);
            var m_ShowHudWindow = WindowManager.Instance.GetWindow(WindowID.ID.ShowHudWindow) as ShowHudWindow;
            m_ShowHudWindow.ValidDoubleJump();
        }
    }

    public void LoadTrainer()
    {
        GameObject trainer = null;
        // Any gender other than Boy, including unset values, loads the girl trainer.
        switch (ProfileManager.Instance.TrainerGender)
        {
            case Gender.Boy:
                trainer = Instantiate(Resources.Load("Minigame/Trainer/TrainerBoy", typeof(GameObject))) as GameObject;
                break;
            case Gender.Girl:
                trainer = Instantiate(Resources.Load("Minigame/Trainer/TrainerGirl", typeof(GameObject))) as GameObject;
                break;

            //Valor Deafult.
            default:
                trainer = Instantiate(Resources.Load("Minigame/Trainer/TrainerGirl", typeof(GameObject))) as GameObject;
                break;
        }
        // Position and rotation are copied from the spectator handler's trainer marker, and
        // m_Trainer is set so the wave transition and fish spawning can drive it.
        trainer.transform.position = m_SpectatorHandler.m_TrainerPosition.position;
        trainer.transform.localEulerAngles = m_SpectatorHandler.m_TrainerPosition.localEulerAngles;
        m_Trainer = trainer.GetComponent<MinigameTrainer>();
    }

    // Update is called once per frame
    public void Update()
    {
        // Looked up again each frame until the HUD window exists; the icons camera is taken from
        // the first Camera under the "Windows" object.
        if (m_ParentIcons == null)
        {
            Window window = WindowManager.Instance.GetWindow(WindowID.ID.ShowHudWindow);
            if (window != null)
            {
                m_CameraIcons = GameObject.Find("Windows").transform.GetComponentInChildren<Camera>();
                m_ParentIcons = window.GetComponent<ShowHudWindow>().m_IconsParent;
            }
        }



        // Nothing below runs during the intro camera, including the sequence countdown.
        if (MinigameCamera.Instance.m_InIntro) return;
        // Acts as a watchdog: while the time scale is zero, unscaled time is counted, and every 2
        // seconds both handlers are called as if the app had focus again. They resume play unless
        // a pause popup is open, so a zero time scale without that popup lasts about two seconds.
        if (Time.timeScale == 0)
        {
            m_TimerUnpause -= Time.unscaledDeltaTime;
            if (m_TimerUnpause <= 0)
            {
                OnApplicationFocus(true);
                OnApplicationPause(false);
                m_TimerUnpause = 2;
            }
        }
        if (m_WaitingOnNextSequance)
        {
            // The camera is sent back to its normal state on every frame of the gap between waves.
            MinigameCamera.Instance.ChangeState(MinigameCamera.States.Normal, 2f, -1f, false);
            // The next wave starts only when the delay has run out and the character is in the
            // water, so a character out of the water holds the wave back even after the timer
            // passes zero.
            if (m_Timer <= 0 && m_CurrentCharacter != null && m_CurrentCharacter.IsInWater && m_Timeline.m_Timeline.m_Sequences.Count > 0)
            {
                if (!m_Timeline.m_Timeline.m_Sequences[m_SequanceIndex].isGesture)
                {
                    StartCoroutine(SpawnProps());
                }
                else
                {
                    CreateGesture();
                }

                m_WaitingOnNextSequance = false;
                // The sequence timer restarts with each wave; CompleteWaveTransition later turns
                // its value into the spectator change.
                m_SequanceTimer = 0f;
            }

            // The countdown uses scaled time, so it stops while the game is frozen.
            m_Timer -= Time.deltaTime;
        }
        else if (!m_TimerStopped && !m_Paused)
        {
            // Elapsed wave time grows only while the wave is running and neither the acrobatics
            // stop flag nor the focus pause is set.
            m_SequanceTimer += Time.deltaTime;
        }

        if (m_InGestureMode)
        {
            // Each moving touch is cast into the scene to collect gesture coins along the swipe
            // path.
            if (!m_IsPaused && Input.touchCount > 0)
            {
                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Moved)
                    {
                        Vector3 screenPos = touch.position;
                        // ScreenToWorldPoint needs a distance from the camera, taken from the
                        // camera's maximum Z position.
                        screenPos.z = -MinigameCamera.Instance.m_MaxPosZ;

                        Vector3 mousePos = Camera.main.ScreenToWorldPoint(screenPos);
                        // The ray starts at z = -20 and travels along +Z for up to 1000 units
                        // against the gesture mask only.
                        mousePos.z = -20;

                        RaycastHit hitInfo = new RaycastHit();
                        bool hit = Physics.Raycast(mousePos, Vector3.forward, out hitInfo, 1000f, m_GestureMask);

                        if (hit)
                        {
                            CoinGesture coin = hitInfo.collider.GetComponent<CoinGesture>();

                            if (coin != null)
                            {
                                coin.Collect();
                            }
                        }
                    }
                }
            }

            // Holding the mouse button does the same raycast, so gestures work with a mouse as
            // well as with touch.
            if (!m_IsPaused && Input.GetMouseButton(0))
            {
                Vector3 screenPos = Input.mousePosition;
                screenPos.z = -MinigameCamera.Instance.m_MaxPosZ;

                Vector3 mousePos = Camera.main.ScreenToWorldPoint(screenPos);
                mousePos.z = -20;

                RaycastHit hitInfo = new RaycastHit();
                bool hit = Physics.Raycast(mousePos, Vector3.forward, out hitInfo, 1000f, m_GestureMask);

                if (hit)
                {
                    CoinGesture coin = hitInfo.collider.GetComponent<CoinGesture>();

                    if (coin != null)
                    {
                        coin.Collect();
                    }
                }
            }
        }
    }

    //Cria o modo de gesto
    public void CreateGesture()
    {
        // Gesture mode turns on the swipe raycasts in Update. The gesture is picked by
        // m_GestureIndex within the current sequence, so SetNextAcrobaticStep can call this again
        // for the next gesture.
        m_InGestureMode = true;
        m_CurrentCharacter.ChangeMovementState(MinigameCharacter.MovementStates.MoveToGestureDefault);

        GestureObject gesture = m_Timeline.m_Timeline.m_Sequences[m_SequanceIndex].gestures[m_GestureIndex];

        MinigameCamera.Instance.ChangeState(MinigameCamera.States.Object, 0.3f, -1f, true);
        // The gesture prefab is placed at (-1, -1, 0), and the camera zooms on it with black bars
        // until CompleteWaveTransition removes them.
        MinigameGestures instantiatedGesture = Instantiate(gesture.data.m_GesturePrefab, Vector3.zero + Vector3.left + Vector3.down, Quaternion.identity);
        MinigameCamera.Instance.m_PositionZoom = instantiatedGesture.transform;
        MinigameCamera.Instance.AddBlackBars();
    }

    //Corotina que invoca os props da fase.
    public IEnumerator SpawnProps()
    {
        // The character's drag event is hooked here so WaitForUserInput can count drags during the
        // wave.
        TutorialManager.Instance.ActionCompleted(TutorialAction.BuildTutorial_Rotate);
        m_SpawningPhaseComplete = false;
        m_CurrentCharacter.OnDrag += WaitForUserInput;
        m_InGestureMode = false;
        List<Prop> sequance = m_SequanceObjects[m_SequanceIndex];
        // The shuffle reorders the list stored in m_SequanceObjects itself, since the local
        // variable refers to the same list object.
        RandomPropsList(ref sequance);

        // Props are enabled and placed one at a time, 0.03 seconds apart.
        for (int i = 0; i < sequance.Count; i++)
        {
            sequance[i].instantiatedObject.SetActive(true);
            SetProp(sequance[i], sequance[i].prefabObject);
            yield return new WaitForSeconds(0.03f);
        }
    }

    //Randomiza um a lista de props.
    public void RandomPropsList(ref List<Prop> propList)
    {
        // Fisher–Yates shuffle: Random.Range with ints excludes its upper bound, so randomIndex is
        // in [i, Count-1]. With 3 items, i=0 picks from 0..2, i=1 from 1..2, and i=2 swaps the
        // last item with itself.
        for (int i = 0; i < propList.Count; i++)
        {
            Prop temp = propList[i];
            int randomIndex = UnityEngine.Random.Range(i, propList.Count);
            propList[i] = propList[randomIndex];
            propList[randomIndex] = temp;
        }
    }

    /// <summary>
    /// Called once a prop finishes spawning. Repeated reports for the same prop are ignored, and
    /// when the count reaches the sequence's prop count every spawned prop is told its spawn is
    /// complete, the event fires and the list is emptied for the next wave.
    /// </summary>
    public void CompleteSpawn(Prop obj)
    {

        if (!m_PropsSpawned.Contains(obj))
        {
       
            m_PropsSpawned.Add(obj);

            if (m_PropsSpawned.Count >= m_Timeline.m_Timeline.m_Sequences[m_SequanceIndex].props.Count)
            {
                // last object in the sequence has been spawned
                m_SpawningPhaseComplete = true;

                foreach (Prop prop in m_PropsSpawned)
                {
                    if (prop.instantiatedObject != null)
                    {
                        prop.instantiatedObject.GetComponent<PropBase>().SpawnCompleted();
                    }
                }
               
                if (OnAddedSpawnComplete != null)
                {
                    OnAddedSpawnComplete();
                }
                m_PropsSpawned.Clear();
            }
        }
    }

    /// <summary>
    /// Counts accepted drags. A drag within one second of an accepted one is ignored. SpawnFish
    /// sets the count to 1, so the first accepted drag lowers it to 0 and the second unsubscribes
    /// and lowers it to -1.
    /// </summary>
    public void WaitForUserInput()
    { 
        // there is another toutch inside a time since the last one
        if (m_WaitingForInput)
            return;

        if (m_WaitingCount <= 0)
        {
            m_CurrentCharacter.OnDrag -= WaitForUserInput;
        }
        m_WaitingCount -= 1;
        m_WaitingForInput = true;
        // Invoke finds the method by name, so renaming AfterDelayTutorialEnd stops the one-second
        // lockout from ever ending.
        Invoke("AfterDelayTutorialEnd", 1f);
    }

    public void AfterDelayTutorialEnd()
    {
        m_WaitingForInput = false;
    }

    /// <summary>
    /// Decides whether a prop must be cleared to end the wave, then places it. Disappearing props
    /// and tokens for the current animal type go into m_ActiveProps; anything else is persistent.
    /// </summary>
    public void SetProp(Prop prop, PropData data)
    {
        AnimalToken token = prop.instantiatedObject.GetComponent<AnimalToken>();

        if (token == null)
        {
            if (data.doesDisappear)
            {
                m_ActiveProps.Add(prop.instantiatedObject, data);
            }
            else
            {
                m_PersistentProps.Add(prop.instantiatedObject);
            }
        }
        else
        {
            if (token.m_AnimalTypeNeeded == ProgressionManager.m_CurrentAnimalType)
            {
                m_ActiveProps.Add(prop.instantiatedObject, data);
            }
            else
            {
                // A token for another animal type is only persistent, so it is also taken off the
                // spectator maximum.
                m_PersistentProps.Add(prop.instantiatedObject);
                //Deve tirar o espectador de referência que derá.
                m_SpectatorHandler.mMaxSpectator -= 1;
            }
        }

        PropBase propScript = prop.instantiatedObject.GetComponent<PropBase>();

        // A position lock overrides the timeline's spawn point: Surface and Bottom set only Y,
        // while Left and Right put the prop on the surface at the fixed X.
        if (propScript.m_PositionLock == PropBase.PositionLock.Surface) 
        {
            prop.spawnPosition.y = m_SurfacePosition;
        }
        else if (propScript.m_PositionLock == PropBase.PositionLock.Bottom) 
        {
            prop.spawnPosition.y = m_BottomPosition;
        }
        else if (propScript.m_PositionLock == PropBase.PositionLock.Left) 
        {
            prop.spawnPosition.y = m_SurfacePosition;
            prop.spawnPosition.x = m_LeftPosition;
        }
        else if (propScript.m_PositionLock == PropBase.PositionLock.Right) 
        {
            prop.spawnPosition.y = m_SurfacePosition;
            prop.spawnPosition.x = m_RightPosition;
        }

        // The prop is placed 10 units above its spawn position.
        prop.instantiatedObject.transform.position = prop.spawnPosition + Vector3.up * 10;
        propScript.timelineObject = prop;

        // The exact type is compared, so a subclass of Coin is not counted in m_CoinList.
        if (propScript.GetType() == typeof(Coin))
        {
            m_CoinList.Add(propScript.gameObject);
        }

        // Only timelines whose name contains "CustomLevel" add the extra props stored in the
        // custom show data.
        if (m_Timeline.name.Contains("CustomLevel"))
        {
            foreach (PropData.AddedProp addedProp in data.customShowObject[prop.customIndex].m_AddedProps)
            {
                GameObject tempObj = addedProp.m_Data.linkedObject.Load<GameObject>();
                // Each added prop's offset is stored under "added" plus its index in the list.
                Vector3 spawnedPosition = (Vector3)prop.RetrieveValue("added" + data.customShowObject[prop.customIndex].m_AddedProps.IndexOf(addedProp));

                // The parent was just placed 10 units above spawnPosition, so subtracting 10 here
                // puts the added prop at spawnPosition plus its offset.
                GameObject tempObjInstatiated = Instantiate(tempObj, propScript.transform.position + spawnedPosition - Vector3.up * 10, Quaternion.identity);
                PropBase tempPropInstatiated = tempObjInstatiated.GetComponent<PropBase>();
                tempPropInstatiated.m_IsPartOfAnotherProp = true;

                if (tempPropInstatiated.GetType() == typeof(Coin))
                {
                    m_CoinList.Add(tempPropInstatiated.gameObject);
                }

                SetAddedData(tempObjInstatiated, addedProp.m_Data);
            }
        }
    }

    /// <summary>
    /// Same active or persistent split as SetProp for added props, without placement or the
    /// spectator decrement.
    /// </summary>
    public void SetAddedData(GameObject go, PropData data)
    {
        AnimalToken token = go.GetComponent<AnimalToken>();

        if (token == null)
        {
            if (data.doesDisappear)
            {
                m_ActiveProps.Add(go, data);
            }
            else
            {
                m_PersistentProps.Add(go);
            }
        }
        else
        {
            if (token.m_AnimalTypeNeeded == ProgressionManager.m_CurrentAnimalType)
            {
                m_ActiveProps.Add(go, data);
            }
            else
            {
                m_PersistentProps.Add(go);
            }
        }
    }

    /// <summary>
    /// Scores and removes one prop after an optional delay. Only props still in m_ActiveProps raise
    /// OnPropComplete, can trigger the wave end or are counted against coins. The FX and the final
    /// disable or pool run for any object.
    /// </summary>
    public IEnumerator CompleteProp(GameObject prop, bool giveScore, float timeDestroy, bool scale = true, bool doNotPlayFX = false, bool dontApplyMultiplier = false, bool pool = false)
    {
        if (m_ActiveProps.ContainsKey(prop))
        {
            if (giveScore && OnPropComplete != null)
            {
                OnPropComplete(m_ActiveProps[prop], dontApplyMultiplier);
            }

            // Fish and props completed during the gap between waves do not spawn the lower item's
            // obstacle effect.
            if (!m_WaitingOnNextSequance && !prop.name.Contains("Fish"))
            {
                if (m_CheckLower)
                {
                    m_CheckLower = false;
                    string lower = m_FashionManager.GetCurrentByType(FashionDatas.ItemType.Lower);
                    // An empty string means no lower item is equipped, so m_EquipFashionLower
                    // stays null and no effect is spawned.
                    if (lower != string.Empty)
                    {
                        FashionDatas.Data _d = DataManager.Instance.FashionDatas.GetDataByID(lower);
                        m_EquipFashionLower = _d.m_Prefab.Load<FashionLower>();
                    }

                }
                if (m_EquipFashionLower != null)
                {
                    GameObject fx = m_EquipFashionLower.m_PrefabObstacle.Load<GameObject>();
                    GameObject ins = Instantiate(fx);
                    ins.transform.position = m_CurrentCharacter.transform.position;
                }
            }
        }

    
        if (!doNotPlayFX && prop != null && prop.transform != null)
        {

            // The completion effect is placed 2 units toward the camera side on Z.
            Singleton<MinigameFXManager>.Instance.Instantiate(Singleton<MinigameFXManager>.Instance.fx_Prop_Complete, prop.transform.position + Vector3.back * 2);
            
        }

        // The prop stays registered during this wait; the second ContainsKey check makes sure only
        // one pending call removes it and triggers the wave end.
        yield return new WaitForSeconds(timeDestroy);

        if (m_ActiveProps.ContainsKey(prop))
        {
            m_ActiveProps.Remove(prop);
            if (m_CoinList.Contains(prop))
            {
                m_CoinList.Remove(prop);
                // Only the removal that empties the coin list fires the bonus; coins already gone
                // do not fire it again.
                if (m_CoinList.Count <= 0 && OnAllCoinsCollected != null)
                {
                    OnAllCoinsCollected(COIN_BONUS_CONSTANT);
                }
            }

            // Fish are excluded here because CompleteWaveTransition waits for them itself;
            // otherwise clearing the last fish would start a second transition.
            if (m_ActiveProps.Count == 0
                && !m_WaitingOnNextSequance
                && !prop.name.Contains("Fish"))
            {
                StartCoroutine(CompleteWaveTransition());
            }
        }

        // With scale false the object is pooled or just deactivated here; with scale true this
        // coroutine leaves the object as it is.
        if (!scale && prop != null && prop.gameObject != null)
        {
            if (pool)
            {
                PoolManager.Instance.PoolObject(prop);
            }
            else
            {
                prop.gameObject.SetActive(false);
            }
        }
    }

    //Corotina de lógica quando o jogador igualar o score da sequencia atual
    public IEnumerator CompleteWaveTransition(bool changeSpectators = true)
    {
        // Elapsed wave time is mapped onto a 0–20 scale between the sequence's minimum and maximum
        // times.
        TutorialManager.Instance.ActionCompleted(TutorialAction.BuildTutorial_MoveBuilding);

        //Referência para a sequencia atual.
        Sequence seq = m_Timeline.m_Timeline.m_Sequences[m_SequanceIndex];
        float timeMin = seq.timeStepMinimum;

        //Timer dos prop esta maior devido ao tutorial. Deve ser corrigido aqui.
        if (Gameflow.Instance.CurrentState == Gameflow.GameState.Minigame)
        {
            // The minimum time is raised by 10 seconds while the state is Minigame.
            timeMin += 10f;
        }

        //Percentual de tempo decorrido da sequencia.
        float percentage = ((m_SequanceTimer - timeMin) / (seq.timeStepMaximum - timeMin)) * 20f;

        //Zera o index do gesto caso tenha.
        m_GestureIndex = 0;

        if (OnWaveCompletion != null)
        {
            OnWaveCompletion();
        }

        MinigameCamera.Instance.RemoveBlackBars();

        // Every persistent prop still active is cleared and scaled out over 0.2 seconds.
        for (int i = m_PersistentProps.Count - 1; i >= 0; i--)
        {
            if (m_PersistentProps[i] != null && m_PersistentProps[i].gameObject.activeSelf)
            {
                m_PersistentProps[i].GetComponent<PropBase>().ClearReferences();
                StartCoroutine(m_PersistentProps[i].GetComponent<PropBase>().ScaleAndDestroy(0.2f, false));
            }
        }

        // The index has not been advanced yet, so this adds bars only when the last sequence has
        // just finished.
        if (m_SequanceIndex >= m_Timeline.m_Timeline.m_Sequences.Count - 1)
        {
            MinigameCamera.Instance.AddBlackBars();
        }


        //Seta a mudança no número de espectadores.
        int numberOfSpectators = 10 - (int)percentage;

        //Seta a câmera pra ver a plateia.
        MinigameCamera.Instance.ChangeState(MinigameCamera.States.Global, 0.5f, -1f, false);

        // Waits while the character is still heading to its start position and has not finished
        // turning around.
        while (m_CurrentCharacter.MovementState == MinigameCharacter.MovementStates.MoveToStartPosition
            && m_CurrentCharacter.m_FacingReorientation == false)
        {
            yield return null;
        }

        // Clamped to [-10, 10]. A value of 0 or less counts as a lost wave below.
        m_SpectatorChangeRef = Mathf.Clamp(numberOfSpectators, -10, 10);

        if (changeSpectators)
        {
            m_SpectatorHandler.ChangeSpectators(m_SpectatorChangeRef);
        }

        //Overrides no return position do jogador.
        m_CharacterReturnPosition = m_EndPosition;

        //Atualiza o index da sequencia atual.
        m_SequanceIndex++;

        m_CurrentCharacter.ChangeMovementState(MinigameCharacter.MovementStates.Free);

        if (m_SpectatorChangeRef > 0)
        {
            if (m_SequanceIndex >= m_Timeline.m_Timeline.m_Sequences.Count)
            {
                m_CurrentCharacter.ChangeMovementState(MinigameCharacter.MovementStates.MoveToStartPosition);

                //Play confetti.
                foreach (Transform trans in m_ConfettiPositions)
                {
                    GameObject fx = Singleton<MinigameFXManager>.Instance.InstantiateWithParticleStop(Singleton<MinigameFXManager>.Instance.fx_Confetti_Cone, trans.position, 0.5f);
                    fx.transform.rotation = Quaternion.Euler(-90, 0, 0);
                }

                // Random.Range(0, 100) is in 0..99, so each of the two win animations plays half
                // the time.
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    m_Trainer.PlayWin(0);
                }
                else
                {
                    m_Trainer.PlayWin(1);
                }

                // On the final winning wave the transition waits until the character reaches its
                // destination and the spectators have been handled.
                while (!m_CurrentCharacter.m_MovementDestinationReached)
                {
                    yield return null;
                }

                while (!m_SpectatorHandler.m_SpectatorsHandled)
                {
                    yield return null;
                }
            }
        }
        else
        {
            m_Trainer.PlayLose();

            if (m_SequanceIndex >= m_Timeline.m_Timeline.m_Sequences.Count)
            {
                m_CurrentCharacter.ChangeMovementState(MinigameCharacter.MovementStates.MoveToStartPosition);
            }
            // A lost wave pauses 3 seconds for the trainer's lose animation.
            yield return new WaitForSeconds(3);
        }


        // Only a won wave that is not the final one gets the trainer's fish gesture.
        if (m_SpectatorChangeRef > 0 && m_SequanceIndex < m_Timeline.m_Timeline.m_Sequences.Count)
        {
            m_Trainer.GiveFish();
            yield return new WaitForSeconds(1.8f);
        }

        // m_SequanceIndex - 1 is the wave just finished; its spawnFish flag decides whether fish
        // follow it, and they are skipped after the final wave.
        if (m_Timeline.m_Timeline.m_Sequences[m_SequanceIndex - 1].spawnFish && m_SequanceIndex < m_Timeline.m_Timeline.m_Sequences.Count)
        {
            SpawnFish();
            yield return new WaitForSeconds(1.8f);
            m_CurrentCharacter.m_DontSplash = false;
            MinigameCamera.Instance.ChangeState(MinigameCamera.States.Normal, 0.75f, -1f, false);
            yield return new WaitForSeconds(0.7f);

            // Waits until every fish is cleared; fish never start a transition through
            // CompleteProp.
            while (m_ActiveProps.Count > 0)
            {
                yield return null;
            }
            yield return new WaitForSeconds(1.8f);
        }

        //Se atingiu o fim.
        if (m_SequanceIndex >= m_Timeline.m_Timeline.m_Sequences.Count)
        {
            //Para a musica.
            MinigameCamera.Instance.LevelEnd();
            AudioManager.Instance.Stop(ProfileManager.Instance.m_CurrentMusic);
            m_SpectatorHandler.StopCheeringSound();
            WindowManager.Instance.RemoveWindow(WindowID.ID.ShowHudWindow);

            // Se ainda esta documentado como em transition, significa que ele não terminou a animação de fadeOut.
            while (MinigameCamera.Instance.m_WaitForFadeOut)
            {
                yield return null;
            }

            yield return new WaitForSeconds(2f);

            WindowManager.Instance.AddWindow(WindowID.ID.StarResultWindow);
        }
        //Se não atingiu o fim.
        else
        {
            // Re-arms Update with the next sequence's start delay. Gesture sequences leave the
            // camera as it is, while prop sequences get the normal camera.
            m_WaitingOnNextSequance = true;

            //Ativa a gravidade no character.
            m_CurrentCharacter.EnableGravity(true);

            //Atualiza o timer.
            m_Timer = m_Timeline.m_Timeline.m_Sequences[m_SequanceIndex].startDelay;

            if (!m_Timeline.m_Timeline.m_Sequences[m_SequanceIndex].isGesture)
            {
                MinigameCamera.Instance.ChangeState(MinigameCamera.States.Normal, 0.75f, -1f, false);
            }
        }
    }

    /// <summary>
    /// Throws fish from the trainer's hand, counted in m_ActiveProps so the wave transition waits
    /// for them. The count follows the last spectator change: 0–3 gives one fish, 4–7 two and 8 or
    /// more three; a negative change gives none.
    /// </summary>
    public void SpawnFish()
    {
        TutorialManager.Instance.ActionCompleted(TutorialAction.Stage_SequenceComplete);
        m_CurrentCharacter.OnDrag += WaitForUserInput;
        // One accepted drag keeps WaitForUserInput hooked and the second unhooks it.
        m_WaitingCount = 1;

        PropData Fish = Resources.Load("Minigame/Props/Fish") as PropData;
        float angle, strength;
        // The int overload excludes 2, so direction is -1, 0 or 1; after the multiplications every
        // fish in this call gets the same extra -0.15, 0 or +0.15.
        int direction = UnityEngine.Random.Range(-1, 2);
        direction *= 5;
        GameObject fish;

        if (m_SpectatorChangeRef >= 0 && m_SpectatorChangeRef < 4)
        {
            //Spawina 1 peixe
            fish = PoolManager.Instance.GetObjectForType("Fish");
            fish.transform.position = m_FishStartPosition.position;
            // The centre fish uses a narrow band around 0 and the two side fish use mirrored
            // bands, 0.14–0.17 and -0.17 to -0.14, before the shared offset.
            angle = UnityEngine.Random.Range(-0.08f, 0.08f) + (direction * 0.03f);
            strength = UnityEngine.Random.Range(70f, 110f);
            fish.transform.rotation = Quaternion.Euler(0, angle, strength);
            fish.GetComponent<FishProp>().InitHandIntro(m_Trainer.mFishHolder, Quaternion.Euler(0, angle, strength));
            // Pooled fish are registered here; reusing an object already in the dictionary would
            // make Add throw.
            m_ActiveProps.Add(fish, Fish);
        }
        if (m_SpectatorChangeRef >= 4 && m_SpectatorChangeRef < 8)
        {
            //Spawina 2 peixes
            fish = PoolManager.Instance.GetObjectForType("Fish");
            fish.transform.position = m_FishStartPosition.position;
            angle = UnityEngine.Random.Range(0.14f, 0.17f) + (direction * 0.03f);
            strength = UnityEngine.Random.Range(70f, 110f);
            fish.transform.rotation = Quaternion.Euler(0, angle, strength);
            fish.GetComponent<FishProp>().InitHandIntro(m_Trainer.mFishHolder, Quaternion.Euler(0, angle, strength));
            m_ActiveProps.Add(fish, Fish);

            fish = PoolManager.Instance.GetObjectForType("Fish");
            fish.transform.position = m_FishStartPosition.position;
            angle = UnityEngine.Random.Range(-0.17f, -0.14f) + (direction * 0.03f);
            strength = UnityEngine.Random.Range(70f, 110f);
            fish.transform.rotation = Quaternion.Euler(0, angle, strength);
            fish.GetComponent<FishProp>().InitHandIntro(m_Trainer.mFishHolder, Quaternion.Euler(0, angle, strength));
            m_ActiveProps.Add(fish, Fish);
        }
        if (m_SpectatorChangeRef >= 8)
        {
            //Spawina 3 peixes
            fish = PoolManager.Instance.GetObjectForType("Fish");
            fish.transform.position = m_FishStartPosition.position;
            angle = UnityEngine.Random.Range(0.14f, 0.17f) + (direction * 0.03f);
            strength = UnityEngine.Random.Range(70f, 110f);
            fish.transform.rotation = Quaternion.Euler(0, angle, strength);
            fish.GetComponent<FishProp>().InitHandIntro(m_Trainer.mFishHolder, Quaternion.Euler(0, angle, strength));
            m_ActiveProps.Add(fish, Fish);

            fish = PoolManager.Instance.GetObjectForType("Fish");
            fish.transform.position = m_FishStartPosition.position;
            angle = UnityEngine.Random.Range(-0.17f, -0.14f) + (direction * 0.03f);
            strength = UnityEngine.Random.Range(70f, 110f);
            fish.transform.rotation = Quaternion.Euler(0, angle, strength);
            fish.GetComponent<FishProp>().InitHandIntro(m_Trainer.mFishHolder, Quaternion.Euler(0, angle, strength));
            m_ActiveProps.Add(fish, Fish);

            fish = PoolManager.Instance.GetObjectForType("Fish");
            fish.transform.position = m_FishStartPosition.position;
            angle = UnityEngine.Random.Range(-0.08f, 0.08f) + (direction * 0.03f);
            strength = UnityEngine.Random.Range(70f, 110f);
            fish.transform.rotation = Quaternion.Euler(0, angle, strength);
            fish.GetComponent<FishProp>().InitHandIntro(m_Trainer.mFishHolder, Quaternion.Euler(0, angle, strength));
            m_ActiveProps.Add(fish, Fish);
        }
    }

    //Método chamado quando o personagem carrega 
    //o movimento para cada um dos passos do gesto.
    public void BeginAcrobatics()
    {
        // The acrobatics container is chosen by the current gesture's type and restarted at node
        // 0; handing it to the character and zeroing its velocity makes it follow the nodes from
        // rest.
        m_AcrobaticsContainer = m_AcrobaticsHandler.GetTypeContainer(m_Timeline.m_Timeline.m_Sequences[m_SequanceIndex].gestures[m_GestureIndex].data.m_GesturePrefab.m_GestureType);
        m_AcrobaticsContainer.m_NodeIndex = 0;
        m_CurrentCharacter.m_AcrobaticsContainer = m_AcrobaticsContainer;
        m_CurrentCharacter.RigidBody.velocity = Vector3.zero;

        // Special interactions switch to their own movement state and turn off the splash;
        // CompleteWaveTransition turns the splash back on when fish are spawned.
        if (m_AcrobaticsContainer.m_SpecialInteraction)
        {
            m_CurrentCharacter.SpecialInteration_init = false;
            m_CurrentCharacter.m_DontSplash = true;
            m_CurrentCharacter.ChangeMovementState(MinigameCharacter.MovementStates.SpecialInteraction);
        }
        else
        {
            m_CurrentCharacter.ChangeMovementState(MinigameCharacter.MovementStates.GestureFollowPath);
        }
    }

    //Método chamado quando o personagem chega em um ponto de passagem nas acrobacias.
    public void OnAcrobaticsStepReached()
    {
        // Runs as a coroutine so the delay of the node just reached can elapse without blocking
        // the character's update.
        StartCoroutine(SetNextAcrobaticStep());
    }

    public IEnumerator SetNextAcrobaticStep()
    {
        // The pause delay is read from the node just reached, before the index moves to the next
        // node.
        float timer = m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_PauseDelay;

        m_AcrobaticsContainer.m_NodeIndex++;
        m_AcrobaticsContainer.m_LastSign = 0;


        // With 3 nodes, reaching node 2 moves the index to 3, which ends the gesture; reaching
        // nodes 0 or 1 only aims the camera at the next node.
        if (m_AcrobaticsContainer.m_NodeIndex >= m_AcrobaticsContainer.m_Nodes.Count)
        {
            Singleton<PropsManager>.Instance.m_TimerStopped = false;
            // Time scale and the sequence timer are released here because the gesture is over.
            Time.timeScale = 1;
            //Unlock control.
            m_CurrentCharacter.m_AcrobaticsContainer = null;

            //Passa pro proximo gesto.
            m_GestureIndex++;

            if (OnGestureCompleted != null)
            {
                // The container's score and localized text are reported before moving on to the
                // next gesture or ending the wave.
                OnGestureCompleted(m_AcrobaticsContainer.m_ScoreValue, LocalizationManager.Instance.GetString(m_AcrobaticsContainer.m_Text));
            }

            //Se chegou no final da sequencia de gestos.
            if (m_GestureIndex >= m_Timeline.m_Timeline.m_Sequences[m_SequanceIndex].gestures.Count)
            {
                m_CurrentCharacter.ChangeMovementState(MinigameCharacter.MovementStates.Free);
                StartCoroutine(CompleteWaveTransition());
                Singleton<ScoreManager>.Instance.m_LockCooldownTimer = false;
            }
            //Se ainda não acabou.
            else
            {
                CreateGesture();
                Singleton<ScoreManager>.Instance.m_LockCooldownTimer = true;
            }
            yield break;
        }

        // Nodes that ask for focus zoom on the character; others frame the whole container.
        if (m_AcrobaticsContainer.m_Nodes[m_AcrobaticsContainer.m_NodeIndex].m_FocusCamera)
        {
            MinigameCamera.Instance.ChangeState(MinigameCamera.States.Object, 1f, 10f, true);
            MinigameCamera.Instance.m_PositionZoom = m_CurrentCharacter.transform;
        }
        else
        {
            MinigameCamera.Instance.ChangeState(MinigameCamera.States.Object, 1f, -1f, true);
            MinigameCamera.Instance.m_PositionZoom = m_AcrobaticsContainer.transform;
        }

        // Counts down the pause delay in scaled time.
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            yield return null;
        }
    }
}
