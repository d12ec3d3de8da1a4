/*
 * Keeps a track row's clip drawables in step with its data node. Subclasses supply the data's
 * clips, change them and build drawables, while this base caches one drawable per clip node. Init
 * must run after DataItem is set. GetClips rebuilds the cache lazily from the data each time it is
 * enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.XRProjBase;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A track row over a data node of type TTrack. Its clip drawables are built from the data's
    /// clips and kept, so the same clip gives the same drawable each time.
    /// </summary>
    public abstract class BaseTrackDrawable<TTrack> : ITrackDrawable where TTrack : TimelineNode
    {
        private readonly Dictionary<TimelineNode, IClipDrawable> _clips = new Dictionary<TimelineNode, IClipDrawable>();

        protected TTrack GenericData { get; private set; }

        public TimelineNode DataItem { get; set; }
        public ITrackDrawable Track { get; set; }
        public IGroupDrawable Parent { get; set; }

        public virtual void Init()
        {
            // The cast throws when DataItem is not a TTrack, so DataItem must be set first.
            GenericData = (TTrack)DataItem;
            Track = this;
        }

        public void AddClip(IClipDrawable clip)
        {
            Data_AddClip(clip.DataItem);
            clip.Track = this;
            // The indexer replaces any drawable already cached for this node.
            _clips[clip.DataItem] = clip;
        }

        public void RemoveClip(IClipDrawable clip)
        {
            Data_RemoveClip(clip.DataItem);
            _clips.Remove(clip.DataItem);
            clip.Track = null;
        }

        public IEnumerable<IClipDrawable> GetClips()
        {
            // Taken once, so pruning and yielding use the same clip list; nothing here runs until
            // the result is enumerated.
            var data = GetDataClips().ToArray();
            // Copied before removing, since changing the dictionary while enumerating its keys
            // throws.
            foreach (var removed in _clips.Keys.Except(data).ToArray())
            {
                _clips.Remove(removed);
            }

            foreach (var node in data)
            {
                if (!_clips.TryGetValue(node, out var clip))
                {
                    clip = BuildClip(node);
                    clip.Track = this;
                    _clips.Add(node, clip);
                }

                yield return clip;
            }
        }

        public bool ContainsClip(IClipDrawable clip) => clip != null && GetDataClips().Contains(clip.DataItem);

        #region Template

        public abstract IEnumerable<TimelineNode> GetDataClips();

        public abstract bool ValidateClip(IClipDrawable clip);

        public abstract void Data_AddClip(TimelineNode clip);

        public abstract void Data_RemoveClip(TimelineNode clip);

        public abstract IClipDrawable BuildClip(TimelineNode item);

        #endregion
    }
}
