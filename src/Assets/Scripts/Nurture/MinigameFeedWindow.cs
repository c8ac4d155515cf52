/*
 * Runs the feeding minigame screen. Start wires the feed button's press, drag and release events
 * to the nurture controller and to this window, and OnDestroy removes the same handlers. Pressing
 * hides the button image and marks a drag in progress. Releasing disables the button and starts
 * two timers: after 0.5 s the energy bar is refreshed if the energy changed, and after 1.2 s the
 * button is enabled again. Clicks on the camera input move the character's move effect to the
 * clicked x position.
 */
using Nurture;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// Window that holds the feed button, the energy bar and the exit button.
/// </summary>
public class MinigameFeedWindow : DaltaZo.Window
{
	#region Variables

	[Header("Minigame Feed Window")]
	public EventButton m_FeedBtn;
	public Image m_FeedImgBtn;
	public Image m_EnergyFill;
	public Animator m_FXEnergyFill;
	public RectTransform m_ExitBtn;
	
	private NurtureSystem m_System;
    /// <summary>
    /// True between press and release of the feed button; read by OnApplicationFocus.
    /// </summary>
    private bool m_DraggingFish;

    #endregion Variables

    #region MonoBhavior

    protected override void Awake()
    {
        base.Awake();

        // Setting the HUD camera to clear nothing lets it draw over the image already rendered by
        // other cameras.
        Camera _hudCam = GameObject.FindGameObjectWithTag("HudCamera").GetComponent<Camera>();
        _hudCam.clearFlags = CameraClearFlags.Nothing;

    }

    protected override void Start()
	{
		base.Start();

		m_System = NurtureSystem.Instance;

		ProgressionManager.SeaAnimal _SeaAnimal = m_System.m_Context.m_Character.SeaAnimal;

		// Energy is written straight into fillAmount, so it is expected in the 0 to 1 range.
		m_EnergyFill.fillAmount = _SeaAnimal.m_Energy;
		// The controller's handlers are added before this window's own, so they run first for the
		// same event.
		m_FeedBtn.m_OnPressedDown += NurtureSystem.Instance.m_Controller.OnFishTaken;
		m_FeedBtn.m_OnPressedDown += OnBeginFeed; 
		m_FeedBtn.m_OnPressedExecute += NurtureSystem.Instance.m_Controller.OnFishMoving;
		m_FeedBtn.m_OnPressedUp += NurtureSystem.Instance.m_Controller.OnFishRelease;
		m_FeedBtn.m_OnPressedUp += OnEndFeed;

		m_System.m_Controller.m_CameraInput.Down_Evt += OnMoveClick;

		m_FeedBtn.disabled = false;
        m_DraggingFish = false;

		m_System.m_Context.m_Character.m_Animator.SetBool("Customize", false);
    }

	private void OnDestroy()
	{
		m_FeedBtn.m_OnPressedDown -= NurtureSystem.Instance.m_Controller.OnFishTaken;
		m_FeedBtn.m_OnPressedDown -= OnBeginFeed;
		m_FeedBtn.m_OnPressedExecute -= NurtureSystem.Instance.m_Controller.OnFishMoving;
		m_FeedBtn.m_OnPressedUp -= NurtureSystem.Instance.m_Controller.OnFishRelease;
		m_FeedBtn.m_OnPressedUp -= OnEndFeed;

		m_System.m_Controller.m_CameraInput.Down_Evt -= OnMoveClick;
	}

	#endregion MonoBhavior

	#region PRIVATE METHODS

	/// <summary>
	/// Returns true in every case, but in a tutorial the back press does nothing else.
	/// </summary>
	public override bool OnBackButton()
	{
		if (!TutorialManager.Instance.InTutorial())
		{
			OnClick_Back();
		}
		return true;
	}
	public void OnClick_Back()
	{
		// Null is passed because no pointer event exists here; it drops any fish still held before
		// the window closes.
		NurtureSystem.Instance.m_Controller.OnFishRelease(null);
		TutorialManager.Instance.ActionCompleted(TutorialAction.ClickQuit);
		Close();
		DaltaZo.WindowManager.Instance.AddWindow(DaltaZo.WindowID.ID.NurtureWindow);
	}

    public IEnumerator ActivateEnergyFillFX()
	{
		// In a tutorial the effect and bar update wait 0.9 s more.
		if (TutorialManager.Instance.InTutorial())
		{
			yield return new WaitForSeconds(0.9f);
		}
        m_FXEnergyFill.SetTrigger("fxEnergyFill");
        ProgressionManager.SeaAnimal _SeaAnimal = m_System.m_Context.m_Character.SeaAnimal;
        m_EnergyFill.fillAmount = _SeaAnimal.m_Energy;
    }

	private void OnMoveClick(PointerEventData data)
	{
		Vector3 _target = data.position;

		// A depth of 5 places the screen point 5 units in front of the nurture camera; only its x
		// is used below.
		Vector3 _world = m_System.m_Camera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(_target.x, _target.y, 5));

		GameObject _fx = m_System.m_Context.m_Character.m_MoveFX;
		_fx.transform.position = new Vector3(_world.x, m_System.m_Context.m_Character.transform.position.y, m_System.m_Context.m_Character.transform.position.z);
	}

	private void OnBeginFeed(PointerEventData data)
	{
		// Fully transparent colour hides the button image while the fish is dragged.
		m_FeedImgBtn.color = new Color(0, 0, 0, 0);
		m_DraggingFish = true;
	}

	private void OnApplicationFocus(bool focus)
	{
		// Regaining focus during a drag re-shows the button after the usual 1.2 s delay.
		if (focus && m_DraggingFish)
		{
			StartCoroutine(ActiveBtnFeed());
		}
	}

	private void OnEndFeed(PointerEventData data)
	{
		m_FeedBtn.disabled = true;
		StartCoroutine(UpdateEnergyBar());
		StartCoroutine(ActiveBtnFeed());
		m_DraggingFish = false;
    }

	private IEnumerator UpdateEnergyBar()
	{
		yield return new WaitForSeconds(0.5f);

		ProgressionManager.SeaAnimal _SeaAnimal = m_System.m_Context.m_Character.SeaAnimal;
		// The effect plays only when the stored energy differs from the bar.
		if (m_EnergyFill.fillAmount != _SeaAnimal.m_Energy)
		{
            StartCoroutine(ActivateEnergyFillFX());
        }
	}

	private IEnumerator ActiveBtnFeed()
	{
		yield return new WaitForSeconds(1.2f);
		m_FeedBtn.disabled = false;
		m_FeedImgBtn.color = Color.white;
	}

	#endregion PRIVATE METHODS
}
