/*
 * Callers set the destinations with SetNext and SetPrevious, and the show's cost in m_EnergyLost,
 * before the window opens. These statics keep their values across openings until set again.
 * Selecting an animal refreshes every panel and the Continue button. Continue takes the energy,
 * stores the animal in ProgressionManager and hands the destination to LoadingWindow, which also
 * removes this window.
 */
using System.Collections.Generic;
using DaltaZo;
using UnityEngine;

/// <summary>
/// The animal selector: one panel per animal; Continue takes the chosen animal (unlocked, with the energy the next part
/// costs) where SetNext says, Back goes where SetPrevious says, both through the transition screen.
/// A locked animal opens the purchase of its shop item.
/// </summary>
public class SelectAnimalWindow : Window
{
	#region Members
	[Header("Select Animal Window")]
	public SelectAnimalPanel m_PanelPrefab;
	public Transform m_PanelsRoot;
	public EventButton m_BtnContinue;

	/// <summary>
	/// Static so it can be set before the window exists; nothing here resets it, so a later opening
	/// reuses the last value.
	/// </summary>
	public static float m_EnergyLost = 0.0f;

	private static WindowID.ID ms_PreviousWindow = WindowID.ID.None;
	private static SceneID.ID ms_PreviousScene = SceneID.ID.None;
	private static Gameflow.GameState ms_PreviousState = Gameflow.GameState.None;
	private static WindowID.ID ms_NextWindow = WindowID.ID.None;
	private static SceneID.ID ms_NextScene = SceneID.ID.None;
	private static Gameflow.GameState ms_NextState = Gameflow.GameState.None;

	private List<SelectAnimalPanel> m_Panels = new List<SelectAnimalPanel>();
	private AnimalType m_CurrentAnimal = AnimalType.None;
	#endregion

	public AnimalType CurrentAnimal
	{
		get { return m_CurrentAnimal; }
	}

	#region Destinations
	public static void SetPrevious(WindowID.ID i_Window, SceneID.ID i_Scene, Gameflow.GameState i_State)
	{
		ms_PreviousWindow = i_Window;
		ms_PreviousScene = i_Scene;
		ms_PreviousState = i_State;
	}

	public static void SetNext(WindowID.ID i_Window, SceneID.ID i_Scene, Gameflow.GameState i_State)
	{
		ms_NextWindow = i_Window;
		ms_NextScene = i_Scene;
		ms_NextState = i_State;
	}
	#endregion

	#region Unity
	protected override void Start()
	{
		base.Start();

		// The selection starts on the animal last played.
		m_CurrentAnimal = ProgressionManager.m_CurrentAnimalType;
		// Every AnimalType value from Dolphin to Unicorn gets a panel, in enum order.
		for (int i = (int)AnimalType.Dolphin; i <= (int)AnimalType.Unicorn; ++i)
		{
			SelectAnimalPanel l_Panel = Instantiate(m_PanelPrefab, m_PanelsRoot);
			m_Panels.Add(l_Panel);
			l_Panel.InitPanel((AnimalType)i, this);
		}
		UpdateContinue();
	}
	#endregion

	#region Selection
	public void SelectAnimal(AnimalType i_Type)
	{
		m_CurrentAnimal = i_Type;
		foreach (SelectAnimalPanel l_Panel in m_Panels)
		{
			l_Panel.UpdatePanel();
		}
		UpdateContinue();

		SelectAnimalPanel l_Selected = GetPanel(i_Type);
		// A locked animal stays selected with Continue disabled, and its purchase opens.
		if (!l_Selected.Unlocked())
		{
			ShopManager.ItemID l_Item = l_Selected.PurchaseID;
			PurchaseItemPopup.LoadPopup(i_Popup => i_Popup.SetupPopup(l_Item));
		}
	}

	/// <summary>The energy the next part costs: the show's (m_EnergyLost); the nurture area costs none.</summary>
	private float EnergyLost
	{
		// For example, with m_EnergyLost 10 and a Minigame next, the animal needs at least 10
		// energy; for Nurture any energy passes.
		get { return ms_NextState == Gameflow.GameState.Nurture ? 0.0f : m_EnergyLost; }
	}

	private SelectAnimalPanel GetPanel(AnimalType i_Type)
	{
		return m_Panels.Find(l_Panel => l_Panel.AnimalType == i_Type);
	}

	private bool CanContinue()
	{
		// An animal with no panel, such as None, gets null here and keeps Continue disabled.
		SelectAnimalPanel l_Panel = GetPanel(m_CurrentAnimal);
		return l_Panel != null && l_Panel.Unlocked() && l_Panel.SeaAnimal.m_Energy >= EnergyLost;
	}

	private void UpdateContinue()
	{
		m_BtnContinue.disabled = !CanContinue();
	}
	#endregion

	#region Buttons
	public void OnClick_Continue()
	{
		// Checked again on click, not only through the disabled button.
		if (!CanContinue())
		{
			return;
		}

		Singleton<TutorialManager>.Instance.ActionCompleted(TutorialAction.PlayCustom_ClickPlay);
		// Takes nothing when going to the nurture area.
		Singleton<ProgressionManager>.Instance.ModifySeaAnimalEnergy(m_CurrentAnimal, -EnergyLost);
		ProgressionManager.m_CurrentAnimalType = m_CurrentAnimal;
		Load(ms_NextWindow, ms_NextScene, ms_NextState);
	}

	public void OnClick_Back()
	{
		Load(ms_PreviousWindow, ms_PreviousScene, ms_PreviousState);
	}

	public override bool OnBackButton()
	{
		OnClick_Back();
		return true;
	}

	private void Load(WindowID.ID i_Window, SceneID.ID i_Scene, Gameflow.GameState i_State)
	{
		LoadingWindow.m_NextWindow = i_Window;
		LoadingWindow.m_NextScene = i_Scene;
		LoadingWindow.m_NextState = i_State;
		LoadingWindow.m_RemoveWindow = WindowID.ID.SelectAnimalWindow;
		// Only a show gets the stage transition; everything else gets the generic one.
		LoadingWindow.LoadWindow(i_State == Gameflow.GameState.Minigame ? LoadingWindow.LoadingType.TransitionStage : LoadingWindow.LoadingType.TransitionGeneric);
	}
	#endregion
}
