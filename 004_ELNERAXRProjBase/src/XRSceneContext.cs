namespace ELNERA.XRProjBase
{
    /// <summary>
    /// What the active scene is used for; each value equals the build index of its scene.
    /// </summary>
    public enum XRSceneContext
    {
        License,
        Editor,
        MultiUser
    }
}
