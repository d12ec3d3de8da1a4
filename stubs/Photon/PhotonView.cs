// Stand-in for Photon.Pun.PhotonView: a networked object's id, owner and RPCs in the local room.
// RPCs reach the local player only (it is alone in its room), as PUN runs them: by name, on every
// component of the object that has a [PunRPC] method of that name. The owner's observed components
// are serialized each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public partial class PhotonView : MonoBehaviour
    {
        [SerializeField] private int viewIdField;
        private Player _owner;

        public OwnershipOption OwnershipTransfer = OwnershipOption.Fixed;
        public ViewSynchronization Synchronization = ViewSynchronization.UnreliableOnChange;
        public List<Component> ObservedComponents = new List<Component>();
        public object[] InstantiationData { get; set; }

        public int ViewID
        {
            get => viewIdField;
            set => viewIdField = value;
        }

        /// <summary>Null for a scene object: the master client controls it.</summary>
        public Player Owner
        {
            get => _owner;
            set => _owner = value;
        }

        public int OwnerActorNr => _owner?.ActorNumber ?? 0;
        public Player Controller => _owner ?? PhotonNetwork.MasterClient;

        /// <summary>Outside a room every view is this process's, as there is no one else to own it.</summary>
        public bool IsMine => _owner == null ? PhotonNetwork.IsMasterClient || !PhotonNetwork.InRoom : _owner.IsLocal;
        public bool AmOwner => _owner != null && _owner.IsLocal;

        private void Awake()
        {
            if (viewIdField == 0) viewIdField = PhotonNetwork.AllocateSceneViewId();
            PhotonNetwork.RegisterPhotonView(this);
        }

        private void OnDestroy() { PhotonNetwork.LocalCleanPhotonView(this); }

        /// <summary>The room serializes the owner's views each frame; with no other player, the stream reaches nobody.</summary>
        private void LateUpdate()
        {
            if (PhotonNetwork.InRoom && IsMine && ObservedComponents.Count > 0)
                SerializeView(new PhotonStream(true, null), new PhotonMessageInfo(PhotonNetwork.LocalPlayer, PhotonNetwork.Time, this));
        }

        /// <summary>Each observed component writes its values into the stream, in the list's order.</summary>
        public void SerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            foreach (var component in ObservedComponents) (component as IPunObservable)?.OnPhotonSerializeView(stream, info);
        }

        /// <summary>Each observed component reads back what its counterpart on the owner wrote.</summary>
        public void DeserializeView(PhotonStream stream, PhotonMessageInfo info) { SerializeView(stream, info); }

        public static PhotonView Find(int viewID) { return PhotonNetwork.FindView(viewID); }

        public static PhotonView Get(Component component) { return component.GetComponentInParent<PhotonView>(); }

        /// <summary>Takeover and Request both end with this client as owner: no other player can refuse.</summary>
        public void RequestOwnership()
        {
            if (OwnershipTransfer == OwnershipOption.Fixed)
            {
                Debug.LogWarning($"Ownership mode == Fixed. Ignoring request (view {ViewID}).");
                return;
            }
            _owner = PhotonNetwork.LocalPlayer;
        }

        public void TransferOwnership(Player newOwner) { _owner = newOwner; }

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (!CanSend(methodName)) return;
            switch (target)
            {
                case RpcTarget.Others:
                case RpcTarget.OthersBuffered:
                    return; // nobody else is in the local room
                case RpcTarget.MasterClient:
                    if (!PhotonNetwork.IsMasterClient) return;
                    break;
            }
            ExecuteRpc(methodName, parameters);
        }

        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
        {
            if (!CanSend(methodName)) return;
            if (targetPlayer != null && targetPlayer.IsLocal) ExecuteRpc(methodName, parameters);
        }

        private static bool CanSend(string methodName)
        {
            if (!PhotonNetwork.IsConnected)
            {
                Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
                return false;
            }
            if (!PhotonNetwork.InRoom)
            {
                Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
                return false;
            }
            return true;
        }

        private void ExecuteRpc(string methodName, object[] parameters)
        {
            parameters ??= Array.Empty<object>();
            var info = new PhotonMessageInfo(PhotonNetwork.LocalPlayer, PhotonNetwork.Time, this);
            var found = false;
            foreach (var behaviour in GetComponents<MonoBehaviour>())
            {
                var method = FindRpc(behaviour.GetType(), methodName, parameters);
                if (method == null) continue;
                found = true;
                var args = method.GetParameters().Length > parameters.Length ? parameters.Append(info).ToArray() : parameters;
                try
                {
                    var result = method.Invoke(behaviour, args);
                    if (result is System.Collections.IEnumerator routine) behaviour.StartCoroutine(routine);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
            if (!found)
            {
                Debug.LogError($"RPC method '{methodName}({string.Join(", ", parameters.Select(p => p?.GetType().Name ?? "null"))})' not found on object with PhotonView {ViewID}. Implement as non-static. Apply [PunRPC].");
            }
        }

        private static MethodInfo FindRpc(Type type, string name, object[] parameters)
        {
            foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (method.Name != name || method.GetCustomAttribute<PunRPC>() == null) continue;
                var ps = method.GetParameters();
                var count = ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo) ? ps.Length - 1 : ps.Length;
                if (count != parameters.Length) continue;
                var fits = true;
                for (var i = 0; i < count && fits; i++)
                {
                    fits = parameters[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(parameters[i]);
                }
                if (fits) return method;
            }
            return null;
        }
    }
}
