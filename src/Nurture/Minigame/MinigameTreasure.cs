/*
 * One treasure slot of a hunt minigame owned by a MinigameHuntWindow, driven by a three-state
 * machine (Selection, Wait, Hunt) advanced each frame. The window calls SetOriginalPos to reset
 * the slot into Selection, then moves it with GoTo_Origin, GoTo_Selection or GoTo_Shuffle, which
 * each arm a 0.25 second position and scale tween. Clicks are reported back to the window: as a
 * pick in Selection unless a tween runs, and as a dive in Hunt unless the slot was already
 * checked. In Hunt the water effect shows, and the shuffle effect, if shown, slides down until it
 * hides.
 */
using BE;
using DRAVATRO_StateMachine;
using UnityEngine;
using UnityEngine.UI;

namespace Nurture
{
	public class MinigameTreasure : MonoBehaviour
	{
		public enum State
		{
			Selection = 0,
			Wait = 1,
			Hunt = 2
		}

		public GameObject m_ObjAppearGO;

		public GameObject m_TreasureGO;

		public Transform m_TreasureFolder;

		private RectTransform m_FX_RT;

		public GameObject m_Btn_GO;

		public GameObject m_WaterFX_GO_original;

		public GameObject m_FxPress;

		private GameObject m_WaterFX_GO;

		public Vector3 m_ObjectOrientation;

		public Animator m_AnimShuffling;

		[AnimatorParameter("m_AnimShuffling")]
		public string m_TriggerIN;

		[AnimatorParameter("m_AnimShuffling")]
		public string m_TriggerShuffle;

		[AnimatorParameter("m_AnimShuffling")]
		public string m_TriggerOut;

		/// <summary>
		/// Offset of the shuffle effect while hunting; reset to 0 on entering Hunt and lowered each
		/// Hunt frame.
		/// </summary>
		private float m_CurrentPos_Y;

		/// <summary>
		/// Layer index 5 is Unity's built-in UI layer; it is set only on the spawned treasure's
		/// root, and children keep their own layers.
		/// </summary>
		private int m_UI_LAYER = 5;

		private float m_DestinationPos_Y = -320f;

		/// <summary>
		/// At 320 units per second, the shuffle effect passes the -320 destination in just over one
		/// second.
		/// </summary>
		private float m_Speed = 320f;

		private GameObject m_FxObjAppear;

		private MinigameHuntWindow m_Window;

		private Animator m_Animator;

		[HideInInspector]
		public RectTransform m_RectTransform;

		private Vector2 m_OriginPos;

		/// <summary>
		/// Anchored position captured in Awake and restored by SetOriginalPos on every reset.
		/// </summary>
		private Vector3 m_StartPos3D;

		/// <summary>
		/// Target for GoTo_Origin; it is set from outside, unlike OriginPos, which starts at the
		/// Awake position.
		/// </summary>
		private Vector3 m_OriginPos3D;

		private int m_Index;

		private float m_TargetScale;

		private Vector3 m_TargetPos;

		/// <summary>
		/// True while a tween is in progress; selection clicks are ignored until it finishes.
		/// </summary>
		private bool m_InAnim;

		private bool m_IsActive;

		private float m_TweenTimeToDo = 0.25f;

		private Vector3 m_StartTweenPos;

		private float m_StartTweenScale;

		private float m_TweenTimeDone;

		/// <summary>
		/// Set by DiveAnimator and cleared on entering Hunt, so each slot accepts one dive per
		/// hunt.
		/// </summary>
		private bool m_TreasureCheck;

		private int m_ShuffleRandomCount = 5;

		public StateMachine m_SM = new StateMachine();

		public Vector2 OriginPos
		{
			get
			{
				return m_OriginPos;
			}
			set
			{
				m_OriginPos = value;
			}
		}

		public Vector3 OriginPos3D
		{
			get
			{
				return m_OriginPos3D;
			}
			set
			{
				m_OriginPos3D = value;
			}
		}

		public bool IsActive
		{
			get
			{
				return m_IsActive;
			}
		}

		public bool TreasureCheck
		{
			get
			{
				return m_TreasureCheck;
			}
		}

