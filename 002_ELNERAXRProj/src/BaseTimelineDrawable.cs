/*
 * Declares timeline drawable contracts: an element bound to a settable track, and a group exposing
 * a duration.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj {
    public interface IBaseTimelineDrawable : ICalculateable, IWrapper {
        ITrackDrawable Track { get; set; }
    }

    public interface ITimelineDrawable : IGroupDrawable {
        float Duration { get; }
    }
}
