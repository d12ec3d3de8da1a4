/*
 * Makes an object grabbable by networked VR hands, with Photon PUN keeping grab state, settings
 * and ownership in step across clients. Grab checks CanGrab and then starts a coroutine. The
 * coroutine makes the body kinematic and takes ownership of the object and its listed children. It
 * then broadcasts RPC_Grab, which resolves the owning hand from its view ID and either parents the
 * object to the hand's Locator or snaps the hand model onto the object. Release broadcasts
 * RPC_Release and then restores physics. A single connection transform can hold the object; while
 * the object is grabbed or connected, transform sync is off and the body is kinematic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
    /// <summary>
    /// Awake fetches this InteractableBody with GetComponent and stores it in Body, so the
    /// attribute keeps that lookup from coming back empty.
    /// </summary>
    [RequireComponent(typeof(InteractableBody))]
    public class InteractableObject : NetworkedBehaviour
    {
        /// <summary>
        /// Raised by OnGrab right after the OnGrabbed C# event, on every client that runs RPC_Grab.
        /// </summary>
        [SerializeField]
        private UnityEvent _onGrab = new UnityEvent();

        [SerializeField]
        private UnityEvent _onRelease = new UnityEvent();

        [Header("Base Properties")]
        [FormerlySerializedAs("Glow")]
        [SerializeField]
        private InteractableGlow _glow = null;

        /// <summary>
        /// These fields are the inspector defaults; at runtime the properties change them on all
        /// clients through buffered RPCs.
        /// </summary>
        [SerializeField]
        protected bool _isInteractable = true;
        [SerializeField]
        public bool _parentOnGrab = true;
        [SerializeField]
        private bool _canSteal = true;
        [SerializeField]
        private bool _usePhysics = true;
        /// <summary>
        /// Awake and AddChild set each child's _parent to this object. Grabbing this object
        /// requests ownership of every child in the list.
        /// </summary>
        [SerializeField]
        private List<InteractableObject> _children;

        private NetworkedTransform _netTransform = null;
        /// <summary>
        /// A value of -1 means no hand holds the object; the OwnerViewId setter keeps OwnerHand in
        /// step with this value.
        /// </summary>
        private int _ownerViewId = -1;
        /// <summary>
        /// Holds only one connection at a time: AddConnection replaces it and RemoveConnection
        /// clears it.
        /// </summary>
        private Transform _connection = null;
        private Coroutine _grabRoutine = null;
        private Transform _transform = null;
        /// <summary>
        /// Created lazily by GetModelParent as a child of this object; the owner hand's model is
        /// snapped to it.
        /// </summary>
        private Transform _modelParent = null;

        /// <summary>
        /// When set, CanGrab defers to the parent's grab state instead of this object's own
        /// CanSteal.
        /// </summary>
        private InteractableObject _parent;

        public InteractableBody Body { get; private set; }
        /// <summary>
        /// Found lazily and may stay null if the object has no NetworkedTransform; UpdateSync
        /// checks for this.
        /// </summary>
        public NetworkedTransform NetTransform
        {
            get
            {
                if (_netTransform == null)
                {
                    _netTransform = GetComponent<NetworkedTransform>();
                }
                return _netTransform;
            }
        }
        public Collider[] WorldColliders { get; private set; }
        /// <summary>
        /// The setter does not write the field directly. The value changes only when
        /// RPC_SetInteractable runs, and AllBuffered replays it for clients that join later.
        /// </summary>
        public bool IsInteractable
        {
            get
            {
                return _isInteractable;
            }
            set
            {
                RPC(nameof(RPC_SetInteractable), RpcTarget.AllBuffered, value);
            }
        }
        public bool ParentOnGrab
        {
            get
            {
                return _parentOnGrab;
            }
            set
            {
                RPC(nameof(RPC_SetParentOnGrab), RpcTarget.AllBuffered, value);
            }
        }
        public bool CanSteal
        {
            get
            {
                return _canSteal;
            }
            set
            {
                RPC(nameof(RPC_SetCanSteal), RpcTarget.AllBuffered, value);
            }
        }


        public bool IsGrabbed => OwnerHand != null;

        public bool UsePhysics
        {
            get
            {
                return _usePhysics;
            }
            set
            {
                RPC(nameof(RPC_SetUsePhysics), RpcTarget.AllBuffered, value);
            }
        }
        public int OwnerViewId
        {
            get
            {
                return _ownerViewId;
            }
            set
            {
                _ownerViewId = value;
                // Any value other than -1 is looked up as a PhotonView ID, and that view's
                // IInteractionHand becomes OwnerHand. A value of -1 clears OwnerHand, which also
                // makes IsGrabbed false.
                OwnerHand = _ownerViewId != -1 ? PhotonView.Find(_ownerViewId).GetComponent<IInteractionHand>() : null;
            }
        }
        public IInteractionHand OwnerHand { get; private set; }
        /// <summary>
        /// Set by RPC_Grab to the object's offset from the hand's Locator; AttachHandModel uses it
        /// to rebuild the hand pose relative to the object.
        /// </summary>
        public Vector3 GrabLocalPos { get; private set; }
        public Quaternion GrabLocalRot { get; private set; }
        /// <summary>
        /// Changed only by UpdateLastParent. ResetParent uses it, and so does RemoveConnection when
        /// no hand holds the object.
        /// </summary>
        public Transform LastParent { get; private set; }
        public InteractableGlow Glow { get => _glow; set => _glow = value; }
        public bool HasConnections => _connection != null;

        public event Action<IInteractionHand> OnGrabbed;
        public event Action<IInteractionHand> OnReleased;
        public event Action<Transform> OnAddConnection;
        public event Action<Transform> OnRemoveConnection;
        public event Action<IInteractionHand> OnTouch;

        protected virtual void Awake()
        {
            // Only non-trigger colliders move to the Interactable layer; trigger colliders keep
            // their layer.
            WorldColliders = GetComponentsInChildren<Collider>().Where(cld => !cld.isTrigger).ToArray();
            foreach (var c in WorldColliders)
            {
                c.gameObject.layer = LayerMask.NameToLayer("Interactable");
            }
            Body = GetComponent<InteractableBody>();
            _transform = transform;

            if (_children == null)
            {
                _children = new List<InteractableObject>();
            }

            foreach (var child in _children)
            {
                child._parent = this;
            }

            CacheOwnership = false;
            // Takeover ownership lets RequestOwnership during a grab or steal succeed without the
            // current owner approving it.
            NetView.OwnershipTransfer = OwnershipOption.Takeover;
        }

        protected override void NetworkStart()
        {
            base.NetworkStart();
            // Sets the first kinematic state once networking has started, because UpdatePhysics
            // depends on IsOwner.
            UpdatePhysics();
        }

        /// <summary>
        /// Editor-time setup: tags the object, sets its layer, and adds a NetworkedTransform
        /// registered as a replicator.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            CacheOwnership = false;
            gameObject.tag = Tags.Interactable;
            gameObject.GetComponent<PhotonView>().OwnershipTransfer = OwnershipOption.Takeover;
            gameObject.layer = LayerMask.NameToLayer("Interactable");

            NetworkedTransform netTransform = gameObject.AddComponent<NetworkedTransform>();
            if (ReplicatorBehaviours == null)
            {
                ReplicatorBehaviours = new List<MonoBehaviour>();
            }
            ReplicatorBehaviours.Add(netTransform);
        }

        public void TouchObject(IInteractionHand interactionHand)
        {
            OnTouch?.Invoke(interactionHand);
        }

        /// <summary>
        /// Requests the child's ownership at once. If another client holds the child, that client
        /// is first made to release it.
        /// </summary>
        public void AddChild(InteractableObject child)
        {
            _children.Add(child);
            child._parent = this;
            RequireChildOwnership(child);
        }

        /// <summary>
        /// Unlinks the child only; ownership of the child is left as it is.
        /// </summary>
        public void RemoveChild(InteractableObject child)
        {
            _children.Remove(child);
            child._parent = null;
        }

        /// <summary>
        /// A child of a parent that another client holds cannot be grabbed. If the parent is free
        /// or owned locally, the child is grabbable whatever its own CanSteal says. A root object
        /// is grabbable when free, or when held and CanSteal is true.
        /// </summary>
        public virtual bool CanGrab()
        {
            if (_parent != null)
            {
                return !_parent.IsGrabbed || _parent.IsOwner;
            }
            return OwnerHand == null || CanSteal;
        }

        /// <summary>
        /// Returning true means only that the grab started; RPC_Grab runs later, after ownership is
        /// gained.
        /// </summary>
        public virtual bool Grab(IInteractionHand hand, Vector3 localPos, Quaternion localRot)
        {
            if (!CanGrab())
                return false;
            _grabRoutine = StartCoroutine(GrabRoutine(hand, localPos, localRot));
            return true;
        }

        public void ForceRelease()
        {
            // Sent to the owner, because Release asserts ownership.
            RPCToOwner(nameof(RPC_ForceRelease));
        }

        public void Release()
        {
            Release(Vector3.zero, Vector3.zero, false);
        }

        /// <summary>
        /// Only the owner may call this. The hand is captured first because RPC_Release sets
        /// OwnerViewId to -1, which clears OwnerHand. Velocity is applied only when UsePhysics is
        /// true.
        /// </summary>
        public void Release(Vector3 velocity, Vector3 angularVelocity, bool applyVelocity = true)
        {
            AssertIsOwner();

            if (OwnerHand == null)
                return;

            IInteractionHand ownerHand = OwnerHand;
            RPC(nameof(RPC_Release), RpcTarget.All);

            if (UsePhysics)
            {
                UpdatePhysics();

                if (applyVelocity)
                {
                    Body.velocity = velocity;
                    Body.angularVelocity = angularVelocity;
                }
            }

            ownerHand.OnObjectReleased(this);
        }

        /// <summary>
        /// Runs the release effects on this client only. It sends no RPC, leaves physics alone and
        /// does not notify the hand.
        /// </summary>
        public void LocalRelease()
        {
            RPC_Release();
        }

        public void UpdateLastParent()
        {
            LastParent = _transform.parent;
        }

        public void ResetParent()
        {
            _transform.parent = LastParent;
        }

        /// <summary>
        /// Once parented to the connection, the object no longer follows a hand that holds it, so
        /// the hand model is snapped to the object instead. Sync and physics are then switched off.
        /// </summary>
        public virtual void AddConnection(Transform connection)
        {
            _connection = connection;
            _transform.parent = connection;

            if (IsGrabbed)
            {
                AttachHandModel();
            }

            UpdatePhysicsAndSync();

            OnAddConnection?.Invoke(connection);
        }

        /// <summary>
        /// A held object goes back under the hand's Locator; otherwise it goes back under
        /// LastParent. The connection argument is only passed to OnRemoveConnection, and
        /// _connection is cleared in every case.
        /// </summary>
        public virtual void RemoveConnection(Transform connection, bool resetHand)
        {
            _transform.parent = IsGrabbed ? OwnerHand.Locator : LastParent;
            if (IsGrabbed && resetHand)
            {
                DetachHandModel();
            }

            _connection = null;
            UpdatePhysicsAndSync();
            OnRemoveConnection?.Invoke(connection);
        }

        public void SetParent(Transform parent)
        {
            _transform.parent = parent;
        }

        protected virtual void OnGrab(IInteractionHand hand)
        {
            OnGrabbed?.Invoke(hand);
            _onGrab?.Invoke();
        }

        protected virtual void OnRelease(IInteractionHand hand)
        {
            OnReleased?.Invoke(hand);
            _onRelease?.Invoke();
        }

        private void UpdatePhysicsAndSync()
        {
            UpdateSync();
            UpdatePhysics();
        }

        /// <summary>
        /// The body is simulated locally only when UsePhysics is on, this client owns the object,
        /// and it is neither grabbed nor connected. Any other case makes it kinematic, so
        /// non-owners are always kinematic.
        /// </summary>
        private void UpdatePhysics()
        {
            var hasConnections = _connection != null;
            var useLocalPhysics = _usePhysics && IsOwner && (!IsGrabbed && !hasConnections);
            Body.isKinematic = !useLocalPhysics;
        }

        /// <summary>
        /// Sync is wanted only while the object is free. Enable or Disable is called only when the
        /// state changes.
        /// </summary>
        private void UpdateSync()
        {
            if (NetTransform != null)
            {
                var hasConnections = _connection != null;
                var targetState = !IsGrabbed && !hasConnections;
                if (NetTransform.IsSyncEnabled() != targetState)
                {
                    if (targetState)
                    {
                        NetTransform.EnableSync();
                    }
                    else
                    {
                        NetTransform.DisableSync();
                    }
                }
            }
        }

        private void StopGrabRoutine()
        {
        }

        private Transform GetModelParent()
        {
            if (_modelParent != null)
            {
                return _modelParent;
            }

            _modelParent = new GameObject("ModelParent").transform;
            _modelParent.parent = transform;
            return _modelParent;
        }

        /// <summary>
        /// Builds the object frame that the grab offset would put at the hand, and maps the hand's
        /// real pose into that frame. Example: with GrabLocalPos (0,0,0.1), identity rotations,
        /// unit scale and the hand at the origin, ModelParent lands at local (0,0,-0.1), the hand's
        /// place relative to the object.
        /// </summary>
        public void AttachHandModel()
        {
            var hand = OwnerHand.Locator;
            var parent = GetModelParent();
            var handPos = hand.TransformPoint(GrabLocalPos);
            var handRot = hand.rotation * GrabLocalRot;
            var rotMat = Matrix4x4.TRS(handPos, handRot, _transform.lossyScale).inverse;

            parent.localPosition = rotMat.MultiplyPoint(hand.position);
            parent.localRotation = rotMat.rotation * hand.rotation;

            OwnerHand.SnapModelTo(parent);
        }

        public void DetachHandModel()
        {
            OwnerHand.ResetModelParent();
        }

        private IEnumerator GrabRoutine(IInteractionHand hand, Vector3 localPos, Quaternion localRot)
        {
            // Set before the ownership wait so physics cannot move the object in the meantime.
            Body.isKinematic = true;
            yield return RequestOwnershipRoutine();
            // The hand's view ID is sent so that every client can resolve OwnerHand through the
            // OwnerViewId setter.
            RPC(nameof(RPC_Grab), RpcTarget.All, hand.NetView.ViewID, localPos, localRot);
            hand.OnObjectGrabbed(this);
        }

        /// <summary>
        /// Requests this object's ownership first, then gains every child's ownership, then waits
        /// until this object's own ownership arrives.
        /// </summary>
        protected virtual IEnumerator RequestOwnershipRoutine()
        {
            RequestOwnership();
            yield return RequireChildrenOwnershipRoutine();
            yield return WaitUntilIsOwner();
        }

        private IEnumerator RequireChildrenOwnershipRoutine()
        {
            // All child requests are sent before any wait, so they are handled together rather
            // than one after another.
            foreach (InteractableObject child in _children)
            {
                RequireChildOwnership(child);
            }

            foreach (InteractableObject child in _children)
            {
                yield return child.WaitUntilIsOwner();
            }
        }

        private void RequireChildOwnership(InteractableObject child)
        {
            if (child.IsGrabbed && !child.IsOwner)
            {
                child.ForceRelease();
            }

            child.RequestOwnership();
        }

        /// <summary>
        /// Runs on every client. OwnerViewId is set before UpdatePhysicsAndSync so that IsGrabbed
        /// is already true and the object is made kinematic with sync off.
        /// </summary>
        [PunRPC]
        protected void RPC_Grab(int ownerViewId, Vector3 localPos, Quaternion localRot)
        {
            GrabLocalPos = localPos;
            GrabLocalRot = localRot;

            StopGrabRoutine();

            var lastOwnerHand = OwnerHand;
            OwnerViewId = ownerViewId;
            var ownerHand = OwnerHand;

            if (ParentOnGrab && !HasConnections)
            {
                UpdatePhysicsAndSync();
                _transform.parent = ownerHand.Locator;
                _transform.localPosition = localPos;
                _transform.localRotation = localRot;
            }
            else
            {
                AttachHandModel();
            }

            // On a steal, the earlier hand's model is reset on every client, but OnObjectStolen
            // runs only on the client that owns that hand.
            if (lastOwnerHand != ownerHand && lastOwnerHand != null)
            {
                if (lastOwnerHand.IsOwner)
                {
                    lastOwnerHand.OnObjectStolen(this);
                }
                lastOwnerHand.ResetModelParent();
            }

            OnGrab(ownerHand);
        }

        [PunRPC]
        protected void RPC_Release()
        {
            if (OwnerHand != null)
            {
                OwnerHand.ResetModelParent();
            }
            StopGrabRoutine();
            if (ParentOnGrab && !HasConnections)
            {
                // A parented object is detached to the scene root, not to LastParent.
                _transform.parent = null;
            }
            else
            {
                DetachHandModel();
            }

            IInteractionHand lastOwnerHand = OwnerHand;

            OwnerViewId = -1;

            // Only sync is updated here; the owner's Release call updates isKinematic.
            UpdateSync();

            OnRelease(lastOwnerHand);
        }

        [PunRPC]
        protected void RPC_ForceRelease()
        {
            Release();
        }

        [PunRPC]
        protected void RPC_SetInteractable(bool interactable)
        {
            _isInteractable = interactable;
        }

        [PunRPC]
        protected void RPC_SetCanSteal(bool canSteal)
        {
            _canSteal = canSteal;
        }

        [PunRPC]
        protected void RPC_SetUsePhysics(bool usePhysics)
        {
            _usePhysics = usePhysics;
            // Applies the new setting at once, because it feeds both the kinematic state and the
            // sync state.
            UpdatePhysicsAndSync();
        }

        [PunRPC]
        protected void RPC_SetParentOnGrab(bool parentOnGrab)
        {
            _parentOnGrab = parentOnGrab;
        }
    }
}
