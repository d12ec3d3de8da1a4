/*
 * Runs a laser pointer for a hand tool, with the owner doing all aiming and grabbing. Holding
 * Action shows the laser on every client through an RPC. Each physics step the owner then
 * raycasts, sends begin and end hit calls to ILaserObject targets and remembers any MovableObject
 * it hit. Pressing Grip while aiming at such an object grabs it in a coroutine, and a PhysicsMover
 * then carries it. The object's distance follows the controller's forward speed and its yaw
 * follows trackpad swipes or the thumbstick. Releasing Grip or Action, or deactivating the tool,
 * releases the object and ends the hit.
 */
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using Photon.Pun;
using UnityEngine;

namespace ELNERA.BaseVR
{
    using BaseUnity;

    public class LaserTool : Tool
    {
        public Laser Laser;
        
        public float LaserLength = 10f;
        public float MinBodyDistance = .5f;
        public float VelocityMultiplier = 10f;
        public float MinControllerVelocity = .39f;
        public float MaxControllerVelocity = 1.35f;
        public float RotateObjectSpeed = 1f;

        public Texture2D ControllerIcon => _controllerIcon;
        public GameObject ControllerAdapter => _controllerAdpater;
        
        [SerializeField]
        private Texture2D _controllerIcon;
        [SerializeField]
        private GameObject _controllerAdpater;

        public PhysicsMover Mover;
        
        public AnimationCurve DistanceCurve;
        public LayerMask RaycastMask; 

        private ILaserObject _hitObject;
        private MovableObject _moveObject;
        /// <summary>
        /// World point of the latest hit, used as the grab anchor when Grip is pressed.
        /// </summary>
        private Vector3 _hitPoint;
        
        private float _rotationOffset;
        /// <summary>
        /// Distance from the tool along its local z at which a held object is kept, clamped between
        /// MinBodyDistance and LaserLength.
        /// </summary>
        private float _bodyDistance;
        /// <summary>
        /// Hit point in the tool's local space, recorded at grab time; its x and y stay fixed while
        /// z is replaced by _bodyDistance.
        /// </summary>
        private Vector3 _relativePos;

        private bool HasMovableObject => _moveObject != null;

        protected override void NetworkStart()
        {
            base.NetworkStart();
            Laser.SetLength(LaserLength);
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            // Non-owners only display the laser; raycasts and moving objects happen on the owner
            // alone.
            if (!IsOwner || !Laser.IsVisible)
                return;

            if (!Mover.HasTarget)
                LaserRaycast();
            else
                UpdateTransformations();
        }

        protected override void ToolUpdate()
        {
            var action = Controller.GetButton(ButtonId.Action);
            if (action.Down)
            {
                EnableLaser(true);
            }
            else if (action.Up)
            {
                // Hit state is cleared before the laser is hidden, so the target gets OnEndHit
                // even if the laser stops raycasting.
                _hitObject?.OnEndHit();
                _hitObject = null;
                
                if (Mover.HasTarget)
                    ReleaseObject();
                
                EnableLaser(false);
            }
            
            if (action.Pressed)
                LaserUpdate();
        }

        private void LaserUpdate()
        {
            var grip = Controller.GetButton(ButtonId.Grip);
            
            // While holding, Grip release drops the object and any other frame updates distance
            // and yaw.
            if (Mover.HasTarget)
            {
                if (grip.Up)
                    ReleaseObject();
                else
                    UpdateTransformationParams(); 
            }
            else if (grip.Down && HasMovableObject)
            {
                Debug.Log("Trying to grab " + _moveObject?.ToString());
                // The grab is asynchronous, so Mover.HasTarget stays false until TryGrab succeeds
                // in GrabObject.
                StartCoroutine(GrabObject(_moveObject, _hitPoint));
            }
        }

        private void UpdateTransformations()
        {
            Mover.TargetRotation = CalcRotation(Mover.Position);
            
            // Example: relative (0.1, -0.2, 3) with _bodyDistance 5 gives local (0.1, -0.2, 5),
            // turned into a world point by the tool's transform.
            var dest = _relativePos;
            dest.z = _bodyDistance;

            dest = transform.TransformPoint(dest);
            Mover.TargetPosition = dest;
            
            // The laser tip is drawn at where the mover actually is, not at the target, so it
            // shows any lag in the physics.
            Laser.SetWorldDestination(Mover.Position, -transform.forward);
        }
        
        private void UpdateTransformationParams()
        {
            if (Controller.GetButton(ButtonId.TrackpadTouch))
            {
                UpdateTransformationParams(Controller.GetSwype().x);
            }
            
            var thumbstick = Controller.GetButton(ButtonId.Thumbstick);
            // Thumbstick yaw is ignored while the stick is clicked or on the frame it is released.
            if (!thumbstick.Pressed && !thumbstick.Up)
            {
                var vector = (Vector2)Controller.GetVectorAxis(VectorAxisId.Thumbstick);
                UpdateTransformationParams(vector.x * Time.deltaTime * 4f);
            }
        }

