// Stand-in for UnityEngine.Renderer: its shared or own materials copied into a list.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Renderer
    {
        public void GetSharedMaterials(List<Material> result)
        {
            result.Clear();
            result.AddRange(sharedMaterials);
        }

        public void GetMaterials(List<Material> result)
        {
            result.Clear();
            result.AddRange(materials);
        }
    }
}
