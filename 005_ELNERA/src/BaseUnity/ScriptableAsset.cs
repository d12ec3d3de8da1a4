/*
 * Gives ScriptableObject assets a string id and a name, with a factory that fills in a new GUID
 * and a type-based default name when none are given.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public class ScriptableAsset : ScriptableObject, IXRAsset
    {
        [SerializeField, IgnoreField]
        private string _assetId;
        public string AssetId { get => _assetId; set => _assetId = value; }
        public virtual string Name { get => name; set => name = value; }

        [JsonIgnore]
        public virtual bool IsPersistent { get; set; } = true;

        public virtual void Dispose()
        {
            DestroyImmediate(this);
        }
        public static TAsset New<TAsset>(string id = null, string name = null) where TAsset : ScriptableAsset
        {
            var asset = CreateInstance<TAsset>();
            asset.AssetId = !string.IsNullOrEmpty(id) ? id : GuidUtils.NewGuid();
            // For example, New<AudioAsset>() with no name is named "NewAudioAsset".
            asset.Name = !string.IsNullOrEmpty(name) ? name : "New" + typeof(TAsset).Name;
            return asset;
        }
        /// <summary>
        /// Unity calls Reset when the asset is reset in the editor, which gives it a new id.
        /// </summary>
        void Reset()
        {
            _assetId = GuidUtils.NewGuid();
        }
    }
}
