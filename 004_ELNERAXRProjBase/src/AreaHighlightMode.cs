namespace ELNERA.XRProjBase
{
    /// <summary>
    /// How a procedure hint shows a trigger's area: its whole box, or only its outline on the floor.
    /// </summary>
    public enum AreaHighlightMode
    {
        Volume,
        Floor,
    }
}
