/*
 * Checks that LicenseManager.IsValidLocalLicense refuses a stored LocalLicense once it has
 * expired, when the last login lies after now, and when its MAC list doesn't match the machine's.
 * Check folds the result into one string, "valid" or the error, so each case is a single equality.
 */
using System;
using ELNERA.BaseNetworking;
using ELNERA.XRPlatform;
using Xunit;

namespace ELNERA.Tests
{
    public class LocalLicenseTests : StandInTest
    {
        /// <summary>
        /// The helper takes lastLogin before expiration, but passes them to the constructor the
        /// other way round.
        /// </summary>
        private static LocalLicense Licence(string[] macs, DateTime lastLogin, DateTime expiration) =>
            new LocalLicense(macs, new LicenseData { Id = "licence" }, expiration, lastLogin);

        private static string Check(LocalLicense licence) =>
            LicenseManager.IsValidLocalLicense(licence, out var error) ? "valid" : error;

        [Fact]
        public void AStoredLicenceIsRefusedWhenExpiredClockSetBackOrOnAnotherMachine()
        {
            var now = DateTime.UtcNow;
            var macs = NetworkUtils.GetMacAddressList();

            Assert.Equal("License Expired", Check(Licence(macs, now.AddDays(-2), now.AddDays(-1))));
            // The clock set back before the last login.
            Assert.Equal("License Expired", Check(Licence(macs, now.AddDays(1), now.AddDays(2))));
            Assert.Equal("MacAddress MissMatch", Check(Licence(new[] { "FFFFFFFFFFFF" }, now.AddDays(-1), now.AddDays(1))));
        }
    }
}
