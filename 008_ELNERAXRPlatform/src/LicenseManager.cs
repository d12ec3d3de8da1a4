/*
 * Obtains a license from the licenses API, as a locally generated trial, or from an encrypted file
 * on disk, and makes it the active one. Every activation path ends in ApplyLicense. ApplyLicense
 * stores the license, rewrites the local file tied to this machine's MAC addresses, starts
 * periodic re-activation for floating licenses and raises OnActivated. The local file lets
 * TryActivateLocalLicense restore a license later without the server, provided the current UTC
 * time lies between the last save and the license end and the saved MAC addresses pass a check
 * against the current ones. DisposeActiveLicense deletes the file and clears the active license.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using ELNERA.BaseUnity;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.XRPlatform
{
    /// <summary>
    /// On-disk record of a license, serialized as JSON and encrypted. It holds the machine's MAC
    /// addresses at save time, the license itself, and the time window in which it may be restored.
    /// </summary>
    public struct LocalLicense
    {
        public string[] MacAddress;
        public LicenseData License;
        public DateTime LastLoginDate;
        public DateTime ExpirationDate;

        public LocalLicense(string[] macAddress, LicenseData license, DateTime expirationDate, DateTime lastLoginDate)
        {
            MacAddress = macAddress;
            License = license;
            ExpirationDate = expirationDate;
            LastLoginDate = lastLoginDate;
        }
    }
    
    public class LicenseManager
    {
        /// <summary>
        /// File name under Application.persistentDataPath for the local license file.
        /// </summary>
        public const string LOCAL_LICENSE_NAME = "8bc4c80a-a5da-49cf-aac6-8c81b0acd3e4";
        /// <summary>
        /// Key passed to StringCipher for both encrypting and decrypting the local file; changing
        /// it makes files written with the old key unreadable.
        /// </summary>
        public const string LOCAL_LIC_KEY      = "<LOCAL_LICENSE_KEY>";
        private readonly ILicensesController _licenseController;
        private readonly ICoroutineService _coroutineService;
        private readonly bool _isEditor;

        public LicenseData License { get; private set; }
        
        /// <summary>
        /// Returns the first server of type APP. A null or empty list yields a built-in default APP
        /// endpoint, while a non-empty list with no APP entry yields null.
        /// </summary>
        public ServerInfo PhotonServerEndPoint
        {
            get {
                const string defaultServerVoice = "<PHOTON_APP_ID>:sa";
                if (License.Servers.IsNullOrEmpty()) return new ServerInfo
                {
                    Type = ServerType.APP,
                    Value = defaultServerVoice
                };  
                foreach (var server in License.Servers) {
                    if (server.Type != ServerType.APP)
                        continue;

                    return server;
                }

                return null;
            }
        }

        public bool IsTrial            => License.Type == LicenseType.TRIAL;
        public bool IsEditor           => License.IsEditor;
        public bool IsLocal            => License.IsLocal;

        public string LocalLicenseFilePath => Path.Combine(Application.persistentDataPath, LOCAL_LICENSE_NAME);
        /// <summary>
        /// Interval between floating-license re-activation calls, read on every loop pass, so a
        /// change affects the next wait.
        /// </summary>
        public int     PingTimeInMinutes   = 9;
        public UnityEvent<LicenseData> OnActivated { get; } = new GenericEvent<LicenseData>();
        public UnityEvent              OnDeactivated { get; } = new UnityEvent();
        
        /// <summary>
        /// isEditor is forwarded to GetLicense as the requireEditor query parameter.
        /// </summary>
        public LicenseManager(ILicensesController licensesLicenseController, ICoroutineService coroutineService, bool isEditor)
        {
            _isEditor = isEditor;
            _licenseController = licensesLicenseController;
            _coroutineService = coroutineService;
        }

        /// <summary>
        /// License is set and the file written before OnActivated fires, so listeners can already
        /// read License and find the file on disk.
        /// </summary>
        public void ApplyLicense(LicenseData license)
        {
            License = license;
            SaveLocalLicense(license);
            if (license.Type == LicenseType.FLOATING) {
                PingLicense(license);
            }
            OnActivated.Invoke(license);
        }

        public void DisposeActiveLicense()
        {
            // The file is written Hidden and ReadOnly, and File.Delete refuses read-only files, so
            // the attributes are reset to Archive first.
            if (File.Exists(LocalLicenseFilePath))
            {
                File.SetAttributes(LocalLicenseFilePath, FileAttributes.Archive);
                File.Delete(LocalLicenseFilePath);
            }
           
            // default leaves Servers null and Type at the enum's default value.
            License = default;
            OnDeactivated.Invoke();
        }
        
        /// <summary>
        /// Asks the server for this machine's license; a floating license is activated on the
        /// server before it is applied. An exception from either call propagates and leaves the
        /// current license unchanged.
        /// </summary>
        public async UniTask<LicenseData> ActivateRemoteLicense()
        {
            var license = await _licenseController.GetLicense(GetMacAddressList(), _isEditor);

            if (license.Type == LicenseType.FLOATING) {
                await _licenseController.ActivateLicense(GetMacAddressList(), license);
            }
            
            ApplyLicense(license);
            return license;
        }

        /// <summary>
        /// Creates a trial without any server call. End is DateTime.MaxValue, so the saved file's
        /// ExpirationDate never passes.
        /// </summary>
        public LicenseData ActivateTrialLicense()
        {
            var license = new LicenseData() {
                Id    = GuidUtils.NewGuid(),
                Start = DateTime.Now,
                End   = DateTime.MaxValue,
                Type  = LicenseType.TRIAL,
            };
            
            ApplyLicense(license);
            return license;
        }

        /// <summary>
        /// Restores the license saved by SaveLocalLicense, returning false when the file is missing
        /// or fails IsValidLocalLicense. Decrypted text that is not valid JSON makes
        /// DeserializeObject throw instead.
        /// </summary>
        public bool TryActivateLocalLicense(out LicenseData licenseData)
        {
            if (!File.Exists(LocalLicenseFilePath))
            {
                Debug.LogError("Local license file could not be found");
                licenseData = default;
                return false;
            }
            
            var localLicense = JsonConvert.DeserializeObject<LocalLicense>(
                StringCipher.Decrypt(File.ReadAllText(LocalLicenseFilePath), LOCAL_LIC_KEY));
            if (!IsValidLocalLicense(localLicense, out var error))
            {
                Debug.LogError($"Local license could not validate: {error}");
                licenseData = default;
                return false;
            }
            
            licenseData = localLicense.License;
            // Marks the license as loaded from disk. ApplyLicense then rewrites the file with this
            // flag set and a fresh LastLoginDate.
            licenseData.IsLocal = true;
          
            ApplyLicense(licenseData);
            return true;
        }
        
        public static bool IsValidLocalLicense(LocalLicense localLicense, out string errorMessage)
        {
            // Valid only while LastLoginDate <= now <= ExpirationDate in UTC. A LastLoginDate
            // later than now, as after the clock is set back, also fails.
            if ((localLicense.LastLoginDate > DateTime.UtcNow) || (DateTime.UtcNow > localLicense.ExpirationDate))
            {
                errorMessage = "License Expired";
                return false;
            }
            
            if (!localLicense.MacAddress.ContainsAny(GetMacAddressList()))
            {
                errorMessage = "MacAddress MissMatch";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private void SaveLocalLicense(LicenseData licenseData)
        {
            // ExpirationDate is the license End, and LastLoginDate is the save time in UTC.
            WriteLicenseToDisk(new LocalLicense(GetMacAddressList(), licenseData, licenseData.End, DateTime.UtcNow), LocalLicenseFilePath);
        }

        /// <summary>
        /// Clears the Hidden and ReadOnly attributes left by a previous write so File.WriteAllText
        /// can overwrite the file, then sets them again.
        /// </summary>
        public static void WriteLicenseToDisk(LocalLicense localLicense, string savePath)
        {
            var serializeObject = JsonConvert.SerializeObject(localLicense);

            if (File.Exists(savePath))
            {
                File.SetAttributes(savePath, FileAttributes.Archive);    
            }
            
            File.WriteAllText(savePath, StringCipher.Encrypt(serializeObject, LOCAL_LIC_KEY));
            File.SetAttributes(savePath, FileAttributes.Hidden | FileAttributes.ReadOnly);    
        }

        private void PingLicense(LicenseData lic)
        {
            _coroutineService.StartCoroutine(PingLicenseRoutine(lic));
        }

        /// <summary>
        /// Loops without end: each round waits PingTimeInMinutes, by default 9 × 60 = 540 seconds,
        /// then posts the activation again.
        /// </summary>
        private System.Collections.IEnumerator PingLicenseRoutine(LicenseData license)
        {
            while (true)
            {
                yield return new WaitForSeconds(PingTimeInMinutes * 60);
                yield return _licenseController.ActivateLicense(GetMacAddressList(), license);
            }
        }
        
        /// <summary>
        /// Physical addresses of every network interface as strings, with empty ones dropped; the
        /// order follows GetAllNetworkInterfaces.
        /// </summary>
        private static string[] GetMacAddressList()
        {
            return NetworkInterface
                .GetAllNetworkInterfaces()
                .Select(networkInterface => networkInterface.GetPhysicalAddress().ToString())
                .Where(addressString => !string.IsNullOrEmpty(addressString))
                .ToArray();
        }
    }
}
