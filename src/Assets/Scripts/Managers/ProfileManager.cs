/*
 * Keeps the player's profile: gold with its animated counter, trainer gender, guest name, Facebook
 * reward and rating flags, invited friends, the last daily reward time and the local-to-UTC
 * offset. Start hands LoadGame, SaveGame and ResetData to SaveServerManager under the type name,
 * so SaveGame and LoadGame must keep one field order. CheckDailyBonus runs after a load and again
 * when the server reports it is initialized, and only flags a pending reward. Update shows that
 * reward later, once the screen state allows it. The Gold setter caps the amount, updates the
 * counter and achievements, and requests a server save.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using SpilGames.Unity.Helpers;
using Newtonsoft.Json.Linq;
using BE;

public class ProfileManager : Singleton<ProfileManager>
{
	/// <summary>
	/// Gold given to a fresh profile by ResetData.
	/// </summary>
	public int m_StartingGold = 5000;

	[HideInInspector]
	public int mTimeMultiplier = 1;

	//Pour les tweeners
	public static BENumber m_GoldAnim;

	//Facebook
	public bool m_FacebookRewardGiven;
	private List<string> m_FriendsInvited = new List<string>();
	public List<string> FriendsInvited { 
		get{ return m_FriendsInvited; } 
		set{ m_FriendsInvited = value; } 
	}

	public override void Awake()
	{
		base.Awake ();
		// The counter is static and rebuilt in each Awake. It must exist before LoadGame,
		// ResetData or the Gold setter call ChangeTo on it.
		m_GoldAnim = new BENumber (BENumber.IncType.VALUE, 0, 9999999, 0);
	}

	void Start () 
	{	    
		// The three callbacks are registered under this class's type name, paired with the
		// KeepsSave switch reaction.
		Singleton<SaveServerManager>.Instance.Register ( GetType().ToString(),
			new Action<BinaryReader>(LoadGame),
			new Action<BinaryWriter>(SaveGame),
			new Action(ResetData),
			SaveServerManager.SwitchReaction.KeepsSave);

		// CheckDailyBonus does nothing until m_SaveLoaded is set, so this call only matters once a
		// save has been read.
		ServerManager.m_InitializedCallback += CheckDailyBonus;
	}

	void Update () 
	{
		m_GoldAnim.Update ();

		// A pending daily reward waits while the tutorial is running and is checked again on each
		// frame.
		if ( mDailyWon && !Singleton<TutorialManager>.Instance.InTutorial() )
		{
			LoadingWindow loadingScreen = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.LoadingWindow) as LoadingWindow;
			LevelSelectorWindow levelSelect = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.LevelSelectorWindow) as LevelSelectorWindow;
			// Any of three loading or transition window IDs counts as a loading screen, and each
			// is tried in turn until one is found.
			if(loadingScreen == null)
			{
				loadingScreen = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TransitionScreen_Generic) as LoadingWindow;
			}

			if(loadingScreen == null)
			{
				loadingScreen = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TransitionScreen_Stage) as LoadingWindow;
			}

			// The popup opens only when the level selector is open, no loading window is present
			// and the Stage1 tutorial is complete.
			if ( null != levelSelect && loadingScreen == null && Singleton<TutorialManager>.Instance.IsTutorialCompleted(TutorialState.Stage1))
			{
				// The flag is cleared and the time stamped before the popup opens, so the next
				// frame cannot open it again.
				mDailyWon = false;
				ChangeDailyTime();
				Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.DailyRewardPopup);
			}
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public bool FacebookRewardGiven
	{
		get{ return m_FacebookRewardGiven; }
		set{ m_FacebookRewardGiven = value; }
	}

	public Gender TrainerGender
	{
		get { return m_TrainerGender; }
		set { m_TrainerGender = value; }
	}

	private Gender m_TrainerGender;

	public int GetMaxGold()
	{
		return m_MaxGold;
	}

	//Save
	public void SaveGame(BinaryWriter ao_OutputStream)
	{
		// Write order: UTC offset ticks, last reward ticks, gender, guest name, Facebook flag,
		// rated flag, friends, gold. LoadGame reads in exactly this order.
		DravatroSerialization.DravatroSerializer<long>.Write (ao_OutputStream, m_UtcDifference.Ticks);
		DravatroSerialization.DravatroSerializer<long>.Write (ao_OutputStream, mLastDailyWon.Ticks);
		DravatroSerialization.DravatroSerializer<int>.Write (ao_OutputStream, (int)m_TrainerGender);

		DravatroSerialization.DravatroSerializer<string>.Write (ao_OutputStream, m_GuestName);
		DravatroSerialization.DravatroSerializer<bool>.Write (ao_OutputStream, m_FacebookRewardGiven);
		DravatroSerialization.DravatroSerializer<bool>.Write (ao_OutputStream, m_RatedApp);
		DravatroSerialization.DravatroSerializer<List<string>, string>.Write (ao_OutputStream, m_FriendsInvited);
		DravatroSerialization.DravatroSerializer<int>.Write (ao_OutputStream, m_Gold);

	}

	public void LoadGame(BinaryReader ao_InputStream)
	{
		// Set first so the CheckDailyBonus call below is allowed to act.
		m_SaveLoaded = true;

		int gender = 0;
		// The one tick variable is reused for both the offset and the last reward time.
		long tick = 0;

		DravatroSerialization.DravatroSerializer<long>.Read (ao_InputStream, ref tick);
		m_UtcDifference = new TimeSpan( tick );
		DravatroSerialization.DravatroSerializer<long>.Read (ao_InputStream, ref tick);
		mLastDailyWon = new DateTime( tick );
		DravatroSerialization.DravatroSerializer<int>.Read (ao_InputStream, ref gender);
		m_TrainerGender = (Gender)gender;
	
		DravatroSerialization.DravatroSerializer<string>.Read (ao_InputStream, ref m_GuestName);
		DravatroSerialization.DravatroSerializer<bool>.Read (ao_InputStream, ref m_FacebookRewardGiven);
		DravatroSerialization.DravatroSerializer<bool>.Read (ao_InputStream, ref m_RatedApp);
		DravatroSerialization.DravatroSerializer<List<string>, string>.Read (ao_InputStream, ref m_FriendsInvited);
		DravatroSerialization.DravatroSerializer<int>.Read (ao_InputStream, ref m_Gold);

		// The cap is applied to the counter before it is moved to the loaded gold.
		UpdateCurrencyCapacity ();
		m_GoldAnim.ChangeTo (m_Gold);

		//Vérifie si le joueur a gagné le daily reward hors ligne
		CheckDailyBonus ();
		
		// FacebookLinked pays out only while FacebookRewardGiven is false, so a reload with
		// Facebook connected pays at most once per profile.
		if ( Singleton<LoginManager>.Instance.IsFacebookConnected() )
		{
			FacebookLinked();
		}      
	}

	public bool m_RatedApp;
	public bool m_RateAppPopupShown;
	public List<int> m_HandledRateThisAppParkLevels = new List<int>();
	private bool m_SaveLoaded;

	/// <summary>
	/// A negative response leaves m_RatedApp unchanged, so the flag can only go from false to true
	/// here.
	/// </summary>
	void RateCallback(bool response)
	{
		if(response)
		{
			m_RatedApp = true;
		}
	}

	/// <summary>
	/// Returns true when any one of the shop, option, achievement or notifications popups is open.
	/// </summary>
	private bool PopupOpen()
	{
		if(	Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShopPopup) != null ||
		   	Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.OptionPopup) != null || 
		   	Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.AchievementPopup) != null ||
		   	Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.NotificationsPopup) != null)
		{
			return true;
		}
		
		return false;
	}

	public DateTime lastDailyWon
	{
		get
		{
			return mLastDailyWon;
		}
	}

	#region Currency
	private int m_Gold = 0;

	public int DailyRetryCost
	{
		get{ return mDailyRetryCost; }
		set{ mDailyRetryCost = value; }
	}

	private int mDailyRetryCost = 0;
	private bool mDailyWon = false;

	public int Gold
	{
		get
		{
			return m_Gold;
		}
		
		set
		{
			// goldDiff holds the old amount first and then becomes the net change after capping.
			// For example, with 9,999,000 held and 10,000,500 set, gold becomes 9,999,999 and
			// goldDiff becomes 999.
			int goldDiff = m_Gold;
            m_Gold = value;
            if (m_Gold > m_MaxGold)
            {
                m_Gold = m_MaxGold;
            }
            goldDiff = m_Gold - goldDiff;

			// Only gains count toward the coin achievement; spending leaves it untouched.
			if( goldDiff > 0)
			{
				Singleton<AchievementManager>.Instance.SetAchievement(AchievementManager.AchievementType.DolphinCoin_Collect,goldDiff);
			}

			m_GoldAnim.ChangeTo( m_Gold );
			// A save is requested only when the stored amount actually changed, so setting the
			// same value, or setting more while at the cap, sends nothing.
			if (goldDiff != 0)
			{
				Singleton<SaveServerManager>.Instance.SendSaveToServer();
			}
		}
	}

	#endregion

	public string GuestName
	{
		get{ return m_GuestName; }
	}

	private string m_GuestName = string.Empty;
	/// <summary>
	/// Upper bound used by the Gold setter and by UpdateCurrencyCapacity.
	/// </summary>
	private int m_MaxGold = 9999999;
	private DateTime mLastDailyWon = DateTime.MinValue;
	public TimeSpan UtcDifference
	{
		get{ return m_UtcDifference; }
	}
	private TimeSpan m_UtcDifference;
	public RenneVan.AudioID_Global m_CurrentMusic;

	public void UpdateCurrencyCapacity()
	{
		m_GoldAnim.MaxSet( m_MaxGold );
	}

	#region Facebook
	public void FacebookLinked()
	{
		// The flag is set before anything else, and SaveAll persists it together with the reward.
		if ( !FacebookRewardGiven )
		{
			FacebookRewardGiven = true;
			List<TrackingCurrency> currencies = new List<TrackingCurrency>();
			currencies.Add( new TrackingCurrency() );
			currencies[0].delta = Singleton<GameplayValues>.Instance.m_RewardConnected;
			currencies[0].name = "gems";
			currencies[0].type = 1;
			SpilGames.Unity.Spil.Instance.TrackWalletInventoryEvent( "Facebook Linked", "Travel Popup", currencies, null );
			Singleton<LoginManager>.Instance.GiveFacebookReward();
			Singleton<SaveServerManager>.Instance.SaveAll();
		}
	}
	#endregion

	#region DailyBonus
	private void CheckDailyBonus()
	{
		if(m_SaveLoaded)
		{
			// Only calendar dates are compared. A reward won at 23:50 qualifies again at 00:05 the
			// next day, while one won at 00:05 does not qualify again at 23:50 that same day.
			if (ServerTime.Now.Date > mLastDailyWon.Date )
			{
				mDailyWon = true;
			}
		}
	}
	
	public void ChangeDailyTime()
	{
		mLastDailyWon = ServerTime.Now;
	}
	#endregion

	public void GenerateGuestName()
	{
		// The boy list is used for every gender value other than Girl.
		List< string > nameList = Singleton<AssetManager>.Instance.m_BoyNames;
		if ( m_TrainerGender == Gender.Girl )
		{
			nameList = Singleton<AssetManager>.Instance.m_GirlNames;
		}
		
		// The integer Random.Range excludes its upper bound, so the index falls in [0, Count). The
		// chosen list must not be empty.
		int index = UnityEngine.Random.Range(0, nameList.Count );
		m_GuestName = nameList[index];
	}

	public void ResetData()
	{
		// Local time minus UTC at the moment of the reset.
		m_UtcDifference = DateTime.Now - DateTime.UtcNow;
		m_Gold = m_StartingGold;
		UpdateCurrencyCapacity();
		m_GoldAnim.ChangeTo( m_Gold );
		m_TrainerGender = Gender.Boy;
		
		// Stamping the current server time means a new profile earns no daily reward until the
		// next server date.
		mLastDailyWon = ServerTime.Now;
		m_FacebookRewardGiven = false;
		// The guest name and m_RatedApp keep their current values through a reset.
		m_FriendsInvited = new List<string>();
	}
}
