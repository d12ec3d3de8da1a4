/*
 * Declares three operation types that add no members to their CancelableOperation base.
 */
namespace ELNERA.XRPlatform
{
    public class XRProjectDownloadOperation : CancelableOperation
    {

    }

    public class XRProjectUploadOperation : CancelableOperation
    {

    }

    public class XRProjectCompressOperation : CancelableOperation
    {

    }
}
