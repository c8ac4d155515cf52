/*
 * Runs the nurture screen: on start it binds to the NurtureSystem singleton, keeps the nurturing
 * music playing, shows the nurturing tutorial and fills the energy, level and stat bars from the
 * character's current sea animal. A pointer-down on the camera input moves the character's move
 * effect sideways to the pointer. Its buttons close this window and open the fashion or feed
 * window, start a minigame, or load the level selector.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using RenneVan;
using DaltaZo;

namespace Nurture
{
	public class NurtureWindow : Window
	{
		[Header("Nurture Window")]
		public EventButton						m_FeedBtn;
		public EventButton						m_FashionBtn;
		public EventButton						m_ExitBtn;
		public TextMeshProUGUI					m_AnimalLevelText;
		public Image							m_LevelFill;
		public Image							m_EnergyFill;
		public GameObject[]						m_SpeedBars;
		public GameObject[]						m_AcrobaticsBars;
		public Animator                         m_FXEnergyFill;

		private NurtureSystem					m_System;

		protected override void Awake()
		{
			base.Awake();

			// Making the HUD camera clear nothing lets it draw over what earlier cameras rendered;
			// if no object has the tag, the GetComponent call throws.
			Camera hudCam = GameObject.FindGameObjectWithTag("HudCamera").GetComponent<Camera>();
			hudCam.clearFlags = CameraClearFlags.Nothing;
		}
		protected override void Start()
		{
			base.Start();

			m_System = NurtureSystem.Instance;

			ProgressionManager.SeaAnimal animal = m_System.m_Context.m_Character.SeaAnimal;
			m_EnergyFill.fillAmount = animal.m_Energy;

			// This handler is removed again in OnDestroy, which also relies on m_System having
			// been set here.
			m_System.m_Controller.m_CameraInput.Down_Evt += OnMoveClick;

			if (!AudioManager.Instance.IsPlaying(AudioID_Global.mus_nurturing))
			{
				AudioManager.Instance.Play(AudioID_Global.mus_nurturing);
			}

			ApplicationManager.Instance.StopMusicExept(AudioID_Global.mus_nurturing);
			ProfileManager.Instance.m_CurrentMusic = AudioID_Global.mus_nurturing;

			m_FeedBtn.disabled = false;

			TutorialManager.Instance.ShowNurturing();

			m_System.m_Context.m_Character.m_Animator.SetBool("Customize", false);

			UpdateWindow();
		}
		public override bool OnBackButton()
		{
			// The back press is always reported as handled, even when the tutorial makes it do
			// nothing.
			if (!TutorialManager.Instance.InTutorial())
			{
				AudioManager.Instance.Play(AudioID_Global.ui_clic);
				OnClick_Quit();
			}

			return true;
		}
		void OnDestroy()
		{
			m_System.m_Controller.m_CameraInput.Down_Evt -= OnMoveClick;
		}
		public void UpdateWindow()
		{
			ProgressionManager.SeaAnimal animal = m_System.m_Context.m_Character.SeaAnimal;

			int speedValue = animal.Data.GetSpeedValue(animal.m_Level);
			int jumpValue  = animal.Data.GetJumpValue(animal.m_Level);

			m_AnimalLevelText.text =  animal.m_Level.ToString();
			m_LevelFill.fillAmount = animal.LevelProgression();

			UpdateFill(m_SpeedBars, speedValue);
			UpdateFill(m_AcrobaticsBars, jumpValue);
		}
		/// <summary>
		/// Bars switch on from index 0: with five bars and a count of 3, bars 0 to 2 show and 3 to
		/// 4 hide; a count above the length shows all of them, and zero or less hides all.
		/// </summary>
		private void UpdateFill(GameObject[] i_Bars, int i_Count)
		{
			for (var i = 0; i < i_Bars.Length; i++)
			{
				i_Bars[i].SetActive(i < i_Count);
			}
		}
		private void OnMoveClick(PointerEventData i_Data)
		{
			Vector3 screenPos2D = i_Data.position;
			// A depth of 5 puts the point five units in front of the nurture camera; only its x is
			// used below.
			Vector3 mouseWorldPos = m_System.m_Camera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(screenPos2D.x, screenPos2D.y, 5));

			GameObject fx = m_System.m_Context.m_Character.m_MoveFX;

			fx.transform.position = new Vector3(mouseWorldPos.x, 
				m_System.m_Context.m_Character.transform.position.y, 
				m_System.m_Context.m_Character.transform.position.z);
		}

		public void OnClick_Quit()
		{
			// Leaving is refused while the character's control is locked or a fish is taken.
			if (m_System.m_Context.m_Character.LockControl || m_System.m_Controller.m_FishTaken)
				return;

			Close(false);

			// The loading window reads these static fields, so they must be set before LoadWindow.
			LoadingWindow.m_NextScene	= SceneID.ID.Navigation;
			LoadingWindow.m_NextState	= Gameflow.GameState.LevelSelector;
			LoadingWindow.m_NextWindow  = WindowID.ID.LevelSelectorWindow;
			LoadingWindow.m_RemoveWindow= WindowID.ID.NurtureWindow;
			LoadingWindow.LoadWindow(LoadingWindow.LoadingType.TransitionGeneric);
			// Start stored the nurturing track as the current music, so this stops it.
			AudioManager.Instance.Stop(ProfileManager.Instance.m_CurrentMusic);
		}
		public void OnClick_Fashion()
		{
            if (m_System.m_Context.m_Character.LockControl || m_System.m_Controller.m_FishTaken)
                return;

			Close (false);
			WindowManager.Instance.AddWindow(WindowID.ID.FashionWindow);
		}
		public void OnClick_Minigame_1()
		{
			NurtureSystem.Instance.m_Context.m_Character.OnMinigameBallStart();
		}
		public void OnClick_Minigame_2()
		{
			NurtureSystem.Instance.m_Context.m_Character.OnMinigameHuntStart();
		}
		/// <summary>
		/// Unlike quit and fashion, feeding has no lock check and reports the ClickFeed tutorial
		/// action first.
		/// </summary>
		public void OnClick_Feed()
		{
			Close (false);

			TutorialManager.Instance.ActionCompleted(TutorialAction.ClickFeed);
			WindowManager.Instance.AddWindow(WindowID.ID.MinigameFeedWindow);
		}
	}
}
