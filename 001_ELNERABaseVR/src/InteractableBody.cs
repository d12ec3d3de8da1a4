using ELNERA.BaseNetworking;
using Photon.Pun;
using System.Collections;
using UnityEngine;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// A networked rigidbody behaviour, replicating many properties of the Rigidbody,
	/// except automatically disabling it when not using physics. 
	/// </summary>
	public class InteractableBody : NetworkedBehaviour
	{
		/// <summary>
		/// Determines if the object will take advantage of the rigidbody.
		/// </summary>
		public bool UsePhysics = true;

		/// <summary>
		/// Null while physics is disabled. It is destroyed and re-added, so no reference to it may
		/// be kept.
		/// </summary>
		private Rigidbody _body;

		/// <summary>
		/// These cached values outlive the Rigidbody and are copied onto each new one. Setters
		/// store them even while the body is absent.
		/// </summary>
		private float _mass;
		private float _drag = 0f;
		private bool _isKinematic = false;

		// Determines whether if the rigidbody is present.
		// Note that the body is co-routined to destroy at the end of the frame.
		public bool IsEnabled { get; private set; }

		public event System.Action<bool> OnChangeState;

		/// <summary>
		/// Linear drag of the object
		/// </summary>
		public float drag
		{
			get
			{
				return _drag;
			}
			set
			{
				_drag = value;
				if ( UsePhysics && _body != null )
				{
					_body.drag = value;
				}
			}
		}

		/// <summary>
		/// Makes the object supress all physics-based calculations
		/// </summary>
		public bool isKinematic
		{
			get
			{
				return _isKinematic;
			}
			set
			{
				_isKinematic = value;
				if ( UsePhysics && _body != null )
				{
					_body.isKinematic = value;
				}
			}
		}

		/// <summary>
		/// Material mass of the object
		/// </summary>
		public float mass
		{
			get
			{
				return _mass;
			}
			set
			{
				_mass = value;
				if ( UsePhysics && _body != null )
				{
					_body.mass = value;
				}
			}
		}

		/// <summary>
		/// Local velocity of the object
		/// </summary>
		public Vector3 velocity
		{
			get
			{
				// Reads zero while disabled, even if UsePhysics is false but a body exists.
				return _body != null ? _body.velocity : Vector3.zero;
			}
			set
			{
				if ( UsePhysics && _body != null )
					_body.velocity = value;
			}
		}

		/// <summary>
		/// Local angular velocity of the object
		/// </summary>
		public Vector3 angularVelocity
		{
			get
			{
				return _body != null ? _body.angularVelocity : Vector3.zero;
			}
			set
			{
				if ( UsePhysics && _body != null )
					_body.angularVelocity = value;
			}
		}

		// Called on Awake()
		private void Awake()
		{
			_body = GetComponent<Rigidbody>();
			// Starts as enabled even with no Rigidbody, so the first Enable call does nothing
			// until Disable has run.
			IsEnabled = true;

			if ( _body == null )
			{
				return;
			}

			_mass = _body.mass;
			_isKinematic = _body.isKinematic;
			_drag = _body.drag;

			if ( !UsePhysics )
			{
				// Only the live body becomes kinematic. The cached _isKinematic keeps the authored
				// value.
				_body.isKinematic = true;
			}
		}

		/// <summary>
		/// Instantiates a rigidbody on the object. Ran over network.
		/// </summary>
		public void Enable()
		{
			// AllBuffered so late joiners replay the sequence. Every call adds to the buffer.
			if ( UsePhysics )
				RPC( "RPC_Enable", RpcTarget.AllBuffered, true );
		}

		/// <summary>
		/// Destroys the rigidbody on the object. Ran over network.
		/// </summary>
		public void Disable()
		{
			if ( UsePhysics )
				RPC( "RPC_Enable", RpcTarget.AllBuffered, false );
		}

		[PunRPC]
		private void RPC_Enable(bool enable)
		{
			// Repeated calls with the same value are ignored. IsEnabled flips right away, even
			// though the new body is added later.
			if ( enable && !IsEnabled )
			{
				StartCoroutine( EnableRoutine() );
			}
			else if ( !enable && IsEnabled )
			{
				// Destroy is deferred to the end of the frame, so _body still reads non-null until
				// then.
				Destroy( _body );
				OnChangeState?.Invoke( false );
			}

			IsEnabled = enable;
		}

		// Invoked by RPC when layer physics has to be enabled on all clients.
		private IEnumerator EnableRoutine()
		{
			// Wait because if we destroyed the Rigidbody, the destroy won't happen until
			// after the frame.  So we have to delay adding more rigidbodies.
			while ( _body != null )
			{
				// A Rigidbody cannot be added while the destroyed one is still attached, so this
				// waits until Unity nulls the reference.
				yield return null;
			}

			_body = gameObject.AddComponent<Rigidbody>();
			_body.mass = _mass;
			_body.drag = _drag;
			_body.isKinematic = _isKinematic;

			OnChangeState?.Invoke( true );
		}

		protected override void Reset()
		{
			base.Reset();

			// Editor reset adds a Rigidbody so the component has one to cache in Awake.
			if ( GetComponent<Rigidbody>() == null )
			{
				gameObject.AddComponent<Rigidbody>();
			}
		}
	}
}
