/*
 * Imports .wav and .ogg files into AudioClips. The reader's bytes are written to a temporary file
 * under a fresh GUID name, then loaded back through UnityWebRequestMultimedia as a local file URL.
 * The extension picks the Unity AudioType, and the clip is named after the source file.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.IO;

namespace ELNERA.BaseUnity
{
    [ImportAsset(0, Category.Audio, new[] { ".wav", ".ogg" })]
    public class AudioImporter : MediaImporter<AudioAsset, AudioClip>
    {
        public AudioImporter(IFileReader reader, AssetMetadata meta) : base(reader, meta)
        {
        }

        protected override async UniTask<AudioClip> ImportMedia(IFileReader reader)
        {
            var content = await reader.ReadBytesAsync();

            // Keeps the source extension on the temp name because GetAudioType later chooses the
            // decoder from it.
            string fileFullName = GuidUtils.NewGuid() + reader.GetExtension();
            string path = Path.Combine(FileUtils.GetTempDirectory(), fileFullName);
            await UniTask.Run(() =>
             {
                 File.WriteAllBytes(path, content);
             });

            return await LoadAudioClip(path, reader.FileName);
        }


        /// <summary>
        /// Loads AudioClip from the file on specified path.
        /// </summary>
        /// <param name="filePath">Must contain an extension (others might work but not thoroughly tested).</param>
        /// <returns></returns>
        static async UniTask<AudioClip> LoadAudioClip(string filePath, string fileName = null)
        {
            using (var www = UnityWebRequestMultimedia.GetAudioClip(FixFilePath(filePath), GetAudioType(filePath)))
            {
                await www.SendWebRequest();

                var clip = DownloadHandlerAudioClip.GetContent(www);
                // Falls back to the path's file name, then to a fixed label, when no name is
                // passed.
                clip.name = fileName ?? Path.GetFileName(filePath) ?? "Unnamed clip";

                return clip;
            }
        }

        // Lowercases the extension so "Song.WAV" maps to WAV; an empty extension throws
        // ArgumentException, and any other unlisted one throws NotSupportedException.
        static AudioType GetAudioType(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLower();

            if (string.IsNullOrWhiteSpace(extension))
                throw new ArgumentException($"Extension \"{extension}\" is not valid", nameof(fileName));

            switch (extension)
            {
                case ".wav": return AudioType.WAV;
                case ".ogg": return AudioType.OGGVORBIS;
                default: throw new System.NotSupportedException($"Extension of type \"{extension}\" not supported by AudioMediaLoader");
            }
        }

        static string FixFilePath(string filePath)
        {
            return "file://" + filePath;
        }
    }
}
