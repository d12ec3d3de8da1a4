namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Media that plays over time (audio, video).
    /// </summary>
    public interface IPlayableMedia : IMedia
    {
    }
}
