/*
 * Edits Hotspot objects in an inspector: it adds a mode selector, a focus-distance number and
 * three buttons, hiding the buttons when several hotspots are selected and hiding copy-from-camera
 * unless the mode is Head. Focus distance comes from a physics raycast along the hotspot's forward
 * direction. Each change is registered with the undo manager as a do/undo pair, with old values
 * captured before the command is added. Every frame, Update draws the current focus point so the
 * distance can be checked visually.
 */
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    [InspectorFor(typeof(Hotspot))]
    public class HotspotInspector : AutoInspector<Hotspot>
    {
        [Inject] private IUndoManager _undo;
        [Inject] private Toast _toast;
        
        protected override void Internal_Build()
        {
            AddProperty<EnumProperty>("Mode");
            AddProperty(new ButtonProperty("CopyFromCamera", CopyCamera), _ => !HasMultipleTargets && IsHead(_));
            AddProperty(new ButtonProperty("GoTo", GoTo, _ => !HasMultipleTargets));
            AddProperty<NumberProperty>("FocusDistance", true);
            AddProperty(new ButtonProperty("FindFocus", FindBestDistance, _ => !HasMultipleTargets));
        }
        
        /// <summary>
        /// Casts an unbounded ray from the first target's position along its forward axis and
        /// reports the distance to the first collider hit; on a miss it returns false with distance
        /// set to -1.
        /// </summary>
        bool TryFindBestDistance(out float distance)
        {
            if (Physics.Raycast(new Ray(FirstTarget.GetPosition(), FirstTarget.GetRotation() * Vector3.forward), out var hit))
            {
                distance = hit.distance;
                return true;
            }
            distance = -1;
            return false;
        }

        void FindBestDistance()
        {
            if (TryFindBestDistance(out var newDistance))
            {
                // The old value is read before the command is added so the undo lambda restores
                // what was there, not the new distance.
                var oldDistance = FirstTarget.FocusDistance;
                _undo.AddCommand(() => { FirstTarget.FocusDistance = newDistance; }, 
                    () => { FirstTarget.FocusDistance = oldDistance; }, true);
            }
            else
                _toast.Show("{Text.Focus.CouldNotHitAnyObject}".GetLocalizedText(), 1.5f);
        }
        
        /// <summary>
        /// Moves the hotspot to the main camera's pose and then tries to refit its focus distance,
        /// all inside one undo group so both changes are undone together.
        /// </summary>
        void CopyCamera()
        {
            using (_undo.BeginGroupScope())
            {
                var targetTransform = FirstTarget.transform;
                var cameraTransform = Camera.main.transform;
                // Position and rotation are copied into locals now, because the transform itself
                // will change and undo needs the pre-move pose.
                var position = targetTransform.position;
                var rotation = targetTransform.rotation;
                _undo.AddCommand(() => SetPosition(cameraTransform.position, cameraTransform.rotation), 
                    () => SetPosition(position, rotation), true);
                
                if (TryFindBestDistance(out var newDistance))
                {
                    var oldDistance = FirstTarget.FocusDistance;
                    _undo.AddCommand(() => { FirstTarget.FocusDistance = newDistance; }, 
                        () => { FirstTarget.FocusDistance = oldDistance; }, true);
                }
                
                void SetPosition(Vector3 pos, Quaternion rot)
                {
                    targetTransform.SetPositionAndRotation(pos, rot);
                }
            }
        }

        /// <summary>
        /// Visibility predicate for the copy-from-camera button; Cast turns the inspected object
        /// into a Hotspot so its Mode can be checked.
        /// </summary>
        bool IsHead([NotNull] object instance)
        {
            var self = Cast(instance);
            return self.Mode == CameraPoseMode.Head;
        }

        void Update()
        {
            if (!HasMultipleTargets)
            {
                var position = FirstTarget.GetPosition();
                // Focus point is position plus forward times distance, e.g. position (0,0,0),
                // forward (0,0,1), distance 2 gives (0,0,2).
                var point = position + FirstTarget.GetRotation() * Vector3.forward * FirstTarget.FocusDistance;
                XRGizmos.DrawQuad(point, Color.red);
                XRGizmos.DrawLine(FirstTarget.GetPosition(), point, Color.red);
            }
        }

        void GoTo()
        {
            CameraViewport.Current.GoTo(FirstTarget);
        }
    }
}
