using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Behaviour to add functions to controller's buttons and thumbstick and trackpad.
	/// </summary>
	[RequireComponent( typeof( InteractableObject ) )]
	public class InteractableControllerEvents : MonoBehaviour
	{
		/// <summary>
		/// Invoked when the thumbstick or the trackpad center is clicked
		/// </summary>
		[SerializeField] private UnityEvent _onOkClicked; 
		/// <summary>
		/// Only invoked in four directions (same thing as a 9-stick)
		/// </summary>
		[SerializeField] private UnityEvent<MoveDirection> _onMove;
		/// <summary>
		/// Invoked when primary trigger is clicked
		/// </summary>
		[SerializeField] private UnityEvent _onTriggerClick;

		/// <summary>
		/// Local input only matters while this client owns both the object and the grabbing
		/// controller.
		/// </summary>
		private InteractableObject _obj;
		private VRController _controller;

		private bool IsGrabbed { get { return _obj.IsGrabbed; } }

		private void Awake()
		{
			_obj = GetComponent<InteractableObject>();
			_obj.OnGrabbed += OnGrabbed;
			_obj.OnReleased += OnReleased;
		}

		private void OnReleased(IInteractionHand obj)
		{
			// Only InteractionHand grabbers set a controller. If another hand type grabs,
			// _controller stays null and Update ignores controller input.
			_controller = null;
		}

		private void OnGrabbed(IInteractionHand obj)
		{
			if ( obj is InteractionHand hand )
			{
				_controller = hand.Controller;
			}
		}

		private void Update()
		{
			if ( !_obj.IsOwner )
				return;

			if ( !IsGrabbed ) return;
			if ( _controller == null || !_controller.IsOwner ) return;

			// trigger

			if ( _controller.GetButton( ButtonId.Action ).Down )
			{
				_onTriggerClick.Invoke();
			}

			// thumbstick

			VectorAxisState thumb = _controller.GetVectorAxis( VectorAxisId.Thumbstick );
			ButtonState thumbBtn = _controller.GetButton( ButtonId.Thumbstick );

			// Skipped while the stick is clicked or just released, so a click is not also read as
			// a flick.
			if ( !thumbBtn.Pressed && !thumbBtn.Up )
			{
				// read thumbmove backwards (feels better to use)
				var moveValue = thumb.Value;
				var moveDelta = thumb.Delta;

				// calculate if released
				var releaseValue = moveValue - moveDelta;
				if ( moveDelta.magnitude >= 0.15f && releaseValue.magnitude <= 0.15f )
				{
					// The two negations cancel, so the direction follows moveDelta. A spring-back
					// from the right gives Left.
					moveDelta *= -1f;

					// A zero dead zone never returns None, so every detected flick reports a
					// direction.
					MoveDirection direction = DetermineMoveDirection( -moveDelta, 0f );
					_onMove.Invoke( direction );
				}
			}

			if ( thumbBtn.Down )
			{
				_onOkClicked.Invoke();
			}

			// trackpad
			VectorAxisState trackpad = _controller.GetVectorAxis( VectorAxisId.Trackpad );

			if ( _controller.GetButton( ButtonId.Trackpad ).Down )
			{
				// check if center
				MoveDirection direction = DetermineMoveDirection( trackpad.Value, 0.5f );
				if ( direction == MoveDirection.None )
				{
					_onOkClicked.Invoke();
				}
				else
				{
					_onMove.Invoke( direction );
				}
			}
		}

		private static MoveDirection DetermineMoveDirection(Vector2 move, float deadZone)
		{
			// Check deadzone first
			if ( move.sqrMagnitude < deadZone * deadZone )
			{
				return MoveDirection.None;
			}

			// Compare largest used axis
			if ( Mathf.Abs( move.x ) > Mathf.Abs( move.y ) )
			{
				// Horizontal read (left OR right)
				return move.x > 0f ? MoveDirection.Right : MoveDirection.Left;
			}
			else
			{
				// Vertical read (up OR down)
				return move.y > 0f ? MoveDirection.Up : MoveDirection.Down;
			}
		}
	}
}
