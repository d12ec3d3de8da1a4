namespace ELNERA.BaseUnity
{
    /// <summary>
    /// How the camera takes a pose: its position and rotation, focused on a point at a distance,
    /// standing on the ground, or passing through a portal.
    /// </summary>
    public enum CameraPoseMode
    {
        PositionRotation,
        Focus,
        Ground,
        Portal,
    }
}
