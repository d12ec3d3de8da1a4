/*
 * Concrete snap point for one InteractableObject. Target queries forward to that object, and only
 * colliders belonging to it count as contacts. A snap can parent the object under _snapTransform,
 * stops its transform sync and makes it kinematic. It then moves the object either instantly or
 * with DOTween position and rotation tweens that end on the exact snap pose.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using DG.Tweening;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.BaseVR
{
    [DefaultExecutionOrder(1000)]
    public class InteractableSnapPoint : BaseSnapPoint
    {
        [SerializeField]
        private bool _parentOnSnap = true;
        [SerializeField]
        private InteractableObject _interactableObjRef = null;
        [SerializeField]
        private Transform _snapTransform = null;

        private Tweener _snapPosTween;
        private Tweener _snapRotTween;

        public InteractableObject InteractableObjRef { get => _interactableObjRef; set => _interactableObjRef = value; }
        public Transform SnapTransform { get => _snapTransform; set => _snapTransform = value; }

        protected override bool TargetIsGrabbed => _interactableObjRef.IsGrabbed;

        protected override bool TargetIsOwner => _interactableObjRef.IsOwner;

        protected override bool CanSnapTarget => !_interactableObjRef.HasConnections;

        public override bool VerifyCollision(Collider other)
        {
            // Contacts from kinematic bodies are ignored unless already snapped. A snapped object
            // is kinematic, so this exception keeps its contacts counting and stops the timeout
            // from de-snapping it.
            InteractableObject parent = other.GetComponentInParent<InteractableObject>();
            if (parent == null || (parent.Body.isKinematic && !IsSnapped))
            {
                return false;
            }

            return parent == _interactableObjRef;
        }

        protected override void KillActiveTween()
        {
            // Kill(true) completes each tween before killing it.
            _snapPosTween?.Kill(true);
            _snapRotTween?.Kill(true);
        }

        protected override void Internal_Snap(float snapTime, TweenCallback onComplete)
        {
            Transform target = _interactableObjRef.transform;

            if (_parentOnSnap)
            {
                target.parent = _snapTransform;
            }

            NetworkedTransform netTra = _interactableObjRef.NetTransform;
            if (netTra != null)
            {
                netTra.DisableSync();
            }

            DisablePhysics();

            if (snapTime > 0)
            {
                // The object is made non-interactable during the tween. The rotation tween's
                // completion restores the previous value, forces the exact final pose and then
                // calls onComplete. The position tween has no callback but runs for the same time.
                bool wasInteractable = _interactableObjRef.IsInteractable;
                _interactableObjRef.IsInteractable = false;
                _snapPosTween = target.DOMove(_snapTransform.position, snapTime);
                _snapRotTween = target.DORotate(_snapTransform.eulerAngles, snapTime).OnComplete(() =>
                {
                    _interactableObjRef.IsInteractable = wasInteractable;
                    ApplyTransformations();
                    onComplete?.Invoke();
                });
            }
            else
            {
                ApplyTransformations();
                onComplete?.Invoke();
            }

            void ApplyTransformations()
            {
                target.position = _snapTransform.position;
                target.rotation = _snapTransform.rotation;
            }
        }

        private void DisablePhysics()
        {
            _interactableObjRef.Body.isKinematic = true;
        }

        private void Editor_Snap()
        {
            Transform target = _interactableObjRef.transform;

            // Always parents, whatever _parentOnSnap is set to.
            target.parent = _snapTransform;
            target.Zero();
        }
    }
}
