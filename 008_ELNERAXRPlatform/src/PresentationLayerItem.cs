/*
 * A list row that shows one layer of a layer manager and edits that layer's flags through four
 * toggles. ItemSetup copies the layer's name and flags into the toggles and subscribes to the
 * manager's flag updates. Toggle changes rebuild the full flag set and write it back with
 * SetFlags. Two guard booleans keep the two directions from feeding each other: _ignoreUIEvents
 * mutes toggle handlers while code sets the toggles, and _ignoreLayerEvents drops updates that
 * arrive while this row is writing.
 */
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace ELNERA.XRPlatform
{
    public class PresentationLayerItem : ListViewItem<string, IXRLayerManager>
    {
        [SerializeField, FormerlySerializedAs("NameText")]
        public TextMeshProUGUI _nameText;

        [SerializeField, FormerlySerializedAs("HideToggle")]
        public Toggle _hideToggle;

        [SerializeField, FormerlySerializedAs("XRayToggle")]
        public Toggle _xRayToggle;

        [SerializeField, FormerlySerializedAs("CutToggle")]
        public Toggle _cutToggle;

        [SerializeField]
        private Toggle _identityToggle;

        private bool _ignoreUIEvents;
        private bool _ignoreLayerEvents;

        private void Awake()
        {
            _hideToggle.onValueChanged.AddListener(_ => ToggleChanged());
            _xRayToggle.onValueChanged.AddListener(_ => ToggleChanged());
            _cutToggle.onValueChanged.AddListener(_ => ToggleChanged());
            _identityToggle.onValueChanged.AddListener(_ => ToggleChanged());
        }

        protected override void ItemSetup(IXRLayerManager data)
        {
            _ignoreUIEvents = true;
            // Info.Id is the layer id this row was added under, and the manager is looked up by
            // that id.
            var layer = data.GetLayer(Info.Id);
            
            _nameText.text = layer.Name;
            _hideToggle.isOn = layer.HasFlag(XRLayerFlag.Hide);
            _xRayToggle.isOn = layer.HasFlag(XRLayerFlag.XRay);
            _cutToggle.isOn = layer.HasFlag(XRLayerFlag.CutPlane);
            _identityToggle.isOn = layer.HasFlag(XRLayerFlag.Identify);

            Data.OnUpdateLayerFlags += LayerFlagsChanged;
            _ignoreUIEvents = false;
        }

        public override void Dispose()
        {
            base.Dispose();

            if (Data != null)
            {
                Data.OnUpdateLayerFlags -= LayerFlagsChanged;
            }
        }

        private void LayerFlagsChanged(XRLayer layer)
        {
            // The manager raises updates for all layers, so each row skips those for other ids.
            if (_ignoreLayerEvents || layer.Id != Info.Id)
                return;

            _ignoreUIEvents = true;

            _hideToggle.isOn = layer.HasFlag(XRLayerFlag.Hide);
            _xRayToggle.isOn = layer.HasFlag(XRLayerFlag.XRay);
            _cutToggle.isOn = layer.HasFlag(XRLayerFlag.CutPlane);
            _identityToggle.isOn = layer.HasFlag(XRLayerFlag.Identify);

            _ignoreUIEvents = false;
        }

        public void ResetFlags()
        {
            _ignoreUIEvents = true;
            
            _hideToggle.isOn = false;
            _xRayToggle.isOn = false;
            _cutToggle.isOn = false;
            _identityToggle.isOn = false;
            
            _ignoreUIEvents = false;
            // The toggles are cleared silently and ToggleChanged then runs once. The manager gets
            // a single SetFlags with None instead of four partial updates.
            ToggleChanged();
        }

        private void ToggleChanged()
        {
            if (_ignoreUIEvents)
                return;

            // Example: with Hide and CutPlane on, flags becomes Hide | CutPlane and the other two
            // bits stay clear.
            var flags = XRLayerFlag.None;
            AddFlag(ref flags, XRLayerFlag.Hide, _hideToggle);
            AddFlag(ref flags, XRLayerFlag.XRay, _xRayToggle);
            AddFlag(ref flags, XRLayerFlag.CutPlane, _cutToggle);
            AddFlag(ref flags, XRLayerFlag.Identify, _identityToggle);

            // SetFlags can raise OnUpdateLayerFlags straight back to this row, and this flag makes
            // LayerFlagsChanged ignore it.
            _ignoreLayerEvents = true;
            Data.SetFlags(Info.Id, flags);
            _ignoreLayerEvents = false;
        }

        private void AddFlag(ref XRLayerFlag flags, XRLayerFlag flag, Toggle toggle)
        {
            if (toggle.isOn)
                flags |= flag;
        }
    }
}
