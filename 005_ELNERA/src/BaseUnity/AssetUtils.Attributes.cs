using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ELNERA.BaseUnity
{
    public static partial class AssetUtils
    {
        /// <summary>
        /// Every importer type that carries an [ImportAsset] attribute, with that attribute.
        /// </summary>
        private static IReadOnlyDictionary<Type, ImportAssetAttribute> EveryImportAttributes()
        {
            return TypeUtils.GetAllTypes(typeof(AssetImporter))
                .Select(type => (type, attribute: type.GetCustomAttribute<ImportAssetAttribute>(false)))
                .Where(pair => pair.attribute != null)
                .ToDictionary(pair => pair.type, pair => pair.attribute);
        }
    }
}
