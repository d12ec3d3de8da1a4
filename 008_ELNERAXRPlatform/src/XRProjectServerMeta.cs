/*
 * Holds metadata for one project file as reported by the server and read through Newtonsoft.Json.
 */
using System;
using BestHTTP;
using BestHTTP.Forms;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine.Networking;

namespace ELNERA.XRPlatform
{
    public class XRProjectServerMeta : IXRProjectMeta
    {
        /// <summary>
        /// Id may be null.
        /// </summary>
        [CanBeNull]
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// This maps the server's "ModifiedDate" key, which matches the "modifiedDate" field sent
        /// on upload.
        /// </summary>
        [JsonProperty("ModifiedDate")]
        public DateTime DateModified { get; set; }
        /// <summary>
        /// This is recomputed from Size on each read.
        /// </summary>
        public string SizeHumanReadable => FileUtils.GetReadableFileSize(Size);
        public long Size { get; set; }
        public string Extension { get; set; }
    }
}
