namespace ELNERA.XRProj
{
    /// <summary>
    /// The colour palettes of the editor's colour picker, kept between sessions.
    /// </summary>
    public interface IColorPaletteService
    {
        ColorPalette Create(string name);
        ColorPalette Get(string name);
        void Remove(string name);
        string[] GetNames();
        ColorPalette GetDefault();
        void SetDefault(string name);
    }
}
