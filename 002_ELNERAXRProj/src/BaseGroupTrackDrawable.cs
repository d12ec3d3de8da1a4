using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A group row over a data node of type TGroup whose children are of type TTrack. The group is
    /// drawn as one clip spanning its children. Child drawables are built from the data's children
    /// and kept, so the same child gives the same drawable each time; child nodes of type TGroup
    /// become groups, the others tracks.
    /// </summary>
    public abstract class BaseGroupTrackDrawable<TGroup, TTrack> : IGroupDrawable
        where TGroup : TimelineNode
        where TTrack : TimelineNode
    {
        private readonly Dictionary<TimelineNode, ITrackDrawable> _children = new Dictionary<TimelineNode, ITrackDrawable>();
        private IClipDrawable _clip;

        protected TGroup GenericData { get; private set; }

        public TimelineNode DataItem { get; set; }
        public ITrackDrawable Track { get; set; }
        public IGroupDrawable Parent { get; set; }

        public bool IsExpanded { get; private set; }

        public int ChildCount => GetDataChildren().Count();

        public virtual void Init()
        {
            GenericData = (TGroup)DataItem;
            Track = this;
        }

        #region Clip

        public void AddClip(IClipDrawable clip)
        {
            throw new NotSupportedException("A group has its one clip");
        }

        public void RemoveClip(IClipDrawable clip)
        {
            throw new NotSupportedException("A group has its one clip");
        }

        public IEnumerable<IClipDrawable> GetClips()
        {
            if (_clip == null)
            {
                _clip = BuildClip(DataItem);
                _clip.Track = this;
            }

            yield return _clip;
        }

        public bool ContainsClip(IClipDrawable clip) => clip != null && clip.DataItem == DataItem;

        /// <summary>
        /// The group's clip is moved with its children, so it is always accepted.
        /// </summary>
        public virtual bool ValidateClip(IClipDrawable clip) => ContainsClip(clip);

        #endregion

        #region Children

        public ITrackDrawable BuildTrack(TimelineNode data)
        {
            var drawable = data is TGroup ? Internal_BuildGroupDrawable(data) : Internal_BuildTrackDrawable(data);
            return drawable;
        }

        public void InsertTrack(int index, ITrackDrawable drawable)
        {
            Data_InsertTrack(index, (TTrack)drawable.DataItem);
            Attach(drawable);
        }

        public void AddTrack(ITrackDrawable drawable)
        {
            Data_AddTrack((TTrack)drawable.DataItem);
            Attach(drawable);
        }

        public void RemoveTrack(ITrackDrawable drawable)
        {
            Data_RemoveTrack((TTrack)drawable.DataItem);
            _children.Remove(drawable.DataItem);
            if (drawable.Parent == this)
            {
                drawable.Parent = null;
            }
        }

        private void Attach(ITrackDrawable drawable)
        {
            drawable.Parent = this;
            _children[drawable.DataItem] = drawable;
        }

        public IEnumerable<ITrackDrawable> GetChildTracks()
        {
            var data = GetDataChildren().ToArray();
            foreach (var removed in _children.Keys.Except(data).ToArray())
            {
                _children.Remove(removed);
            }

            var tracks = new List<ITrackDrawable>(data.Length);
            foreach (var node in data)
            {
                if (!_children.TryGetValue(node, out var track))
                {
                    track = BuildTrack(node);
                    _children.Add(node, track);
                }

                track.Parent = this;
                tracks.Add(track);
            }

            return tracks;
        }

        public ITrackDrawable GetTrack(int index) => GetChildTracks().ElementAt(index);

        public int GetTrackIndex(ITrackDrawable child) => GetDataChildren().ToList().IndexOf(child.DataItem);

        public void SetExpand(bool expand)
        {
            IsExpanded = expand;
        }

        public bool CanDrop(IEnumerable<ITrackDrawable> drop) => drop.All(d => CanAdd(d.DataItem));

        /// <summary>
        /// A node of the children's type is accepted, unless it is this group or holds it.
        /// </summary>
        protected virtual bool CanAdd(TimelineNode track)
        {
            return track is TTrack && track != DataItem && !DataItem.transform.IsChildOf(track.transform);
        }

        #endregion

        #region Template

        public abstract IClipDrawable BuildClip(TimelineNode item);

        protected abstract IEnumerable<TimelineNode> GetDataChildren();

        public abstract void Data_InsertTrack(int index, TTrack data);

        public abstract void Data_AddTrack(TTrack data);

        public abstract void Data_RemoveTrack(TTrack data);

        protected abstract IGroupDrawable Internal_BuildGroupDrawable(TimelineNode data);

        protected abstract ITrackDrawable Internal_BuildTrackDrawable(TimelineNode data);

        #endregion
    }
}
