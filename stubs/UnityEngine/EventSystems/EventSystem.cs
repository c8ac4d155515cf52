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

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public Vector3 worldPosition;
	}

	/// <summary>
	/// This stub builds it with no arguments, while Unity's PointerEventData constructor takes an
	/// EventSystem.
	/// </summary>
	public class PointerEventData
	{
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public bool dragging { get; set; }
		public bool eligibleForClick { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
	}

	/// <summary>
	/// This stub has no public members, while Unity's EventSystem has EventSystem.current,
	/// IsPointerOverGameObject and more.
	/// </summary>
	public class EventSystem : MonoBehaviour
	{
		static readonly Dictionary<int, PointerEventData> ms_Pointers = new Dictionary<int, PointerEventData>();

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

		// The object that takes the drag: the one under the finger or its nearest parent with a drag handler (a button in a scroll
		// view drags the view).
		static GameObject DragHandlerOf(GameObject i_Target)
		{
			for (Transform t = i_Target.transform; t != null; t = t.parent)
				if (t.GetComponent<IDragHandler>() != null) return t.gameObject;
			return null;
		}

		internal static PointerEventData InjectDown(GameObject i_Target, Vector3? i_WorldPoint, int i_PointerId)
		{
			Vector3 world = i_WorldPoint ?? i_Target.transform.position;
			Vector2 screen = ScreenPoint(world);
			PointerEventData data = new PointerEventData
			{
				pointerId = i_PointerId, position = screen, eligibleForClick = true,
				pointerEnter = i_Target, pointerPress = i_Target, pointerDrag = DragHandlerOf(i_Target),
				pointerCurrentRaycast = new RaycastResult { gameObject = i_Target, worldPosition = world },
			};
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
			data.pointerCurrentRaycast = r;
			Engine.Touch(TouchPhase.Moved, data.position, i_PointerId);
			if (data.pointerDrag == null) return;
			// The drag begins at the first move of any size, unlike Unity, which begins it only
			// once the pointer has moved past the EventSystem's drag threshold.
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

		static EventSystem() { Engine.ResetHooks += () => ms_Pointers.Clear(); }
	}
}
