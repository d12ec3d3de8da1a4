using System;
using System.IO;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A .glb is already the format the model library keeps, so its conversion is a copy. glTF
    /// measures in metres, with physically based materials and Y up.
    /// </summary>
    [ConvertFormats(new string[]
    {
        ".glb",
    })]
    public class GlbConverter : ModelConverter
    {
        public override float GetScaleUnits() => 1f;

        public override bool PBR() => true;

        public override Quaternion GetDefaultRotation() => Quaternion.identity;

        public override async UniTask Convert(string input, string output, Action<float> onProgress, object extraData = null)
        {
            await UniTask.SwitchToThreadPool();
            File.Copy(input, output, true);
            await UniTask.SwitchToMainThread();
            onProgress(1f);
        }
    }
}