		private void Awake()
		{
			m_RectTransform = GetComponent<RectTransform>();
			m_RectTransform.localScale = Vector3.one;
			m_FX_RT = m_AnimShuffling.GetComponent<RectTransform>();
			m_Animator = GetComponentInChildren<Animator>();
			m_OriginPos = m_RectTransform.anchoredPosition;
			m_StartPos3D = m_RectTransform.anchoredPosition3D;
			m_WaterFX_GO = Object.Instantiate(m_WaterFX_GO_original);
			Transform waterFX = m_WaterFX_GO.transform;
			waterFX.SetParent(transform);
			waterFX.localScale = Vector3.one;
			waterFX.localPosition = Vector3.zero;
			waterFX.localRotation = Quaternion.identity;
			// No initial state is set here; SetOriginalPos puts the slot into Selection.
			m_SM.AddState((int)State.Selection);
			m_SM.AddState((int)State.Wait);
			m_SM.AddState((int)State.Hunt);
			m_SM.AddCallback((int)State.Selection, StateMachine.CallbackType.LOAD, OnSelectionEnter);
			m_SM.AddCallback((int)State.Selection, StateMachine.CallbackType.UPDATE, OnSelectionUpdate);
			m_SM.AddCallback((int)State.Wait, StateMachine.CallbackType.LOAD, OnWaitEnter);
			m_SM.AddCallback((int)State.Wait, StateMachine.CallbackType.UPDATE, OnWaitUpdate);
			m_SM.AddCallback((int)State.Hunt, StateMachine.CallbackType.LOAD, OnHuntEnter);
			m_SM.AddCallback((int)State.Hunt, StateMachine.CallbackType.UPDATE, OnHuntUpdate);
		}

		private void Update()
		{
			m_SM.OnUpdate();
		}

		public void SetTreasureItem(GameObject _Object, Vector3 _scale)
		{
			if (m_TreasureGO != null)
			{
				// Destroyed immediately so the old treasure is gone before the new one is parented
				// into the same folder.
				Object.DestroyImmediate(m_TreasureGO);
			}
			m_TreasureGO = Object.Instantiate(_Object);
			// Kept hidden until SetTreasureActive runs.
			m_TreasureGO.SetActive(false);
			m_TreasureGO.transform.SetParent(m_TreasureFolder);
			m_TreasureGO.transform.localPosition = Vector3.zero;
			m_TreasureGO.transform.localScale = _scale;
			m_TreasureGO.transform.localEulerAngles = m_ObjectOrientation;
			m_TreasureGO.layer = m_UI_LAYER;
		}

		public void RemoveHighlight()
		{
			BEUtil.SetHighlight(false, m_TreasureGO, "_MainColor", true, Color.gray, Color.white);
		}

		public void SetOriginalPos(int _index, MinigameHuntWindow _Window)
		{
			m_RectTransform.anchoredPosition3D = m_StartPos3D;
			m_Index = _index;
			m_Btn_GO.SetActive(true);
			m_WaterFX_GO.SetActive(false);
			m_Window = _Window;
			m_RectTransform.localScale = Vector3.one;
			m_SM.SetState((int)State.Selection);
			// Invoke resolves the method by name, so renaming SetTreasureActive breaks the delayed
			// reveal without a compile error.
			Invoke("SetTreasureActive", 0.25f);
		}

		public void SetTreasureActive()
		{
			m_TreasureGO.SetActive(true);
			BEUtil.SetHighlight(true, m_TreasureGO, "_MainColor", true, Color.gray, Color.white);
		}

		public void OnClick_Treasure()
		{
			switch (m_SM.CurrentState)
			{
			// Clicks in Wait fall through and are ignored.
			case (int)State.Selection:
				if (!m_InAnim)
				{
					m_Window.OnClick_Treasure(m_Index);
				}
				break;
			case (int)State.Hunt:
				if (!m_TreasureCheck)
				{
					m_Window.OnClick_Dive(m_Index);
				}
				break;
			}
		}

		public void GoTo_Origin()
		{
			m_TweenTimeDone = 0f;
			m_InAnim = true;
			m_IsActive = false;
			m_StartTweenPos = m_RectTransform.anchoredPosition3D;
			m_TargetPos = m_OriginPos3D;
			m_StartTweenScale = m_RectTransform.localScale.x;
			m_TargetScale = 1f;
			Vector3 anchoredPosition3D = m_RectTransform.anchoredPosition3D;
			anchoredPosition3D.z = 0f;
			m_RectTransform.anchoredPosition3D = anchoredPosition3D;
		}

		/// <summary>
		/// Only this move marks the slot active; origin and shuffle moves clear the flag.
		/// </summary>
		public void GoTo_Selection(Vector3 _Destination, float _scale)
		{
			m_TweenTimeDone = 0f;
			m_InAnim = true;
			m_IsActive = true;
			m_StartTweenPos = m_RectTransform.anchoredPosition3D;
			m_TargetPos = _Destination;
			m_StartTweenScale = m_RectTransform.localScale.x;
			m_TargetScale = _scale;
			Vector3 anchoredPosition3D = m_RectTransform.anchoredPosition3D;
			anchoredPosition3D.z = 0f;
			m_RectTransform.anchoredPosition3D = anchoredPosition3D;
		}

