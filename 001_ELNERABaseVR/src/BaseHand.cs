/*
 * Tracks which interactable object a locally owned VR hand is touching, grabs or releases it from
 * the grip axis, and keeps recent controller velocities so a release can throw it. Trigger events
 * from the optional hand-switch and priority colliders reach ProcessObjectTriggerEvent and
 * TriggerExit. These keep an ordered list of touching colliders, and the list's first entry
 * decides which collider has precedence. Update reads the grip each frame and calls Grab or
 * Release on the touched object, which reports back through OnObjectGrabbed, OnObjectReleased or
 * OnObjectStolen. ClearCollisions resets the list, the touched object and the grabbing flag
 * together.
 */
using System.Collections.Generic;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public abstract class BaseHand : NetworkedBehaviour, IInteractionHand
    {
        public abstract Transform Locator { get; }
        /// <summary>
        /// Ring-buffer slot last written by CacheControllerVelocity; it advances before each write,
        /// so the first write lands in slot 1.
        /// </summary>
        private int _velIndex;
        /// <summary>
        /// Last nine linear velocity samples, one per Update while an interactable object is
        /// touched or held.
        /// </summary>
        private readonly Vector3[] _velocities = new Vector3[9];

        /// <summary>
        /// Angular counterpart of _velocities, written at the same index on every call.
        /// </summary>
        private readonly Vector3[] _angularVelocities = new Vector3[9];

        /// <summary>
        /// Colliders touching the current object, in arrival order and without duplicates; index 0
        /// decides whether the hand-switch or priority collider holds precedence.
        /// </summary>
        private List<BroadcastCollider> _collisions = new List<BroadcastCollider>();

        private InteractableObject _touchingObject;
        private bool _isGrabbingObject;


        protected abstract SingleAxisState GetGrip();
        public abstract void SnapModelTo(Transform modelParent, bool tween = true);

        public abstract void ResetModelParent(bool tween = true);

        public abstract Vector3 GetVelocity();

        public abstract Vector3 GetAngularVelocity();

        public abstract void TriggerHaptics(HapticsProfile profile);

        public bool IsTouchingObject => _touchingObject != null;

        protected InteractableObject TouchingObject => _touchingObject;
        private bool HasCollisions => !_collisions.IsEmpty();
        private List<BroadcastCollider> Collisions => _collisions;
        /// <summary>
        /// True only when the hand-switch collider registered the current touch first.
        /// </summary>
        private bool IsCollidingWithHandSwitchCollider => !Collisions.IsEmpty() && Collisions[0] == HandSwitchCollider;
        private bool IsCollidingWithPriorityCollider => !Collisions.IsEmpty() && Collisions[0] == PriorityCollider;
        
        /// <summary>
        /// Subclasses return real colliders to enable hand switching and priority touching; with
        /// the default null, NetworkStart wires nothing.
        /// </summary>
        protected virtual BroadcastCollider HandSwitchCollider => null;
        protected virtual BroadcastCollider PriorityCollider => null;
        
        public bool IsGrabbingObject => _isGrabbingObject;

        protected override void NetworkStart()
        {
            base.NetworkStart();

            // The hand-switch collider gets no stay handler, so it can take over a touch only when
            // it enters.
            if (HandSwitchCollider != null)
            {
                HandSwitchCollider.TriggerEnter += c =>
                {
                    if (IsOwner)
                    {
                        HandSwitchTriggerEnter(c);
                    }
                };
                HandSwitchCollider.TriggerExit += other =>
                {
                    if (IsOwner)
                    {
                        TriggerExit(other, HandSwitchCollider);
                    }
                };
            }

            // Priority events are wired on every client, but they only act for the owner.
            if (PriorityCollider != null)
            {
                // Enter only notifies the object through TouchObject; choosing the touched object
                // happens on stay, through OnTriggerObject.
                PriorityCollider.TriggerEnter += other => { if (IsOwner) OnTriggerEnterObject(other, PriorityCollider); };
                PriorityCollider.TriggerStay += other => { if (IsOwner) OnTriggerObject(other, PriorityCollider); };
                PriorityCollider.TriggerExit += other => { if (IsOwner) TriggerExit(other, PriorityCollider); };
            }
        }

        protected virtual bool ShouldUpdate()
        {
            return IsOwner;
        }

        protected override void Update()
        {
            base.Update();
            // ShouldUpdate defaults to IsOwner, so remote copies of a hand never grab or release.
            if (!ShouldUpdate())
            {
                return;
            }

            var currentGrip = GetGrip();

            if (_touchingObject == null)
            {
                return;
            }

            // Check to see if the object's interactable state changes
            if (!_touchingObject.IsInteractable && !_isGrabbingObject)
            {
                // An object that stops being interactable while merely touched is dropped; one
                // already held stays held.
                _touchingObject.Glow?.FadeOut();
                ClearCollisions();
                return;
            }

            // Cache our velocity
            CacheControllerVelocity();

            // Grab the object
            if ((float) currentGrip >= 0.15f && currentGrip.Delta > 0.05f && !_isGrabbingObject)
            {
                // Object has been grabbed
                CalculateGrabLocalTransformation(out var localPosition, out var localRotation);
                // Reached only when grip is at least 0.15 and rose by more than 0.05 since the
                // last reading, so grip 0.4 with Delta 0.1 grabs but a steady 0.4 does not. The
                // offset passed in is the object's pose in Locator space. Collisions are emptied
                // once Grab succeeds.
                if (_touchingObject.Grab(this, localPosition, localRotation))
                {
                    _isGrabbingObject = true;
                    _collisions.Clear();
                }
            }
            // Let go
            else if ((float) currentGrip <= 0.15f && TouchingObjectIsGrabbedByMe())
            {
                // The largest of the nine cached samples is used, not the newest, so a throw keeps
                // its peak speed even if the hand slowed just before opening. _isGrabbingObject
                // stays set here; OnObjectReleased is the path that clears it.
                var maxVelocity = MaxMagnitudeVector(_velocities);
                var maxAdvelocity = MaxMagnitudeVector(_angularVelocities);

                _touchingObject.Release(maxVelocity, maxAdvelocity, true);
            }
        }

        public virtual void OnObjectGrabbed(InteractableObject obj)
        {
            // Fades the glow when the grabbed object is the touched one; otherwise this hand must
            // be touching nothing, and any other touched object throws.
            bool isCurrentTouch = CheckIsCurrentTouch(obj);

            // Object was grabbed by another hand
            if (isCurrentTouch)
            {
                _touchingObject?.Glow?.FadeOut();
            }
            // Object was grabbed by us
            else
            {
                if (_touchingObject != null)
                {
                    throw new System.Exception(
                        $"The grabbed object ({obj}) and the touching object ({_touchingObject}) are different! This shouldn't happen");
                }
            }
        }

        public virtual void OnObjectStolen(InteractableObject obj)
        {
            // A stolen object is handled exactly like a released one.
            OnObjectReleased(obj);
        }

        public virtual void OnObjectReleased(InteractableObject obj)
        {
            bool isCurrentTouch = CheckIsCurrentTouch(obj);
            // Clear everything if releasing from a hand that has the current object (first in the line in the hand)
            if (isCurrentTouch)
            {
                // Releases of objects this hand is not touching are ignored; for the touched one,
                // the list, touch and grabbing flag all reset.
                ClearCollisions();
            }
        }

        protected virtual bool VerifyCollision(Collider other)
        {
            // By default trigger colliders are ignored, so only solid colliders can be touched.
            return !other.isTrigger;
        }

        protected void OnTriggerEnterObject(Collider other, BroadcastCollider coll)
        {
            if (!VerifyCollision(other))
            {
                return;
            }

            // Enter only notifies the object; _touchingObject and the collision list are left
            // unchanged.
            var obj = other.GetComponentInParent<InteractableObject>();
            if (obj != null)
            {
                obj.TouchObject(this);
            }
        }

        protected void OnTriggerObject(Collider other, BroadcastCollider coll)
        {
            if (!VerifyCollision(other))
            {
                return;
            }

            var obj = other.GetComponentInParent<InteractableObject>();
            ProcessObjectTriggerEvent(obj, coll);
        }

        /// <summary>
        /// Example: mug A is touched through a fingertip collider (list [tip]). If the priority
        /// collider then stays on cup B, the second branch clears the list, fades A and makes B the
        /// touch with list [priority]. Later fingertip stays on B are not added, because the
        /// priority collider leads.
        /// </summary>
        protected void ProcessObjectTriggerEvent(InteractableObject obj, BroadcastCollider coll)
        {
            if (_isGrabbingObject)
            {
                return;
            }

            // Never change touching objects from finger tips
            // Unless, previous collisions were with triggers or our current object just left
            // If our current object hasn't left yet, we could briefly see two collisions as a valid trigger
            if (_touchingObject != null && _touchingObject != obj && !IsCollidingWithHandSwitchCollider && coll != PriorityCollider) return;

            // Hand closed and couldn't grab object
            if ((float)GetGrip() >= 0.95f) return;

            // Object isn't interactable/available
            if (obj == null || !obj.IsInteractable || !obj.CanGrab())
                return;

            if (_touchingObject == null)
            {
                // With nothing touched the list must be empty; a leftover entry throws.
                if (!_collisions.IsEmpty())
                {
                    throw new System.Exception("You have more than one collision and you just grabbed an object");
                }

                AddToCollisions(coll);
                SetTouchingObject(obj);
            }
            // For first time collision with object and collisions precedence rules
            // or various collisions when setting the first collision
            // or various collisions resulting from grabbing an object
            // come along
            else if ((coll == PriorityCollider && !IsCollidingWithPriorityCollider && _touchingObject != obj) ||
                     (coll != HandSwitchCollider && IsCollidingWithHandSwitchCollider))
            {
                // Either the priority collider takes a different object from a touch it does not
                // lead, or any other collider displaces a touch led by the hand-switch collider.
                _collisions.Clear();
                _touchingObject.Glow?.FadeOut();
                AddToCollisions(coll);
                SetTouchingObject(obj);
            }
            else if(!IsCollidingWithPriorityCollider && !IsCollidingWithHandSwitchCollider)
            {
                // Colliders are appended only when no special collider leads the list, so index 0
                // keeps its meaning.
                AddToCollisions(coll);
            }
        }

        private void AddToCollisions(BroadcastCollider coll)
        {
            // Skips duplicates, so a collider that stays over many frames is listed once.
            if (!_collisions.Contains(coll))
            {
                _collisions.Add(coll);
            }
        }
        
        protected virtual void SetTouchingObject(InteractableObject obj)
        {
            // Fades the new object in; callers fade the previous one out first where needed.
            _touchingObject = obj;
            obj.Glow?.FadeIn();
        }

        protected virtual void ClearTouchingObject()
        {
            _touchingObject = null;
        }

        protected void TriggerExit(Collider other, BroadcastCollider coll)
        {
            var obj = other.GetComponentInParent<InteractableObject>();
            // Don't do anything. Object already left or there was no object
            // Hand switch was triggered, but it didn't detect the other object
            if (obj == null || obj != _touchingObject)
            {
                return;
            }

            // Example: with list [tip1, tip2] on A, tip1 exiting leaves [tip2] and A stays
            // touched; tip2 exiting then empties the list, fades A and clears the touch.
            if (!_isGrabbingObject)
            {
                // Clear exit from hand switch or priority collider
                if (IsCollidingWithHandSwitchCollider && coll == HandSwitchCollider || IsCollidingWithPriorityCollider || coll == PriorityCollider)
                {
                    // && binds tighter than ||, so the list clears on a hand-switch exit while
                    // that collider leads, on any exit while the priority collider leads, or on
                    // any priority-collider exit.
                    _collisions.Clear();
                }
                // Remove the exited collider
                else if (_collisions.Contains(coll))
                {
                    _collisions.Remove(coll);
                }
                
                if (_collisions.IsEmpty())
                {
                    _touchingObject.Glow?.FadeOut();
                    ClearTouchingObject();
                }
            }
            // If grabbing, remove collider from list (min 1), so when exiting, it removes the whole thing
            else if (_collisions.Contains(coll))
            {
                // While holding, an exit only trims the list; the touch and grab remain.
                _collisions.Remove(coll);
            }
        }

        protected void ClearCollisions()
        {
            // No glow is faded here; callers fade the object before clearing.
            _collisions.Clear();
            ClearTouchingObject();
            _isGrabbingObject = false;
        }

        protected virtual void CalculateGrabTransformation(out Vector3 worldPosition, out Quaternion worldRotation)
        {
            // Keep the object grabbed in place
            var targetTransform = TouchingObject.transform;
            // By default the object is held at its current world pose; overrides can return a snap
            // pose instead.
            worldPosition = targetTransform.position;
            worldRotation = targetTransform.rotation;
        }

        private void CalculateGrabLocalTransformation(out Vector3 localPosition, out Quaternion localRotation)
        {
            CalculateGrabTransformation(out var worldPosition, out var worldRotation);

            // Converting into Locator space gives the offset at which the object follows the hand;
            // the rotation is likewise expressed relative to the Locator.
            localPosition = Locator.InverseTransformPoint(worldPosition);
            localRotation = Quaternion.Inverse(Locator.rotation) * worldRotation;
        }

        protected bool CheckIsCurrentTouch(InteractableObject obj)
        {
            return obj == _touchingObject;
        }

        protected void ForceReleaseObject()
        {
            // The object fades and its touch always resets, but Release is sent only when this
            // client holds it.
            if (TouchingObject != null)
            {
                TouchingObject.Glow?.FadeOut();
                if (TouchingObjectIsGrabbedByMe())
                {
                    TouchingObject.Release();
                }

                ClearCollisions();
            }
        }

        private void CacheControllerVelocity()
        {
            // Wraps after slot 8 to slot 0, so the buffers always hold the nine most recent calls.
            _velIndex++;
            if (_velIndex >= _velocities.Length)
            {
                _velIndex = 0;
            }

            _velocities[_velIndex] = GetVelocity();
            _angularVelocities[_velIndex] = GetAngularVelocity();
        }

        protected bool TouchingObjectIsGrabbedByMe()
        {
            // Requires the object to be grabbed, held by this hand and owned on this client; it
            // dereferences _touchingObject, so callers check for null first.
            return _touchingObject.IsGrabbed && _touchingObject.OwnerHand == this && _touchingObject.IsOwner;
        }

        private Vector3 MaxMagnitudeVector(Vector3[] vectors)
        {
            var currentMaxVectorIndex = 0;
            // Compares squared magnitudes to avoid square roots; on ties the earliest index wins.
            for (int i = 1; i < vectors.Length; i++)
            {
                if (vectors[i].sqrMagnitude > vectors[currentMaxVectorIndex].sqrMagnitude)
                {
                    currentMaxVectorIndex = i;
                }
            }

            return vectors[currentMaxVectorIndex];
        }

        /// <summary>
        /// Explicit interface members expose the networking base's ownership data to interactable
        /// objects.
        /// </summary>
        bool IInteractionHand.IsOwner => IsOwner;
        
        PhotonView IInteractionHand.NetView => NetView;

        Player IInteractionHand.OwnerPlayer => OwnerPlayer;

        private void HandSwitchTriggerEnter(Collider other)
        {
            if (!VerifyCollision(other))
            {
                return;
            }

            var obj = other.GetComponentInParent<InteractableObject>();
            // If other hand has this object, grab it from the other hand
            if (obj != null && obj.IsGrabbed && obj.OwnerHand.OwnerPlayer.ActorNumber == OwnerPlayer.ActorNumber &&
                obj.transform.IsChildOf(obj.OwnerHand.Locator) && !HasCollisions)
            {
                ProcessObjectTriggerEvent(obj, HandSwitchCollider);
            }
        }
    }
}
