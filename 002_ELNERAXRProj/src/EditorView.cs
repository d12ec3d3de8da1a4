/*
 * Base for editor panels that tracks pointer hover through Unity's enter and exit callbacks. On a
 * left or right mouse press while hovered, it raises OnClicked with the view's Id and sends an
 * EditorViewClicked event through the injected event system. Visibility follows the GameObject's
 * active flag.
 */
using ELNERA.XRPlatform;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace ELNERA.XRProj
{
    public abstract class EditorView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public abstract string Id { get; }

        public bool IsMouseOver { get; private set; }
        private EditorTab _tab;

        /// <summary>
        /// The view's tab in the window layout; selecting it brings the view up.
        /// </summary>
        public EditorTab Tab
        {
            get => _tab;
            set
            {
                _tab = value;
                // Points the tab back at this view; a null value leaves the previous tab's View
                // unchanged.
                if (value != null) value.View = this;
            }
        }

        public event Action<string> OnClicked;

        public bool IsVisible => gameObject.activeSelf;

        protected IEventSystem EventSystem { get; private set; }

        [Inject]
        public void Constructor(IEventSystem eventSystem)
        {
            EventSystem = eventSystem;
        }

        protected virtual void Awake() { }

        public void SelectTab()
        {
            // Throws if no tab has been assigned yet.
            Tab.Select();
        }

        public virtual void Show() => gameObject.SetActive(true);

        public virtual void Hide() => gameObject.SetActive(false);

        protected virtual void Update()
        {
            if (!IsMouseOver)
                return;

            // GetMouseButtonDown is true only in the frame a button goes down, so a held button
            // fires once.
            if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonDown(1))
                return;

            OnClicked?.Invoke(Id);
            // EventSystem stays null until injection calls Constructor.
            EventSystem.Invoke(new EditorViewClicked(Id));
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            IsMouseOver = true;
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            IsMouseOver = false;
        }
    }
}
