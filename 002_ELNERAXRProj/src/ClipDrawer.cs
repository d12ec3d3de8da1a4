namespace ELNERA.XRProj
{
    /// <summary>
    /// Draws what a clip of type TClip shows inside its row item (keys, waves…). The item sets
    /// itself as UIClipItem before the drawer is initialised.
    /// </summary>
    public abstract class ClipDrawer<TClip> : ComponentDrawer<TClip>
    {
        public UIClipItem UIClipItem { get; set; }

        public override void Dispose()
        {
            base.Dispose();
            UIClipItem = null;
        }
    }
}
