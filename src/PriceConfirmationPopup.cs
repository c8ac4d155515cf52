/*
 * Price confirmation dialog showing a title, message, price and price icon. LoadPopup stores a
 * static callback and asks WindowManager to open the window. Start hands the new instance to that
 * callback and clears it. Accept and Cancel choose which stored callback becomes callbackEnd
 * before closing, and OnDestroy runs it.
 */
using UnityEngine;
using UnityEngine.UI;
using DaltaZo;
using TMPro;

public class PriceConfirmationPopup : Window
{
	public TextMeshProUGUI		m_NameLabel;
	public TextMeshProUGUI		m_DescriptionLabel;
	public TextMeshProUGUI		m_PriceLabel;
	public Image				m_PriceIcon;
	
	public EventButton			m_BtnAccept;
	public EventButton			m_BtnCancel;
	
	public m_CallbackEnd		callbackEnd;
	public m_CallbackEnd		callback_Accept = null;
	public m_CallbackEnd		callback_Cancel = null;
	
	public delegate void		LoadedCallback(PriceConfirmationPopup ao_Popup);
	public delegate void		m_CallbackEnd();
	
	/// <summary>
	/// Non-null means a load is pending, and LoadPopup refuses a second request until Start clears
	/// it.
	/// </summary>
	static LoadedCallback	m_LoadedCallback = null;
	
	protected override void Start()
	{
		base.Start();
		
		if(m_LoadedCallback != null)
		{
			m_LoadedCallback(this);
			m_LoadedCallback = null;
		}
	}

	void OnDestroy()
	{
		if(callbackEnd != null)
		{
			callbackEnd();
		}
	}
	
	public void OnClick_Accept()
	{
		callbackEnd = callback_Accept;
		Close();
	}
	
	public void OnClick_Cancel()
	{
		callbackEnd = callback_Cancel;
		Close();
	}
	
	public void SetInfoPopup(string i_Title, string i_Message, string i_Price, Sprite i_IconPrice)
	{
		m_NameLabel.text = i_Title;
		m_DescriptionLabel.text = i_Message;
		m_PriceLabel.text = i_Price;
		m_PriceIcon.sprite = i_IconPrice;
	}
	
	public static bool		LoadPopup(LoadedCallback ao_Callback)
	{
		// Also returns false when no WindowManager exists; the callback is not kept in that case.
		if(m_LoadedCallback == null && Singleton<WindowManager>.Exists())
		{
			m_LoadedCallback = ao_Callback;
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.PriceConfirmationPopup);
			return true;
		}
		return false;
	}
}
