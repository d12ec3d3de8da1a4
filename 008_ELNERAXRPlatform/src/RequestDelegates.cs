/*
 * Callback signatures for reporting download length, progress as a float, and request errors.
 */
namespace ELNERA.XRPlatform
{
    public delegate void OnDownloadUpdate(long length);
    public delegate void OnProgressCallback(float progress);
    public delegate void OnErrorCallback(RestException error);

}
