/*
 * Imports every file in a folder under Unity's StreamingAssets at Awake, keeping only extensions
 * AssetUtils can import, then adds each imported MediaAsset via AddMedia. It does nothing if
 * StreamingAssets is absent or LoadOnAwake is false.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.BaseVR
{
    public class StreamingAssetsMediaSource : MediaSource
    {
        public override string Id => _id;

        [SerializeField]
        private string _id = "StreamingAssets";

        /// <summary>
        /// Path relative to streamingAssetsPath; the empty default reads the StreamingAssets root
        /// itself.
        /// </summary>
        public string Folder = "";

        public bool LoadOnAwake = true;

        protected override void Awake()
        {
            base.Awake();

            if(!Directory.Exists(Application.streamingAssetsPath) || !LoadOnAwake)
                return;

            // GetFiles lists only the folder's top level, not subfolders.
            var files = Directory.GetFiles(
                Path.Combine(Application.streamingAssetsPath, Folder));

            files = files.Where(file => AssetUtils.CanImport(Path.GetExtension(file))).ToArray();

            StartCoroutine(LoadMedia(files).ToCoroutine());
        }

        private async UniTask LoadMedia(IEnumerable<string> files)
        {
            // Imports are awaited one at a time, so media is added in file-listing order.
            foreach (var file in files)
            {
                var reader = new PhysicalFileReader(file);

                var name = reader.FileName;
                
                var media = await AssetUtils
                    .GetImporter(reader, new AssetMetadata(name, name))
                    .Import<MediaAsset>();

                AddMedia(media);
            }
        }
    }
}
