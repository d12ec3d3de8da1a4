using ELNERA.XRProjBase;
using Zenject;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Base  class for track views, which have hierarchy drag/dropping support.
    /// </summary>
    public abstract class TrackViewDrawer : ComponentDrawer<TimelineNode>
    {
        /// <summary>
        /// Injected after construction, so it cannot be used in constructors.
        /// </summary>
        [Inject] protected IUndoManager UndoManager { get; private set; }

        /// <summary>
        /// Called when another track is dropped either on top of this track, or in between two tracks that this
        /// track also lies between.
        /// </summary>
        public virtual void OnDrop(DropInfo<IGroupDrawable, ITrackDrawable> info)
        {
        }
    }
}
