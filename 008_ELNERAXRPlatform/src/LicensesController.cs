/*
 * Client for the licenses resource. It fetches this machine's license with an authenticated GET
 * carrying the MAC addresses and the editor flag as query parameters, and activates a license with
 * an authenticated POST of the addresses and the license Id.
 */
using System;
using Cysharp.Threading.Tasks;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    public class LicensesController : APIController, ILicensesController
    {
        public override string Name => "licenses";

        public async UniTask<LicenseData> GetLicense(
            string[] macList,
            bool requireEditor)
        {
            // The empty action keeps the URL at the controller segment, and the response body is
            // deserialized into LicenseData.
            return await CreateRequest("")
                .Authenticated()
                .WithQueryParam("macAddress", GetMacParam(macList))
                .WithQueryParam("requireEditor", requireEditor)
                .SendFor<LicenseData>();
        }

        public async UniTask ActivateLicense(
            string[] macList,
            LicenseData lic)
        {
            await CreateRequest("", HTTPMethods.Post)
                .Authenticated()
                .WithJsonBody(new {MacAddress = macList, License = lic.Id})
                .Send();
        }

        /// <summary>
        /// Joins the addresses with commas, so [A, B] gives A,B and an empty array gives an empty
        /// string.
        /// </summary>
        private string GetMacParam(string[] macList)
        {
            var macString = "";
            for (var i = 0; i < macList.Length; ++i)
            {
                if (i > 0) macString += ",";
                macString += macList[i];
            }

            return macString;
        }
    }
}
