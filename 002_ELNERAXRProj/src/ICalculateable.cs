namespace ELNERA.XRProj
{
    /// <summary>
    /// A drawable works out its typed view of the data (and what follows from it) in Init, which
    /// runs once its DataItem is set.
    /// </summary>
    public interface ICalculateable
    {
        void Init();
    }
}
