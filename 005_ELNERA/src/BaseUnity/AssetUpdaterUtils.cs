/*
 * Builds a map, once per process, from each importer type to the updater types that target it,
 * found by reflection over AssetUpdater subclasses and ordered by the version they upgrade from.
 * GetUpdater then picks one by importer type and list index and creates a new instance.
 */
using System;
using System.Collections.Generic;
using Sirenix.Utilities;

namespace ELNERA.BaseUnity
{
    public class AssetUpdaterUtils
    {
        #region Statics

        private static readonly Dictionary<Type, List<Type>> UpdaterMap;

        static AssetUpdaterUtils()
        {
            UpdaterMap = new Dictionary<Type, List<Type>>();

            var types = TypeUtils.GetAllTypes(typeof(AssetUpdater), false);

            foreach (var type in types)
            {
                // Each updater type is expected to carry this attribute, and its ImporterType
                // becomes the map key.
                var attribute = type.GetCustomAttribute<UpdaterAssetAttribute>();
                var importerType = attribute.ImporterType;

                if (!UpdaterMap.TryGetValue(importerType, out var updaterList))
                {
                    updaterList = new List<Type>();
                    UpdaterMap.Add(importerType, updaterList);
                }

                // Updaters are stored sorted by FromVersion below, so list
                // position stands for the version they upgrade from.
                updaterList.Add(type);
            }

            foreach (var updaterList in UpdaterMap.Values)
            {
                // Sorts each list in ascending FromVersion order, so updaters with FromVersion 2,
                // 0 and 1 end up in the order 0, 1, 2.
                updaterList.Sort((a, b) => a.GetCustomAttribute<UpdaterAssetAttribute>().FromVersion
                    .CompareTo(b.GetCustomAttribute<UpdaterAssetAttribute>().FromVersion));
            }
        }

        #endregion

        #region Methods

        public static AssetUpdater GetUpdater(AssetImporter importer, int fromVersion)
        {
            var importerType = importer.GetType();

            // fromVersion is used directly as a list index. It therefore selects the matching
            // updater only when the versions start at 0 with no gaps. An importer type that is not
            // in the map, or an index that is out of range, throws.
            return (AssetUpdater)Activator.CreateInstance(UpdaterMap[importerType][fromVersion]);
        }

        #endregion
    }
}
