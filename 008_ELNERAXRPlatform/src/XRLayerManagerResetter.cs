using System.Collections.Generic;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    /// <summary>
    /// Remembers the layer flags and cut plane state that the scene was loaded with, and puts them
    /// back when the presentation is reset.
    /// </summary>
    [RequireComponent(typeof(XRLayerManager))]
    public class XRLayerManagerResetter : MonoBehaviour, IStateReset
    {
        private readonly Dictionary<string, XRLayerFlag> _defaultFlags = new Dictionary<string, XRLayerFlag>();
        private bool _cutPlaneActive;
        private XRLayerManager _manager;

        private void Awake()
        {
            _manager = GetComponent<XRLayerManager>();
            foreach (var layer in _manager.Layers)
                _defaultFlags[layer.Id] = layer.Flags;
            _cutPlaneActive = _manager.CutPlane != null && _manager.CutPlane.IsActive;
        }

        public void ResetToDefaults()
        {
            foreach (var layer in _manager.Layers)
                _manager.SetFlags(layer.Id, _defaultFlags.TryGetValue(layer.Id, out var flags) ? flags : XRLayerFlag.None);
            if (_manager.CutPlane != null)
                _manager.CutPlane.IsActive = _cutPlaneActive;
        }
    }
}
