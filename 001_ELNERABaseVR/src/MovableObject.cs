/*
 * Lets a client claim an object over Photon before moving it. TryGrab returns an AsyncGrab that
 * succeeds at once for the owner and fails at once if the object is already grabbed. Otherwise it
 * requests ownership and polls for about a second. A granted grab locks ownership transfer and
 * broadcasts a buffered grabbed flag, and Release undoes both.
 */
using System.Collections;
using ELNERA.BaseNetworking;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class MovableObject : NetworkedBehaviour
    {
        public bool IsGrabbed { get; private set; }
        
        public AsyncGrab TryGrab()
        {
            var result = new AsyncGrab();
            if (IsOwner)
            {
                result.Result = true;
                result.IsDone = true;
                SendIsGrabbed(true);
            }
            else if (!IsGrabbed)
            {
                var owner = GetOwner();
                StartCoroutine(TryGrabRoutine(result, owner));
            }
            else
            {
                result.IsDone = true;
                result.Result = false;
            }

            return result;
        }

        public void Release()
        {
            SendIsGrabbed(false);
        }

        private IEnumerator TryGrabRoutine(AsyncGrab grab, Player initialOwner)
        {
            // Each frame checks whether the owner changed, one second has passed, or the object
            // became grabbed. The result is simply whether this client owns the object when
            // polling stops.
            RequestOwnership();

            var initialTime = Time.time;
            bool hasChangedOwner;
            bool hasTimedOut;
            
            do
            {
                yield return null;
                var owner = GetOwner();
                hasTimedOut = Time.time - initialTime > 1f;
                hasChangedOwner = owner.UserId != initialOwner.UserId;
            } while (!(hasTimedOut||hasChangedOwner) && !IsGrabbed);
            
            grab.Result = IsOwner;
            if (IsOwner)
            {
                SendIsGrabbed(true);
            }

            grab.IsDone = true;
        }
        
        /// <summary>
        /// A view with no owner counts as owned by the master client.
        /// </summary>
        private Player GetOwner() => NetView.Owner ?? PhotonNetwork.MasterClient;
        
        private void SendIsGrabbed(bool isGrabbed)
        {
            // Fixed blocks ownership requests while the object is grabbed, and Takeover lets the
            // next grabber take it. The RPC repeats this on every client and is buffered, so late
            // joiners get the latest state.
            NetView.OwnershipTransfer = isGrabbed ? OwnershipOption.Fixed : OwnershipOption.Takeover;
            RPC(nameof(RPC_SetGrabbed), RpcTarget.AllBuffered, isGrabbed);
        }

        [PunRPC]
        private void RPC_SetGrabbed(bool isGrabbed)
        {
            NetView.OwnershipTransfer = isGrabbed ? OwnershipOption.Fixed : OwnershipOption.Takeover;
            IsGrabbed = isGrabbed;
        }
    }

    public class AsyncGrab
    {
        public bool IsDone;
        public bool Result;

        /// <summary>
        /// Yields once per frame until IsDone, for use with yield return in a coroutine.
        /// </summary>
        public IEnumerator WaitUntilDone()
        {
            while (!IsDone) yield return null;
        }
    }
}
