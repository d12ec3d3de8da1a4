/*
 * Base for importers that turn a file reader and its metadata into an asset, first migrating older
 * serialized data one version at a time up to the importer's own version. Subclasses supply
 * Internal_Import. Callers use Import, which runs the migration loop, reports progress 0 and 1
 * around the subclass work and stores the result in Asset. GetProp and TryGetProp read values from
 * the metadata.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public abstract class AssetImporter
    {
        #region Events

        /// <summary>
        /// Gets every value passed to ProgressUpdated; Import itself sends 0 before Internal_Import
        /// and 1 after it.
        /// </summary>
        public event Action<float> OnProgress;

        #endregion

        #region Properties

        public int Version { get; }
        public AssetMetadata Meta { get; }
        public IFileReader Reader { get; private set; }
        public IXRAsset Asset { get; protected set; }

        #endregion

        #region Constructors

        public AssetImporter(IFileReader reader, AssetMetadata meta)
        {
            // The version is looked up by the concrete subclass type, so each importer reads the
            // version from its own ImportAsset attribute.
            Version = AssetUtils.GetImporterVersion(GetType());
            Reader = reader;
            Meta = meta;
        }

        #endregion

        #region Methods

        public async UniTask<IXRAsset> Import()
        {
            // Each pass applies the updater for the current serialized version, and the base
            // UpdateMeta raises it by one; for example, metadata at 0 with Version 2 runs the
            // updater for 0 and then the one for 1.
            while (Meta.SerializedVersion < Version)
            {
                var updater = AssetUpdaterUtils.GetUpdater(this, Meta.SerializedVersion);
                if (updater == null)
                {
                    throw new Exception(
                        $"You must have an updater for {GetType().Name} that updates version {Meta.SerializedVersion}");
                }

                updater.UpdateMeta(Meta);
                // The reader is replaced so that Internal_Import reads the migrated data rather
                // than the original.
                Reader = updater.UpdateData(Reader);
            }

            ProgressUpdated(0);

            Asset = await Internal_Import();

            ProgressUpdated(1);

            return Asset;
        }


        public async UniTask<TAsset> Import<TAsset>() where TAsset : IXRAsset
        {
            // An imported asset of another type fails at this cast.
            return (TAsset)await Import();
        }

        protected abstract UniTask<IXRAsset> Internal_Import();

        public T GetProp<T>(string propName, T defaultValue = default)
        {
            return Meta.GetProperty(propName, defaultValue);
        }

        public bool TryGetProp<T>(string propName, out T result)
        {
            return Meta.TryGetProp(propName, out result);
        }

        protected void ProgressUpdated(float progress)
        {
            OnProgress?.Invoke(progress);
        }

        #endregion
    }
}
