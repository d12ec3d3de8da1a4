namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A node that spans a time on the timeline and can be moved and resized there: a clip, or a
    /// track (a group is drawn as one clip spanning its children).
    /// </summary>
    public abstract class TimelineClipNode : TimelineNode
    {
        public abstract float Start { get; set; }
        public abstract float Duration { get; set; }

        public float GetEndTime() => Start + Duration;
    }
}
