/*
 * Image asset whose target is a Unity texture, exposing the texture's size, a serialized format
 * property and the texture itself as its one thumbnail.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public class ImageAsset : MediaAsset<Texture>, ITextureAsset
    {
        public int Width => Target.width;
        public int Height => Target.height;

        [SerializeProperty] public TextureFormat Format { get; set; } = TextureFormat.RGBA32;

        protected override IEnumerable<Texture2D> GetThumbnails()
        {
            // Yields null when the target is not a Texture2D.
            yield return Target as Texture2D;
        }

        public override void Dispose()
        {
            // The texture is destroyed before the base cleanup runs.
            Object.DestroyImmediate(Target);
            base.Dispose();
        }
    }
}
