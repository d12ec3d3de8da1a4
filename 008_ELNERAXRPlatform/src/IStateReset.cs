/*
 * Contract for components that can return to their default state.
 */
namespace ELNERA.XRPlatform {
    public interface IStateReset {
        void ResetToDefaults();
    }
}
