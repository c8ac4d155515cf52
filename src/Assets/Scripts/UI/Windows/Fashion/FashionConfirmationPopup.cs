/*
 * Yes/no confirmation window. LoadPopup stores a static callback, and Start hands it the instance
 * once so the caller can set callback_Accept and callback_Cancel. Accept or cancel copies the
 * matching delegate into callbackEnd and closes the window. OnDestroy then runs it, so the chosen
 * callback fires only when the window is destroyed.
 */
using UnityEngine;
using TMPro;
using DaltaZo;
using RenneVan;

public class FashionConfirmationPopup : Window {

	public delegate void LoadedCallback(FashionConfirmationPopup ao_Popup);

	public delegate void m_CallbackEnd();

	public m_CallbackEnd callbackEnd;

	public m_CallbackEnd callback_Accept;

	public m_CallbackEnd callback_Cancel;

	public EventButton m_ConfirmBtn;

	public EventButton m_CancelBtn;

	static LoadedCallback m_LoadedCallback;

	protected override void Start() {
		base.Start();
		if (m_LoadedCallback != null) {
			m_LoadedCallback(this);
			m_LoadedCallback = null;
		}
	}

	void OnDestroy() {
		if (callbackEnd != null) {
			callbackEnd();
		}
	}

	/// <summary>
	/// Outside the tutorial the back key acts as a cancel with a click sound. It always reports the
	/// key as handled.
	/// </summary>
	public override bool OnBackButton() {
		if (!Singleton<TutorialManager>.Instance.InTutorial()) {
			Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_clic);
			OnClick_Cancel();
		}
		return true;
	}

	public void OnClick_Accept() {
		callbackEnd = callback_Accept;
		Close(false);
	}

	public void OnClick_Cancel() {
		callbackEnd = callback_Cancel;
		Close(false);
	}

	public static bool LoadPopup(LoadedCallback ao_Callback) {
		if (m_LoadedCallback == null && Singleton<WindowManager>.Exists()) {
			m_LoadedCallback = ao_Callback;
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.FashionConfirmationPopup);
			return true;
		}
		return false;
	}
}
