// Stand-in of Unity's UI (UnityEngine.RectTransform, CanvasGroup and UnityEngine.UI: Graphic, Image, Slider, Button, ScrollRect):
// state only; ScrollRect moves its content, and Slider its value, by the drags they are sent. Anchors sit at the parent's pivot.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		/// <summary>The stand-in keeps the anchors at the parent's pivot: the anchored position is the local position's x and y.</summary>
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 offsetMin { get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); } set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); } }
		public Vector3 anchoredPosition3D { get { return new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z); } set { anchoredPosition = value; } }
		public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color m_Color = Color.white;
		public Material m_Material;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material { get { return m_Material; } set { m_Material = value; } }
	}

	public class Image : Graphic
	{
		public enum Type { Simple = 0, Filled = 3 }
		public Sprite m_Sprite;
		public Type type;
		public float m_FillAmount = 1f;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	/// <summary>A drag along the slider moves its value by the dragged share of its width.</summary>
	public class Slider : MonoBehaviour, IDragHandler
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public float m_MinValue, m_MaxValue = 1f, m_Value;
		public SliderEvent onValueChanged = new SliderEvent();
		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
		public float normalizedValue { get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); } set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); } }
		/// <summary>
		/// Moves the value by the pointer's x delta over this rect's width; Unity instead sets it
		/// from where the pointer lies along the fill area and honours the slider's direction.
		/// </summary>
		public void OnDrag(PointerEventData eventData) { if (isActiveAndEnabled) normalizedValue += eventData.delta.x / ((RectTransform)transform).rect.width; }
	}

	public class Button : MonoBehaviour, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>
		/// Only isActiveAndEnabled is checked; Unity's Button also needs the left button and an
		/// interactable selectable, including any parent CanvasGroup's interactable.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled) onClick.Invoke(); }
	}

	public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;
		public bool inertia = true;
		public float decelerationRate = 0.135f;
		public Vector2 velocity;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		bool m_Dragging;

		public Vector2 normalizedPosition { get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); } set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; } }
		public float horizontalNormalizedPosition { get { return Normalized(0); } set { SetNormalized(0, value); } }
		public float verticalNormalizedPosition { get { return Normalized(1); } set { SetNormalized(1, value); } }
		float Range(int axis)
		{
			RectTransform view = transform as RectTransform;
			return content == null || view == null ? 0f : Mathf.Max(0f, content.sizeDelta[axis] - view.sizeDelta[axis]);
		}
		float Normalized(int axis)
		{
			float r = Range(axis);
			if (r <= 0f) return 0f;
			return axis == 0 ? -content.anchoredPosition.x / r : 1f - content.anchoredPosition.y / r;
		}
		void SetNormalized(int axis, float v)
		{
			if (content == null) return;
			float r = Range(axis);
			Vector2 p = content.anchoredPosition;
			if (axis == 0) p.x = -v * r; else p.y = (1f - v) * r;
			content.anchoredPosition = p;
			onValueChanged.Invoke(normalizedPosition);
		}
		public void OnBeginDrag(PointerEventData eventData) { m_Dragging = true; velocity = Vector2.zero; }
		public void OnDrag(PointerEventData eventData)
		{
			if (content == null) return;
			Vector2 d = eventData.delta;
			if (!horizontal) d.x = 0f;
			if (!vertical) d.y = 0f;
			// The content moves by the raw delta with no limit; Unity maps the delta into the
			// view's space and, with its default elastic movement, pulls content back inside the
			// view.
			content.anchoredPosition += d;
			float dt = Mathf.Max(Time.unscaledDeltaTime, 1E-4f);
			velocity = d / dt;
			onValueChanged.Invoke(normalizedPosition);
		}
		public void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }
		void LateUpdate()
		{
			if (m_Dragging || content == null || velocity == Vector2.zero) return;
			float dt = Time.unscaledDeltaTime;
			if (inertia) { velocity *= Mathf.Pow(decelerationRate, dt); if (velocity.magnitude < 1f) velocity = Vector2.zero; content.anchoredPosition += velocity * dt; onValueChanged.Invoke(normalizedPosition); }
			else velocity = Vector2.zero;
		}
	}
}
