using ELNERA.BaseUnity;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// A tag of the media library: a name and a colour, under an id given when it is made; a
    /// tag file keeps the tags and the objects they are applied to.
    /// </summary>
    [System.Serializable]
    public class TagObject
    {
        public string Id { get; set; } = GuidUtils.NewGuid();
        public string Name { get; set; }
        public Color Color { get; set; }
    }
}
