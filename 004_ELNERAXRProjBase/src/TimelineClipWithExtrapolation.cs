namespace ELNERA.XRProjBase
{
    /// <summary>
    /// A clip that says what it does before its start and after its end.
    /// </summary>
    public abstract class TimelineClipWithExtrapolation : TimelineClip
    {
        /// <summary>
        /// Enabled, the clip acts before its start as its type does by default; disabled, it does
        /// nothing there.
        /// </summary>
        public abstract void SetPreExtrapolationEnabled(bool enabled);

        /// <summary>
        /// True where the clip acts before its start.
        /// </summary>
        public abstract bool HasPreExtrapolation { get; }
    }

    /// <summary>
    /// The mode's default value (the first of its enum) is the one that does nothing outside the clip.
    /// </summary>
    public abstract class TimelineClipWithExtrapolation<TExtrapolation> : TimelineClipWithExtrapolation
    {
        public abstract TExtrapolation PreExtrapolate { get; set; }
        public abstract TExtrapolation PostExtrapolate { get; set; }

        protected abstract TExtrapolation DefaultExtrapolation { get; }

        public override void SetPreExtrapolationEnabled(bool enabled)
        {
            PreExtrapolate = enabled ? DefaultExtrapolation : default;
        }

        public override bool HasPreExtrapolation =>
            !System.Collections.Generic.EqualityComparer<TExtrapolation>.Default.Equals(PreExtrapolate, default);
    }
}
