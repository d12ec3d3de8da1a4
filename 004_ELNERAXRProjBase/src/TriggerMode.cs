namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Each value is also the tag that a triggering object carries.
    /// </summary>
    public enum TriggerMode
    {
        HEAD,
        Object,
        PlayerHead,
        Input,
        Look,
    }
}
