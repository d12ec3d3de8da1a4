/*
 * Relays the selection state of a RadioButton on the same GameObject as events carrying this
 * button's Color, and paints the Background image with that color on Awake so the swatch matches
 * the value it sends.
 */
using System;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
    public class ColorButton : MonoBehaviour
    {
        public Color Color = Color.red;
        public Image Background;

        public event Action<Color> OnSelected;
        public event Action<Color> OnDeselected;

        private RadioButton _button;

        private void Awake()
        {
            _button = GetComponent<RadioButton>();

            _button.OnSelected.AddListener(Selected);
            _button.OnDeselected.AddListener(Deselected);

            // Background must be assigned in the Inspector before Awake runs.
            Background.color = Color;
        }

        private void Selected()
        {
            OnSelected?.Invoke(Color);
        }

        private void Deselected()
        {
            OnDeselected?.Invoke(Color);
        }
    }
}
