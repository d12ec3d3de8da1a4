/*
 * Requests Photon ownership of every listed view, then waits until each is owned locally before
 * finishing.
 */
using System;
using Cysharp.Threading.Tasks;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [AddComponentMenu("ELNERA/CodeBlock/Networking/RequestOwnershipBlock")]
    public class RequestOwnershipBlock : CodeBlock
    {
        [SerializeField] private PhotonView[] _views;

        public override async UniTask ExecuteAsync()
        {
            foreach (var view in _views)
            {
                view.RequestOwnership();
            }

            // All requests go out before any wait, so they proceed together; the block does not
            // finish while any view stays unowned.
            foreach (var view in _views)
            {
                await UniTask.WaitUntil(() => view.IsMine);
            }
        }
    }
}
