using System;
using System.IO;
using System.Linq;
using ELNERA.BaseUnity;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Finds the ModelConverter for a file by its extension among the converters of the program.
    /// </summary>
    public static class ModelConverterUtils
    {
        private static readonly Type[] Converters = typeof(ModelConverter).GetAllTypes().ToArray();

        /// <summary>
        /// Every extension a converter takes, without its dot, as a file dialog filter lists them.
        /// </summary>
        public static string[] SupportedFormats => Converters
            .SelectMany(FormatsOf)
            .Select(format => format.TrimStart('.'))
            .Distinct()
            .ToArray();

        /// <summary>
        /// A new converter for the file; a ModelConvertException where none takes its extension.
        /// </summary>
        public static ModelConverter GetConverterFor(string path)
        {
            var extension = Path.GetExtension(path).ToLowerInvariant();
            var type = Converters.FirstOrDefault(t => FormatsOf(t).Contains(extension));
            if (type == null)
            {
                throw new ModelConvertException($"No converter for {extension} files");
            }

            return (ModelConverter)Activator.CreateInstance(type);
        }

        private static string[] FormatsOf(Type type) =>
            ((ConvertFormatsAttribute)Attribute.GetCustomAttribute(type, typeof(ConvertFormatsAttribute)))?.Formats
            ?? Array.Empty<string>();
    }
}
