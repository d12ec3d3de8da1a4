using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRSerializer
{
    /// <summary>
    /// Sits on the root of a library prefab. Prepared once when the prefab is registered, it gives
    /// each node of the prefab an id made from the prefab's name and the node's place under the root,
    /// so the changes saved for its instances find the same nodes in every run.
    /// </summary>
    public class UnityPrefabSerialization : MonoBehaviour
    {
        public void PreparePrefab()
        {
            PrepareNode(transform, name);
        }

        private static void PrepareNode(Transform node, string id)
        {
            if (!node.TryGetSerializationObject(out var serObj))
            {
                return;
            }

            serObj.Guid = id;
            for (var i = 0; i < node.childCount; i++)
            {
                PrepareNode(node.GetChild(i), id + "/" + i);
            }
        }
    }
}
