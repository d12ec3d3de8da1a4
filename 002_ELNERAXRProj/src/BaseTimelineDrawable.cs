/*
 * Declares the drawable contracts: one attached to a track, and one that also reports a duration.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj {
    public interface IBaseTimelineDrawable : ICalculateable, IWrapper {
        ITrackDrawable Track { get; set; }
    }

    public interface ITimelineDrawable : IBaseTimelineDrawable {
        float Duration { get; }
    }
}
