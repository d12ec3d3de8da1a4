/*
 * Edits a popup clip, whose media type decides which fields show: camera buttons and field of
 * view, video with volume and duration fix, image, or text. For a camera popup, a hidden child
 * transform is handed to the transform gizmo as a temporary target. Until editing stops, drags
 * write its pose into the camera media of every selected clip. The _editCamera flag ties together
 * the edit and stop buttons, drag handling, and the cleanup in Init and Dispose, while Update
 * keeps a live camera preview image.
 */
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(PopupClip))]
    public class PopupClipInspector : BaseClipInspector<PopupClip>
	{
		[SerializeField] private RawImage _previewImage;
		[Inject] private TransformGizmoHandler _gizmo;
		[Inject] private AnimationsView _animationView;

		private bool _editCamera;
		private Transform _gizmoTarget;

		/// <summary>
		/// Created on first use as a child of the inspector, and recreated if destroyed, since a
		/// destroyed Unity object compares equal to null.
		/// </summary>
		private Transform GizmoTarget
        {
			get
            {
				if (_gizmoTarget == null)
                {
					_gizmoTarget = new GameObject("GizmoTarget").transform;
					_gizmoTarget.parent = transform;
                }

				return _gizmoTarget;
            }
        }

		protected override void Awake()
		{
			base.Awake();
			// The listener is added once in Awake. While the camera is edited, drags apply to all
			// selected clips.
			_gizmo.OnDrag.AddListener(OnDragGizmo);
		}

		private void OnDestroy()
		{
			_gizmo.OnDrag.RemoveListener(OnDragGizmo);
		}

		public override void Init(object component)
		{
			base.Init(component);

			// A new selection starts outside camera editing, and the temp target is removed only
			// if editing was on. The preview image is moved to the last sibling so it draws above
			// the other fields.
			if (_editCamera)
				_gizmo.RemoveTempTarget();
			_editCamera = false;
			_previewImage.transform.SetAsLastSibling();
		}

		public override void Dispose()
		{
			base.Dispose();
			// The gizmo is released so it does not keep the temp target after another selection.
			if (_editCamera)
				StopEditCamera();
		}

		protected override void Internal_Build()
		{
			base.Internal_Build();

			AddProperty<EnumProperty>("MediaType", GetMediaType, SetMediaType, false).PropertyType = typeof(PopupMediaType);
			AddProperty(new ButtonProperty("UseCurrentCamera", UseCurrentCamera), IsCamera);
			AddProperty(new ButtonProperty("GoToCameraView", GoToCameraView), IsCamera);
			// EditCamera and StopEdit are never visible together: _editCamera picks which one a
			// camera popup shows.
			AddProperty(new ButtonProperty("EditCamera", EditCamera), instance => !_editCamera && IsCamera(instance));
			AddProperty(new ButtonProperty("StopEdit", StopEditCamera), instance => _editCamera && IsCamera(instance));
			AddProperty<FloatSliderProperty>(nameof(PopupClip.CameraFieldOfView), GetFieldOfView, SetFieldOfView, false, IsCamera).SetLimits(15, 60);
			AddProperty<ComponentProperty<VideoMediaObject>>(nameof(PopupClip.Video), nameof(PopupClip.Video), false, IsVideo);
			AddProperty<ComponentProperty<ImageMediaObject>>(nameof(PopupClip.Image), nameof(PopupClip.Image), false, IsImage);
			AddProperty<TextProperty>("PopupText", GetText, SetText, false, IsText);
			AddProperty<FloatSliderProperty>(nameof(PopupClip.Volume), false, IsVideo).SetLimits(0, 1);
			// FixDuration is offered for video popups and enabled only once a video is assigned.
			AddProperty(new ButtonProperty("FixDuration", FixDuration, instance => Cast(instance).Video != null), IsVideo);
		}

		private void Update()
		{
			IterateInstances(UpdateImage);
        }

		private object GetMediaType(object instance) => Cast(instance).Type;
		private void SetMediaType(object instance, object value) => Cast(instance).Type = (PopupMediaType)value;

		/// <summary>
		/// Runs for each selected clip, and every call sets the preview's visibility and texture,
		/// so with several clips the last one visited decides. Camera media is loaded before its
		/// target texture is shown.
		/// </summary>
		private void UpdateImage(PopupClip clip)
		{
			var camera = clip.CameraMedia;
			var isCamera = clip.Type == PopupMediaType.Camera;
			_previewImage.gameObject.SetActive(isCamera);

			if (isCamera)
			{
				camera.Load();
				_previewImage.texture = camera.Target;
			}
		}

		/// <summary>
		/// The gizmo starts at the first clip's camera pose, and later drags copy the moved pose to
		/// all selected clips, aligning their cameras.
		/// </summary>
		private void EditCamera()
		{
			var camera = FirstTarget.CameraMedia;
			GizmoTarget.position = camera.CameraPosition;
			GizmoTarget.rotation = camera.CameraRotation;
			_gizmo.SetTempTarget(GizmoTarget);
			_editCamera = true;
		}

		private void OnDragGizmo(Transform target)
        {
			// Drags outside camera editing are ignored; otherwise the dragged transform's world
			// pose goes into every selected clip.
			if (!_editCamera)
				return;
			for (int i = 0; i < Components.Length; i++)
			{
				var camera = Cast(Components[i]).CameraMedia;
				camera.CameraPosition = target.position;
				camera.CameraRotation = target.rotation;
			}
		}

		private void StopEditCamera()
		{
			_gizmo.RemoveTempTarget();
			_editCamera = false;
		}

		private void GoToCameraView()
		{
			var camera = FirstTarget.CameraMedia;
			CameraViewport.Current.GoTo(camera.CameraPosition, camera.CameraRotation, 1);
		}

		private void SetFieldOfView(object instance, object value) => Cast(instance).CameraMedia.FieldOfView = (float)value;
		private object GetFieldOfView(object instance) => Cast(instance).CameraMedia.FieldOfView;

		/// <summary>
		/// Copies the viewport camera's world position and rotation into every selected clip's
		/// camera media.
		/// </summary>
		private void UseCurrentCamera()
		{
			foreach (var component in Components)
			{
				var camera = Cast(component).CameraMedia;
				var target = CameraViewport.Current.Camera.transform;
				camera.CameraPosition = target.position;
				camera.CameraRotation = target.rotation;
			}
		}

		/// <summary>
		/// Each selected clip sets its own length with AutoLength, and the animations view is
		/// redrawn once afterwards.
		/// </summary>
		private void FixDuration()
		{
			foreach (var component in Components)
            {
				Cast(component).AutoLength();
            }

			_animationView.Redraw();
		}

		private bool IsText(object instance) => CheckType(instance, PopupMediaType.Text);
		private bool IsImage(object instance) => CheckType(instance, PopupMediaType.Image);
		private bool IsVideo(object instance) => CheckType(instance, PopupMediaType.Video);
		private bool IsCamera(object instance) => CheckType(instance, PopupMediaType.Camera);

		private bool CheckType(object instance, PopupMediaType type) => Cast(instance).Type == type;

		private object GetText(object instance) => Cast(instance).Text.Text;

		private void SetText(object instance, object value)
		{
			// The new string is stored before ReportUpdate is called on the same text object.
			Cast(instance).Text.Text = (string)value;
			Cast(instance).Text.ReportUpdate();
		}
	}
}
