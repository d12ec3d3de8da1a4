/*
 * Data shapes for a license as exchanged with the licenses API and stored locally, plus the server
 * endpoints it lists.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ELNERA.XRPlatform
{
    public struct LicenseData
    {
        public string      Id { get; set; }
        public LicenseType Type { get; set; }
        public bool        IsEditor { get; set; }
        public bool        IsLocal { get; set; }
        public DateTime    Start { get; set; }
        public DateTime    End { get; set; }
        public int         PaidFloatingLicenses { get; set; }
        public List<ServerInfo> Servers { get; set; }

        /// <summary>
        /// Summary for logs that leaves out IsEditor, IsLocal and Servers.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}, {nameof(Type)}: {Type}, {nameof(Start)}: {Start}, {nameof(End)}: {End}, {nameof(PaidFloatingLicenses)}: {PaidFloatingLicenses}";
        }
    }


    public class ServerInfo
    {
        public ServerType Type { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Value holds two colon-separated parts: GetAppId returns the first and GetRegion the
        /// second, so GetRegion throws when Value has no colon.
        /// </summary>
        public string GetAppId() => Value.Split(':')[0];
        public string GetRegion() => Value.Split(':')[1];
    }
}
