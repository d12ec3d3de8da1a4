/*
 * Base for clip drawables that expose a timeline clip node's Start and Duration, typed through
 * GenericItem.
 */
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj {
    public abstract class BaseClipDrawable<TItem> : IClipDrawable where TItem : TimelineClipNode {

        protected TItem GenericItem { get; private set; }

        public TimelineNode DataItem { get; set; }
        public ITrackDrawable Track { get; set; }

        public float Start {
            get => GenericItem.Start;
            set => GenericItem.Start = value;
        }

        public float Duration {
            get => GenericItem.Duration;
            set => GenericItem.Duration = value;
        }

        public virtual void Init() {
            // DataItem must be assigned before Init; until Init runs, Start and Duration
            // dereference a null GenericItem.
            GenericItem = (TItem)DataItem;
        }

        public bool CanScale => true;

        public abstract Color BaseColor { get; }
    }
}
