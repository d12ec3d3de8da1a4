/*
 * A list row that shows one component's name, split at capital letters, and lets its button be
 * pressed only when the data marks the component available; Dispose clears the button's click
 * listeners.
 */
using ELNERA.BaseUnity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELNERA.XRProj.AddComponent
{
    public class AddComponentItem : ListViewItem<string, AddComponentData>
    {
        [SerializeField]
        private Image _componentIcon;
        [SerializeField]
        private TextMeshProUGUI _componentName;

        Button _button;

        void Awake()
        {
            // ItemSetup and Dispose both use this cached Button, so the GameObject must carry one
            // or they throw.
            _button = GetComponent<Button>();
        }

        protected override void ItemSetup(AddComponentData data)
        {
            _componentName.text = data.ComponentName.SplitByCapitals();
            _button.interactable = data.isAvailable;
        }

        public override void Dispose()
        {
            _button.onClick.RemoveAllListeners();
        }
    }
}
