/*
 * Loads an asset-bundle project's scene by opening its bundle and awaiting an async load of the
 * "MainScene" asset.
 */
using System;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    [LoadProject(typeof(AssetBundleProject))]
    public class AssetBundleProjectLoader : XRProjectLoader<AssetBundleProject>
    {
        /// <summary>
        /// The bundle is kept after loading so Dispose can unload it later together with the scene
        /// it produced.
        /// </summary>
        private AssetBundle _bundle;
        
        protected override async UniTask<XRScene> Internal_LoadScene(AssetBundleProject project)
        {
            _bundle = project.LoadBundle();
            var rq = _bundle.LoadAssetAsync<XRScene>("MainScene");
            await rq;
            return (XRScene) rq.asset;
        }
        
        public override void Dispose()
        {
            _bundle.Unload(true);
        }
    }
}
