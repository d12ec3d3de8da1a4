using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A group row over a data node of type TGroup whose children are of type TTrack. The group is
    /// drawn as one clip spanning its children. A drawable is built for each data child it does not
    /// show yet (a TGroup child becomes a group, the others tracks) and kept, so the same child gives
    /// the same drawable each time; a child drawable leaves only through RemoveTrack, so a track
    /// whose data was taken out first can still be found and removed.
    /// </summary>
    public abstract class BaseGroupTrackDrawable<TGroup, TTrack> : IGroupDrawable
        where TGroup : TimelineNode
        where TTrack : TimelineNode
    {
        private readonly List<ITrackDrawable> _children = new List<ITrackDrawable>();
        private IClipDrawable _clip;

        protected TGroup GenericData { get; private set; }

        public TimelineNode DataItem { get; set; }
        public ITrackDrawable Track { get; set; }
        public IGroupDrawable Parent { get; set; }

        public bool IsExpanded { get; private set; }

        public int ChildCount => GetChildTracks().Count();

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
            GetChildTracks();
            Data_InsertTrack(index, (TTrack)drawable.DataItem);
            Attach(drawable, index);
        }

        public void AddTrack(ITrackDrawable drawable)
        {
            GetChildTracks();
            Data_AddTrack((TTrack)drawable.DataItem);
            Attach(drawable, _children.Count);
        }

        public void RemoveTrack(ITrackDrawable drawable)
        {
            Data_RemoveTrack((TTrack)drawable.DataItem);
            _children.Remove(drawable);
            if (drawable.Parent == this)
            {
                drawable.Parent = null;
            }
        }

        private void Attach(ITrackDrawable drawable, int index)
        {
            _children.RemoveAll(child => child == drawable || child.DataItem == drawable.DataItem);
            drawable.Parent = this;
            _children.Insert(Math.Min(index, _children.Count), drawable);
        }

        public IEnumerable<ITrackDrawable> GetChildTracks()
        {
            var data = GetDataChildren().ToList();
            for (var i = 0; i < data.Count; i++)
            {
                if (_children.All(child => child.DataItem != data[i]))
                {
                    var track = BuildTrack(data[i]);
                    track.Parent = this;
                    _children.Insert(Math.Min(i, _children.Count), track);
                }
            }

            return _children.ToArray();
        }

        public ITrackDrawable GetTrack(int index) => GetChildTracks().ElementAt(index);

        public int GetTrackIndex(ITrackDrawable child) => Array.IndexOf(GetChildTracks().ToArray(), child);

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
