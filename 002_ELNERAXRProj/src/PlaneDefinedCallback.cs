/*
 * Callback that receives a plane's defining vertices and its up vector.
 */
using UnityEngine;

namespace ELNERA.XRProj
{
    public delegate void PlaneDefinedCallback(Vector3[] verts, Vector3 upVector);
}
