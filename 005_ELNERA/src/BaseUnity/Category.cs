namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Kind of media an importer handles, used to list the extensions of one kind.
    /// </summary>
    public enum Category
    {
        Image,
        Audio,
        Model
    }
}
