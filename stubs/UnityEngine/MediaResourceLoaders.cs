// Stand-in for Unity's import of image and audio files shipped under Resources/: registers the
// loaders that Resources.Load uses for textures, sprites (PNG/JPG) and audio clips (WAV/OGG).
using System.IO;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class MediaResourceLoaders
    {
        // Runs when the assembly loads, as Unity's importers are there before any script runs.
#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Register()
        {
            Resources.Loaders[typeof(Texture2D)] = LoadTexture;
            Resources.Loaders[typeof(Sprite)] = file =>
            {
                var texture = LoadTexture(file);
                return texture == null ? null : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            };
            Resources.Loaders[typeof(AudioClip)] = file =>
            {
                var ext = Path.GetExtension(file).ToLowerInvariant();
                var type = ext == ".wav" ? AudioType.WAV : ext == ".ogg" ? AudioType.OGGVORBIS : AudioType.UNKNOWN;
                return type == AudioType.UNKNOWN ? null : AudioClip.Decode(File.ReadAllBytes(file), type, Path.GetFileNameWithoutExtension(file));
            };
        }

        private static Texture2D LoadTexture(string file)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext != ".png" && ext != ".jpg" && ext != ".jpeg") return null;
            var texture = new Texture2D(2, 2);
            return texture.LoadImage(File.ReadAllBytes(file)) ? texture : null;
        }
    }
}
