/*
 * Describes a grouped, named template that creates a TimelineTrack for a Unity Component of a
 * declared target type.
 */
using System;

using UnityEngine;

namespace ELNERA.XRProjBase
{
    public interface ITrackTemplate {
        string Group { get; }
        string Name { get; }
        Type TargetType { get; }
        TimelineTrack CreateTrack(Component target);
        bool Contains<T>() where T : IActionTrack;
    }
}
