namespace ELNERA.XRProjBase.Layout
{
    /// <summary>
    /// A document template file (SOP or catalog): a zip whose content is kept whole.
    /// </summary>
    public interface ILayoutTemplateFile
    {
        string Id { get; }
        string Name { get; }
        byte[] Content { get; }
    }
}
