/*
 * Project file operation exposing a settable Progress value.
 */
namespace ELNERA.XRPlatform {
    public interface IXRProjectFileOperation {
        float Progress { get; set; }
    }
}
