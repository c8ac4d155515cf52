using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The finger on its object: each pointer handler of the object raised as an event (Press each frame while held,
/// Tap for a down and up without a drag).
/// </summary>
public class FingerInput : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public delegate void CallbackEvent(PointerEventData i_Data);

	#region Members
	public event CallbackEvent Down_Evt;
	public event CallbackEvent Press_Evt;
	public event CallbackEvent Up_Evt;
	public event CallbackEvent Tap_Evt;
	public event CallbackEvent BeginDrag_Evt;
	public event CallbackEvent Drag_Evt;
	public event CallbackEvent EndDrag_Evt;

	private PointerEventData m_Pressed;
	private bool m_Dragged;
	#endregion

	void Update()
	{
		// Fires every frame between down and up with the event data of the down, not fresh data.
		if (m_Pressed != null && Press_Evt != null)
		{
			Press_Evt(m_Pressed);
		}
	}

	#region Pointer
	public void OnPointerDown(PointerEventData i_Data)
	{
		m_Pressed = i_Data;
		// Reset on each down, so a tap depends only on the current press.
		m_Dragged = false;
		if (Down_Evt != null)
			Down_Evt(i_Data);
	}

	public void OnPointerUp(PointerEventData i_Data)
	{
		m_Pressed = null;
		if (Up_Evt != null)
			Up_Evt(i_Data);
		// Tap comes after Up and only when no drag began since the down.
		if (!m_Dragged && Tap_Evt != null)
			Tap_Evt(i_Data);
	}

	public void OnBeginDrag(PointerEventData i_Data)
	{
		// Once a drag begins, the release is no longer a tap.
		m_Dragged = true;
		if (BeginDrag_Evt != null)
			BeginDrag_Evt(i_Data);
	}

	public void OnDrag(PointerEventData i_Data)
	{
		if (Drag_Evt != null)
			Drag_Evt(i_Data);
	}

	public void OnEndDrag(PointerEventData i_Data)
	{
		if (EndDrag_Evt != null)
			EndDrag_Evt(i_Data);
	}
	#endregion
}
