/*
 * Defines the AR contracts. An initializer builds an IARManager from an ARPlayer. The manager
 * exposes a settable TrackMode, the current Tracker and a map of trackers keyed by ARTrackMode.
 * Each tracker links back to its manager and player and raises an event carrying a bool tracking
 * status.
 */
using System;
using System.Collections.Generic;
using BestHTTP;

using UnityEngine;

namespace ELNERA.XRPlatform {
    public enum ARTrackMode {
        None,
        QRCode,
        Planes
    }

    public interface IARInitializer {
        IARManager Initialize(ARPlayer player);
    }

    public interface IARManager {
        bool IsActive { get; }
        bool AutoFocus { get; set; }
        ARTrackMode TrackMode { get; set; }
        IARTracker Tracker { get; }
        IReadOnlyDictionary<ARTrackMode, IARTracker> Trackers { get; }

        event Action<IARTracker> OnChangeTracker;

        void StartAR();
        void StopAR();
        void RestartTracking();
        
        Texture2D TakeScreenshot();
    }

    public interface IARTracker {
        ARTrackMode TrackMode { get; }
        bool IsTracking { get; set; }
        IARManager Manager { get; set; }
        ARPlayer Player { get; set; }
        
        event Action<bool> OnChangeTrackingStatus;
    }
}
