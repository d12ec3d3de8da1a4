/*
 * Maps serialized type names to sprites and looks up the icon for a given type.
 */
using System;
using System.Linq;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// Scene object icon service, managing different icon data for different types
    /// </summary>
    public class TypeIconService<TIconData> : MonoBehaviour, ITypeIconService 
        where TIconData : ITypeIconData
    {
        public TIconData[] Icons;

        /// <summary>
        /// Checks entries in array order and returns the first whose type is the given type or a
        /// base of it, so a base entry listed before a derived one hides it. Names that do not
        /// resolve are skipped, and when nothing matches an error is logged and null returned.
        /// </summary>
        public Sprite GetIcon(Type type)
        {
            foreach (var data in this.Icons)
            {
                var dataType = Type.GetType(data.TypeName);
                if (dataType is null)
                {
                    continue;
                }

                if (dataType.IsAssignableFrom(type))
                {
                    return data.Icon;
                }
            }

            Debug.LogError("Icon for " + type.Name + " could not be found");

            return null;
        }

        private static bool ValidateUniqueNames(TIconData[] dataArray)
        {
            return dataArray.GroupBy(data => data.TypeName).All(dataGroup => dataGroup.Count() <= 1);
        }
    }
}
