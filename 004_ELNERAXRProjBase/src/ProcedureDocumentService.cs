/*
 * Builds one SopTemplateFile from the given bytes when constructed and returns that same instance
 * as the default template on every call.
 */
namespace ELNERA.XRProjBase
{
    public class ProcedureDocumentService : IProcedureDocumentService
    {
        private readonly SopTemplateFile _defaultTemplate;

        public ProcedureDocumentService(byte[] templateBytes)
        {
            _defaultTemplate = new SopTemplateFile(templateBytes);
        }
        
        public SopTemplateFile GetDefaultTemplate()
        {
            return _defaultTemplate;
        }
    }
}
