// Stand-in for TextMesh Pro's 3D text renderer: the MeshRenderer that draws it (nothing is drawn here).
using UnityEngine;

namespace TMPro
{
    public partial class TextMeshPro
    {
        public new Renderer renderer => GetComponent<Renderer>() ?? gameObject.AddComponent<MeshRenderer>();
    }
}
