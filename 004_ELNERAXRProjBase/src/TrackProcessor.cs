/*
 * Lets a processor for one track type implement strongly typed methods. The explicit
 * ITrackProcessor members cast the incoming TimelineTrack and forward to the typed ones.
 */
using System;

namespace ELNERA.XRProjBase
{
    /// <typeparam name="TTrack">Type of the track being handled.</typeparam>
    public abstract class TrackProcessor<TTrack> : ITrackProcessor, IAnimationItemProcessor
        where TTrack : TimelineTrack
    {
        public abstract void Reset(TTrack track);
        public abstract void Invert(TTrack track);
        public abstract void Evaluate(TTrack  track, float time, PlayerState state);

        /// <summary>
        /// A track of a different type throws InvalidCastException at this cast.
        /// </summary>
        void ITrackProcessor.Reset(TimelineTrack track) => Reset((TTrack)track);
        void ITrackProcessor.Invert(TimelineTrack track) => Invert((TTrack)track);
        void ITrackProcessor.Evaluate(TimelineTrack track, float time, PlayerState state) => Evaluate((TTrack)track, time, state);
    }
}
