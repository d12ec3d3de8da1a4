// Stand-in for the AR manager that the program builds on the device's AR session (AR Foundation; an
// AR device is not to be had): it reports no AR session, so an ARPlayer stays a screen player.
using System;
using System.Collections.Generic;
using ELNERA.XRPlatform;

namespace UnityEngine.XR.ARFoundation
{
    /// <summary>
    /// Initializes an ARPlayer's AR with no AR device: starting AR starts no session, so the manager
    /// is never active, has no trackers (a track mode is kept, with no tracker for it) and no camera
    /// image to take.
    /// </summary>
    public sealed class ARSessionManager : IARInitializer, IARManager
    {
        private static readonly IReadOnlyDictionary<ARTrackMode, IARTracker> NoTrackers = new Dictionary<ARTrackMode, IARTracker>();

        public bool IsActive => false;
        public bool AutoFocus { get; set; }
        public ARTrackMode TrackMode { get; set; }
        public IARTracker Tracker => null;
        public IReadOnlyDictionary<ARTrackMode, IARTracker> Trackers => NoTrackers;

        public event Action<IARTracker> OnChangeTracker
        {
            add { }
            remove { }
        }

        /// <summary>The player's manager, which its caller gives the player.</summary>
        public IARManager Initialize(ARPlayer player) => this;

        public void StartAR() => Debug.LogWarning("No AR device: no AR session starts");

        public void StopAR()
        {
        }

        public void RestartTracking()
        {
        }

        public Texture2D TakeScreenshot() => null;
    }
}
