/*
 * Imports a file through the subclass's ImportMedia and names the media object after the file
 * name, extension included. It then wraps the media in a MediaAsset whose thumbnails are built on
 * creation.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public abstract class MediaImporter<TAsset, TMedia> : AssetImporter<TAsset> where TAsset : MediaAsset where TMedia : Object
    {
        public MediaImporter(IFileReader reader, AssetMetadata meta) : base(reader, meta)
        {
        }

        protected sealed override async UniTask<TAsset> Internal_Import(IFileReader reader)
        {
            var media = await ImportMedia(reader);
            media.name = reader.FileName;
            // The asset keeps the id and name of its metadata.
            var asset = MediaAsset.Create<TAsset>(media, Meta.Id, Meta.Name);

            return asset;
        }

        protected abstract UniTask<TMedia> ImportMedia(IFileReader reader);
    }
}
