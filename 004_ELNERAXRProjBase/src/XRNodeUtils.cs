/*
 * Extension that clones a node's GameObject and returns the clone's component of the same type.
 */
using ELNERA.XRSerializer;

namespace ELNERA.XRProjBase
{
    public static class XRNodeUtils
    {
        public static T CreateClone<T>(this T node) where T : XRNode
        {
            return node.gameObject.CreateClone().GetComponent<T>();
        }
    }
}
