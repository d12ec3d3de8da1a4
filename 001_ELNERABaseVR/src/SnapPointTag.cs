/*
 * Wraps a UI button. Clicks raise OnClickReset, which BaseSnapPoint uses to snap its target
 * instantly, and SetInteractable toggles whether the button can be clicked.
 */
using System;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ELNERA.BaseVR
{
    public class SnapPointTag : MonoBehaviour
    {
        public event Action OnClickReset;

        [SerializeField]
        private Button _button;

        private void Awake()
        {
            _button.onClick.AddListener(() => OnClickReset?.Invoke());
        }

        public void SetInteractable(bool interactable)
        {
            _button.interactable = interactable;
        }
    }
}
