using ELNERA.BaseUnity;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RuntimeUtilities.Runtime.UI.UIEvents
{
	/// <summary>
	///     The UI Event proxy is a proxy class that forwards (almost) any UI event.<br/>
	///     The reason for this class is that there are a ton of UI components needing just one function for a single event.<br/>
	///     Instead of writing new <see cref="UnityAction{T}"/> classes for every case, a single <see cref="MonoBehaviour"/> gets added to the scene that will forward any UI event.
	/// </summary>
	public sealed class UIEventProxy : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
	{
		/// <summary>
		///     Called when the held <see cref="GameObject" /> starts being dragged within the specified <see cref="EventSystem"/>.
		/// </summary>
		public readonly UnityEvent<PointerEventData> OnBeginDrag = new GenericEvent<PointerEventData>();

		/// <summary>
		///     Called each frame for the corresponding <see cref="EventSystem" /> that is currently dragging the held <see cref="GameObject" />.
		/// </summary>
		public readonly UnityEvent<PointerEventData> OnDrag = new GenericEvent<PointerEventData>();

		/// <summary>
		///     Called when the held <see cref="GameObject" /> was no longer dragged.
		/// </summary>
		public readonly UnityEvent<PointerEventData> OnEndDrag = new GenericEvent<PointerEventData>();

		/// <summary>
		///     Called when a given <see cref="GameObject" /> is pointed at within the specified <see cref="EventSystem" />.
		/// </summary>
		public readonly UnityEvent<PointerEventData> OnPointerEnter = new GenericEvent<PointerEventData>();

		/// <summary>
		///     Called when a given <see cref="GameObject" /> is no longer pointed at within the specified <see cref="EventSystem" />.
		/// </summary>
		public readonly UnityEvent<PointerEventData> OnPointerExit = new GenericEvent<PointerEventData>();

		/// <summary>
		///     Called when a given <see cref="GameObject" /> has been released while being pointed at within the specified <see cref="EventSystem" />.
		/// </summary>
		public readonly UnityEvent<PointerEventData> OnPointerUp = new GenericEvent<PointerEventData>();

		/// <summary>
		///     Called when a given <see cref="GameObject" /> was pressed down while being pointed at within the specified <see cref="EventSystem" />.
		/// </summary>
		public readonly UnityEvent<PointerEventData> OnPointerDown = new GenericEvent<PointerEventData>();

		/// <summary>
		///     Called when the held <see cref="GameObject" /> starts being dragged.
		/// </summary>
		/// <param name="eventData">The event data.</param>
		void IBeginDragHandler.OnBeginDrag(PointerEventData eventData) => OnBeginDrag.Invoke(eventData);

		/// <summary>
		///     Called each frame for the corresponding <see cref="EventSystem" /> that is currently dragging the held <see cref="GameObject" />.
		/// </summary>
		/// <param name="eventData">The event data.</param>
		void IDragHandler.OnDrag(PointerEventData eventData) => OnDrag.Invoke(eventData);

		/// <summary>
		///     Called when the held <see cref="GameObject" /> was no longer dragged.
		/// </summary>
		/// <param name="eventData">The event data.</param>
		void IEndDragHandler.OnEndDrag(PointerEventData eventData) => OnEndDrag.Invoke(eventData);

		/// <summary>
		///     Called when a given <see cref="GameObject" /> is pointed at within the specified <see cref="EventSystem" />.
		/// </summary>
		/// <param name="eventData">The event data.</param>
		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) => OnPointerEnter.Invoke(eventData);

		/// <summary>
		///     Called when a given <see cref="GameObject" /> is no longer pointed at within the specified <see cref="EventSystem" />.
		/// </summary>
		/// <param name="eventData">The event data.</param>
		void IPointerExitHandler.OnPointerExit(PointerEventData eventData) => OnPointerExit.Invoke(eventData);

		/// <summary>
		///     Called when a given <see cref="GameObject" /> is pressed within the specified <see cref="EventSystem" />.
		/// </summary>
		/// <param name="eventData">The event data.</param>
		void IPointerDownHandler.OnPointerDown(PointerEventData eventData) => OnPointerDown.Invoke(eventData);

		/// <summary>
		///     Called when a given <see cref="GameObject" /> is released within the specified <see cref="EventSystem" />.
		/// </summary>
		/// <param name="eventData">The event data.</param>
		void IPointerUpHandler.OnPointerUp(PointerEventData eventData) => OnPointerUp.Invoke(eventData);
	}

	/// <summary>
	///     Extensions having to do with <see cref="UnityEngine.EventSystems" />.
	/// </summary>
	public static class UIEventProxyExtension
	{
		/// <summary>
		///     Called when the held <see cref="GameObject" /> starts being dragged within the specified <see cref="EventSystem" />.
		/// </summary>
		/// <param name="gameObject">The game object.</param>
		/// <param name="action">The action.</param>
		public static void OnBeginDrag(this GameObject gameObject, UnityAction<PointerEventData> action) => gameObject.GetOrAddComponent().OnBeginDrag.AddListener(action);

		/// <summary>
		///     Called each frame for the corresponding <see cref="EventSystem" /> that is currently dragging the held <see cref="GameObject" />.
		/// </summary>
		/// <param name="gameObject">The game object.</param>
		/// <param name="action">The action.</param>
		public static void OnDrag(this GameObject gameObject, UnityAction<PointerEventData> action) => gameObject.GetOrAddComponent().OnDrag.AddListener(action);

		/// <summary>
		///     Called when the held <see cref="GameObject" /> was no longer dragged.
		/// </summary>
		/// <param name="gameObject">The game object.</param>
		/// <param name="action">The action.</param>
		public static void OnEndDrag(this GameObject gameObject, UnityAction<PointerEventData> action) => gameObject.GetOrAddComponent().OnEndDrag.AddListener(action);

		/// <summary>
		///     Called when a given <see cref="GameObject" /> is pointed at within the specified <see cref="EventSystem" />.
		/// </summary>
		/// <param name="gameObject">The game object.</param>
		/// <param name="action">The action.</param>
		public static void OnPointerEnter(this GameObject gameObject, UnityAction<PointerEventData> action) => gameObject.GetOrAddComponent().OnPointerEnter.AddListener(action);

		/// <summary>
		///     Called when a given <see cref="GameObject" /> is no longer pointed at within the specified <see cref="EventSystem" />.
		/// </summary>
		/// <param name="gameObject">The game object.</param>
		/// <param name="action">The action.</param>
		public static void OnPointerExit(this GameObject gameObject, UnityAction<PointerEventData> action) => gameObject.GetOrAddComponent().OnPointerExit.AddListener(action);

		/// <summary>
		///     Called when a given <see cref="GameObject" /> has been released while being pointed at within the specified <see cref="EventSystem" />.
		/// </summary>
		/// <param name="gameObject">The game object.</param>
		/// <param name="action">The action.</param>
		public static void OnPointerUp(this GameObject gameObject, UnityAction<PointerEventData> action) => gameObject.GetOrAddComponent().OnPointerUp.AddListener(action);

		/// <summary>
		///     Called when a given <see cref="GameObject" /> was pressed down while being pointed at within the specified <see cref="EventSystem" />.
		/// </summary>
		/// <param name="gameObject">The game object.</param>
		/// <param name="action">The action.</param>
		public static void OnPointerDown(this GameObject gameObject, UnityAction<PointerEventData> action) => gameObject.GetOrAddComponent().OnPointerDown.AddListener(action);

		/// <summary>
		///     Gets the proxy component or adds it.
		/// </summary>
		/// <param name="gameObject">The game object.</param>
		/// <returns>The component.</returns>
		static UIEventProxy GetOrAddComponent(this GameObject gameObject)
		{
			// An existing proxy is reused, so all extension calls on one GameObject register on a
			// single component. Listeners are only ever added here, never removed. UnityEvent
			// keeps duplicates, so adding the same action twice invokes it twice, and listeners
			// live as long as the component.
			UIEventProxy component = gameObject.GetComponent<UIEventProxy>();
			if (component == null)
			{
				// The proxy is added at runtime with every handler interface, even when only one
				// event is wanted. The EventSystem sends each event to the nearest object up the
				// hierarchy that handles it. After this, a parent ScrollRect or other drag handler
				// no longer gets drags that start on this object. Events arrive only when a
				// raycaster hits this object or a child, so it needs a raycast-target Graphic, or
				// a collider together with a physics raycaster.
				component = gameObject.AddComponent<UIEventProxy>();
			}

			// The event fields are readonly, so Unity does not serialize them. Listeners come only
			// from code such as these extensions, never from the Inspector.
			return component;
		}
	}
}
