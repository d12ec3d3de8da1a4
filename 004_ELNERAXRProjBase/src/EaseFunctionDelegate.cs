namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Maps progress from 0 to 1 onto an eased progress.
    /// </summary>
    public delegate float EaseFunctionDelegate(float x);
}
