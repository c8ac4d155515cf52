/*
 * Draws one level button in the level selector. Its background, level number and stars follow a
 * LevelState worked out from ProgressionManager and the level progression data, including gate
 * levels. SetLevel stores the index and the window, and UpdatePanel recomputes everything, so it
 * can be rerun whenever progression changes. Static fields on LevelSelectorWindow coordinate the
 * panels: m_GateLevel and m_AllStarLevel mark a level whose animation should play once, and
 * m_CanSelectLevel blocks clicks during the unlock animation.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DaltaZo;

public class LevelScrollPanel : MonoBehaviour
{

	[Header("Button")]
	public EventButton m_Button;

	public Image m_BgImg;
	public Sprite m_Bg_Unlocked;
	public Sprite m_Bg_Unlocked_AllStars;
	public Sprite m_Bg_Current;
	public Sprite m_Bg_Locked;
	public Sprite m_Bg_GateLocked;
	public Sprite m_Bg_GateUnlocked;
	public Sprite m_Bg_LockedByGate;

	[Header("Label")]
	public TextMeshProUGUI m_Level;
	public Color m_LabelColor_On;
	public Color m_LabelColor_Off;

	[Header("Stars")]
	public Image[] m_Stars;
	public Sprite m_Star_On;
	public Sprite m_Star_Off;

	[Header("Anims")]
	public Animator m_Animator;
	[AnimatorParameter("m_Animator")]
	public string m_TriggerUnlock;
	[AnimatorParameter("m_Animator")]
	public string m_TriggerAllStars;

	private int m_CurrentLevel;
	private LevelSelectorWindow m_Window;

	private LevelState m_State;
	private LevelProgressionDatas.Data m_LevelData;

	// Gate variables
	private ProgressionManager.Gate m_Gate;

	// -------------------------------------------
	// Properties
	// -------------------------------------------

	private bool Locked
	{
		// Only Current and Unlocked count as open; locked, NoLevelDesign and every gate state
		// count as locked.
		get
		{
			if( m_State == LevelState.Current ||
				m_State == LevelState.Unlocked )
				return false;

			return true;
		}
	}

	// -------------------------------------------
	// Init
	// -------------------------------------------

	public void SetLevel( int level, LevelSelectorWindow window )
	{
		m_CurrentLevel = level;
		m_Window = window;
		UpdatePanel();
	}

	public void UpdatePanel()
	{
		// Index 0 carries the tutorial action for going to stage 1, and every other index clears
		// it.
		if( m_CurrentLevel == 0 )
			m_Button.m_TutorialAction = TutorialAction.StageSelector_GoToStage1;
		else
			m_Button.m_TutorialAction = TutorialAction.None;
		m_LevelData = DataManager.Instance.LevelProgressionDatas.GetLevelData( m_CurrentLevel );

		// The state from before the recompute is kept so that a gate just unlocked by a rewarded
		// ad can be detected.
		LevelState tPreviousState = m_State;
		SetLevelState();

		// Indices are 0-based and the label is 1-based, so index 0 shows 1.
		m_Level.text = (m_CurrentLevel+1).ToString();

		// Unlocked after watching rewarded ad
		if( tPreviousState == LevelState.GateUnlocked && m_State == LevelState.Current && LevelSelectorWindow.m_GateLevel == m_CurrentLevel )
		{
			// After OnVideoUnlocked the gate level turns Current, but the panel still draws as
			// GateUnlocked, plays the unlock animation and blocks selection until OnAnimUnlockEnd.
			// Setting m_GateLevel to -1 keeps the animation from playing again on the next update.
			LevelSelectorWindow.m_GateLevel = -1;
			m_State = LevelState.GateUnlocked;
			m_Animator.SetTrigger( m_TriggerUnlock );
			LevelSelectorWindow.m_CanSelectLevel = false;
		}
		switch( m_State )
		{
			case LevelState.Current: // Unlocked , no gate
				m_Level.color = m_LabelColor_On;
				m_BgImg.sprite = m_Bg_Current;
				break;

			case LevelState.locked: // Locked , no gate
				m_Level.color = m_LabelColor_Off;
				m_BgImg.sprite = m_Bg_Locked;
				break;

			case LevelState.Unlocked: // Unlocked , no gate
				m_Level.color = m_LabelColor_On;
				m_BgImg.sprite = m_Bg_Unlocked;
				break;

			case LevelState.GateLocked: // Locked by gate with level 
				m_Level.text = string.Empty;
				m_BgImg.sprite = m_Bg_GateLocked;
				break;

			case LevelState.GateUnlocked: // Unlocked by gate with level
				m_Level.text = string.Empty;
				m_BgImg.sprite = m_Bg_GateUnlocked;
				break;

			case LevelState.LockedByGate: // Locked by previous gate
				m_Level.text = string.Empty;
				m_BgImg.sprite = m_Bg_LockedByGate;
				break;

			case LevelState.NoLevelDesign:
				m_Level.text = "X";
				m_Level.color = m_LabelColor_Off;
				m_BgImg.sprite = m_Bg_Locked;
				break;
		}

		// stars
		int tStars = ProgressionManager.Instance.GetStarsForLevel( m_CurrentLevel );
		// For the level flagged in m_AllStarLevel with 3 stars, the stars are first drawn empty
		// and the all-stars animation starts 0.5 seconds later. Clearing the flag makes it play
		// only once, and the zero count also keeps the all-stars background off during this
		// update.
		if( LevelSelectorWindow.m_AllStarLevel == m_CurrentLevel && tStars == 3 )
		{
			tStars = 0;
			Invoke( "PlayAnimAllStars" , 0.5f );
			LevelSelectorWindow.m_AllStarLevel = -1;
		}
		// Locked panels show no stars, so the loop below hides every star image.
		if( Locked )
			tStars = 0;

		for( int i = 0 ; i < m_Stars.Length ; i++ )
		{
			if( tStars > 0 || !Locked )
			{
				m_Stars[ i ].gameObject.SetActive( true );
				
				if( i < tStars )
				{
					m_Stars[ i ].sprite = m_Star_On;
				}
				else
				{
					m_Stars[ i ].sprite = m_Star_Off;
				}
			}
			else
			{
				m_Stars[ i ].gameObject.SetActive( false );
			}
		}

		// The all-stars background overrides whatever background the state chose above.
		if( tStars == 3 )
			m_BgImg.sprite = m_Bg_Unlocked_AllStars;
	}

	private void PlayAnimAllStars()
	{
		m_Animator.SetTrigger( m_TriggerAllStars );
		RenneVan.AudioManager.Instance.Play( RenneVan.AudioID_Global.ui_allstart_levelcompleted , null );
	}

	private void SetLevelState()
	{
		if( DataManager.Instance.LevelProgressionDatas.GetLevel( m_CurrentLevel ) == null )
		{
			m_State = LevelState.NoLevelDesign;
		}
		else if( m_CurrentLevel < ProgressionManager.Instance.GetCurrentLevel() || 
			( m_CurrentLevel == ProgressionManager.Instance.GetCurrentLevel() && m_LevelData.DataGateType == LevelProgressionDatas.GateType.None ) )
		{
			// If previous levels | last unlocked level and current is Not gate
			if( m_CurrentLevel == ProgressionManager.Instance.GetCurrentLevel() )
			{
				m_State = LevelState.Current;
			}
			else
			{
				m_State = LevelState.Unlocked;
			}
		}
		else if( m_LevelData.DataGateType != LevelProgressionDatas.GateType.None ) // Current Gate
		{
			// Can be current level - gate ( unlocked )
			if( m_CurrentLevel == ProgressionManager.Instance.GetCurrentLevel() )
			{
				// A current gate draws as GateUnlocked until its condition is done and it has been
				// unlocked; only then is it Current. m_Gate is kept for the click and ad-unlock
				// handlers.
				ProgressionManager.Gate tProgGate = ProgressionManager.Instance.GetGateLevel( m_CurrentLevel );
				if( !tProgGate.m_ConditionDone )
				{
					m_State = LevelState.GateUnlocked;
				}
				else if( !tProgGate.m_Unlocked ) // Not current gate | Unlocked by watching rewarded ad
				{
					m_State = LevelState.GateUnlocked;
				}
				else
				{
					m_State = LevelState.Current;
				}
				m_Gate = tProgGate;
			}
			else // Can be gate - locked
			{
				// A gate beyond the current level is always GateLocked.
				m_State = LevelState.GateLocked;
			}

		}
		else // Not Gate and locked by gate
		{
			// A locked non-gate level looks for a gate before it, and with none it is plainly
			// locked. For example, level 7 with a gate at 6 that is not yet unlocked gives
			// LockedByGate, while an unlocked gate at 6 gives locked.
			int tGateLevel = DataManager.Instance.LevelProgressionDatas.GetGateBefore( m_CurrentLevel ); // Get Available Gate level before 
			if( tGateLevel == -1 )
			{
				m_State = LevelState.locked;
				return;
			}

			ProgressionManager.Gate tProgGate = ProgressionManager.Instance.GetGateLevel( tGateLevel );
			if( tProgGate.m_Unlocked )
			{
				m_State = LevelState.locked;
			}
			else
			{
				m_State = LevelState.LockedByGate;
			}
		}
	}

	// -------------------------------------------
	// Panel Events
	// -------------------------------------------

	public void OnClick_Panel()
	{
		// Clicks are ignored while a gate unlock animation runs.
		if( LevelSelectorWindow.m_CanSelectLevel == false )
			return;

		// Open levels play. Level 0 also plays, even when locked, while the StageResult tutorial
		// is not completed.
		if( Locked == false  || ( TutorialManager.Instance.IsTutorialCompleted( TutorialState.StageResult ) == false && m_CurrentLevel == 0 ) )
		{
			TutorialManager.Instance.ActionCompleted( TutorialAction.StageSelector_GoToStage1 );
			m_Window.PlayLevel( m_CurrentLevel );
			return;
		}

		// During any tutorial, clicks on locked panels do nothing.
		if( TutorialManager.Instance.InTutorial() )
			return;

		// A current gate whose condition is met but which is not yet unlocked offers the
		// rewarded-ad unlock instead of the locked popup.
		if( m_State == LevelState.GateUnlocked && m_Gate.m_ConditionDone && !m_Gate.m_Unlocked )
		{
			UnlockByVideoPopup.LoadPopup( OnUnlockByVideoLoad );
			return;
		}

		if( DataManager.Instance.LevelProgressionDatas.GetLevel( m_CurrentLevel ) == null )
		{
			StageLockedPopup.LoadPopup( OnDesignMissingLoad );
		}
		else
		{
			StageLockedPopup.LoadPopup( OnPlayPreviousLoad );
		}
	}

	private void OnPlayPreviousLoad( StageLockedPopup i_Popup )
	{
		string tTitle = LocalizationManager.Instance.GetString( LocID.id_StageLockedPlay_Title );
		string tMessage = LocalizationManager.Instance.GetString( LocID.id_StageLockedPlay_Message );
		i_Popup.SetInfoPopup( tTitle , tMessage );
	}
	private void OnDesignMissingLoad( StageLockedPopup i_Popup )
	{
		string tTitle = "Level Design Missing";
		string tMessage = "Comming Soon!";
		i_Popup.SetInfoPopup( tTitle , tMessage );
	}
	public void OnAnimUnlockEnd()
	{
		// Selection is allowed again, the panel redraws as Current, and the click is replayed so
		// that the level starts right away.
		LevelSelectorWindow.m_CanSelectLevel = true;
		UpdatePanel();
		OnClick_Panel();
	}

	// Unlocked by watching rewarded ad
	private void OnUnlockByVideoLoad( UnlockByVideoPopup i_Popup )
	{
		i_Popup.callback_Unlocked = OnVideoUnlocked;
		i_Popup.callback_NotAvailable = OnVideoNotAvailable;
	}
	private void OnVideoUnlocked()
	{
		// Marking the gate unlocked and flagging this level makes the next UpdatePanels call play
		// the unlock animation on this panel.
		m_Gate.m_Unlocked = true;
		LevelSelectorWindow.m_GateLevel = m_CurrentLevel;
		m_Window.UpdatePanels();
	}
	private void OnVideoNotAvailable()
	{
		MessagePopup.LoadPopup( OnVideoNotAvailableLoad );
	}
	private void OnVideoNotAvailableLoad( MessagePopup i_Popup )
	{
		i_Popup.SetInfoPopup( LocalizationManager.Instance.GetString( LocID.id_AdsPopup_Unavailable_Title ) , LocalizationManager.Instance.GetString( LocID.id_AdsPopup_Unavailable_Message ) );
	}
	

	public enum LevelState
	{
		Unlocked,
		Current,
		locked,
		GateLocked,
		GateUnlocked,
		LockedByGate,
		NoLevelDesign
	}
}
