/*
 * Holds the selected timeline nodes together with a SelectionType that says whether frames, clips
 * or tracks are selected. Modify takes the new type and an action that changes the contents.
 * ReportSelectionChanged lets callers announce a change to OnSelectionChanged listeners, and both
 * the list and its indexed items are marked never null.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    public interface ITimelineSelection : IEnumerable<TimelineNode>
    {
        event SelectionChangeDelegate OnSelectionChanged;
        public SelectionType Type { get; }

        [NotNull]
        public IReadOnlyList<TimelineNode> Selected { get; }
        public int Count { get; }

        [NotNull]
        public TimelineNode this[int i] { get; }

        void Modify(SelectionType type, System.Action action);
        void Add(TimelineNode selectable);
        void Add(IEnumerable<TimelineNode> selectable);
        bool Contains(TimelineNode selectable);
        void Remove(TimelineNode selectable);
        void Clear();

        public void ReportSelectionChanged();
    }
}
