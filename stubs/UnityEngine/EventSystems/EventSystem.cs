// Stand-in of Unity (UnityEngine.EventSystems): the pointer handler interfaces, PointerEventData and the EventSystem.
// The stand-in has no raycaster: Engine.PointerDown/PointerDrag/PointerUp name the object under the finger.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

	public class BaseEventData
	{
		readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
		public bool used { get; private set; }
		public void Use() { used = true; }
		public GameObject selectedObject { get; set; }
		public EventSystem currentInputModule { get { return m_EventSystem; } }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public Vector3 worldPosition;
		public Vector3 worldNormal;
		public Vector2 screenPosition;
		public float distance;
		public bool isValid { get { return gameObject != null; } }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public float clickTime { get; set; }
		public int clickCount { get; set; }
		public bool dragging { get; set; }
		public bool eligibleForClick { get; set; }
		public bool useDragThreshold { get; set; } = true;
		public InputButton button { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
	}

	public class EventSystem : MonoBehaviour
	{
		static EventSystem ms_Current;
		static readonly Dictionary<int, PointerEventData> ms_Pointers = new Dictionary<int, PointerEventData>();
		public static EventSystem current { get { return ms_Current; } set { ms_Current = value; } }
		public GameObject currentSelectedGameObject { get; private set; }
		public bool sendNavigationEvents { get; set; } = true;
		public int pixelDragThreshold { get; set; } = 10;
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
		public bool IsPointerOverGameObject() { return ms_Pointers.Count > 0; }
		public bool IsPointerOverGameObject(int pointerId) { return ms_Pointers.ContainsKey(pointerId); }
		void OnEnable() { if (ms_Current == null) ms_Current = this; }
		void OnDisable() { if (ms_Current == this) ms_Current = null; }

		internal static void ProcessInput() { }

		static void Send<T>(GameObject i_Target, PointerEventData i_Data, System.Action<T, PointerEventData> i_Call) where T : class
		{
			if (i_Target == null || !i_Target.activeInHierarchy) return;
			foreach (Component c in i_Target.GetComponents<Component>())
			{
				if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
				{
					try { i_Call(handler, i_Data); }
					catch (System.Exception e) { Engine.LogException(e); }
				}
			}
		}

		static Vector2 ScreenPoint(Vector3 i_World)
		{
			Camera cam = Camera.main;
			return cam != null ? (Vector2)cam.WorldToScreenPoint(i_World) : new Vector2(i_World.x, i_World.y);
		}

		internal static PointerEventData InjectDown(GameObject i_Target, Vector3? i_WorldPoint, int i_PointerId)
		{
			Vector3 world = i_WorldPoint ?? i_Target.transform.position;
			Vector2 screen = ScreenPoint(world);
			PointerEventData data = new PointerEventData(ms_Current)
			{
				pointerId = i_PointerId, position = screen, pressPosition = screen, eligibleForClick = true, clickCount = 1, clickTime = Time.unscaledTime,
				pointerEnter = i_Target, pointerPress = i_Target, rawPointerPress = i_Target, pointerDrag = i_Target.GetComponent<IDragHandler>() != null ? i_Target : null,
				pointerCurrentRaycast = new RaycastResult { gameObject = i_Target, worldPosition = world, screenPosition = screen },
			};
			data.pointerPressRaycast = data.pointerCurrentRaycast;
			ms_Pointers[i_PointerId] = data;
			Engine.Touch(TouchPhase.Began, screen, i_PointerId);
			Send<IPointerEnterHandler>(i_Target, data, (h, d) => h.OnPointerEnter(d));
			Send<IPointerDownHandler>(i_Target, data, (h, d) => h.OnPointerDown(d));
			Send<IInitializePotentialDragHandler>(i_Target, data, (h, d) => h.OnInitializePotentialDrag(d));
			return data;
		}

		internal static void InjectDrag(GameObject i_Target, Vector2 i_Delta, int i_PointerId)
		{
			if (!ms_Pointers.TryGetValue(i_PointerId, out PointerEventData data)) data = InjectDown(i_Target, null, i_PointerId);
			data.delta = i_Delta;
			data.position += i_Delta;
			RaycastResult r = data.pointerCurrentRaycast;
			Camera cam = Camera.main;
			r.worldPosition = cam != null ? cam.ScreenToWorldPoint(new Vector3(data.position.x, data.position.y, cam.WorldToScreenPoint(r.worldPosition).z)) : r.worldPosition + (Vector3)i_Delta;
			r.screenPosition = data.position;
			data.pointerCurrentRaycast = r;
			Engine.Touch(TouchPhase.Moved, data.position, i_PointerId);
			if (data.pointerDrag == null) return;
			if (!data.dragging)
			{
				data.dragging = true;
				data.eligibleForClick = false;
				Send<IBeginDragHandler>(data.pointerDrag, data, (h, d) => h.OnBeginDrag(d));
			}
			Send<IDragHandler>(data.pointerDrag, data, (h, d) => h.OnDrag(d));
		}

		internal static void InjectUp(GameObject i_Target, int i_PointerId)
		{
			if (!ms_Pointers.TryGetValue(i_PointerId, out PointerEventData data)) return;
			ms_Pointers.Remove(i_PointerId);
			data.delta = Vector2.zero;
			RaycastResult over = data.pointerCurrentRaycast;
			over.gameObject = i_Target;
			data.pointerCurrentRaycast = over;
			Engine.Touch(TouchPhase.Ended, data.position, i_PointerId);
			Send<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
			if (data.eligibleForClick && i_Target == data.pointerPress) Send<IPointerClickHandler>(i_Target, data, (h, d) => h.OnPointerClick(d));
			if (data.dragging) Send<IEndDragHandler>(data.pointerDrag, data, (h, d) => h.OnEndDrag(d));
			data.dragging = false;
			Send<IPointerExitHandler>(data.pointerEnter, data, (h, d) => h.OnPointerExit(d));
		}

		static EventSystem() { Engine.ResetHooks += () => { ms_Pointers.Clear(); ms_Current = null; }; }
	}
}
