/*
 * Builds the static table that picks a loader type for each project type, from the types TypeUtils
 * returns for IXRProjectLoader.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ELNERA.BaseUnity;

namespace ELNERA.XRProjBase
{
    public partial class XRProjectLoaderService
    {
        /// <summary>
        /// Maps each project type named by a loader's <see cref="LoadProjectAttribute"/> to that loader.
        /// </summary>
        private static void InitializeManagersMap()
        {
            var map = new Dictionary<Type, Type>();
            foreach (var loaderType in TypeUtils.GetAllTypes(typeof(IXRProjectLoader)))
            {
                var attribute = loaderType.GetCustomAttribute<LoadProjectAttribute>();
                // Loader types without the attribute get no entry.
                if (attribute != null)
                {
                    // The indexer is used rather than Add, so when two loaders name one project
                    // type the later one wins and nothing throws.
                    map[attribute.ProjectType] = loaderType;
                }
            }

            // The table is assigned only once it is fully built.
            _loadersMap = map;
        }
    }
}
