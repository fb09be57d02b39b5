// Stand-in for Unity's UI, event system and events (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): state and handler calls, no drawing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	public class UIBehaviour : MonoBehaviour { }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position, delta;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	// current is the last one enabled.
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		void OnEnable() { current = this; }
		void OnDisable() { if (current == this) current = null; }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
		public static readonly EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);
		public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
		public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);

		// Calls every matching component of target that is active and enabled; true if any.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (!target) return false;
			bool any = false;
			foreach (Component c in target.GetComponents<Component>())
			{
				if (!(c is T handler) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
				any = true;
				try { functor(handler, eventData); } catch (Exception e) { Debug.LogException(e); }
			}
			return any;
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class Toggle : UIBehaviour
	{
		public bool isOn;
	}

	// A drag moves the content sideways by the drag's delta.
	public class ScrollRect : UIBehaviour, IDragHandler
	{
		public RectTransform content;
		public Vector2 velocity;
		public void OnDrag(PointerEventData eventData)
		{
			// Unlike Unity's ScrollRect, velocity is never set and no bounds, elasticity or
			// inertia apply, and vertical movement is ignored.
			if (content) content.anchoredPosition += new Vector2(eventData.delta.x, 0);
		}
	}

	public class Button : UIBehaviour, ISubmitHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>
		/// Invokes onClick with no active or interactable check, where Unity's Button ignores a
		/// submit while inactive or not interactable.
		/// </summary>
		public void OnSubmit(BaseEventData eventData) { onClick.Invoke(); }
	}
}
