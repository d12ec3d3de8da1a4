/*
 * Media source built from assets listed in the editor. On Awake each asset goes through GetData,
 * and when the subclass calls back, the result is wrapped as a TResult media under the entry's Id
 * and the asset's name.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace ELNERA.BaseVR
{
    using BaseUnity;
    
    public abstract class ProjectAssetSource<TAsset, TResult, TAssetInfo> : MediaSource 
        where TAsset : UnityEngine.Object
        where TResult : MediaAsset
        where TAssetInfo : AssetInfo<TAsset>
    {
        public TAssetInfo[] Assets;

        [SerializeField, FormerlySerializedAs("Id")]
        private string _id;
        
        public abstract void GetData(TAsset asset, Action<UnityEngine.Object> onReady);

        public override string Id => _id;

        protected override void Awake()
        {
            base.Awake();
            
            foreach (var info in Assets)
            {
                var asset = info.Asset;
                // The callback may run later, and it captures each entry's own info and asset. Two
                // entries with the same Id make AddMedia throw.
                GetData(asset, result =>
                {
                    AddMedia(MediaAsset.Create<TResult>(result, info.Id, asset.name));
                });
            }
        }
    }
    
    [Serializable]
    public class AssetInfo<TAsset> where TAsset : UnityEngine.Object
    {
        public string Id;
        public TAsset Asset;
    }
}
