/*
 * Networked snap point logic. Trigger callbacks on the client that owns the target track one
 * collider and decide when to snap. Every snap, de-snap and enable change goes out as a buffered
 * Photon RPC, so all clients apply the same state. Subclasses supply the target queries, the
 * collision filter and the actual movement through Internal_Snap and KillActiveTween. The trigger
 * handlers, Update and the RPCs share the snapping flags, the tracked collider and a contact
 * timestamp. A snap runs Snap(bool), then Snap(float), then RPC_Snap on every client, then
 * Internal_Snap, and finally a completion callback.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using DG.Tweening;
using Photon.Pun;
using ELNERA.BaseVR;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// Runs this component's Update after scripts with a lower execution order in each frame.
    /// </summary>
    [DefaultExecutionOrder(1000)]
    public abstract class BaseSnapPoint : NetworkedBehaviour
    {
        [SerializeField]
        private float _tweenDuration = .3F;
        [SerializeField]
        private bool _snapOnAwake = false;
        [SerializeField]
        private bool _isEnabled = true;
        [SerializeField]
        private OutlineGroup _silhouette = null;
        [SerializeField]
        private SnapPointTag _tag = null;
        [SerializeField]
        private UnityEvent _onSnapped = null;

        /// <summary>
        /// True from RPC_Snap until Internal_Snap reports completion. It blocks a second snap and
        /// the de-snap timeout while the target is still moving.
        /// </summary>
        private bool _isSnapping = false;
        private Collider _targetCollider = null;
        /// <summary>
        /// Refreshed by trigger contact and by snap completion. Update de-snaps once more than one
        /// second has passed since this time.
        /// </summary>
        private float _lastCollisionTime = 0;
        /// <summary>
        /// Holds the last outline state that was applied, so the silhouette component is only
        /// toggled when that state changes.
        /// </summary>
        private bool _wasGrabbed = false;
        private bool _hasSilhouette = false;
        private bool _hasTag = false;

        protected abstract bool TargetIsOwner { get; }
        protected abstract bool TargetIsGrabbed { get; }
        protected abstract bool CanSnapTarget { get; }

        public abstract bool VerifyCollision(Collider other);
        protected abstract void Internal_Snap(float snapTime, TweenCallback onComplete);
        protected abstract void KillActiveTween();

        public bool IsSnapped { get; private set; } = false;
        public bool IsSnapping => _isSnapping;
        public float TweenDuration => _tweenDuration;
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                // The local field is not written here. It changes only when RPC_Enable runs, and
                // buffering means clients that join later receive the value too.
                RPC(nameof(RPC_Enable), RpcTarget.AllBuffered, value);
            }
        }
        public OutlineGroup Silhouette { get => _silhouette; set => _silhouette = value; }
        public UnityEvent OnSnapped => _onSnapped;

        /// <summary>
        /// The silhouette starts hidden. The tag's reset button calls Snap() with no tween, which
        /// places the target instantly.
        /// </summary>
        protected virtual void Awake()
        {
            _hasSilhouette = _silhouette != null;
            if (_hasSilhouette)
            {
                _silhouette.enabled = false;
            }

            if (_tag != null)
            {
                _hasTag = true;
                _tag.OnClickReset += () => Snap();
            }
        }

        protected override void NetworkStart()
        {
            base.NetworkStart();

            // Only the client that owns the target sends the initial snap, so the buffered RPC is
            // sent once rather than once per client.
            if (TargetIsOwner && _snapOnAwake)
            {
                Snap();
            }
        }

        public bool IsTouching()
        {
            return _targetCollider != null;
        }

        private void OnTriggerEnter(Collider other)
        {
            // Snapping sends RPCs, so contacts are ignored outside a room or while the message
            // queue is paused.
            if (!PhotonNetwork.InRoom || !PhotonNetwork.IsMessageQueueRunning)
                return;

            if (IsEnabled && TargetIsOwner && VerifyCollision(other))
            {
                _targetCollider = other;
                _lastCollisionTime = Time.time;
                // A target that is already free when it enters, such as one dropped into the
                // trigger, snaps with the tween duration.
                if (!TargetIsGrabbed && CanSnapTarget && !_isSnapping && !IsSnapped)
                {
                    Snap(true);
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (!PhotonNetwork.InRoom || !PhotonNetwork.IsMessageQueueRunning)
                return;

            // UpdateState runs before the collider is cleared, so a released target can still snap
            // and a grabbed one cancels any snap in progress.
            if (VerifyCollision(other))
            {
                if (TargetIsOwner && IsEnabled)
                {
                    UpdateState();
                    _targetCollider = null;
                    _isSnapping = false;
                }
            }
        }

        /// <summary>
        /// Adopts a matching collider whenever none is tracked, for example after an exit or
        /// RPC_DeSnap cleared it. Only the tracked collider refreshes the timestamp, so other
        /// colliders cannot keep the point snapped.
        /// </summary>
        private void OnTriggerStay(Collider other)
        {
            if (IsEnabled && TargetIsOwner)
            {
                if (_targetCollider == null && VerifyCollision(other))
                {
                    _targetCollider = other;
                }
                if (other == _targetCollider)
                {
                    _lastCollisionTime = Time.time;
                    UpdateState();
                }
            }
        }

        /// <summary>
        /// Runs two independent checks. A free, snappable, idle target snaps with a tween. A
        /// grabbed or unsnappable target clears both flags and stops the tween, and this happens on
        /// this client only, with no RPC.
        /// </summary>
        private void UpdateState()
        {
            if (!TargetIsGrabbed && CanSnapTarget && !_isSnapping && !IsSnapped)
            {
                Snap(true);
            }

            if (TargetIsGrabbed || !CanSnapTarget)
            {
                _isSnapping = false;
                IsSnapped = false;
                KillActiveTween();
            }
        }

        protected override void Update()
        {
            base.Update();
            // The silhouette shows only while the target is held and could be snapped, as a
            // placement hint.
            var usesOutline = IsEnabled && TargetIsGrabbed && CanSnapTarget;
            if (_hasSilhouette && _wasGrabbed != usesOutline)
            {
                _silhouette.enabled = usesOutline;
                _wasGrabbed = usesOutline;
            }

            if (_hasTag)
            {
                // The tag button is clickable only when a reset would actually move the target:
                // free, snappable and neither snapped nor snapping.
                var interactable = IsEnabled && !TargetIsGrabbed && CanSnapTarget && !IsSnapped && !_isSnapping;
                _tag.SetInteractable(interactable);
            }

            // De-snap timeout on the owner. If the last contact was at t=10.0 and the target is
            // snapped and idle, the first frame after t=11.0 broadcasts RPC_DeSnap.
            if (TargetIsOwner && Time.time - _lastCollisionTime > 1 && IsSnapped && !_isSnapping)
            {
                RPC(nameof(RPC_DeSnap), RpcTarget.AllBuffered);
            }
        }

        private void Snap(float snapTime)
        {
            RPC(nameof(RPC_Snap), RpcTarget.AllBuffered, snapTime);
        }

        /// <summary>
        /// The new modifier hides a base member with the same name. A tween uses _tweenDuration,
        /// while false passes 0, which Internal_Snap treats as an instant placement.
        /// </summary>
        public new void Snap(bool tween = false)
        {
            Snap(tween ? _tweenDuration : 0);
        }

        /// <summary>
        /// Places the target instantly on this client only. It sends no RPC, changes no flags and
        /// does not raise OnSnapped.
        /// </summary>
        public void LocalSnap()
		{
			Internal_Snap(0, null);
		}

        [PunRPC]
        protected void RPC_DeSnap()
        {
            // Clears the state only. The target is not moved.
            IsSnapped = false;
            _targetCollider = null;
        }

        [PunRPC]
        protected void RPC_Snap(float snapTime)
        {
            // Any running tween is killed first so two movements don't compete. The flags are set
            // before moving, so triggers during the tween already see a snapped state.
            KillActiveTween();
            _isSnapping = true;
            IsSnapped = true;
            Internal_Snap(snapTime, () =>
            {
                // Runs when Internal_Snap finishes. Refreshing the timestamp makes the one-second
                // timeout count from completion rather than from the start of the snap.
                OnSnapped?.Invoke();
                _isSnapping = false;
                _lastCollisionTime = Time.time;
            });
        }

        [PunRPC]
        protected void RPC_Enable(bool enable)
        {
            _isEnabled = enable;
        }
    }
}
