/*
 * Registry built from ImportAsset attributes, mapping file extensions to importer types and
 * importer types to their versions. Extension lookups lower-case the query first. GetImporter uses
 * these maps to create the matching importer for a reader, and AssetImporter's constructor reads
 * its version from here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELNERA.BaseUnity
{
    public static partial class AssetUtils
    {
        private static IReadOnlyDictionary<Type, int> _versionMap;
        private static readonly IReadOnlyDictionary<string, Type> _extensionTypeMap;
        private static readonly IReadOnlyDictionary<Type, ImportAssetAttribute> _everyImportAssetAttribute;

        static AssetUtils()
        {
            _everyImportAssetAttribute = EveryImportAttributes();
            // Flattens each attribute's extension list into extension-to-importer pairs;
            // ToDictionary throws if two importers list the same extension. Keys are stored as
            // written, and lookups lower-case the query, so an entry matches only when written in
            // lower case, such as ".jpg".
            _extensionTypeMap = _everyImportAssetAttribute
                .SelectMany(pair => pair.Value.Extensions, (pair, s) => (s, pair.Key))
                .ToDictionary(tuple => tuple.s, tuple => tuple.Item2);

            _versionMap = _everyImportAssetAttribute
                .ToDictionary(pair => pair.Key, pair => pair.Value.ImporterVersion);
        }

        public static IEnumerable<string> GetAllSupportedExtensions()
        {
            return _extensionTypeMap.Keys;
        }

        /// <summary>
        /// An attribute is included when its category is one of those passed; with no arguments,
        /// nothing is returned.
        /// </summary>
        public static IEnumerable<string> GetSupportedExtensionsByCategory(params Category[] categories)
        {
            return _everyImportAssetAttribute
                .Values
                .Where(attribute => categories.Contains(attribute.Category))
                .SelectMany(attribute => attribute.Extensions);
        }

        public static bool CanImport(string extension) => TryGetImporterType(extension, out _);

        private static bool TryGetImporterType(string extension, out Type type)
        {
            return _extensionTypeMap.TryGetValue(extension.ToLower(), out type);
        }

        public static int GetImporterVersion(Type importerType)
        {
            return _versionMap[importerType];
        }

        public static int GetImporterVersion(string extension)
        {
            // Throws KeyNotFoundException for an extension with no importer; CanImport checks this
            // first.
            return _versionMap[_extensionTypeMap[extension.ToLower()]];
        }

        public static AssetImporter GetImporter(IFileReader reader, AssetMetadata meta)
        {
            var extension = reader.GetExtension();

            // The importer type must have a constructor taking (IFileReader, AssetMetadata), as
            // ImageImporter does, because Activator picks the constructor by these argument types.
            if (TryGetImporterType(extension.ToLower(), out var type))
                return (AssetImporter)Activator.CreateInstance(type, reader, meta);

            throw new Exception($"Could not import {extension}");
        }

        public static AssetImporter GetImporter(IFileReader reader)
        {
            // Starts from new metadata built from the file name.
            return GetImporter(reader, new AssetMetadata(reader.FileName));
        }
    }
}
