/*
 * A caller asks for the popup through LoadPopup and gets the instance in its callback when the
 * window starts, where it sets the two callbacks. Start then listens to the ads service and
 * requests a reward video, which plays as soon as it is available; the listeners are removed when
 * the popup is destroyed.
 */
using DaltaZo;
using SpilGames.Unity;
using SpilGames.Unity.Utils;

/// <summary>
/// Unlocks something with a rewarded video: it asks the ads service for one; a video watched to its end calls
/// callback_Unlocked, no video callback_NotAvailable; then it closes.
/// </summary>
public class UnlockByVideoPopup : Window
{
	#region Members
	public delegate void LoadedCallback(UnlockByVideoPopup ao_Popup);
	public delegate void Callback();

	public Callback callback_Unlocked = null;
	public Callback callback_NotAvailable = null;

	/// <summary>
	/// Only one load can be pending: LoadPopup refuses a second until Start has used and cleared
	/// this one.
	/// </summary>
	private static LoadedCallback m_LoadedCallback = null;
	#endregion

	protected override void Start()
	{
		base.Start();
		if (m_LoadedCallback != null)
		{
			m_LoadedCallback(this);
			m_LoadedCallback = null;
		}

		Spil.Instance.OnAdAvailable += OnAdAvailable;
		Spil.Instance.OnAdNotAvailable += OnAdNotAvailable;
		Spil.Instance.OnAdFinished += OnAdFinished;
		Spil.Instance.RequestRewardVideo();
	}

	void OnDestroy()
	{
		Spil.Instance.OnAdAvailable -= OnAdAvailable;
		Spil.Instance.OnAdNotAvailable -= OnAdNotAvailable;
		Spil.Instance.OnAdFinished -= OnAdFinished;
	}

	#region Ads
	void OnAdAvailable(enumAdType i_Type)
	{
		if (i_Type == enumAdType.RewardVideo)
		{
			Spil.Instance.PlayVideo();
		}
	}

	void OnAdNotAvailable(enumAdType i_Type)
	{
		if (i_Type == enumAdType.RewardVideo)
		{
			Done(callback_NotAvailable);
		}
	}

	void OnAdFinished(SpilAdFinishedResponse i_Response)
	{
		if (i_Response.type == enumAdType.RewardVideo)
		{
			// Only a finish with the reason "close" unlocks; any other reason closes the popup
			// with no callback.
			Done(i_Response.reason == "close" ? callback_Unlocked : null);
		}
	}

	void Done(Callback i_Callback)
	{
		// The popup closes before the callback runs.
		Close();
		if (i_Callback != null)
		{
			i_Callback();
		}
	}
	#endregion

	public static bool LoadPopup(LoadedCallback ao_Callback)
	{
		if (m_LoadedCallback == null && WindowManager.Exists())
		{
			m_LoadedCallback = ao_Callback;
			WindowManager.Instance.AddWindow(WindowID.ID.UnlockByVideoPopup);
			return true;
		}
		return false;
	}
}
