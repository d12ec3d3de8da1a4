using System.Collections.Generic;
namespace ELNERA.XRProj
{
    /// <summary>
    /// Serialized tag data for a scene: the tags plus which objects each tag is applied to.
    /// </summary>
    [System.Serializable]
    public class TagFile
    {
        /// <summary>
        /// The name of the UserDataFile
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The list of TagObject that we currently used.
        /// </summary>
        public List<TagObject> TagObjects { get; set; } = new List<TagObject>();

        /// <summary>
        /// Save the mapping by the TagObject id-list TObjectId.
        /// </summary>
        public Dictionary<string, List<string>> SelectionMap { get; set; } = new Dictionary<string, List<string>>();
    }
}
