// Stand-in for Unity's EventSystems (not Unity's code): the handler interfaces, PointerEventData,
// EventSystem and the input modules, and ExecuteEvents, which calls a handler on a GameObject's
// components (the host or a test sends a pointer event this way; no device sends any).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { }
	public interface IPointerExitHandler : IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { }
	public interface ISubmitHandler : IEventSystemHandler { }

	public abstract class AbstractEventData
	{
		protected bool m_Used;
		public virtual bool used { get { return m_Used; } }
		public virtual void Use() { m_Used = true; }
		public virtual void Reset() { m_Used = false; }
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem != null ? eventSystem.currentInputModule : null; }
		public BaseInputModule currentInputModule { get; private set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public float distance, index;
		public int depth, sortingLayer, sortingOrder;
		public Vector3 worldPosition, worldNormal;
		public bool isValid { get { return gameObject != null; } }
		public void Clear() { this = new RaycastResult(); }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { hovered = new List<GameObject>(); }
		GameObject m_Press;
		public List<GameObject> hovered;
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public bool dragging { get; set; }
		public InputButton button { get; set; }
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
		public bool IsDestroyed() { return this == null; }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject firstSelectedGameObject { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public bool sendNavigationEvents { get; set; } = true;
		public int pixelDragThreshold { get; set; } = 10;
		public BaseInputModule currentInputModule { get { return GetComponent<BaseInputModule>(); } }
		/// <summary>
		/// Both overloads only store the object. Unity's also sends a deselect event to the old
		/// selection and a select event to the new one.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { currentSelectedGameObject = selected; }
		/// <summary>
		/// Only clears the list, so no raycast ever finds anything here. Unity's EventSystem asks
		/// every active raycaster and sorts their hits into the list.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
		protected virtual void OnEnable() { if (current == null) current = this; }
		protected virtual void OnDisable() { if (current == this) current = null; }
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		public BaseInput input { get; } = new BaseInput();
		public abstract void Process();
	}

	public class BaseInput : UIBehaviour
	{
		public virtual Vector2 mousePosition { get { return Input.mousePosition; } }
		public virtual int touchCount { get { return Input.touchCount; } }
	}

	public abstract class PointerInputModule : BaseInputModule { }

	public class StandaloneInputModule : PointerInputModule
	{
		public string horizontalAxis { get; set; } = "Horizontal";
		public string verticalAxis { get; set; } = "Vertical";
		public string submitButton { get; set; } = "Submit";
		public string cancelButton { get; set; } = "Cancel";
		public float inputActionsPerSecond { get; set; } = 10f;
		public bool forceModuleActive { get; set; }
		/// <summary>
		/// Does nothing, so no mouse, touch or keyboard input ever becomes an event. Unity's module
		/// turns these into pointer, navigation and submit events each frame.
		/// </summary>
		public override void Process() { }
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract Camera eventCamera { get; }
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
	}

	// Sends an event to the handlers of a GameObject's components, as Unity's ExecuteEvents does.
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, e) => h.OnPointerDown((PointerEventData)e); } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, e) => h.OnPointerUp((PointerEventData)e); } }
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, e) => h.OnPointerClick((PointerEventData)e); } }

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			bool any = false;
			foreach (var c in target.GetComponents<Component>())
			{
				var b = c as Behaviour;
				if (c is T && (b == null || b.isActiveAndEnabled))
				{
					try { functor((T)(object)c, eventData); } catch (Exception e) { Debug.LogException(e); }
					any = true;
				}
			}
			return any;
		}
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			for (var t = root != null ? root.transform : null; t != null; t = t.parent)
				if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
			return null;
		}
	}
}
