namespace ELNERA.XRProj
{
    /// <summary>
    /// Where a queued conversion is.
    /// </summary>
    public enum ConvertStatus
    {
        Enqueued,
        Converting,
        Complete
    }
}
