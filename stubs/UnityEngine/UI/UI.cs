// Stand-in of Unity's UI (UnityEngine.RectTransform, CanvasGroup, Canvas and UnityEngine.UI: Graphic, Image, Slider, ScrollRect):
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
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 offsetMin { get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); } set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); } }
		public Vector2 offsetMax { get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); } set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); } }
		public Vector3 anchoredPosition3D { get { return new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z); } set { anchoredPosition = value; } }
		public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public void SetSizeWithCurrentAnchors(Axis axis, float size) { if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y); else sizeDelta = new Vector2(sizeDelta.x, size); }
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin)); fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax)); fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
		}
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}

	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public int sortingOrder;
		public bool overrideSorting;
		public float planeDistance = 100f;
		public float scaleFactor = 1f;
		public string sortingLayerName = "Default";
		public static void ForceUpdateCanvases() { }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color m_Color = Color.white;
		public bool m_RaycastTarget = true;
		public Material m_Material;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public virtual Material material { get { return m_Material; } set { m_Material = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = m_Color; c.a = alpha; m_Color = c; }
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { m_Color = targetColor; }
		public virtual void SetAllDirty() { }
		public virtual void SetVerticesDirty() { }
	}

	public class MaskableGraphic : Graphic { public bool maskable = true; }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
		public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
		public Sprite m_Sprite;
		public Sprite overrideSprite;
		public Type type;
		public FillMethod fillMethod = FillMethod.Radial360;
		public float m_FillAmount = 1f;
		public bool fillClockwise = true;
		public bool preserveAspect;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public void SetNativeSize() { }
	}

	public class RawImage : MaskableGraphic { public Texture texture; }

	public class Selectable : MonoBehaviour
	{
		public bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Graphic targetGraphic;
	}

	/// <summary>A drag along the slider moves its value by the dragged share of its width.</summary>
	public class Slider : Selectable, IDragHandler
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public float m_MinValue, m_MaxValue = 1f, m_Value;
		public bool wholeNumbers;
		public RectTransform fillRect, handleRect;
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
		public float value
		{
			get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set
			{
				float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (wholeNumbers) v = Mathf.Round(v);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
		public float normalizedValue { get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); } set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); } }
		public void OnDrag(PointerEventData eventData) { if (interactable && isActiveAndEnabled) normalizedValue += eventData.delta.x / ((RectTransform)transform).rect.width; }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public void OnPointerClick(PointerEventData eventData) { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
	}

	public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public MovementType movementType = MovementType.Elastic;
		public bool inertia = true;
		public float decelerationRate = 0.135f;
		public float scrollSensitivity = 1f;
		public Vector2 velocity;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		bool m_Dragging;

		public Vector2 normalizedPosition { get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); } set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; } }
		public float horizontalNormalizedPosition { get { return Normalized(0); } set { SetNormalized(0, value); } }
		public float verticalNormalizedPosition { get { return Normalized(1); } set { SetNormalized(1, value); } }
		float Range(int axis)
		{
			RectTransform view = viewport != null ? viewport : transform as RectTransform;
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
		public void StopMovement() { velocity = Vector2.zero; }
		public void OnBeginDrag(PointerEventData eventData) { m_Dragging = true; velocity = Vector2.zero; }
		public void OnDrag(PointerEventData eventData)
		{
			if (content == null) return;
			Vector2 d = eventData.delta;
			if (!horizontal) d.x = 0f;
			if (!vertical) d.y = 0f;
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
