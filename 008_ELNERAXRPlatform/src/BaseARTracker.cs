using System;

using UnityEngine;

using DG.Tweening;

#nullable enable

namespace ELNERA.XRPlatform
{
	/// <summary>
	/// Base implementation for ar tracking types.
	/// </summary>
	public abstract class BaseARTracker : MonoBehaviour, IARTracker
	{
		public IARManager? Manager { get; set; }
		public ARPlayer? Player { get; set; }
		public abstract ARTrackMode TrackMode { get; }

		public event Action<bool>? OnChangeTrackingStatus;

		/// <summary>
		/// Controls whether the tracker can actively update the player view.
		/// </summary>
		public bool IsTracking
		{
			get { return _isTracking; }
			set
			{
				// Setting the same value again is ignored, so the start and stop hooks and the
				// event fire only on a real transition.
				if (_isTracking == value) return;
				_isTracking = value;

				if (_isTracking)
					OnStartTracking();
				else
					OnStopTracking();

				// The component is enabled only while tracking, so Unity update callbacks in
				// subclasses run only during tracking.
				enabled = _isTracking;

				OnChangeTrackingStatus?.Invoke(value);
			}
		}

		private bool _isTracking;

		/// <summary>
		/// Called from within <see cref="IsTracking"/> property setter when status changes from not tracking to tracking.
		/// </summary>
		protected virtual void OnStartTracking()
		{
		}

		/// <summary>
		/// Called from within <see cref="IsTracking"/> property setter when status changes from tracking to not tracking.
		/// </summary>
		protected virtual void OnStopTracking()
		{
		}
	}
}
