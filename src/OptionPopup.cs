/*
 * Options window that fills its localized labels and the player ID on start, mirrors the current
 * sound, music and Facebook state, and sends slider changes out as broadcast messages. The
 * more-apps button is driven by the ad SDK: Start disables it, subscribes to the availability
 * events and requests more-apps content. Playing it disables it again and requests new content
 * once the ad finishes. OnDestroy detaches all three ad handlers and broadcasts a level-up
 * validation message. The link and Facebook buttons run their action half a second after the
 * click.
 */
using UnityEngine;
using DaltaZo;
using UnityEngine.UI;
using TMPro;

public class OptionPopup : Window 
{
	[Header("Option Popup")]
	public EventButton m_BtnMoreApps;
	public TextMeshProUGUI m_UserID;
	[Header("Localization")]
	public TextMeshProUGUI m_UserIDLabel;
	public TextMeshProUGUI m_TitleLabel;
	public TextMeshProUGUI m_FacebookLabel;
	public TextMeshProUGUI m_MoreGamesLabel;
	string			m_ErrorLogin;

	[Header("Music Setting")]
	public Slider  m_SoundSlider;
	public Slider  m_MusicSlider;

	protected override void Start()
	{
		base.Start();

		m_UserIDLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_OptionsPopup_PlayerID);
		m_TitleLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_OptionsPopup_Title);
		m_MoreGamesLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_OptionsPopup_MoreGames);

		m_UserID.text = Singleton<SaveServerManager>.Instance.m_LoadGameState.userId;

		UpdatePopup();

		// Kept disabled until OnAdAvailable reports more-apps content, since the request below
		// answers through the events.
		m_BtnMoreApps.disabled = true;
		// Subscribing before the request lets either answer reach the button.
		SpilGames.Unity.Spil.Instance.OnAdAvailable += OnAdAvailable;     
        SpilGames.Unity.Spil.Instance.OnAdNotAvailable += OnAdNotAvailable;
		SpilGames.Unity.Spil.Instance.RequestMoreApps();
	}

	void OnAdAvailable(SpilGames.Unity.Utils.enumAdType adType)
    {
        // Only the more-apps type changes the button; other ad types are ignored.
        if (adType == SpilGames.Unity.Utils.enumAdType.MoreApps)
		{
			m_BtnMoreApps.disabled = false;
		}
    }

    void OnAdNotAvailable(SpilGames.Unity.Utils.enumAdType adType)
    {
        if (adType == SpilGames.Unity.Utils.enumAdType.MoreApps)
		{
			m_BtnMoreApps.disabled = true;
		}
    }

	/// <summary>
	/// Re-reads shared state instead of caching it, so after a slider change the sliders show
	/// whatever value OptionsManager now holds.
	/// </summary>
	void UpdatePopup()
	{
		if(Singleton<LoginManager>.Instance.IsFacebookConnected())
		{
			m_FacebookLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_OptionsPopup_Disconnect);
		}
		else
		{
			m_FacebookLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_OptionsPopup_Connect);
		}

		m_SoundSlider.value			= Singleton<OptionsManager>.Instance.SoundsActive;
		m_MusicSlider.value			= Singleton<OptionsManager>.Instance.MusicActive;

	}

	void OnDestroy()
	{
		// Skipped when the ad SDK instance is null, so teardown does not throw while
		// unsubscribing.
		if (SpilGames.Unity.Spil.Instance != null)
		{
			SpilGames.Unity.Spil.Instance.OnAdAvailable -= OnAdAvailable;     
			SpilGames.Unity.Spil.Instance.OnAdNotAvailable -= OnAdNotAvailable;
			SpilGames.Unity.Spil.Instance.OnAdFinished -= MoreGamesFinished;
		}
		MessageManager.Broadcast("ValidParkLevelUp"); 
	}

	public void			OnClick_OK()
	{
		Close();
	}

	public void OnSliderChange_Sound(float i_Value)
	{
		// Sends the slider's current value; the argument is not read.
		MessageManager.Broadcast<float>("EnableSound", m_SoundSlider.value); 
		UpdatePopup();
	}

	public void OnSliderChange_Music(float i_Value)
	{
		MessageManager.Broadcast<float>("EnableMusic", m_MusicSlider.value); 
		UpdatePopup();
	}

	public void OnClick_Faq()
	{
	}

	public void OnClick_Credits()
	{
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.CreditsWindow);
	}

	public void OnClick_PrivacyPolicy()
	{
		// Cancelling first means rapid repeated clicks open the page once, half a second after the
		// last click.
		CancelInvoke("PrivacyPolicy");
		Invoke("PrivacyPolicy",0.5f);
	}

	void PrivacyPolicy()
	{
		Application.OpenURL("http://www.publisher.example/privacy-policy/");
		
	}

	public void OnClick_TermsOfUse()
	{
		CancelInvoke("TermsOfUse");
		Invoke("TermsOfUse",0.5f);
	}

	void TermsOfUse()
	{
		Application.OpenURL("http://www.publisher.example/terms-of-use/");
	}

	public void OnClick_Facebook()
	{
		CancelInvoke("FacebookClick");
		Invoke("FacebookClick",0.5f);
	}

	void FacebookClick()
	{
		Close();
		
		if(Singleton<LoginManager>.Instance.IsFacebookConnected())
		{
			Singleton<LoginManager>.Instance.DisconnectFacebook();
		}
		else
		{
			Singleton<LoginManager>.Instance.ConnectFacebook();
		}
	}
	
	public void OnClick_SwitchUser()
	{
	}

	public void OnClick_MoreGames()
	{
		// Disabled so it cannot be pressed again while playing; MoreGamesFinished requests new
		// content, and the availability event enables it again.
		m_BtnMoreApps.disabled = true;

		SpilGames.Unity.Spil.Instance.OnAdFinished += MoreGamesFinished;

		SpilGames.Unity.Spil.Instance.PlayMoreApps();
	}

	public void MoreGamesFinished(SpilGames.Unity.Utils.SpilAdFinishedResponse response)
	{
		// Unsubscribes itself so each press handles only one finish.
		SpilGames.Unity.Spil.Instance.OnAdFinished -= MoreGamesFinished;

		SpilGames.Unity.Spil.Instance.RequestMoreApps();
	}
}
