/*
 * Shows a message window in one of three layouts and reports on close whether the option button
 * was pressed. LoadPopup stores the caller's callback in a static field and asks the WindowManager
 * to open the window. Start then hands the new instance to that callback once, so the caller can
 * choose a layout through a SetInfoPopup overload. OnDestroy passes m_SelectOption to callbackEnd,
 * so closing by the back button or resume reports false.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DaltaZo;
using RenneVan;

public class MessagePopup : Window {
	public delegate void LoadedCallback(MessagePopup ao_Popup);

	public delegate void m_CallbackEnd(bool i_OptionSelected);

	public TextMeshProUGUI m_TitleLabel;

	[Header("Message No Option")]
	public GameObject m_ObjNoOption;

	public TextMeshProUGUI m_MessageLabel;

	[Header("Message With Option")]
	public GameObject m_ObjWithOption;

	public TextMeshProUGUI m_Option_MessageLabel;

	public TextMeshProUGUI m_Option_BtnLabel;

	[Header("Message With Nurturing")]
	public GameObject m_ObjWithNurturing;

	public TextMeshProUGUI m_Nurturing_MessageLabel;

	public m_CallbackEnd callbackEnd;

	/// <summary>
	/// Shared by all instances. While it is non-null a load is pending, and LoadPopup refuses a
	/// second request until Start clears it.
	/// </summary>
	static LoadedCallback m_LoadedCallback;

	bool m_SelectOption;

	protected override void Start() {
		base.Start();
		if (m_LoadedCallback != null) {
			m_LoadedCallback(this);
			m_LoadedCallback = null;
		}
	}

	void OnDestroy() {
		if (callbackEnd != null) {
			// Runs on destruction, so any way of closing reports the last value of m_SelectOption.
			callbackEnd(m_SelectOption);
		}
	}

	public override bool OnBackButton() {
		Close(false);
		return true;
	}

	public void OnClick_Resume() {
		m_SelectOption = false;
		Close(false);
	}

	public void OnClick_Option() {
		m_SelectOption = true;
		Close(false);
	}

	public void SetInfoPopup(string _Title, string _message) {
		m_TitleLabel.text = _Title;
		m_MessageLabel.text = _message;
		m_ObjWithOption.SetActive(false);
		m_ObjWithNurturing.SetActive(false);
	}

	/// <summary>
	/// Each overload shows its layout only by hiding the other two layout objects.
	/// </summary>
	public void SetInfoPopup(string _Title, string _message, string _option) {
		m_TitleLabel.text = _Title;
		m_Option_MessageLabel.text = _message;
		m_Option_BtnLabel.text = _option;
		m_ObjNoOption.SetActive(false);
		m_ObjWithNurturing.SetActive(false);
	}

	public void SetInfoPopup(string _Title, string _message, string _option, bool _nurturing) {
		m_TitleLabel.text = _Title;
		m_Nurturing_MessageLabel.text = _message;
		m_ObjNoOption.SetActive(false);
		m_ObjWithOption.SetActive(false);
	}

	public static bool LoadPopup(LoadedCallback ao_Callback) {
		if (m_LoadedCallback == null && Singleton<WindowManager>.Exists()) {
			m_LoadedCallback = ao_Callback;
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MessagePopup);
			return true;
		}
		return false;
	}
}
