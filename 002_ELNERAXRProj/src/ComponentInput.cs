/*
 * A Unity UI field that holds a reference to a scene Component of a configurable type, shows that
 * component's name on a button, and lets the user pick a new one from a target window or by
 * dragging an object onto it. ComponentType must be set, and Init does this, because
 * Internal_SetValue ignores every assignment while it is null. Picks from the window and from
 * drops both go through OnChooseTarget, which can wrap the change in an undo command. SetTarget
 * then updates the label and raises OnChangeValue. The label is kept current by polling in Update
 * and by a rename event from the injected event system.
 */
using System;
using System.Collections.Generic;
using ELNERA.Localization;
using ELNERA.XRPlatform;
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class ComponentInput : MonoBehaviour, IDropItemHandler
    {
        public Button SelectButton;
        public Button ChooseButton;

        [SerializeField] private bool _useUndo = true;
        [SerializeField] private string _noSelectionTerm = string.Empty;
        [SerializeField] private bool _allowNullValues = true;

        [Inject] private IUndoManager _undo = null;
        [Inject] private ELNERA.XRPlatform.IEventSystem _eventSystem = null;
        [Inject] private SelectTargetWindow _targetWindow = null;
        [Inject] private ISelectionManager _selectionManager = null;

        public event Action<Component> OnChangeValue;

        private Component _value;
        private CanvasGroup _canvasGroup;
        private TextMeshProUGUI _nameText;
        private bool _init;

        private bool _interactable = true;
        public bool Interactable
        {
            get => this._interactable;
            set => Internal_SetInteractable(value);
        }

        public Component Value
        {
            get => this._value;
            set => Internal_SetValue(value);
        }

        public Type ComponentType { get; set; }

        public TextMeshProUGUI NameText => _nameText;

        public bool UseUndo
        {
            get => _useUndo;
            set => _useUndo = value;
        }

        public bool AllowNullValues
        {
            get => _allowNullValues;
            set => _allowNullValues = value;
        }

        private void Awake()
        {
            MaybeInit();
        }

        /// <summary>
        /// The _init flag lets Awake and Init both call this, in either order, without adding the
        /// button and event listeners twice. OnDestroy removes the rename listener only when this
        /// has run.
        /// </summary>
        private void MaybeInit()
        {
            if (_init) return;
            _init = true;

            _canvasGroup = GetComponent<CanvasGroup>();
            _nameText = this.SelectButton.GetComponentInChildren<TextMeshProUGUI>();

            SelectButton.onClick.AddListener(OnSelect);
            ChooseButton.onClick.AddListener(ChooseNewTarget);

            _eventSystem.AddListener<HierarchyTransformRenamedEvent>(HierarchyTransformRenamed);
        }

        private void OnDestroy()
        {
            if (!_init) return;
            _eventSystem.RemoveListener<HierarchyTransformRenamedEvent>(HierarchyTransformRenamed);
        }

        public void Init(Type componentType)
        {
            MaybeInit();

            ComponentType = componentType;

            Internal_SetValue(null);
        }

        /// <summary>
        /// Clicking the name selects the referenced object in the scene, or opens the picker when
        /// there is nothing to select.
        /// </summary>
        private void OnSelect()
        {
            if (Value != null)
            {
                _selectionManager.Modify(() =>
                {
                    _selectionManager.SingleSelect(Value.transform);
                });
            }
            else
            {
                ChooseNewTarget();
            }
        }

        private void ChooseNewTarget()
        {
            // Removal is offered in the picker only when null values are allowed and there is a
            // current value to remove.
            var enableRemove = _allowNullValues && Value != null;
            _targetWindow.Show(ComponentType, Value, OnChooseTarget, enableRemove);
        }

        /// <summary>
        /// A pick equal to the current value does nothing. With undo on, the command captures the
        /// previous value in current, so undoing restores exactly what was shown before this pick.
        /// </summary>
        private void OnChooseTarget(Component newTarget)
        {
            var current = Value;
            if (newTarget != current)
            {
                if (!_useUndo)
                {
                    SetTarget(newTarget);
                }
                else
                {
                    _undo.AddCommand(() =>
                    {
                        SetTarget(newTarget);
                    }, () =>
                    {
                        SetTarget(current);
                    }, true);
                }
            }
        }

        /// <summary>
        /// Runs every frame and rewrites the label only when the component's name differs from it.
        /// This also catches renames that raise no rename event.
        /// </summary>
        private void Update()
        {
            if (Value != null)
            {
                if (Value.name != NameText.text)
                {
                    NameText.text = Value.name;
                }
            }
        }

        /// <summary>
        /// Public path that bypasses undo. Listeners receive Value after assignment, so they get
        /// the old value if ComponentType was null and the assignment was ignored.
        /// </summary>
        public void SetTarget(Component newTarget)
        {
            Internal_SetValue(newTarget);
            OnChangeValue?.Invoke(Value);
        }

        private void HierarchyTransformRenamed(HierarchyTransformRenamedEvent e)
        {
            if (_value != null && e.Transform == _value.transform)
            {
                _nameText.text = e.NewName;
            }
        }

        private void Internal_SetInteractable(bool value)
        {
            this._interactable = value;
            // Disabled fields are drawn at half opacity. This needs a CanvasGroup on the same
            // object, fetched in MaybeInit.
            this._canvasGroup.alpha = value ? 1 : 0.5f;
            this._canvasGroup.interactable = value;
        }

        private void Internal_SetValue(Component value)
        {
            if (ComponentType == null)
            {
                return;
            }

            this._value = value;

            bool hasValue = _value != null;
            // With no value, the label shows the localized _noSelectionTerm, or the type name in
            // parentheses when that term is empty. For example, typeof(Light) gives "(Light)".
            string noSelectionTerm = string.IsNullOrEmpty(_noSelectionTerm) ?
                "(" + ComponentType.Name + ")" :
                _noSelectionTerm.GetLocalizedText();

            this._nameText.text = hasValue ? _value.name : noSelectionTerm;
        }

        bool IDropItemHandler.HideDraggedItemOnHover => true;

        /// <summary>
        /// Only the first dragged object is checked. The drop is accepted when that object carries
        /// a component of ComponentType.
        /// </summary>
        bool IDropItemHandler.CanDrop(IReadOnlyList<Transform> draggableObjects)
        {
            if (!_interactable || ComponentType == null)
            {
                return false;
            }

            return draggableObjects[0].GetComponent(ComponentType) != null;
        }

        void IDropItemHandler.OnDrop(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects)
        {
            if (!_interactable || ComponentType == null)
            {
                return;
            }

            // Drops go through OnChooseTarget, so they get the same undo and no-change handling as
            // picks made in the window.
            OnChooseTarget(draggableObjects[0].GetComponent(ComponentType));
        }

        void IDropItemHandler.OnBeginHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects) { }
        void IDropItemHandler.OnHover(Vector2 screenPos, IReadOnlyList<Transform> draggableObjects) { }
        void IDropItemHandler.OnEndHover(IReadOnlyList<Transform> draggableObjects) { }
    }
}
