/*
 * Choice between offline use, creating or joining a presentation.
 */
namespace ELNERA.XRPlatform {
    public enum JoinPresentationMode {
        Offline,
        Create,
        Join
    }
}
