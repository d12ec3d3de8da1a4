/*
 * Marks an AssetUpdater with the importer type it migrates; AssetUpdaterUtils groups updaters by
 * ImporterType.
 */
using System;

namespace ELNERA.BaseUnity
{
    public class UpdaterAssetAttribute : Attribute
    {
        public int FromVersion { get; }
        public Type ImporterType { get; }

        public UpdaterAssetAttribute(Type importerType, int fromVersion)
        {
            FromVersion = fromVersion;
            ImporterType = importerType;
        }
    }
}
