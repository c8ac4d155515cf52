/*
 * A generic yes/no popup. Callers open it through the static LoadPopup, which stores one pending
 * callback and adds the window; Start hands the new instance to that callback so it can set the
 * texts and callbacks, then clears it. Accept and Cancel copy their callback into callbackEnd and
 * remove the window, and OnDestroy runs callbackEnd, so the chosen action runs only once the
 * window is destroyed.
 */
using UnityEngine;
using TMPro;

using RenneVan;
using DaltaZo;

public class ConfirmationPopup : Window
{
    public TextMeshProUGUI  m_TitleLabel;
    public TextMeshProUGUI  m_MessageLabel;
    public TextMeshProUGUI  m_LabelYes;
    public TextMeshProUGUI  m_LabelNo;
    public EventButton      m_BtnAccept;
    public EventButton      m_BtnCancel;

    public delegate void LoadedCallback(ConfirmationPopup ao_Popup);
    /// <summary>
    /// Static and single-slot: while it is set, LoadPopup refuses any further request.
    /// </summary>
    private static LoadedCallback m_LoadedCallback = null;

    public delegate void m_CallbackEnd();
    /// <summary>
    /// Run from OnDestroy; Accept and Cancel overwrite it with their own callback.
    /// </summary>
    public         m_CallbackEnd callbackEnd        = null;

    public delegate bool m_CallbackBack();
    public         m_CallbackBack callback_BackButton = null;

    public         m_CallbackEnd callback_Accept = null;
    public         m_CallbackEnd callback_Cancel = null;


    protected override void Start() 
    {
        base.Start();
        if (m_LoadedCallback != null)
        {
            m_LoadedCallback(this);
            // Cleared after the call so that the next LoadPopup can succeed.
            m_LoadedCallback = null;
        }
    }

    void OnDestroy()
    {
        if (callbackEnd != null)
        {
            callbackEnd();
        }
    }

    public override bool OnBackButton ()
    {
        if (!TutorialManager.Instance.InTutorial ())
        {
            AudioManager.Instance.Play(AudioID_Global.ui_clic);
            
            if (callback_BackButton != null)
            {
                // Its bool result is ignored, and OnBackButton returns true either way.
                callback_BackButton();
            }
        }
        return true;
    }

    public void OnClick_Accept()
    {
        TutorialManager.Instance.ActionCompleted(TutorialAction.ConfirmationAccept);
        // Deferred: callback_Accept runs when the window is destroyed, not at the click.
        callbackEnd = callback_Accept;
        WindowManager.Instance.RemoveWindow(WindowID.ID.ConfirmationPopup);

    }

    public void OnClick_Cancel()
    {
        callbackEnd = callback_Cancel;
        WindowManager.Instance.RemoveWindow(WindowID.ID.ConfirmationPopup);
    }

    public void SetInfoPopup(string _Title, string _message, string _labelYes= "", string _labelNo="")
    {
        m_TitleLabel.text   = _Title;
        m_MessageLabel.text = _message;
        // An empty yes label makes both buttons use the localized defaults; otherwise both custom
        // labels are used, so labelNo should be passed together with labelYes.
        if (_labelYes == string.Empty)
        {
            m_LabelYes.text = LocalizationManager.Instance.GetString(LocID.id_Confirmation_Yes);
            m_LabelNo.text = LocalizationManager.Instance.GetString(LocID.id_Confirmation_No);
        }
        else
        {
            m_LabelYes.text = _labelYes;
            m_LabelNo.text = _labelNo;
        }
    }

    public static bool LoadPopup (LoadedCallback ao_Callback)
    {
        // Returns false, and the callback is never called, when a load is already pending or no
        // WindowManager exists.
        if (m_LoadedCallback == null && WindowManager.Exists ())
        {
            m_LoadedCallback = ao_Callback;

            WindowManager.Instance.AddWindow (WindowID.ID.ConfirmationPopup);
            return true;
        }

        return false;
    }
}