        private void UpdateTransformationParams(float offset)
        {
            // Offsets add up over frames, and a positive swipe or stick value turns the object the
            // negative way around y.
            _rotationOffset += -offset * RotateObjectSpeed;

            var velocity = Controller.GetPose().Velocity;
            velocity = transform.InverseTransformVector(velocity);

            var angularForce = velocity.z;

            // Forward speed is mapped to 0..1: at or below MinControllerVelocity gives 0, at or
            // above MaxControllerVelocity gives 1; 0.87 with the defaults gives 0.5.
            var t = Mathf.InverseLerp(MinControllerVelocity, MaxControllerVelocity, Mathf.Abs(angularForce));
            // The sign of the forward velocity picks the direction, so pushing forward moves the
            // object away; with curve(0.5)=0.2 and speed 0.87 the step is 0.2*0.87*10 = 1.74.
            var movement = DistanceCurve.Evaluate(t) * angularForce * VelocityMultiplier;

            _bodyDistance += movement;
            _bodyDistance = Mathf.Clamp(_bodyDistance, MinBodyDistance, LaserLength);

        }

        private Quaternion CalcRotation(Vector3 position)
        {
            var lookDirection = Quaternion.LookRotation(position - transform.position, Vector3.up);
            var off = Quaternion.Euler(Vector3.up * _rotationOffset);

            var euler = (lookDirection * off).eulerAngles;    
            // Pitch and roll are dropped so the held object only turns about the world up axis.
            euler.x = euler.z = 0; 

            return Quaternion.Euler(euler);
        }

        private void LaserRaycast()
        {
            var hasHit = Raycast(out var hit);

            ILaserObject hitObject = null;
            if (hasHit)
            {
                // A hit without a MovableObject sets this to null, so Grip then does nothing.
                _moveObject = hit.GetComponent<MovableObject>();
                _hitPoint = hit.point;
                hit.TryGetComponent(out hitObject);
            }

            if (hitObject != _hitObject)
            {
                // The new target gets OnBeginHit before the old one gets OnEndHit.
                hitObject?.OnBeginHit();
                _hitObject?.OnEndHit();
                _hitObject = hitObject;
            }
        }

        private bool Raycast(out RaycastHit hit)
        {
            var ray = new Ray(transform.position, transform.forward);
            var hasHit = Physics.Raycast(ray, out hit, LaserLength, RaycastMask);
            if (hasHit)
            {
                // The tip sits 0.01 units out from the surface along its normal, and the cursor
                // faces into the surface.
                Laser.SetWorldDestination(hit.point + hit.normal * .01f, -hit.normal);
                return hasHit;
            }
            
            // On a miss the tip goes back to the laser's full set length.
            Laser.SetLocalDestination();
            return hasHit;
        }
        
        private System.Collections.IEnumerator GrabObject(MovableObject movable, Vector3 hitPoint)
        {
            var grabOperation = movable.TryGrab();
            // Nothing changes if the grab is refused, so the laser keeps raycasting.
            yield return grabOperation.WaitUntilDone();

            if (grabOperation.Result)
            {
                // The starting distance is the straight-line distance to the hit point; movement
                // then puts it on local z.
                _bodyDistance  = Vector3.Distance(transform.position, hitPoint);
                _rotationOffset = 0;
                _relativePos = transform.InverseTransformPoint(hitPoint);
                _moveObject = movable;
                
                Mover.Grab(movable.transform, hitPoint, CalcRotation(hitPoint));
            }
        }

        private void ReleaseObject()
        {
            // The mover lets go before the object is released, and the field is cleared so
            // HasMovableObject reads false afterwards.
            Mover.Release();
            _moveObject.Release(); 
            _moveObject = null;
        }

        private void EnableLaser(bool enable)
        {
            RPC(nameof(RPC_EnableLaser), RpcTarget.All, enable);
        }

        [PunRPC]
        private void RPC_EnableLaser(bool enable)
        {
            if (enable)
                Laser.Show();
            else 
                Laser.Hide();
        }

        [PunRPC]
        protected override void RPC_SetActive(bool active)
        {
            // Only the owner holds hand state, grabs and hit targets; icon, laser and adapter
            // change on every client.
            if (IsOwner)
            {
                HandClipSource.StateEnum = active ? HandState.Pointing : HandState.Idle;
                if (!active)
                {
                    if (Mover.HasTarget)
                        ReleaseObject();
                    
                    _hitObject?.OnEndHit();
                    _hitObject = null;
                }
            }
            if (active)
                Hand.SetControllerIcon(_controllerIcon);
            else
                Laser.Hide();

            _controllerAdpater.SetActive(active);
        }
    }
}
