/*
 * Processor for a group of timeline tracks. It forwards Reset and Evaluate to each child through
 * the animation processor service, so nested groups recurse. Invert mirrors each child's start
 * inside the group's span before inverting the child itself.
 */
using Zenject;

namespace ELNERA.XRProjBase
{
    [AnimationProcessorFor(typeof(TrackGroup))]
    public class TrackGroupProcessor : TrackProcessor<TrackGroup>
    {
        readonly LazyInject<IAnimationProcessorService> _lazyHandler;
        IAnimationProcessorService AnimationProcessorService => _lazyHandler.Value;
        public TrackGroupProcessor(LazyInject<IAnimationProcessorService> handlerManager) => _lazyHandler = handlerManager;
        
        public override void Reset(TrackGroup group)
        {
            foreach (var child in group.Children)
                AnimationProcessorService.Reset(child);
        }

        public override void Invert(TrackGroup group)
        {
            var start = group.Start;
            var duration = group.Duration;
            
            foreach (var child in group.Children)
            {
                // Group start 0, duration 10, child start 1, duration 4: 1 from start, 9 from end,
                // so the new start is 0 + 9 - 4 = 5. The child now ends at 9, 1 before the group's
                // end.
                var childDistFromStart = child.Start - start;
                var childDistFromEnd = duration - childDistFromStart;
                child.Start = start + childDistFromEnd - child.Duration;
                
                // The child's own content is inverted after its position is moved.
                AnimationProcessorService.Invert(child);
            }
            
            // Evaluate and Reset follow the list order, so reversing the list changes the order in
            // which children are processed.
            group.InvertChildrenList();
        }

        public override void Evaluate(TrackGroup group, float time, PlayerState state)
        {
            // Each child gets the same absolute time, with no offset by the group's start.
            foreach (var child in group.Children)
                AnimationProcessorService.Evaluate(child, time, state);
        }
    }
}
