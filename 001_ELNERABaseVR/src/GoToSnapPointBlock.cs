/*
 * Calls Snap on the chosen snap point, first force-releasing the object if the point is an
 * interactable snap point whose object is grabbed. When tweening, the block waits the point's
 * TweenDuration so later blocks start after it.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.BaseVR
{
    [AddComponentMenu("ELNERA/CodeBlock/Interaction/GoToSnapPointBlock")]
    public class GoToSnapPointBlock : CodeBlock
    {
        [SerializeField] private BaseSnapPoint _snapPoint;
        [SerializeField] private bool _tween;

        public BaseSnapPoint SnapPoint
        {
            get => _snapPoint;
            set => _snapPoint = value;
        }

        public override async UniTask ExecuteAsync()
        {
            if (_snapPoint is InteractableSnapPoint snapPoint)
            {
                // Break current grab if snapping an InteractableObject
                InteractableObject obj = snapPoint.InteractableObjRef;
                if (obj.IsGrabbed)
                {
                    obj.ForceRelease();
                }
            }
            _snapPoint.Snap(_tween);

            // Without tweening the block finishes as soon as Snap returns.
            if (_tween)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(_snapPoint.TweenDuration));
            }
        }
    }
}
