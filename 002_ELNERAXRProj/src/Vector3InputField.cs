/*
 * Binds three undo-aware text inputs to the X, Y and Z axes of a vector. Typed changes are parsed,
 * clamped to the limit range and raised through OnAxisValueChanged together with the axis, while
 * SetValue writes formatted text without raising anything. Awake must run first, because it sets
 * the format string, the default unlimited range and the listeners.
 */
using System;
using System.Globalization;
using System.Text;
using ELNERA.BaseUnity;

using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Utility class to easier work with vector 3 free floating inputfields in the hierarchy
    /// </summary>
    public class Vector3InputField : MonoBehaviour
    {
        public event Vector3AxisChanged OnAxisValueChanged;

        [SerializeField]
        [Range(1, 10)]
        private int _precision = 5;

        [SerializeField] private UndoInputField _xInput;

        [SerializeField] private UndoInputField _yInput;

        [SerializeField] private UndoInputField _zInput;

        private float _limitMin;

        private float _limitMax;

        public UndoInputField XInput => _xInput;
        public UndoInputField YInput => _yInput;
        public UndoInputField ZInput => _zInput;

        /// <summary>
        /// Reads true if any one field is interactable; setting it applies to all three.
        /// </summary>
        public bool Interactable
        {
            get => _xInput.Interactable || _yInput.Interactable || _zInput.Interactable;
            set => _xInput.Interactable =
                _yInput.Interactable =
                    _zInput.Interactable = value;
        }

        private string Format { get; set; }

        private void Awake()
        {
            _limitMin = float.MinValue;
            _limitMax = float.MaxValue;

            Format = GetStringFormat(_precision);

            // The typed text is ignored and the value is re-read from the field, so it is parsed
            // and clamped the same way as in GetValue.
            _xInput.onValueChanged.AddListener(_ => this.ValueChanged(TransformAxis.X));
            _yInput.onValueChanged.AddListener(_ => this.ValueChanged(TransformAxis.Y));
            _zInput.onValueChanged.AddListener(_ => this.ValueChanged(TransformAxis.Z));
        }

        public float GetValue(TransformAxis axis) => Internal_GetValue(axis);

        public void SetValue(TransformAxis axis, float value)
        {
            GetInput(axis)
                .SetValueWithoutNotify(this.FormatValue(value));
        }

        /// <summary>
        /// Invariant culture keeps the decimal separator a point whatever the system locale.
        /// </summary>
        private string FormatValue(float value)
        {
            return value.ToString(Format, CultureInfo.InvariantCulture);
        }

        public void SetIndividualInputLimitRange(float min, float max)
        {
            _limitMin = min;
            _limitMax = max;
        }

        /// <summary>
        /// Any value other than X or Y maps to the Z field.
        /// </summary>
        public UndoInputField GetInput(TransformAxis axis)
        {
            return axis switch
            {
                TransformAxis.X => _xInput,
                TransformAxis.Y => _yInput,
                _ => _zInput
            };
        }

        private float Internal_GetValue(TransformAxis axis)
        {
            // Clamping applies only to the returned number; the field's text stays as typed.
            return this.Clamp(GetInput(axis).Value.ParseFloatIgnoreCulture());
        }

        private void ValueChanged(TransformAxis axis)
        {
            OnAxisValueChanged?.Invoke(axis, GetValue(axis));
        }

        private float Clamp(float value) => Mathf.Clamp(value, _limitMin, _limitMax);

        /// <summary>
        /// Precision 3 gives "0.###": at least one integer digit and up to three decimals with
        /// trailing zeros dropped, so 2.5 shows as 2.5 and 1.23456 as 1.235.
        /// </summary>
        private static string GetStringFormat(int decimalLength)
        {
            var sb = new StringBuilder();
            sb.Append("0");

            if (decimalLength > 0)
            {
                sb.Append(".");

                for (var i = 0; i < decimalLength; i++)
                {
                    sb.Append("#");
                }
            }

            return sb.ToString();
        }
    }
}
