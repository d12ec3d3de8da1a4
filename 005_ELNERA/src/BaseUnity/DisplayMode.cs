namespace ELNERA.BaseUnity
{
    /// <summary>The states a MaterialTweener shows; NetMaterialTweener sends them as ints, so the values stay fixed.</summary>
    public enum DisplayMode
    {
        None = 0,
        Off = 0,
        Hidden = 0,
        On = 1,
        Visible = 1,
        AppearOpacity = 2,
        OscillateOpacity = 3
    }
}
