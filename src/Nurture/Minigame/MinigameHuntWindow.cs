/*
 * Runs a treasure-hunt minigame window as two nested state machines. The outer machine cycles
 * through selection, progression and result. While the outer machine is in selection, it ticks the
 * inner machine, which lets the player pick one treasure, shuffles the treasures and then tweens
 * them to landing spots in the water. During progression the player dives at spots, and each
 * dive's outcome is rolled against a per-try success chance. A success awards experience and shows
 * an animated XP bar before a new round. Using up every try without success also starts a new
 * round.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DRAVATRO_StateMachine;
using TMPro;
using RenneVan;
using DaltaZo;
using UnityEngine.EventSystems;
using System;

namespace Nurture
{
	/// <summary>
	/// Slot index is the shared key throughout: m_TreasureList, m_WorldTreasurePos and
	/// m_UITreasurePos are all indexed by the same treasure slot, and m_IndexSelected refers to
	/// that slot.
	/// </summary>
	public class MinigameHuntWindow : Window
	{
		public enum WindowState
		{
			SelectionState,
			ProgressionState,
			ResultState,
		}
		public enum SelectionState
		{
			selection,
			shuffle,
			tween,
		}

		/// <summary>
		/// Pairs a treasure prefab with the scale applied when it is shown in a slot and the
		/// rotation handed to the character when it is carried after a dive.
		/// </summary>
		[System.Serializable]
		public class TreasureItem
		{
			public GameObject m_Item;
			public Vector3 m_ItemScale = new Vector3(230.0f,230.0f,230.0f);
            public Vector3 m_ItemRotation_Mouth = new Vector3(-1.0f, 85.0f, -7.0f);
        }

        [Header("Treasure Item")]
        public List<TreasureItem> m_AllTreasureList; 
		/// <summary>
		/// Working copy of m_AllTreasureList that SetTreasureHunt drains so that no two slots get
		/// the same item in one round.
		/// </summary>
		List<TreasureItem> m_PossibleTreasureList;
		public GameObject m_FxTreasure_Out;

		[Header("Level Display")]
		public GameObject m_LevelDisplay;
		public TextMeshProUGUI m_LabelLevel;
		public Image m_FillLevel;
		ProgressionManager.SeaAnimal m_Animal;
		/// <summary>
		/// m_TargetXP and m_CurrentFillXP are fill fractions in 0..1; the result state animates the
		/// current value toward the target.
		/// </summary>
		float m_TargetXP;
		float m_CurrentFillXP;
		public Animator m_GainXP;
		public Animator m_BarXP;
		/// <summary>
		/// Delay before the XP bar starts moving; reset by SetExperience rather than on entering
		/// the result state.
		/// </summary>
		float m_TimeWait_Done = 0.0f;
		float m_TimeWait_ToDO = 1.0f;

		[Header("Treasure Selection")]
		public GameObject m_TreasureSelection;
		public TextMeshProUGUI m_TreasureChooseLabel;
		public AnimationCurve m_Tween_X_Pos;
		public AnimationCurve m_Tween_Y_Pos;
		public List<MinigameTreasure> m_TreasureList;
		public int m_DistanceBetweenTreasure;

		public Vector3 m_SelectedPos;
		public float m_SelectedScale;
		/// <summary>
		/// World-space landing spots and their projection into the UI camera, rebuilt by
		/// GetLandingPosition for each tween.
		/// </summary>
		List<Vector3> m_WorldTreasurePos;
		List<Vector3> m_UITreasurePos;
		public Vector3 m_ObjectOrientation;

		[Header("Shuffle")]
		public float mTimeShuffle_ToDo = 1.8f;
		float mTimeShuffle_Done;

		[Header("Tween")]
		public float mTimeTween_ToDo = 2.0f;

		float mTimeTween_Done;

		[Header("Progression")]
		public GameObject m_Progression;
		List<MinigameTreasure> m_WorldTreasureList;

		public List<MinigameHuntTry> m_HuntTryTreasureList;
		/// <summary>
		/// One chance per try, indexed by mCurrentTry, so it needs at least as many entries as
		/// m_HuntTryTreasureList.
		/// </summary>
		public List<float> m_SuccessChance = new List<float>();

		int m_IndexSelected;
		/// <summary>
		/// Guards OnClick_Treasure so only the first click in a round is taken.
		/// </summary>
		bool m_SelectionDone;
		int mCurrentTry;

		public GameObject m_ArrowLeft;
		public GameObject m_ArrowRight;
		Camera m_MainCam;
		Camera m_UICam;

		/// <summary>
		/// Slots other than the selected one that a failed dive may still reveal; each failed dive
		/// removes one so no wrong item repeats in a round.
		/// </summary>
		List<int> m_PossibleFalseTreasureOut = new List<int>();

		public float m_WaterFX_Y_Offset = 1.0f;
		CharacterMinigameHuntState m_MinigameHuntState;


		[Header("Hand Anims")]
		public GameObject m_HandAnim_Click;
		public GameObject m_HandAnim_Swipe;

		[Header("Localization")]
		public TextMeshProUGUI m_ChooseLabel;

		public DRAVATRO_StateMachine.StateMachine m_SM = new DRAVATRO_StateMachine.StateMachine();
		public DRAVATRO_StateMachine.StateMachine m_SM_Selection = new DRAVATRO_StateMachine.StateMachine();
		int m_ExpReward = 100;
        public EventButton m_HomeBtn;

		/// <summary>
		/// The result state hides the level display after m_ResultTime_Reset seconds and returns to
		/// selection after m_ResultTime_ToDo seconds, so the XP animation has about three seconds,
		/// one of them spent waiting.
		/// </summary>
		float m_ResultTime_Done;
		float m_ResultTime_ToDo = 4.0f;
		float m_ResultTime_Reset = 3.0f;

		protected override void Awake()
		{			
			base.Awake();
			m_ChooseLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MinigameHunt_Choose);
			m_UICam = Singleton<WindowManager>.Instance.UICamera;
			m_MainCam = Singleton<NurtureSystem>.Instance.m_Camera.GetComponent<Camera>();
			// Both machines are fully registered before the outer one is put into SelectionState;
			// that state's entry handler in turn sets the inner machine.
			m_SM.AddState((int)WindowState.SelectionState);
			m_SM.AddState((int)WindowState.ProgressionState);
			m_SM.AddState((int)WindowState.ResultState);
			m_SM.AddCallback((int)WindowState.SelectionState, StateMachine.CallbackType.LOAD, OnSelectionStateEnter);
			m_SM.AddCallback((int)WindowState.SelectionState, StateMachine.CallbackType.UPDATE, OnSelectionStateUpdate);
			m_SM.AddCallback((int)WindowState.ProgressionState, StateMachine.CallbackType.LOAD, OnProgressionStateEnter);
			m_SM.AddCallback((int)WindowState.ProgressionState, StateMachine.CallbackType.UPDATE, OnProgressionStateUpdate);
			m_SM.AddCallback((int)WindowState.ResultState, StateMachine.CallbackType.LOAD, OnResultStateEnter);
			m_SM.AddCallback((int)WindowState.ResultState, StateMachine.CallbackType.UPDATE, OnResultStateUpdate);

			m_SM_Selection.AddState((int)SelectionState.selection);
			m_SM_Selection.AddState((int)SelectionState.shuffle);
			m_SM_Selection.AddState((int)SelectionState.tween);
			m_SM_Selection.AddCallback((int)SelectionState.selection, StateMachine.CallbackType.LOAD, OnSelectionEnter);
			m_SM_Selection.AddCallback((int)SelectionState.selection, StateMachine.CallbackType.UPDATE, OnSelectionUpdate);
			m_SM_Selection.AddCallback((int)SelectionState.shuffle, StateMachine.CallbackType.LOAD, OnShuffleEnter);
			m_SM_Selection.AddCallback((int)SelectionState.shuffle, StateMachine.CallbackType.UPDATE, OnShuffleUpdate);
			m_SM_Selection.AddCallback((int)SelectionState.tween, StateMachine.CallbackType.LOAD, OnTweenEnter);
			m_SM_Selection.AddCallback((int)SelectionState.tween, StateMachine.CallbackType.UPDATE, OnTweenUpdate);
			m_SM.SetState((int)WindowState.SelectionState);
		}
        protected override void Start()
        {
            base.Start();
            // Paired with the unsubscribe in OnDestroy so the camera input does not call back into
            // a destroyed window.
            Singleton<NurtureSystem>.Instance.m_Controller.m_CameraInput.Down_Evt += OnMoveClick;
        }

        void OnDestroy()
        {
            // Stops the shuffle loop in case the window is destroyed mid-shuffle.
            Singleton<AudioManager>.Instance.Stop(AudioID_Global.mg_hunt_shuffle);
            Singleton<NurtureSystem>.Instance.m_Controller.m_CameraInput.Down_Evt -= OnMoveClick;
        }

        public override bool OnBackButton()
        {
            // Returns true even when the home button is disabled, so the back press is consumed
            // during the reward sequence.
            if (!m_HomeBtn.disabled)
            {
                Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_clic);
                OnClick_Quit();
            }
            return true;
        }

        public void OnClick_Quit()
        {
            Singleton<NurtureSystem>.Instance.m_Context.m_Character.OnMinigameEnd();
        }

		protected override void Update()
		{
			base.Update();
			m_SM.OnUpdate();

		}

		/// <summary>
		/// Captures the bar's current fill before GainExp and the new fill after it. After a
		/// level-up the target can be lower than the current fill, which the result state handles
		/// by wrapping.
		/// </summary>
		public void SetExperience(int _exp)
		{
			m_Animal = Singleton<ProgressionManager>.Instance.GetSeaAnimal(ProgressionManager.m_CurrentAnimalType);
			m_LabelLevel.text = m_Animal.m_Level.ToString();
			m_FillLevel.fillAmount = m_Animal.LevelProgression();
			m_CurrentFillXP = m_FillLevel.fillAmount;
			m_TimeWait_Done = 0.0f;
			m_Animal.GainExp(_exp);

			m_TargetXP = m_Animal.LevelProgression();
		}

		public enum HandType
		{
			click,
			Swipe
		}

		/// <summary>
		/// Projects the target's world position to the screen with the main camera, then back into
		/// the UI camera's world space so the hand overlays it. Hiding always turns off both hands.
		/// </summary>
		public void ShowHand(Transform _target, HandType _type, bool _Show)
		{

			if (_Show)
			{
			
				Vector3 ScreenWorldPosition = m_MainCam.WorldToScreenPoint(_target.position);
				Vector3 worldPosition = m_UICam.ScreenToWorldPoint(ScreenWorldPosition);
			
				switch(_type)
				{
				case HandType.click:
					m_HandAnim_Click.SetActive(true);
					m_HandAnim_Click.transform.position = worldPosition;
					break;
				case HandType.Swipe:
					m_HandAnim_Swipe.SetActive(true);
					m_HandAnim_Swipe.transform.position = worldPosition;
					break;
				}

			}
			else
			{

				m_HandAnim_Click.SetActive(false);
				m_HandAnim_Swipe.SetActive(false);
			}
		}

		/// <summary>
		/// Only in Freeroam: moves the character's move marker to the touched x, keeping the
		/// character's own y and z. The depth of 5 is only used to turn the screen point into a
		/// world point.
		/// </summary>
		void OnMoveClick(PointerEventData i_Data)
		{
			if (m_MinigameHuntState == null)
			{
				m_MinigameHuntState = (CharacterMinigameHuntState)Singleton<NurtureSystem>.Instance.m_Context.m_Character.GetState((int)NurtureCharacter.States.MINIGAME_HUNT);
			}

			if (m_MinigameHuntState.CurrentState == (int)CharacterMinigameHuntState.State.Freeroam)
			{
				Vector3 touchposition = i_Data.position;

				Vector3 worldTouchPos = Singleton<NurtureSystem>.Instance.m_Camera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(touchposition.x, touchposition.y, 5.0f));
				GameObject go = Singleton<NurtureSystem>.Instance.m_Context.m_Character.m_MoveFX;
				go.transform.position = new Vector3(worldTouchPos.x, Singleton<NurtureSystem>.Instance.m_Context.m_Character.transform.position.y, Singleton<NurtureSystem>.Instance.m_Context.m_Character.transform.position.z);
			}


		}

		//Called when the character reach the treasure.
		public void OnPickTreasure(bool _Success)
		{
			// A success does not advance mCurrentTry. The reward coroutine ends the round.
			if (_Success)
			{
				//Success
				StartCoroutine(AwardExp());
				Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_hunt_good_object);
			
				m_HuntTryTreasureList[mCurrentTry].m_Icon_Success.SetActive(true);
				m_HuntTryTreasureList[mCurrentTry].m_Anim.SetTrigger(m_HuntTryTreasureList[mCurrentTry].m_TriggerSuccess);
			}
			else
			{
				// Fail
				m_HuntTryTreasureList[mCurrentTry].m_Icon_Fail.SetActive(true);
				Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_hunt_wrong_object);
				m_HuntTryTreasureList[mCurrentTry].m_Anim.SetTrigger(m_HuntTryTreasureList[mCurrentTry].m_TriggerFail);
				// Advances before RestartMinigame runs, so that coroutine sees the number of tries
				// used.
				mCurrentTry++;
				StartCoroutine(RestartMinigame());
			}
		}

		/// <summary>
		/// Total delay is 4.5 seconds before the result state. The home button is disabled here and
		/// enabled again only on re-entering selection.
		/// </summary>
		public IEnumerator AwardExp()
		{
			yield return new WaitForSeconds(3.5f);
			m_Progression.SetActive(false);

            m_HomeBtn.disabled = true;

            yield return new WaitForSeconds(1.0f);

            SetExperience(m_ExpReward);
			m_SM.SetState((int)WindowState.ResultState);
			Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_xp_increase);
		}

		public IEnumerator RestartMinigame()
		{
			yield return new WaitForSeconds(3.0f);

			// Once every try has failed, a fresh round starts through SelectionState. Otherwise
			// the character goes back to Freeroam for another dive.
			if (mCurrentTry == m_HuntTryTreasureList.Count)
			{
				m_Progression.SetActive(false);
				yield return new WaitForSeconds(1.0f);
				m_SM.SetState((int)WindowState.SelectionState);
			}
			else
			{
				if (m_MinigameHuntState == null)
				{
					m_MinigameHuntState = (CharacterMinigameHuntState)Singleton<NurtureSystem>.Instance.m_Context.m_Character.GetState((int)NurtureCharacter.States.MINIGAME_HUNT);
				}
				m_MinigameHuntState.OnSetState(CharacterMinigameHuntState.State.Freeroam);
			}
		}

		/// <summary>
		/// Puts the bar marker at the fill edge. Its offset from the fill's anchored x is -width/2
		/// + width*fill; for width 200 and fill 0.25 that is -100 + 50 = -50.
		/// </summary>
		void SetBarXP()
		{
			Vector2 fillPosition = m_FillLevel.GetComponent<RectTransform>().anchoredPosition;
			float fillwidth = m_FillLevel.GetComponent<RectTransform>().rect.width;
			fillPosition.x += (fillwidth * -0.5f) + (fillwidth * m_CurrentFillXP);
			m_BarXP.GetComponent<RectTransform>().anchoredPosition = fillPosition;
		}

		/// <summary>
		/// Gives every slot a distinct random item. It requires m_AllTreasureList to have at least
		/// as many entries as m_TreasureList; otherwise the drained list is indexed when empty.
		/// </summary>
		void SetTreasureHunt()
		{
			m_PossibleTreasureList = new List<TreasureItem>();
			for (int i = 0; i < m_AllTreasureList.Count; i++)
			{
				m_PossibleTreasureList.Add(m_AllTreasureList[i]);
			}

			for (int i = 0; i < m_TreasureList.Count; i++)
			{
				int RandomTreasure = UnityEngine.Random.Range(0, m_PossibleTreasureList.Count);
				m_TreasureList[i].SetTreasureItem(m_PossibleTreasureList[RandomTreasure].m_Item, m_PossibleTreasureList[RandomTreasure].m_ItemScale);
				m_PossibleTreasureList.Remove(m_PossibleTreasureList[RandomTreasure]);
			}
			Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_hunt_object_appear);
		}

		#region Selection State

		/// <summary>
		/// Runs at startup, after a win's result and after all tries fail. It re-enables the home
		/// button, hides progression and result UI, and deals new items.
		/// </summary>
		void OnSelectionStateEnter()
		{
			m_HomeBtn.disabled = false;
			m_LevelDisplay.SetActive(false);
			m_Progression.SetActive(false);
			if (Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.mg_hunt_surfacebubble_loop))
			{
				Singleton<AudioManager>.Instance.Stop(AudioID_Global.mg_hunt_surfacebubble_loop);
			}
			m_TreasureSelection.SetActive(true);
			m_TreasureChooseLabel.gameObject.SetActive(true);
			m_SM_Selection.SetState((int)SelectionState.selection);

			// Caches the character's hunt state; later handlers such as OnProgressionStateEnter
			// use it without a null check, relying on this having run first.
			if (m_MinigameHuntState == null)
			{
				m_MinigameHuntState = (CharacterMinigameHuntState)Singleton<NurtureSystem>.Instance.m_Context.m_Character.GetState((int)NurtureCharacter.States.MINIGAME_HUNT);
			}
			m_MinigameHuntState.OnSetState(CharacterMinigameHuntState.State.SelectTreasure);
			SetTreasureHunt();
		}

		void OnSelectionStateUpdate()
		{
			m_SM_Selection.OnUpdate();
		}
		#endregion

		#region Progression State

		/// <summary>
		/// Entered from the end of the tween. It clears the try icons, returns the character to
		/// Freeroam, resets tries and builds the wrong-item pool from every slot except the
		/// selected one.
		/// </summary>
		void OnProgressionStateEnter()
		{
			m_LevelDisplay.SetActive(false);
			m_Progression.SetActive(true);
			m_ArrowLeft.SetActive(false);
			m_ArrowRight.SetActive(false);

			for (int i = 0; i < m_HuntTryTreasureList.Count; i++)
			{
				m_HuntTryTreasureList[i].m_Icon_Fail.SetActive(false);
				m_HuntTryTreasureList[i].m_Icon_Success.SetActive(false);
			}
			m_TreasureSelection.SetActive(true);
			m_TreasureChooseLabel.gameObject.SetActive(false);
			m_MinigameHuntState.OnSetState(CharacterMinigameHuntState.State.Freeroam);
			m_PossibleFalseTreasureOut = new List<int>();
			for (int i = 0; i < m_TreasureList.Count; i++)
			{
				m_TreasureList[i].OnSetState(MinigameTreasure.State.Hunt);
				if (i != m_IndexSelected)
				{
					m_PossibleFalseTreasureOut.Add(i);
				}
			}
			mCurrentTry = 0;
			Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_hunt_surfacebubble_loop);
			Singleton<AudioManager>.Instance.Play(AudioID_Global.sw_an_water_in);
		}

		/// <summary>
		/// Every frame, each treasure not yet checked is pinned over its world landing spot by
		/// projecting through both cameras; z stays at the tween's starting depth. An arrow shows
		/// if any such spot is off the left or right screen edge.
		/// </summary>
		void OnProgressionStateUpdate()
		{
			bool OnLeft = false;
			bool OnRight = false;
			for (int i = 0; i < m_TreasureList.Count; i++)
			{
				if (!m_TreasureList[i].TreasureCheck)
				{
					Vector3 ScreenWorldPosition = m_MainCam.WorldToScreenPoint(m_WorldTreasurePos[i]);
					if (ScreenWorldPosition.x < 0.0f)
					{
						OnLeft = true;
					}
					if (ScreenWorldPosition.x > Screen.width)
					{
						OnRight = true;
					}
					Vector3 worldPosition = m_UICam.ScreenToWorldPoint(ScreenWorldPosition);
					worldPosition.z = m_TreasureList[i].OriginPos3D.z;
					m_TreasureList[i].transform.position = worldPosition;
				}
			}

			m_ArrowLeft.SetActive(OnLeft);
			m_ArrowRight.SetActive(OnRight);
		}

		#endregion

		#region Result State

		/// <summary>
		/// XP animation timing comes from m_TimeWait_Done, which SetExperience reset just before
		/// this state was set.
		/// </summary>
		void OnResultStateEnter()
		{
			m_LevelDisplay.SetActive(true);
			m_GainXP.SetTrigger("XPGain");
			SetBarXP();
			m_BarXP.SetTrigger("ON");
			m_Progression.SetActive(false);
			if (Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.mg_hunt_surfacebubble_loop))
			{
				Singleton<AudioManager>.Instance.Stop(AudioID_Global.mg_hunt_surfacebubble_loop);
			}
			m_TreasureSelection.SetActive(false);
			m_TreasureChooseLabel.gameObject.SetActive(false);

			m_ResultTime_Done = 0.0f;
		}

		void OnResultStateUpdate()
		{
			m_TimeWait_Done += Time.deltaTime;
			if (m_TimeWait_Done > m_TimeWait_ToDO)
			{
				
				// Fills at one full bar per second toward the target.
				if (m_CurrentFillXP < m_TargetXP)
				{
					m_CurrentFillXP += Time.deltaTime * 1.0f;
					if (m_CurrentFillXP > m_TargetXP)
					{
						m_CurrentFillXP = m_TargetXP;
					}
					m_FillLevel.fillAmount = m_CurrentFillXP;
					m_LabelLevel.text = m_Animal.m_Level.ToString();
				}
				else if (m_CurrentFillXP > m_TargetXP)
				{
					m_CurrentFillXP += Time.deltaTime * 1.0f;
					if (m_CurrentFillXP >= 1.0f)
					{
						m_CurrentFillXP = 0.0f;
						m_LabelLevel.text = m_Animal.m_Level.ToString();
						Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.AnimalLevelUpPopup);
					}
					m_FillLevel.fillAmount = m_CurrentFillXP;
				}
				else if (m_CurrentFillXP == m_TargetXP)
				{
					m_BarXP.SetTrigger("OFF");
				}
				SetBarXP();
			}

			m_ResultTime_Done += Time.deltaTime;
			if (m_ResultTime_Done > m_ResultTime_Reset && m_LevelDisplay.activeInHierarchy)
			{
				m_LevelDisplay.SetActive(false);
			}
			if (m_ResultTime_Done > m_ResultTime_ToDo)
			{
				m_SM.SetState((int)WindowState.SelectionState);
			}

		}

		#endregion

		#region Selection State mechanic

		/// <summary>
		/// Records each treasure's starting position and slot index with a back reference to this
		/// window. Re-arms the click guard.
		/// </summary>
		void OnSelectionEnter()
		{
			m_SelectionDone = false;
			for (int i = 0; i < m_TreasureList.Count; i++)
			{
				m_TreasureList[i].SetOriginalPos(i, this);
			}
		}

		void OnSelectionUpdate()
		{

		}

		/// <summary>
		/// Sends every treasure into its shuffle motion. The shuffle lasts mTimeShuffle_ToDo
		/// seconds, counted in OnShuffleUpdate.
		/// </summary>
		void OnShuffleEnter()
		{
			mTimeShuffle_Done = 0.0f;
			Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_hunt_shuffle);
			for (int i = 0; i < m_TreasureList.Count; i++)
			{
				m_TreasureList[i].GoTo_Shuffle(new Vector3(0.0f, -50.0f, 0.0f), 1.0f);
			}
		}

		void OnShuffleUpdate()
		{
			mTimeShuffle_Done += Time.deltaTime;
			if (mTimeShuffle_Done > mTimeShuffle_ToDo)
			{
				m_SM_Selection.SetState((int)SelectionState.tween);
				Singleton<AudioManager>.Instance.Stop(AudioID_Global.mg_hunt_shuffle);
				Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_hunt_shuffle_end);
			}
		}

		/// <summary>
		/// Landing spots must be computed before the tween reads m_UITreasurePos. Each treasure's
		/// position after OnTweenEnter becomes the tween's start.
		/// </summary>
		void OnTweenEnter()
		{
			mTimeTween_Done = 0.0f;
			GetLandingPosition();
			for (int i = 0; i < m_TreasureList.Count; i++)
			{
				m_TreasureList[i].OnTweenEnter();
				m_TreasureList[i].OriginPos3D = m_TreasureList[i].transform.position;
			}
		}

		void OnTweenUpdate()
		{
			// Elapsed time is clamped so t reaches exactly 1, the last frame lands on the curves'
			// end values, and the hand-off below fires.
			mTimeTween_Done += Time.deltaTime;
			if (mTimeTween_Done > mTimeTween_ToDo)
			{
				mTimeTween_Done = mTimeTween_ToDo;
			}
			float t = mTimeTween_Done / mTimeTween_ToDo;
			for (int i = 0; i < m_TreasureList.Count; i++)
			{
				Vector3 position = Vector3.zero;
				// The curves give separate x and y timing; unclamped lerp lets them overshoot the
				// landing spot.
				position.x = NotClampLerp(m_TreasureList[i].OriginPos3D.x, m_UITreasurePos[i].x, m_Tween_X_Pos.Evaluate(t));
				position.y = NotClampLerp(m_TreasureList[i].OriginPos3D.y, m_UITreasurePos[i].y, m_Tween_Y_Pos.Evaluate(t));
				position.z = m_TreasureList[i].OriginPos3D.z; 
				m_TreasureList[i].transform.position = position;
			}
			if (t >= 1.0f)
			{
				for (int i = 0; i < m_TreasureList.Count; i++)
				{
					m_TreasureList[i].OnTweenEnd();
				}
				m_SM.SetState((int)WindowState.ProgressionState);
			}
		}

		/// <summary>
		/// Unlike Mathf.Lerp, t is not clamped to 0..1: begin 0, end 10 and t 1.2 give 12.
		/// </summary>
		float NotClampLerp(float begin, float end, float t)
		{
			return begin * (1.0f - t) + (end * t);
		}

		/// <summary>
		/// The chosen slot moves to the showcase spot and the shuffle starts two seconds later
		/// through StartSelection, invoked by name.
		/// </summary>
		public void OnClick_Treasure(int _index)
		{
			if (!m_SelectionDone)
			{
				m_SelectionDone = true;
				m_IndexSelected = _index;
				m_TreasureList[_index].GoTo_Selection(m_SelectedPos, m_SelectedScale);
				Invoke("StartSelection", 2.0f);
				for (int i = 0; i < m_TreasureList.Count; i++)
				{
					m_TreasureList[i].RemoveHighlight();
				}
				Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_hunt_object_selected);
			}
		}

		/// <summary>
		/// Called by name from Invoke in OnClick_Treasure.
		/// </summary>
		public void StartSelection()
		{
			m_SM_Selection.SetState((int)SelectionState.shuffle);
		}

		/// <summary>
		/// Spreads the slots along x around the camera's start position with a random jitter of up
		/// to half a unit. The counts use integer division: with 5 treasures and m_MaxOffset 5 the
		/// spacing is (5-1)/2 = 2, giving offsets -4, -2, 0, 2 and 4. Each spot sits
		/// m_WaterFX_Y_Offset below the character.
		/// </summary>
		void GetLandingPosition()
		{

			m_WorldTreasurePos = new List<Vector3>();
			m_UITreasurePos = new List<Vector3>();
			Vector3 startPosition = Singleton<NurtureSystem>.Instance.m_Camera.StartPosition;
			float maxOffset = Singleton<NurtureSystem>.Instance.m_Camera.m_MaxOffset;
			float distance = 1.0f;
			float offset;
			float OffSetBetweenTreasure = (maxOffset - distance) / ((m_TreasureList.Count - 1) / 2);
			for (int i = 0; i < m_TreasureList.Count; i++)
			{
				offset = ((-(m_TreasureList.Count - 1) / 2) + (i)) * OffSetBetweenTreasure + UnityEngine.Random.Range(-distance / 2.0f, distance / 2.0f);
				if (m_MinigameHuntState == null)
				{
					m_MinigameHuntState = (CharacterMinigameHuntState)Singleton<NurtureSystem>.Instance.m_Context.m_Character.GetState((int)NurtureCharacter.States.MINIGAME_HUNT);
				}
				Vector3 Pos = new Vector3(startPosition.x + offset, m_MinigameHuntState.Character.transform.position.y - m_WaterFX_Y_Offset, m_MinigameHuntState.Character.transform.position.z);
				m_WorldTreasurePos.Add(Pos);
				Vector3 tmp = m_MainCam.WorldToScreenPoint(Pos);
				Vector3 pos = m_UICam.ScreenToWorldPoint(tmp);
				m_UITreasurePos.Add(pos);
			}
		}

		#endregion

		/// <summary>
		/// The revealed item depends only on the success roll, not on which spot is dived. A
		/// failure takes a random unused wrong slot, so there must be at least as many non-selected
		/// slots as tries.
		/// </summary>
		public void OnClick_Dive(int _Diveindex)
		{
			if (Singleton<NurtureSystem>.Instance.m_Controller.CurrentState == (int)NurtureController.State.Minigame_Hunt && m_MinigameHuntState.CurrentState == (int)CharacterMinigameHuntState.State.Freeroam)
			{
				bool Success = false;
				// Random.Range with floats includes both ends, so a chance of 1 always succeeds.
				if (UnityEngine.Random.Range(0.0f, 1.0f) <= m_SuccessChance[mCurrentTry])
				{
					Success = true;
				}
				int TreasureIndex;
				if (Success)
				{
					TreasureIndex = m_IndexSelected;
				}
				else
				{
					int RandomTreasure = UnityEngine.Random.Range(0, m_PossibleFalseTreasureOut.Count);
					TreasureIndex = m_PossibleFalseTreasureOut[RandomTreasure];
					m_PossibleFalseTreasureOut.RemoveAt(RandomTreasure);
				}
				int index = 0;
				// Maps the revealed slot's object back to its catalogue entry by name containment
				// to get the carry rotation. The last match wins, and index stays 0 if nothing
				// matches.
				for (int i = 0; i < m_AllTreasureList.Count; i++)
				{
					if (m_TreasureList[TreasureIndex].m_TreasureGO.name.Contains(m_AllTreasureList[i].m_Item.name))
					{
						index = i;
					}
				}
				Vector3 treasurepos = m_WorldTreasurePos[_Diveindex];
				// Undoes the downward offset used for the landing spot, so the dive targets the
				// character's height.
				treasurepos.y = m_WorldTreasurePos[_Diveindex].y + m_WaterFX_Y_Offset;
				m_MinigameHuntState.OnDiveAtPosition(treasurepos, Success, m_TreasureList[TreasureIndex].m_TreasureGO, m_AllTreasureList[index].m_ItemRotation_Mouth, m_TreasureList[_Diveindex]);
				m_TreasureList[_Diveindex].OnDiveAtPosition();
			}
		}
	}
}
