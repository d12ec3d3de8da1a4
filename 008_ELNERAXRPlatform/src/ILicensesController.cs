/*
 * Named license backend that looks up a license for a macList and activates a given one.
 */
using Cysharp.Threading.Tasks;

namespace ELNERA.XRPlatform {
    public interface ILicensesController {
        string Name { get; }
        UniTask<LicenseData> GetLicense(string[] macList, bool requireEditor);
        UniTask ActivateLicense(string[] macList, LicenseData lic);
    }
}
