using System;
using System.Reflection;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Converts model files of the formats named by its ConvertFormats attribute into a .glb.
    /// </summary>
    public abstract class ModelConverter
    {
        /// <summary>
        /// The formats of the converter's ConvertFormats attribute; none without one.
        /// </summary>
        public string[] Extensions => GetType().GetCustomAttribute<ConvertFormatsAttribute>()?.Formats ?? Array.Empty<string>();

        /// <summary>
        /// The size of one unit of the converted model in metres.
        /// </summary>
        public abstract float GetScaleUnits();

        /// <summary>
        /// Whether the converted materials are physically based.
        /// </summary>
        public abstract bool PBR();

        public abstract Quaternion GetDefaultRotation();

        /// <summary>
        /// Writes the .glb of input to output, reporting progress from 0 to 1; a failure throws
        /// (a ModelConvertException where the converter reports it). extraData holds the
        /// converter's settings.
        /// </summary>
        public abstract UniTask Convert(string input, string output, Action<float> onProgress, object extraData = null);
    }
}
