/*
 * Edits the minimum and maximum limits and the constraint mode of one axis inside a shared
 * ConstrainData. Awake caches the input fields and buttons under MinGroup and MaxGroup and wires
 * their listeners. SetConstrainData must run before any user input, because the handlers write
 * through `_data`. Field edits write a min/max Vector2 into the data. Dropdown changes write the
 * mode, raise OnChangeConstrainMode and enable or disable the limit groups. Empty fields of a
 * position constraint read as infinities.
 */
using DG.Tweening;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    [RequireComponent(typeof(InteractableUIGroup))]
    public class AxisLimitPanel : MonoBehaviour
    {
        /// <summary>
        /// Fixed-point format with three decimals, so 1.23456 is shown as "1.235".
        /// </summary>
        private const string PRECISION_LEVEL = "F3";

        public TransformAxis Axis;
        public ConstrainType Type { get; private set; }

        public UnityEvent<ConstrainMode> OnChangeConstrainMode = new GenericEvent<ConstrainMode>();

        public InteractableUIGroup MinGroup;
        public InteractableUIGroup MaxGroup;
        public TextMeshProUGUI AxisText;
        public UndoDropDown ModeDropdown;

        public bool Interactable
        {
            get => _group.IsEnabled;
            set => _group.SetEnabled(value);
        }

        public UnityAction<AxisLimitPanel> OnMinClicked;
        public UnityAction<AxisLimitPanel> OnMaxClicked;

        /// <summary>
        /// Stays null until SetConstrainData, so MinMaxChanged and ModeChanged throw if a field or
        /// the dropdown changes before that call.
        /// </summary>
        private ConstrainData _data;
        private InteractableUIGroup _group;
        private UndoInputField _minInput;
        private UndoInputField _maxInput;
        private Button _minButton;
        private Button _maxButton;

        private float MinValue
        {
            // For a position constraint, reading the value also rewrites an empty field: an empty
            // min field becomes negative infinity and an empty max field becomes positive
            // infinity.
            get => Type == ConstrainType.POSITION ? ValidatePosition(_minInput, true) : ValidateText(_minInput);
            set => _minInput.Value = value.ToString(PRECISION_LEVEL);
        }

        private float MaxValue
        {
            get => Type == ConstrainType.POSITION ? ValidatePosition(_maxInput) : ValidateText(_maxInput);
            set => _maxInput.Value = value.ToString(PRECISION_LEVEL);
        }

        private void Awake()
        {
            _group = GetComponent<InteractableUIGroup>();

            AxisText.text = Axis.ToString();

            _minInput = MinGroup.GetComponentInChildren<UndoInputField>();
            _maxInput = MaxGroup.GetComponentInChildren<UndoInputField>();
            _minButton = MinGroup.GetComponentInChildren<Button>();
            _maxButton = MaxGroup.GetComponentInChildren<Button>();

            AddListeners();
        }

        public void SetLimit(float value, bool min)
        {
            if (min) MinValue = value;
            else MaxValue = value;

            // The setter only changes field text, so both current values are pushed into the data
            // here explicitly.
            MinMaxChanged();
        }

        private Single ValidatePosition(UndoInputField field, Boolean negative = false)
        {
            var value = 0f;

            // A field with only whitespace counts as empty, the same as one with no text.
            if (String.IsNullOrWhiteSpace(field.Value))
            {
                value = negative ? Single.NegativeInfinity : Single.PositiveInfinity;
                field.Value = value.ToString(PRECISION_LEVEL);
                return value;
            }

            return ValidateText(field);
        }

        private Single ValidateText(UndoInputField field)
        {
            var text = field.Value;
            Single value;
            // If parsing fails, every "Infinity" substring is removed and parsing is tried again,
            // so "12Infinity" gives 12; text that still fails falls back to 0.
            if (!Single.TryParse(text, out value))
            {
                text = text.Replace("Infinity", "");
                if (!Single.TryParse(text, out value)) value = 0;
            }

            return value;
        }

        private void ModeChanged(Int32 modeIndex)
        {
            // The dropdown index is cast directly to the enum, so the dropdown options must be in
            // the same order as ConstrainMode.
            var mode = (ConstrainMode)modeIndex;
            // The mode is written to the data before the event is raised, so listeners such as
            // ConstrainPanel already see the new mode in `_data`.
            _data.GetData(Axis).Mode = mode;
            OnChangeConstrainMode.Invoke(mode);


            // The min and max groups can be edited only while the mode is Free.
            bool isLocked = mode == ConstrainMode.Free;
            MinGroup.SetEnabled(isLocked);
            MaxGroup.SetEnabled(isLocked);

            // Locked mode fires both click callbacks, just as if the min and max buttons had both
            // been pressed.
            if (mode == ConstrainMode.Locked)
            {
                OnMinClicked?.Invoke(this);
                OnMaxClicked?.Invoke(this);
            }
        }

        private void MinMaxChanged()
        {
            // x holds the minimum and y holds the maximum; both are read through the validating
            // getters.
            var limits = new Vector2(MinValue, MaxValue);
            _data.GetData(Axis).Limits = limits;
        }

        public void SetConstrainData(ConstrainData data, ConstrainType type)
        {
            Type = type;
            _data = data;
            SetupToData();
        }

        public void SetupToData()
        {
            // The dropdown and both fields are written while the GameObject is inactive; it is
            // activated again at the end.
            gameObject.SetActive(false);
            var data = _data.GetData(Axis);
            ModeDropdown.Value = ((Int32)data.Mode);
            var mode = data.Mode;

            MinGroup.SetEnabled(mode == ConstrainMode.Free);
            MaxGroup.SetEnabled(mode == ConstrainMode.Free);

            // Both setters format the limits with PRECISION_LEVEL before they are shown.
            MinValue = data.Limits.x;
            MaxValue = data.Limits.y;
            gameObject.SetActive(true);
        }

        private void AddListeners()
        {
            // These listeners are added once in Awake. Any text change in either field rewrites
            // both limits.
            ModeDropdown.onValueChanged.AddListener(ModeChanged);
            _minInput.onValueChanged.AddListener(_ => MinMaxChanged());
            _maxInput.onValueChanged.AddListener(_ => MinMaxChanged());

            _minButton.onClick.AddListener(() => OnMinClicked?.Invoke(this));
            _maxButton.onClick.AddListener(() => OnMaxClicked?.Invoke(this));
        }
    }
}