		/// <summary>
		/// Like the other moves, the tween only advances in Selection, so the slot must be in that
		/// state to travel.
		/// </summary>
		public void GoTo_Shuffle(Vector3 _Destination, float _scale)
		{
			m_AnimShuffling.gameObject.SetActive(true);
			m_AnimShuffling.SetTrigger(m_TriggerIN);
			m_TweenTimeDone = 0f;
			m_InAnim = true;
			m_IsActive = false;
			m_StartTweenPos = m_RectTransform.anchoredPosition3D;
			m_TargetPos = _Destination;
			m_StartTweenScale = m_RectTransform.localScale.x;
			m_TargetScale = _scale;
			Vector3 anchoredPosition3D = m_RectTransform.anchoredPosition3D;
			anchoredPosition3D.z = 0f;
			m_RectTransform.anchoredPosition3D = anchoredPosition3D;
			m_Animator.SetTrigger("StartShuffle");
			// The int Random.Range excludes its maximum, so Blend is a whole number from 0 to
			// m_ShuffleRandomCount, here 0 to 5.
			m_Animator.SetFloat("Blend", Random.Range(0, m_ShuffleRandomCount + 1));
		}

		public void OnTweenEnter()
		{
			m_AnimShuffling.SetTrigger(m_TriggerShuffle);
			m_TreasureGO.SetActive(false);
			m_Btn_GO.SetActive(false);
			m_FX_RT.anchoredPosition = Vector2.zero;
			m_Animator.SetTrigger("StopShuffle");
		}

		public void OnTweenEnd()
		{
			m_AnimShuffling.SetTrigger(m_TriggerOut);
		}

		public void OnSetState(State _state)
		{
			m_SM.SetState((int)_state);
		}

		public void OnDiveAtPosition()
		{
			m_Btn_GO.SetActive(false);
			m_FxPress.gameObject.SetActive(true);
		}

		public void DiveAnimator()
		{
			m_TreasureCheck = true;
			// The water effect must carry an Animator, which receives the OUT trigger.
			m_WaterFX_GO.GetComponent<Animator>().SetTrigger("OUT");
			m_FxPress.gameObject.SetActive(false);
		}

		private void OnSelectionEnter()
		{
			m_Btn_GO.SetActive(true);
			m_WaterFX_GO.SetActive(false);
			if (m_FxObjAppear != null)
			{
				// Any previous appear effect is removed first, so re-entering Selection keeps only
				// one.
				Object.Destroy(m_FxObjAppear);
			}
			m_FxObjAppear = Object.Instantiate(m_ObjAppearGO);
			Transform fxObjAppear = m_FxObjAppear.transform;
			fxObjAppear.SetParent(transform);
			fxObjAppear.localScale = Vector3.one;
			fxObjAppear.localPosition = Vector3.zero;
			fxObjAppear.localRotation = Quaternion.identity;
		}

		private void OnSelectionUpdate()
		{
			if (!m_InAnim)
			{
				return;
			}
			m_TweenTimeDone += Time.deltaTime;
			if (m_TweenTimeDone > m_TweenTimeToDo)
			{
				m_TweenTimeDone = m_TweenTimeToDo;
			}
			// t runs from 0 to 1 over 0.25 seconds: after 0.125 s, t is 0.5, and a scale tweening
			// from 1 to 1.5 reads 1.25; z scale stays 1.
			float t = m_TweenTimeDone / m_TweenTimeToDo;
			m_RectTransform.anchoredPosition3D = Vector3.Lerp(m_StartTweenPos, m_TargetPos, t);
			float scale = Mathf.Lerp(m_StartTweenScale, m_TargetScale, t);
			m_RectTransform.localScale = new Vector3(scale, scale, 1f);
			if (t >= 1f)
			{
				// Clearing the flag stops further tween updates and re-enables selection clicks.
				m_InAnim = false;
			}
		}

		private void OnWaitEnter()
		{
			// Assumes Selection was entered before, since the appear effect is only created there.
			m_FxObjAppear.SetActive(false);
		}

		private void OnWaitUpdate()
		{
		}

		private void OnHuntEnter()
		{
			m_CurrentPos_Y = 0f;
			m_TreasureGO.SetActive(false);
			m_Btn_GO.SetActive(true);
			m_WaterFX_GO.SetActive(true);
			m_TreasureCheck = false;
		}

		private void OnHuntUpdate()
		{
			if (m_AnimShuffling.gameObject.activeInHierarchy)
			{
				m_CurrentPos_Y -= m_Speed * Time.deltaTime;
				Vector2 anchoredPosition = new Vector2(0f, m_CurrentPos_Y);
				// Once below -320, the effect is re-centred and hidden, and activeInHierarchy then
				// stops the descent.
				if (m_CurrentPos_Y < m_DestinationPos_Y)
				{
					m_FX_RT.anchoredPosition = Vector2.zero;
					m_AnimShuffling.gameObject.SetActive(false);
				}
				else
				{
					m_FX_RT.anchoredPosition = anchoredPosition;
				}
			}
		}
	}
}
