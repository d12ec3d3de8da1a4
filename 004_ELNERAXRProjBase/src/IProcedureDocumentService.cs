namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Gives the SOP template that procedure documents use when the project has none of its own.
    /// </summary>
    public interface IProcedureDocumentService
    {
        SopTemplateFile GetDefaultTemplate();
    }
}
