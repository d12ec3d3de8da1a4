/*
 * Registers an importer class with a version, a category and the file extensions it handles;
 * AssetUtils reads these attributes to build its lookup tables.
 */
using System;

namespace ELNERA.BaseUnity
{
    public class ImportAssetAttribute : Attribute
    {
        public int ImporterVersion { get; }
        public string[] Extensions { get; }
        public Category Category { get; }

        public ImportAssetAttribute(int order, Category category, params string[] extensions)
        {
            Category = category;
            Extensions = extensions;
            // The first argument becomes the importer version, which Import compares with the
            // metadata's serialized version.
            ImporterVersion = order;
        }

        public ImportAssetAttribute(Category category, params string[] extensions) : this(0, category, extensions)
        {
        }

        /// <summary>
        /// With this overload, Category keeps its default value.
        /// </summary>
        public ImportAssetAttribute(int importerVersion, params string[] extensions)
        {
            Extensions = extensions;
            ImporterVersion = importerVersion;
        }
    }
}
