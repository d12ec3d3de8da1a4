/*
 * Holds a file-type filter's display name and its extensions.
 */
using System.Collections.Generic;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }

        /// <summary>
        /// Flattens several extension arrays, in order, into one array. For example, {"png"} and
        /// {"jpg","jpeg"} give png, jpg, jpeg.
        /// </summary>
        public ExtensionFilter(string filterName, params string[][] filterExtensions)
        {
            Name = filterName;
            List<string> extensions = new List<string>();

            foreach (string[] e in filterExtensions)
            {
                extensions.AddRange(e);
            }

            Extensions = extensions.ToArray();
        }
    }
}
