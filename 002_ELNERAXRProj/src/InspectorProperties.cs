/*
 * Asset holding the drawer prefabs; FindInputPrefab picks the prefab that will draw a given
 * inspector property.
 */
using UnityEngine;

namespace ELNERA.XRProj
{
    public class InspectorProperties : ScriptableObject
    {
        public InspectorPropertyDrawerBase[] InputPrefabs;

        /// <summary>
        /// Array order is priority: the first prefab whose CanHandle accepts the property is
        /// returned, and false with null comes back when none does.
        /// </summary>
        public bool FindInputPrefab(InspectorProperty property, out InspectorPropertyDrawerBase inputPrefab)
        {
            foreach (var prefab in InputPrefabs)
            {
                if (prefab.CanHandle(property))
                {
                    inputPrefab = prefab;
                    return true;
                }
            }

            inputPrefab = null;
            return false;
        }
    }
}
