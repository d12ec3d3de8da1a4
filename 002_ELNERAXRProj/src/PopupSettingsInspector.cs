/*
 * Inspector for popup display settings that also lets a transform gizmo move, rotate and scale the
 * popup. The gizmo drives a private proxy transform rather than the popup itself. Each LateUpdate
 * either copies a gizmo change from the proxy onto the popup and into the settings, or resyncs the
 * proxy from the popup. While the popup is valid, the settings are pushed to it every frame. The
 * gizmo is released when the popup becomes invalid or the inspector is disposed. Setup must run
 * before any access to Popup or Target.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenject;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using Battlehub.RTCommon;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(PopupSettings))]
	public class PopupSettingsInspector : AutoInspector<PopupSettings>
	{
		[Inject] private TransformGizmoHandler _gizmo = null;

		/// <summary>
		/// True between UseGizmo and ReleaseGizmo; it decides whether Edit or StopEdit is offered.
		/// </summary>
		private bool _isUsingGizmo = false;
		/// <summary>
		/// Proxy edited by the gizmo; its hasChanged flag signals that the user dragged it.
		/// </summary>
		private Transform _gizmoTransform;

		/// <summary>
		/// Both delegates run on every access, so Popup and Target follow whatever objects the
		/// caller currently returns.
		/// </summary>
		private Func<XRPopup> GetPopup { get; set; }
		private Func<Transform> GetTarget { get; set; }

		private Transform Target => GetTarget();

		private XRPopup Popup => GetPopup();
		private bool PopupIsValid => !Popup.IsRefNull() && Popup.IsVisible;

		protected override void Awake()
		{
			// Cleared right away so the first LateUpdate does not mistake the new transform for a
			// gizmo edit.
			_gizmoTransform = new GameObject("GizmoTransform").transform;
			_gizmoTransform.hasChanged = false;
		}

		public void Setup(Func<Transform> getTarget, Func<XRPopup> getPopup)
		{
			GetPopup = getPopup;
			GetTarget = getTarget;
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			// Gizmo sync and the live popup update work only with a single target.
			if (HasMultipleTargets)
			{
				return;
			}

			bool popupIsValid = PopupIsValid;
			if (_isUsingGizmo && !PopupIsValid)
			{
				ReleaseGizmo();
			}

			if (popupIsValid)
			{
				Transform popupTransform = Popup.transform;

				_ = _gizmo.CurrentHandle;
				// A set flag means the gizmo moved the proxy, so the proxy's pose is
				// authoritative; otherwise the proxy is resynced so the next drag starts from the
				// popup's current pose.
				if (_gizmoTransform.hasChanged)
				{
					Copy(_gizmoTransform, popupTransform);
					FirstTarget.Position = popupTransform.position;
					// Relative settings store the offset from the target. A popup at (5,2,0) over
					// a target at (4,0,0) saves (1,2,0).
					if (FirstTarget.PositionIsRelative) FirstTarget.Position -= Target.position;

					FirstTarget.Rotation = popupTransform.rotation;

					// Scale is stored as one number, so only the x component of the gizmo scale is
					// kept.
					FirstTarget.Scale = popupTransform.localScale.x;

					// Both flags are cleared so this frame's copy is not seen as a new edit next
					// frame.
					popupTransform.hasChanged = false;
					_gizmoTransform.hasChanged = false;
				}
				else
				{
					Copy(popupTransform, _gizmoTransform);
					_gizmoTransform.hasChanged = false;
				}

				UpdateSettings();
			}
		}

		private void Copy(Transform from, Transform to)
		{
			to.position = from.position;
			to.rotation = from.rotation;
			to.localScale = from.localScale;
		}

		protected override void Internal_Build()
		{
			this.AddProperty<GenericProperty<bool>>(nameof(PopupSettings.ScreenSpace));
			this.AddProperty<NumberProperty>(nameof(PopupSettings.ScreenWidth), false, IsScreenSpace);
			this.AddProperty<EnumProperty>(nameof(PopupSettings.ScreenAnchor), false, IsScreenSpace);

			// A custom getter and setter let the toggle convert the stored position instead of
			// just flipping a flag.
			this.AddProperty<GenericProperty<bool>>("PopupUseRelativePosition", GetIsRelative, SetIsRelative, false, NotScreenSpace);

			this.AddProperty<Vector3Property>(nameof(PopupSettings.Position), nameof(PopupSettings.Position), true, NotScreenSpace);

			// Edit needs a single target and a visible popup; its second predicate also hides it
			// while editing or in screen space.
			var editButton = new ButtonProperty("Edit", UseGizmo, a => !HasMultipleTargets && PopupIsValid);
			var stopButton = new ButtonProperty("StopEdit", ReleaseGizmo);
			AddProperty(editButton, a => !_isUsingGizmo && NotScreenSpace(a));
			AddProperty(stopButton, _ => _isUsingGizmo);
			this.AddProperty<GenericProperty<bool>>("Billboard", nameof(PopupSettings.IsBillboard), false, NotScreenSpace);
			this.AddProperty<Vector3Property>(nameof(PopupSettings.Rotation), nameof(PopupSettings.EulerAngles), true, instance => !Cast(instance).IsBillboard && NotScreenSpace(instance));
			this.AddProperty<GenericProperty<bool>>(nameof(PopupSettings.Overlay), false, NotScreenSpace);
			this.AddProperty<NumberProperty>(nameof(PopupSettings.Scale), true, NotScreenSpace);


			this.AddProperty<GenericProperty<bool>>("PopupBackgroundEnabled", nameof(PopupSettings.BackgroundEnabled));
			this.AddProperty<ColorProperty>(nameof(PopupSettings.BackgroundColor), false, ShowBackground);
			this.AddProperty<NumberProperty>(nameof(PopupSettings.Margin), false, ShowBackground);
			this.AddProperty<GenericProperty<bool>>(nameof(PopupSettings.UseRoundEdge), false);
			this.AddProperty<GenericProperty<bool>>("PopupLineEnabled", nameof(PopupSettings.LineEnabled), false, NotScreenSpace);
			this.AddProperty<EnumProperty>(nameof(PopupSettings.ConnectionPoint), false, instance => Cast(instance).LineEnabled && NotScreenSpace(instance));
		}

		private bool ShowBackground(object instance)
		{
			return Cast(instance).BackgroundEnabled;
		}

		#region Relative Position
		private object GetIsRelative(object instance)
		{
			return Cast(instance).PositionIsRelative;
		}

		/// <summary>
		/// Switching mode keeps the popup in place. Going relative turns (5,2,0) with the target at
		/// (4,0,0) into (1,2,0), and going back adds the target position again.
		/// </summary>
		private void SetIsRelative(object instance, object value)
		{
			bool isRelative = (bool)value;
			PopupSettings cast = Cast(instance);
			cast.PositionIsRelative = isRelative;

			if (isRelative)
			{
				cast.Position -= Target.position;
			}
			else
			{
				cast.Position += Target.position;
			}
		}
		#endregion

		public override void Dispose()
		{
			base.Dispose();
			// Removing the temporary target leaves the gizmo detached from the proxy.
			if (_isUsingGizmo)
			{
				ReleaseGizmo();
			}
		}

		private void UseGizmo()
		{
			// The proxy starts at the popup's pose so attaching the gizmo causes no jump, and
			// local pivot orientation aligns the gizmo axes with the popup's rotation.
			Copy(Popup.transform, _gizmoTransform);
			_gizmo.SetTempTarget(_gizmoTransform);
			_gizmo.PivotOrientation = RuntimePivotRotation.Local;
			_isUsingGizmo = true;
		}

		private void ReleaseGizmo()
		{
			_gizmo.RemoveTempTarget();
			_isUsingGizmo = false;
		}

		private void UpdateSettings()
		{
			Popup.UpdateTarget(Target);
			Popup.UpdateSettings(FirstTarget);
		}

		private bool NotScreenSpace(object instance) => !IsScreenSpace(instance);
		private bool IsScreenSpace(object instance) => Cast(instance).ScreenSpace;
	}
}
