/*
 * Animates the flags of one named layer on an XRLayerManager target, as a single animated property
 * named "Layer_" plus the layer id that reads and writes that layer's flags through the manager.
 * Changing the layer id first writes the old layer's default flags back, then collects the
 * property again so it binds to the new layer. If a newly set target lacks the stored layer, the
 * track switches to the default layer id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    public class LayerTrack : ActionTrack<XRLayerManager, LayerClip>
    {
        [SerializeField, HideInInspector]
        private string _layerId;
        
        public string LayerId
        {
            get => Internal_GetLayerID();
            set => Internal_SetLayerId(value);
        }
        
        protected override IEnumerable<AnimatedProperty> Internal_CollectAnimatedProperties()
        {
            // Copied to a local so the lambdas keep the id they were built with; a later id change
            // collects a new property instead of redirecting these.
            string layerId = LayerId;

            AnimatedProperty layerFlag = new AnimatedProperty(Target, "Layer_" + layerId, 
                () => Target.GetLayer(layerId).Flags, 
                v => Target.SetFlags(layerId, (XRLayerFlag)v));
            
            return new[]
            {
                layerFlag
            };
        }

        protected override void Internal_SetTarget(Component target)
        {
            base.Internal_SetTarget(target);
            
            if (Target && !Target.HasLayer(_layerId))
            {
                // If the layer does not exist, set to default
                LayerId = XRLayerManager.DEFAULT_LAYER_ID;
            }
        }
        

        public LayerClip AddClip(float start, float duration, XRLayerFlag layerFlag)
        {
            // Uses the base two-argument overload to create the clip, then sets its flags.
            LayerClip clip = AddClip(start, duration);
            clip.Flags = layerFlag;
            return clip;
        }
        
        string Internal_GetLayerID()
        {
            // The default is filled in only once a target exists, so a track with no target
            // returns its stored, possibly empty, id.
            if (string.IsNullOrEmpty(_layerId) && Target != null)
            {
                _layerId = XRLayerManager.DEFAULT_LAYER_ID;
            }
            
            return _layerId;
        }

        void Internal_SetLayerId(string value)
        {
            // Restore old layer before updating
            if (!string.IsNullOrEmpty(_layerId))
            {
                // The property name must match the one built in
                // Internal_CollectAnimatedProperties, or the stored default of the old layer will
                // not be found.
                Target.SetFlags(_layerId, this.GetDefault<XRLayerFlag>("Layer_" + _layerId));
            }
            
            _layerId = value;
            CollectAnimatedProperties();
        }
    }
}
