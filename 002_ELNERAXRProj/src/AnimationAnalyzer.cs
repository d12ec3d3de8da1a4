/*
 * Gathers the clips of a procedure or of animations and runs every injected error checker over
 * them, then can fix what they report. Data flows from a procedure's tasks and steps to their
 * distinct target animations, down through nested track groups to each action track that has a
 * target, and out as one analysis entry per clip. Analyze concatenates the errors of all checkers
 * in array order and returns true only when that list is empty. FixAllErrors re-analyzes first,
 * calls Fix on each reported error, then raises OnFixErrors with the same list so listeners can
 * report the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.Localization;
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace ELNERA.XRProj
{
    public class AnimationAnalyzer
    {
        /// <summary>
        /// Filled by Zenject with every bound checker; array order sets the order of combined
        /// errors and which checker GetErrorChecker finds first.
        /// </summary>
        [Inject] private IAnimationErrorChecker[] _checkers;
        public event Action<IReadOnlyList<IAnimationError>> OnFixErrors;

        /// <summary>
        /// Returns true when no checker reported an error; errors is never null, only empty in that
        /// case.
        /// </summary>
        public bool Analyze(XRProcedure procedure, out IReadOnlyList<IAnimationError> errors)
        {
            IReadOnlyList<IClipAnalysisData> analyzeData = GetData(procedure);
            return Analyze(analyzeData, out errors);
        }
        
        public bool Analyze(XRAnimation animation, out IReadOnlyList<IAnimationError> errors)
        {
            return Analyze(GetData(animation), out errors);
        }

        /// <summary>
        /// Fixing runs only when analysis found errors, so OnFixErrors is not raised for a clean
        /// procedure.
        /// </summary>
        public void FixAllErrors(XRProcedure procedure)
        {
            if (!Analyze(procedure, out var errors))
            {
                FixAllErrors(errors);
            }
        }

        public void FixAllErrors(XRAnimation animation)
        {
            if (!Analyze(animation, out var errors))
            {
                FixAllErrors(errors);
            }
        }

        /// <summary>
        /// The event fires once, after every error has had Fix called, and receives the list as it
        /// was before fixing.
        /// </summary>
        private void FixAllErrors(IReadOnlyList<IAnimationError> errors)
        {
            foreach (IAnimationError error in errors)
            {
                error.Fix();
            }
            
            OnFixErrors?.Invoke(errors);
        }

        /// <summary>
        /// Distinct runs before the null filter, so an animation shared by several steps is
        /// analyzed once and steps without a target are dropped.
        /// </summary>
        public IReadOnlyList<IClipAnalysisData> GetData(XRProcedure procedure)
        {
            XRAnimation[] animations = GetSteps(procedure)
                .Select(clip => clip.Target)
                .Distinct()
                .Where(anim => anim != null)
                .ToArray();
            
            return GetData(animations);
        }

        private IEnumerable<TaskStep> GetSteps(XRProcedure procedure)
        {
            foreach (ProcedureTask task in procedure.Tasks)
            {
                foreach (TaskStep step in task.Steps)
                {
                    yield return step;
                }
            }
        }

        /// <summary>
        /// Example: one animation with two targeted action tracks holding 2 and 3 clips yields 5
        /// entries; tracks whose Target is null add none.
        /// </summary>
        public IReadOnlyList<IClipAnalysisData> GetData(params XRAnimation[] animations)
        {
            return animations
                .SelectMany(animation => GetActionTracks(animation),
                    (animation, track) => new {animation, track})
                .Where(a => a.track.Target != null)
                .SelectMany(a => a.track.Clips,
                    (a, clip) => new ClipAnalysisData(a.animation, a.track, clip))
                .Cast<IClipAnalysisData>()
                .ToList();
        }
        
        private IReadOnlyList<ActionTrack> GetActionTracks(XRAnimation anim)
        {
            List<ActionTrack> tracks = new List<ActionTrack>();
            GetActionTracks(anim, tracks);
            return tracks;
        }

        /// <summary>
        /// Depth-first walk: action tracks are collected in child order, groups are descended into,
        /// and any other track type is skipped.
        /// </summary>
        private void GetActionTracks(TrackGroup group, List<ActionTrack> tracks)
        {
            foreach (TimelineTrack child in group.Children)
            {
                if (child is ActionTrack track)
                {
                    tracks.Add(track);
                }
                else if (child is TrackGroup childGroup)
                {
                    GetActionTracks(childGroup, tracks);
                }
            }
        }
        
        /// <summary>
        /// Returns the first checker assignable to TChecker, or default (null for reference types)
        /// when none matches.
        /// </summary>
        public TChecker GetErrorChecker<TChecker>()
        {
            foreach (var checker in _checkers)
            {
                if (checker is TChecker tChecker)
                {
                    return tChecker;
                }
            }

            return default;
        }

        private bool Analyze(IReadOnlyList<IClipAnalysisData> analyzeData, out IReadOnlyList<IAnimationError> errors)
        {
            var analyzeErrors = new List<IAnimationError>();
            foreach (IAnimationErrorChecker checker in _checkers)
            {
                analyzeErrors.AddRange(checker.Analyze(analyzeData));
            }

            errors = analyzeErrors;
            return errors.IsNullOrEmpty();
        }
    }
}
