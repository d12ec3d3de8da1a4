using System.Collections.Generic;
using UnityEngine;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// The meshes, textures and materials created when a model was imported, kept on the model
    /// by <see cref="CachedData"/> so that disposing of the model destroys them.
    /// </summary>
    [System.Serializable]
    public class Extra
    {
        public List<Mesh> meshes;
        public List<Texture2D> textures;
        public List<Material> materials;
    }
}
