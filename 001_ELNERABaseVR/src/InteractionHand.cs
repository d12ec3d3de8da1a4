/*
 * InteractionHand adapts BaseHand to a tracked VR controller: Init must supply the controller and
 * clip source before anything reads Controller or Hand or sets a state. On the owning client,
 * NetworkStart wires the hand collider's trigger events into touch handling, and Update hides the
 * priority collider while the hand grabs, points or leaves idle; remote copies turn that collider
 * off for good. Grab and release callbacks drive the hand animation state through the clip source,
 * and a CustomInteractableGrabber on the object can pick a custom pose, hide the hand or override
 * the grab transform. Velocity, angular velocity and haptics come straight from the controller.
 */
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
	public class InteractionHand : BaseHand
	{
		[SerializeField]
		private HandSide _handSide = HandSide.Right;
		[SerializeField]
		private HapticsProfile _hoverHaptics = HapticsProfile.Strong;
		[SerializeField]
		private HandCollider _handCollider;
		[SerializeField]
		private BroadcastCollider _proximityCollider;
		[SerializeField]
		private BroadcastCollider _priorityCollider;

		private bool _isActive = false;

		/// <summary>
		/// Setting this to false on the owner forces the held object out at once, so an inactive
		/// hand never keeps holding anything.
		/// </summary>
		internal bool IsActive
		{
			get { return _isActive; }
			set
			{
				_isActive = value;
				// drop the object immediately if self is dropped
				if ( !_isActive && IsOwner )
				{
					ForceReleaseObject();
				}
			}
		}
		public VRController Controller { get; private set; }
		private VRHandClipSource HandClipSource { get; set; }
		/// <summary>
		/// Dereferences Controller, so every member using Hand fails until Init has run.
		/// </summary>
		private VRHandModel Hand
		{
			get { return Controller.HandModel; }
		}
		public override Transform Locator
		{
			get { return transform; }
		}
		protected override BroadcastCollider HandSwitchCollider
		{
			get { return _proximityCollider; }
		}
		protected override BroadcastCollider PriorityCollider
		{
			get { return _priorityCollider; }
		}
		public HandSide HandSide
		{
			get { return _handSide; }
		}

		protected override void NetworkStart()
		{
			base.NetworkStart();

			if ( IsOwner )
			{
				if ( _handCollider != null )
				{
					// Bones come from the controller's hand model, so Controller must already be
					// set when NetworkStart runs on the owner.
					_handCollider.SetupBones( Hand.Palm, Hand.Fingers );
					// OnTriggerObject is subscribed to both enter and stay, so it runs on the
					// first contact frame and on every later frame; OnTriggerEnterObject adds
					// enter-only handling.
					_handCollider.TriggerEnter += OnTriggerObject;
					_handCollider.TriggerEnter += OnTriggerEnterObject;
					_handCollider.TriggerStay += OnTriggerObject;
					_handCollider.TriggerExit += TriggerExit;
				}
			}
			else
			{
				// diable priority colliders on remote players
				_priorityCollider.gameObject.SetActive( false );
			}
		}

		protected override void Update()
		{
			if ( IsOwner )
			{
				// disable priority colliders when grabbing or pointing
				bool isHandBusy = IsGrabbingObject || Hand.IsPointing() || Hand.StateEnum != HandState.Idle;
				// Evaluated every frame, so the collider comes back as soon as the hand is idle
				// again, not pointing and not grabbing.
				_priorityCollider.gameObject.SetActive( !isHandBusy );
			}

			base.Update();
		}

		public void Init(VRController controller, VRHandClipSource handClipSource)
		{
			this.Controller = controller;
			this.HandClipSource = handClipSource;
		}

		public override void TriggerHaptics(HapticsProfile profile)
		{
			Controller.TriggerHaptics( profile );
		}

		protected override bool VerifyCollision(Collider other)
		{
			// A grip animation or pointing blocks new touches, so only an idle hand can pick up
			// another object.
			return base.VerifyCollision( other ) && Hand.StateEnum == HandState.Idle && !Hand.IsPointing();
		}

		protected override void SetTouchingObject(InteractableObject obj)
		{
			base.SetTouchingObject( obj );
			Controller.TriggerHaptics( _hoverHaptics );
		}

		public override Vector3 GetVelocity()
		{
			return Controller.GetPose().Velocity;
		}

		public override Vector3 GetAngularVelocity()
		{
			return Controller.GetPose().AngularVelocity;
		}

		public void GetAttachTransformation(int animationId, float gripOpening, out Vector3 worldPosition, out Quaternion worldRotation)
		{
			var gripState = Controller.HandModel.GetGripState( animationId );
			gripState.GetAttachTransformation( gripOpening, out worldPosition, out worldRotation );
		}

		public override void OnObjectReleased(InteractableObject obj)
		{
			if ( CheckIsCurrentTouch( obj ) )
			{
				// The state is reset only when the released object is the one this hand is
				// touching.
				SetState( HandState.Idle );

				// check if using custom animation
				// reset hand visibility if hidden
				if ( obj.TryGetComponent<CustomInteractableGrabber>( out var grabber ) )
				{
					// Undoes the hiding done in OnObjectGrabbed; hiding happens only without a
					// custom animation, but this restore runs whenever HideHand is set.
					if ( grabber.HideHand )
					{
						Hand.SetVisible( true );
					}
        }
			}

			base.OnObjectReleased( obj );
		}

		public override void OnObjectGrabbed(InteractableObject obj)
		{
			base.OnObjectGrabbed( obj );

			// check if using custom animation
			if ( obj.TryGetComponent<CustomInteractableGrabber>( out var grabber ) )
			{
				if ( grabber.UseCustomAnimation )
				{
					int grabState = grabber.CustomHandAnimationState;
					SetState( grabState );

					var gripState = Controller.HandModel.GetGripState( grabState );
					// The grabber's opening is normalized against the chosen grip state before it
					// is applied to the hand model.
					Hand.SetGripOpening( gripState.GetNormalizedOpening( grabber.GripOpening ) );
				}
				else
				{
					// set to regular grip state
					SetState( HandState.GenericGrip );

					if ( grabber.HideHand )
					{
						Hand.SetVisible( false );
					}
				}
			}
			else
			{
				SetState( HandState.GenericGrip );
			}
		}

		public bool IsModelTooFar( float maxDistance )
		{
			// The check is strict: a distance exactly equal to maxDistance counts as close enough.
			return DistanceToModel() > maxDistance;
		}

		public float DistanceToModel()
		{
			return Vector3.Distance( transform.position, Hand.transform.position );
		}

		public int GetState() { return Hand.State; }

		/// <summary>
		/// The int overload takes custom animation ids; the enum overload below takes built-in
		/// states.
		/// </summary>
		private void SetState(int state)
		{
			HandClipSource.State = state;
		}

		private void SetState(HandState state)
		{
			HandClipSource.StateEnum = state;
		}

		public void SetModelParent(Transform parent)
		{
			Hand.SetParent( parent );
		}

		public override void SnapModelTo(Transform parent, bool tween = true)
		{
			Hand.Snap( parent, tween );
		}

		public override void ResetModelParent(bool tween = true)
		{
			Hand.ResetParent( tween );
		}

		protected override SingleAxisState GetGrip()
		{
			return Controller.GetSingleAxis( SingleAxisId.Grip );
		}

		protected override void CalculateGrabTransformation(out Vector3 worldPosition, out Quaternion worldRotation)
		{
			// This method just sets the target transform of the object relative from the hand.
			// This ensures that the object will appear "between" the fingers when holding it. 
			var obj = TouchingObject;

			var objTransform = obj.transform;
			worldPosition = objTransform.position;
			worldRotation = objTransform.rotation;

			// If the object has a custom grabber transform, check if it's found on the
			// Component of the InteractionObject. If found, it will override the transformation.
			if ( obj.TryGetComponent<CustomInteractableGrabber>( out var grabber ) )
			{
				// Without a grabber the object keeps its current world pose, so it is held exactly
				// where it was touched.
				grabber.CalculateGrabTransformation(
					objTransform,
					this,
					out worldPosition, out worldRotation
				);
			}
		}
	}
}
