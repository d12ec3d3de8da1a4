using UnityEngine;

namespace ELNERA.BaseUnity
{
    /// <summary>
    /// Maps a vertex from one space to another, such as a transform's InverseTransformPoint.
    /// </summary>
    public delegate Vector3 TransformVertexFunc(Vector3 vertex);
}
