/*
 * Shows a color as an Image swatch and edits it through an injected color picker. A pointer press
 * stores the current color and opens the picker. Live picks set the color and raise OnChangeColor.
 * When the picker finishes, an undo command is registered that can set the picked color again or
 * restore the color from the press. An optional CustomUndo is stored before the picker opens and
 * saved at the end, then runs with both directions.
 */
using Cysharp.Threading.Tasks;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
    public class ChangeColorEvent : UnityEvent<Color> { }
    
    [RequireComponent(typeof(Image))]
    [DefaultExecutionOrder(-10)]
    public class UndoColorInput : MonoBehaviour, IPointerDownHandler, IUndoInput
    {
        [Inject] private IColorPicker _picker;
        [Inject] private IUndoManager _undo;

        private Image _image;
        private Image Image
        {
            get {
                if (_image == null)
                {
                    _image = GetComponent<Image>();
                }
                return _image;
            }
        }

        private Color _previousColor;

        public Color Color
        {
            get => Image.color;
            set => Image.color = value;
        }

        /// <summary>
        /// True while the injected picker is visible.
        /// </summary>
        public Boolean IsFocused => _picker.IsVisible;

        public void OnPointerDown(PointerEventData eventData)
        {
            // This is the color that undo restores; it is captured before the picker can change
            // it.
            _previousColor = Color;
            
            CustomUndo?.StoreCurrentValue();
            _picker.Show(Color, Internal_SetColor, OnPickerFinish);
        }

        private void Internal_SetColor(Color color)
        {
            Color = color;
            OnChangeColor?.Invoke(color);
        }

        private void OnPickerFinish(Color color)
        {
            // Copied to a local so the undo lambda keeps this value even after a later press
            // overwrites the field.
            var previousColor = _previousColor;
            if(CustomUndo != null)
            {
                // The saved custom undo is captured once and used by both the do and undo actions.
                var customUndo = CustomUndo.SaveUndo();
                _undo.AddCommand(() =>
                {
                    Internal_SetColor(color);
                    customUndo.Invoke(UndoTask.Do);
                },
                () =>
                {
                    Internal_SetColor(previousColor);
                    customUndo.Invoke(UndoTask.Undo);
                },
                true,
                "");
                return;
            }

            // Without a CustomUndo, the command only switches between the picked color and the
            // earlier color.
            _undo.AddCommand(() =>
            {
                Internal_SetColor(color);
            },
            () =>
            {
                Internal_SetColor(previousColor);
            },
            true,
            "");
        }

        public ICustomPropertyUndo CustomUndo { get; set; }
        public Boolean MultiValue { get; set; }

        public ChangeColorEvent OnChangeColor { get; } = new ChangeColorEvent();
    }
}
