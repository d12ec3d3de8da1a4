using DG.Tweening;
using ELNERA.BaseNetworking;
using ELNERA.BaseUnity;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
	/// <summary>
	/// Behavior that controls the models of the hand prefabs.
	/// </summary>
	public class VRHandModel : MonoBehaviour
	{
		public NetworkedAnimator Animator {
			get {
				if (_animator == null) {
					_animator = GetComponent<NetworkedAnimator>();
				}

				return _animator;
			}
		}

		private NetworkedAnimator _animator;
		
		public int State {
			// Reads and writes go through the networked animator, so remote copies of the hand
			// follow the owner's state.
			get { return Animator.GetInt(_handState); }
			private set { Animator.SetInt(_handState, value); }
		}

		public HandState StateEnum {
			get { return HandStateUtils.GetStateFromInt(State); }
		}

		[FormerlySerializedAs("SnapTime")]
		[SerializeField]
		private float _snapTime = 0.25f;

		[SerializeField]
		private float _fadeTime = 0.5f;

		public Transform[] Fingers {
			get { return _fingers; }
		}

		public Transform Palm {
			get { return _palm; }
		}

		[FormerlySerializedAs("ControllerRenderer")]
		[SerializeField]
		private Renderer _controllerRenderer;

		[FormerlySerializedAs("ControllerIconIndex")]
		[SerializeField]
		private int _controllerIconIndex;

		[FormerlySerializedAs("ControllerIconProperty")]
		[SerializeField]
		private string _controllerIconProperty = "_MainTex";

		[FormerlySerializedAs("Fingers")]
		[SerializeField]
		private Transform[] _fingers;

		[FormerlySerializedAs("Palm")]
		[SerializeField]
		private Transform _palm;

		[SerializeField]
		private HandGripState[] _gripStates;

		private readonly int _handState = UnityEngine.Animator.StringToHash("HandState");
		private readonly int _opening = UnityEngine.Animator.StringToHash("Opening");
		private readonly int _trigger = UnityEngine.Animator.StringToHash("Trigger");
		private readonly int _grip = UnityEngine.Animator.StringToHash("Grip");

		private Tweener _snapPosTweener;
		private Tweener _snapRotTweener;
		private Tweener _fadeTweener;

		private Transform _originalParent;

		private VRController _controller;
		private bool _initialized;

		private VRHandClipSource _clipSource;

		private Material _material;

		#region Behavior Events

		private void Awake()
		{
			_controller = GetComponentInParent<VRController>();
			_originalParent = transform.parent;
			// Reading .material makes a per-renderer instance, so fading this hand does not affect
			// other hands that share the material.
			_material = GetComponentInChildren<SkinnedMeshRenderer>().material;
			_initialized = true;
		}

		/// <summary>
		/// Set the internal values to the local hand values of trigger and grip. If not the local, they will be interpolated over the network
		/// </summary>
		protected void Update()
		{
			if (_controller.IsOwner) {
				// Trigger and grip pressure drive the hand only when it is Idle; while holding a
				// prop, the grip clip controls the fingers.
				if (StateEnum == HandState.Idle) {
					SetPressure(SingleAxisId.Trigger, _trigger);
					SetPressure(SingleAxisId.Grip, _grip);
				}
			}

			// The controller model is shown only in the ControllerGrip state. This runs on every
			// client, so it follows the synced state.
			_controllerRenderer.enabled = StateEnum == HandState.ControllerGrip;
		}

		#endregion

		public bool IsPointing()
		{
			// The trigger must be at least 0.95 to count as pointing, so a partly pulled trigger
			// does not count.
			return StateEnum == HandState.Idle && (float)_controller.GetSingleAxis(SingleAxisId.Trigger) >= 0.95f;
		}

		public void SetGripOpening(float gripOpening)
		{
			SetOpening(gripOpening);
		}

		public HandGripState GetGripState(int state)
		{
			foreach (var s in _gripStates) {
				if (s.AnimationState == state)
					return s;
			}

			// Returns null when no entry in _gripStates matches the state.
			return null;
		}

		public void SetControllerIcon(Texture2D icon)
		{
			_controllerRenderer.materials[_controllerIconIndex].SetTexture(_controllerIconProperty, icon);
		}

		public void SetClipSource(VRHandClipSource source)
		{
			// ClearListeners removes every listener on the old source, including ones added by
			// other code.
			_clipSource?.ClearListeners();
			_clipSource = source;
			_clipSource?.OnChangeState.AddListener(UpdateAnimation);
			UpdateAnimation();
		}

		/// <summary>
		/// Changes the parent of the hand model. Tweens hand towards new location.
		/// </summary>
		/// <param name="parent">The desired target to tween the hand.</param>
		public void SetParent(Transform parent)
		{
			// Skipped before Awake has run, because _originalParent would not yet have been
			// recorded.
			if (parent == transform.parent || !_initialized) {
				return;
			}

			// The running snap tweens are completed before the parent changes, so an old local
			// target does not move the hand after the new parent is set.
			KillSnapTweeners();
			
			transform.parent = parent;
		}

		public void SetVisible(bool visible)
		{
			if (visible) {
				// The material becomes opaque only after the fade-in ends; on fade-out it is made
				// transparent first so the alpha change is visible.
				Fade(_material, 1f, () => _material.MakeOpaque());
			}
			else {
				_material.MakeTransparent(true);
				Fade(_material, 0f);
			}
		}

		private void Fade(Material material, float endValue, TweenCallback onComplete = null)
		{
			// The previous fade is stopped without running its completion, so the latest call
			// decides the result.
			if (_fadeTweener != null && _fadeTweener.IsActive()) {
				_fadeTweener.Kill();
			}

			_fadeTweener = material.DOFade(endValue, _fadeTime).OnComplete(onComplete);
		}

		/// <summary>
		/// Snaps the model to a parent transform. Triggered between a local hand by a PlayerGrab -> InteractableObject
		/// </summary>
		/// <param name="parent">The new desired parent for the model</param>
		/// <param name="tween">If animating it over time or instantaneous</param>
		public void Snap(Transform parent, bool tween = true)
		{
			SetParent(parent);
			ResetHandPositionAndRotation(tween);
		}

		/// <summary>
		/// Resets the parent of the model. Tweens it towards the holder position (<see cref="PlayerGrab"/>
		/// </summary>
		/// <param name="tween">If animation</param>
		public void ResetParent(bool tween = true)
		{
			SetParent(_originalParent);
			ResetHandPositionAndRotation(tween);
		}

		private void UpdateAnimation()
		{
			// With no clip source, the hand goes back to state 0, which is Idle.
			State = _clipSource?.State ?? 0;
		}

		/// <summary>
		/// Sets the opening of the grip by a localized amount
		/// </summary>
		/// <param name="opening">The float amount of how open the hand is.</param>
		private void SetOpening(float opening)
		{
			Animator.SetFloat(_opening, opening);
		}

		/// <summary>
		/// Sets either the trigger or grip based on a axis
		/// </summary>
		/// <param name="axis">The SingleAxisId (trigger or grip) to get from the source</param>
		/// <param name="parameter">The animation state which to refresh</param>
		private void SetPressure(SingleAxisId axis, int parameter)
		{
			var value = _controller.GetSingleAxis(axis).Value;

			// Added a deadzone to prevent unconsiousness triggering of axis states like a thumbstick drift
			if (value < 0.03f) {
				value = 0;
			}

			Animator.SetFloat(parameter, value);
		}

		/// <summary>
		/// Resets the hand position back to default. Tweens version after updating position over a time of Snap.
		/// </summary>
		/// <param name="tween">If animating, or instantaneous</param>
		private void ResetHandPositionAndRotation(bool tween = true)
		{
			if (tween) {
				_snapPosTweener = transform.DOLocalMove(Vector3.zero, _snapTime);
				// The rotation tweens toward the Euler angles (0,0,0), which is the same as
				// Quaternion.identity in the instant branch.
				_snapRotTweener = DOTween.To(() => transform.localRotation,
					(rot) => transform.localRotation = rot, Vector3.zero, _snapTime);
			}
			else {
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
			}
		}

		private void KillSnapTweeners()
		{
			if (_snapPosTweener != null && !_snapPosTweener.IsComplete()) {
				_snapPosTweener.Kill(true);
			}

			if (_snapRotTweener != null && !_snapRotTweener.IsComplete()) {
				_snapRotTweener.Kill(true);
			}
		}
	}
}
