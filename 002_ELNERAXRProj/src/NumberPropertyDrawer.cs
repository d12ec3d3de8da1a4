/*
 * Edits an int or float property through a text field, and lets the user scrub the value by
 * dragging sideways across the name label. Typed text is parsed and passed to OnValueChanged.
 * Label drags go through PointerManager: this drawer must claim the pointer on enter, or the
 * begin, drag and end handlers do nothing. During a drag the field's undo save mode switches to
 * OnSubmit and the start text is kept. At drag end the instances can then be rewound to the start
 * value and set to the final one as a single change. Mixed values across instances show an empty
 * field and an indicator.
 */
using System;
using System.Globalization;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ELNERA.XRProj
{
    public class NumberPropertyDrawer : PropertyDrawer<UndoInputField, object, NumberProperty>
    {
        private bool _pointerOver;
        [SerializeField] private Texture2D _dragCursor;
        [SerializeField] private Graphic _multiValueIndicator;
        private UndoSaveMode _beginSaveMode;
        private string _beginDragText;

        protected override void InitComponent()
        {
            base.InitComponent();

            // Pointer events are wired on the label, not on the field, so dragging the name scrubs
            // the value while the field stays editable.
            var trigger = NameText.gameObject.GetOrCreateComponent<EventTrigger>();
            void AddEvent(EventTriggerType type, Action<PointerEventData> action)
            {
                var entry = new EventTrigger.Entry { eventID = type };
                entry.callback.AddListener(data => action.Invoke(data as PointerEventData));
                trigger.triggers.Add(entry);
            }
            AddEvent(EventTriggerType.PointerEnter, OnLabelPointerEnter);
            AddEvent(EventTriggerType.PointerExit, OnLabelPointerExit);
            AddEvent(EventTriggerType.BeginDrag, OnLabelBeginDrag);
            AddEvent(EventTriggerType.Drag, OnLabelDrag);
            AddEvent(EventTriggerType.EndDrag, OnLabelEndDrag);
        }

        private void OnLabelPointerEnter(PointerEventData data)
        {
            // Scrubbing is refused for mixed values or when PointerManager.CanUse declines. Every
            // later drag handler returns early unless this drawer holds the pointer.
            if (IsMultiValue || !PointerManager.CanUse(this)) return;
            _pointerOver = true;
            PointerManager.Use(this, _dragCursor);
        }

        private void OnLabelPointerExit(PointerEventData data)
        {
            _pointerOver = false;
            if (!PointerManager.IsUsing(this)) return;
            // While a drag runs, _beginDragText is set, so leaving the label keeps the drag cursor
            // until OnLabelEndDrag releases it.
            if (string.IsNullOrEmpty(_beginDragText))
            {
                PointerManager.Release(this);
            }
        }

        private void OnLabelBeginDrag(PointerEventData data)
        {
            if (!PointerManager.IsUsing(this)) return;
            _beginDragText = GetFormattedText(Internal_GetInputValue());
            _beginSaveMode = Input.UndoSaveMode;
            // The previous mode is kept in _beginSaveMode and restored at drag end.
            Input.UndoSaveMode = UndoSaveMode.OnSubmit;
        }

        private void OnLabelDrag(PointerEventData data)
        {
            if (!PointerManager.IsUsing(this)) return;
            var value = Convert.ToSingle(Internal_GetInputValue());
            // Each pixel of sideways movement adds 1 to an int or 0.01 to a float. A float at 2
            // dragged 30 px becomes 2.3. An int at 5 dragged 3.4 px becomes 8.4, which rounds to
            // 8. Because the next drag reads the rounded text back, a step under half a pixel
            // leaves an int unchanged.
            var mul = Property.Integer ? 1 : 0.01f;
            value += data.delta.x * mul;
            // The text is set without notify so OnChangeString does not fire; the instances are
            // updated directly on the next line.
            Input.SetValueWithoutNotify(GetFormattedText(ToPropertyValue(value)));
            SetValueForInstances(ToPropertyValue(value));
        }

        private void OnLabelEndDrag(PointerEventData data)
        {
            if (!PointerManager.IsUsing(this)) return;
            // The steps below rewind the instances and the field to the start text, then set the
            // final text through Value. The field therefore sees one change from start to end.
            var newText = Input.Value;
            // If the text fails to parse, the value here is 0.
            TryParseFloat(_beginDragText, out var oldValue);
            SetValueForInstances(ToPropertyValue(oldValue));
            Input.SetValueWithoutNotify(_beginDragText);
            TryParseFloat(newText, out var newValue);
            SetValueForInstances(ToPropertyValue(newValue));
            Input.Value = newText;
            Input.UndoSaveMode = _beginSaveMode;
            _beginDragText = null;

            // If the pointer left the label during the drag, the cursor is released only now.
            if (!_pointerOver)
            {
                PointerManager.Release(this);
            }
        }

        // Integer properties store int, so a scrubbed value is rounded for them.
        private object ToPropertyValue(float value) => Property.Integer ? (object)Mathf.RoundToInt(value) : value;

        protected override object Internal_GetInputValue()
        {
            // Unparsable text reads as 0 of the property's type, so Convert.ToSingle in
            // OnLabelDrag always receives a number.
            return TryParseTextInput(out var val) ? val : Property.Integer ? (object)0 : 0f;
        }

        protected override void InitInput(UndoInputField input)
        {
            input.onValueChanged.AddListener(OnChangeString);
        }

        protected override void SetMultiValue(bool multiValue)
        {
            base.SetMultiValue(multiValue);
            _multiValueIndicator.enabled = multiValue;
        }

        private void Update()
        {
            // The indicator shows only for mixed values, and only while the field is not focused.
            _multiValueIndicator.enabled = IsMultiValue && !Input.Input.isFocused;
        }

        private void OnChangeString(string value)
        {
            // Text that does not parse, such as an empty field or a lone "-", is ignored rather
            // than reported.
            if (TryParseTextInput(out var newVal))
            {
                OnValueChanged(newVal);
            }
        }

        private bool TryParseTextInput(out object newValue)
        {
            var value = Input.Value;
            if (Property.Integer)
            {
                // int.TryParse here uses the current culture, unlike the float path.
                if (int.TryParse(value, out var val))
                {
                    newValue = val;
                    return true;
                }
            }
            else
            {
                if (TryParseFloat(value, out var val))
                {
                    newValue = val;
                    return true;
                }
            }

            newValue = null;
            return false;
        }
        
        private bool TryParseFloat(string value, out float val)
        {
            // With the invariant culture, "." is the only decimal separator. No thousands
            // separators or surrounding whitespace are allowed, so "1,5" and " 1.5" both fail.
            return float.TryParse(value,
                NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign |
                NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent,
                CultureInfo.InvariantCulture,
                out val);
        }

        protected override void Internal_SetInputValue(object value)
        {
            Input.Value = IsMultiValue ? string.Empty : GetFormattedText(value);
        }

        private string GetFormattedText(object value)
        {
            string str;
            // An int value on a float property, or any value that is neither int nor float,
            // reaches the throw.
            if (Property.Integer && value is int)
            {
                str = ((int)value).ToString();
            }
            else if (value is float)
            {
                str = ((float)value).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                throw new Exception($"Value \"{value}\" could not be handled");
            }

            return str;
        }

        /// <summary>
        /// This is passed in only for mixed values, where Internal_SetInputValue shows empty text
        /// without formatting it.
        /// </summary>
        protected override object GetDefaultInputValue() => string.Empty;
    }
}
