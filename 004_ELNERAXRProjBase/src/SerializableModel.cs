/*
 * Wraps a model prefab for serialization, exposing a PBR flag, a tree of serialization ids that
 * mirrors the transform hierarchy, and scale units and rotation that read and write through the
 * XRModel returned by GetPrefab. The id tree is rebuilt from the live hierarchy on every read. On
 * write it is pushed back onto the hierarchy by child index. Disposing a scene instance destroys
 * the meshes, textures and materials reachable from it before the base disposal runs.
 */
using System;
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using Sirenix.Utilities;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace ELNERA.XRProjBase
{
    public class XRModelAsset : XRPrefabAsset
    {
        [SerializeProperty]
        public bool IsPBR { get; set; }
        
        [SerializeProperty]
        public NodeData NodeIds
        {
            // Each read builds a new NodeData tree, so editing the returned object changes nothing
            // until it is assigned back.
            get => GetIdRecursive(GameObject.transform);
            set => SetIdRecursive(GameObject.transform, value);
        }

        [SerializeProperty]
        public WorkingUnits ScaleUnits { get => GetPrefab<XRModel>().ScaleUnits; set => GetPrefab<XRModel>().ScaleUnits = value; }

        [SerializeProperty]
        public Quaternion Rotation { get => GetPrefab<XRModel>().Rotation; set => GetPrefab<XRModel>().Rotation = value; }

        /// <summary>
        /// Walks depth-first, sizing Children to childCount so that Children[i] always matches
        /// GetChild(i).
        /// </summary>
        private NodeData GetIdRecursive(Transform target)
        {
            target.gameObject.TryGetSerializationId(out var id);
            var node = new NodeData { Id = id, Children = new NodeData[target.childCount] };
            for (int i = 0; i < target.childCount; i++)
            {
                node.Children[i] = GetIdRecursive(target.GetChild(i));
            }
            return node;
        }

        /// <summary>
        /// Children are matched by position. Recursion stops at any transform without a
        /// SerializationObject, which leaves its whole subtree unchanged.
        /// </summary>
        private void SetIdRecursive(Transform target, NodeData data)
        {
            target.TryGetSerializationObject(out SerializationObject id);

            if (id.IsRefNull()) return;

            id.Guid = data.Id;

            // Children beyond data.Children are skipped. For example, 3 transform children with 2
            // stored nodes leave the third child's id untouched.
            for (int i = 0; i < target.childCount; i++)
            {
                // There are times when the hierarchy will change due to parts being deleted?
                if (i >= target.childCount || i >= data.Children.Length)
                {
                    continue;
                }

                SetIdRecursive(target.GetChild(i), data.Children[i]);
            }
        }

        public XRModelAsset(Component comp) : base(comp)
        {
        }

        /// <summary>
        /// Objects that are null or not in a scene return early, which also skips base.Dispose.
        /// </summary>
        public override void Dispose()
        {
            if (GameObject == null || !GameObject.IsSceneObject())
            {
                return;
            }

            // Resources listed on CachedData are destroyed first; null lists are skipped through
            // the ?. operator.
            if (GameObject.TryGetComponent(out CachedData cached))
            {
                cached.data.meshes?.ForEach(UnityEngine.Object.DestroyImmediate);
                cached.data.textures?.ForEach(UnityEngine.Object.DestroyImmediate);
                cached.data.materials?.ForEach(UnityEngine.Object.DestroyImmediate);
            }
            
            // The true argument includes inactive children.
            foreach (var mf in GameObject.GetComponentsInChildren<MeshFilter>(true))
                UnityEngine.Object.DestroyImmediate(mf.sharedMesh);

            // One list is reused for every renderer; both the shared and the per-renderer material
            // lists go through Delete.
            List<Material> mats = new List<Material>();
            foreach (var renderer in GameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.GetSharedMaterials(mats);
                mats.ForEach(Delete);
                renderer.GetMaterials(mats);
                mats.ForEach(Delete);
            }
            
            // Destroys each material's main texture before the material itself and skips null
            // slots.
            void Delete(Material material)
            {
                if (material != null)
                {
                    UnityEngine.Object.DestroyImmediate(material.mainTexture);
                    UnityEngine.Object.DestroyImmediate(material);
                }
            }
            
            base.Dispose();
        }
    }

    /// <summary>
    /// Holds the Extra data whose meshes, textures and materials Dispose destroys.
    /// </summary>
    public class CachedData : MonoBehaviour
    {
        public Extra data;
    }
    
    /// <summary>
    /// One node per transform, with Children in the same order as the transform's children.
    /// </summary>
    public class NodeData
    {
        [SerializeProperty]
        public string Id { get; set; }
        [SerializeProperty]
        public NodeData[] Children { get; set; }
    }
}
