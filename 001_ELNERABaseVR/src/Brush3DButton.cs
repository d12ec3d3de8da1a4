/*
 * Relays the selection state of a RadioButton on the same GameObject as events carrying this
 * button's PoolTag, so a listener can learn which brush was picked or dropped.
 */
using System;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class Brush3DButton : MonoBehaviour
    {
        public string PoolTag = "tag";

        public event Action<string> OnSelected;
        public event Action<string> OnDeselected;

        private RadioButton _button;

        private void Awake()
        {
            // Needs a RadioButton on this GameObject; without one the listener calls below fail.
            _button = GetComponent<RadioButton>();

            _button.OnSelected.AddListener(Selected);
            _button.OnDeselected.AddListener(Deselected);
        }

        private void Selected()
        {
            OnSelected?.Invoke(PoolTag);
        }

        private void Deselected()
        {
            OnDeselected?.Invoke(PoolTag);
        }
    }
}
