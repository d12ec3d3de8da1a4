/*
 * Singleton popup menu. Callers add items, then Show sizes the panel to at most MaxVisibleItems
 * rows, places it at a screen or world point, pushes it back inside the canvas and sets the
 * Animator's visible flag. Adding an item while the menu is open hides it first. Hide clears every
 * item, so each opening shows a list filled after the previous one closed. Update closes the menu
 * on a left or right mouse press outside its rectangle, except on the first Update after Show.
 */
using System.Collections;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRPlatform {
    [RequireComponent(typeof(Animator))]
    public class ContextMenuPanel : SingletonBehaviour<ContextMenuPanel> {
        public string VisibleParam = "Visible";
        public ContextMenuList ItemList;
        public float ItemHeight = 33f;
        public int MaxVisibleItems = 4;

        private Animator _animator;
        private int _visible;

        private RectTransform _rect;
        private RectTransform _parent;
        private ScrollRect _scroll;
        private VerticalLayoutGroup _layout;
        private Camera _eventCamera;
        private RectTransform _canvasTransform;

        /// <summary>
        /// Set by Show and consumed by the next Update, which then skips the outside-click test
        /// once.
        /// </summary>
        private bool _skipHideCheck;
        
        public bool IsVisible { get; private set; }
        
        public event System.Action OnShow;
        public event System.Action OnHide;
        
        /// <summary>
        /// Canvas size with y negated, e.g. 1920x1080 gives (1920, -1080). Show compares the
        /// panel's bottom-right corner against it.
        /// </summary>
        private Vector2 MaxCorner {
            get {
                var c = _canvasTransform.sizeDelta;
                c.y *= -1f;
                return c;
            }
        }
        
        private void Awake() {
            _animator = GetComponent<Animator>();
            // Hashed once so that Show and Hide set the bool by id rather than by name.
            _visible = Animator.StringToHash(VisibleParam);
            
            _rect = GetComponent<RectTransform>();
            _parent = (RectTransform)_rect.parent;
            _scroll = GetComponentInChildren<ScrollRect>();
            // The layout's spacing feeds the height formula in Show.
            _layout = _scroll.content.GetComponent<VerticalLayoutGroup>();

            var c = GetComponentInParent<Canvas>();
            _eventCamera = c.worldCamera;
            _canvasTransform = (RectTransform)c.transform;
        }

        private void Update() {
            if (_skipHideCheck) {
                _skipHideCheck = false;
                return;
            }

            if (IsVisible && ClickOut()) {
                Hide();
            }
        }

        private bool ClickOut() {
            return (Input.GetMouseButtonDown(0) ||Input.GetMouseButtonDown(1)) 
                   && !RectTransformUtility.RectangleContainsScreenPoint(_rect, Input.mousePosition, _eventCamera);
        }
        
        /// <summary>
        /// Re-applies the top scroll position on three consecutive frames rather than once.
        /// </summary>
        private IEnumerator MoveToTop() {
            for (int i = 0; i < 3; i++) {
                _scroll.verticalNormalizedPosition = 1f;
                yield return null;
            }
        }

        public void AddNewItem(string id, System.Action callback) {
            AddNewItem(new ContextMenuItem(id, null, callback));
        }
        
        public void AddNewItem(string id, Sprite icon, System.Action callback) {
            AddNewItem(new ContextMenuItem(id, icon, callback));
        }
        
        public void AddNewItem(string id, Sprite icon, System.Action callback, System.Func<bool> validator) {
            AddNewItem(new ContextMenuItem(id, icon, callback, validator));
        }
        
        /// <summary>
        /// Hiding an open menu also clears it, so a new item never joins a menu already on screen.
        /// </summary>
        public void AddNewItem(ContextMenuItem item) {
            if (IsVisible) {
                Hide();
            }
            
            ItemList.AddItem(item.Id, item);
        }

        public void AddNewItemRange(IEnumerable<ContextMenuItem> infos) {
            infos.ForEach(AddNewItem);
        }
        
        public void Show(Vector3 position, bool screenPosition = true) {
            // A second Show while open does nothing, so it neither moves nor resizes the menu.
            if (ItemList.Count == 0 || IsVisible) {
                return;
            }

            _skipHideCheck = true;
            IsVisible = true;

            int count = Mathf.Min(ItemList.Count, MaxVisibleItems);
            float spacing = _layout.spacing;
            // Height holds count rows plus a spacing gap above, between and below them. With 4
            // items of 33 and spacing 2 this gives 5*2 + 4*33 = 142. Items past MaxVisibleItems
            // are reached by scrolling.
            float height = (count + 1) * spacing + count * ItemHeight;
            _rect.sizeDelta = _rect.sizeDelta.SetY(height);

            // A screen point is mapped into the parent's local space through the canvas camera.
            // Otherwise position is used as a world position.
            if (screenPosition) {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_parent, position, _eventCamera, out var pos);
                _rect.localPosition = pos;
            }
            else {
                _rect.position = position;
            }
            
            StartCoroutine(MoveToTop());
            _animator.SetBool(_visible, true);
            // Last sibling draws above the other children of the same parent.
            transform.SetAsLastSibling();
            
            var size = _rect.sizeDelta;
            var a = _rect.anchoredPosition;
            // canvasDelta is how far the bottom-right corner lies past the canvas corner. Only
            // overflow to the right (x > 0) or below (y < 0) is pulled back. A 200-wide panel at x
            // 1800 on a 1920 canvas gives 80 and moves to 1720.
            var canvasDelta = a + new Vector2(size.x, -size.y) - MaxCorner;
            if (canvasDelta.x > 0f) {
                a.x -= canvasDelta.x;
            }

            if (canvasDelta.y < 0f) {
                a.y -= canvasDelta.y;
            }
            
            _rect.anchoredPosition = a;
            
            OnShow?.Invoke();
        }
        
        /// <summary>
        /// Because Hide clears the items, the menu must be refilled before the next Show.
        /// </summary>
        public void Hide() {
            if (!IsVisible) {
                return;
            }

            IsVisible = false;
            Clear();
            _animator.SetBool(_visible, false);
            OnHide?.Invoke();
        }
        
        public void Clear() {
            ItemList.Clear();
        }
    }
}
