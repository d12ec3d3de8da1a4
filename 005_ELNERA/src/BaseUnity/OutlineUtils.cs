using UnityEngine;

namespace ELNERA.BaseUnity {
    /// <summary>
    /// Builds an inactive copy of the target's renderer hierarchy, flattened under one holder, and
    /// returns the OutlineGroup added to it.
    /// </summary>
    public static class OutlineUtils {
        public static OutlineGroup CreateOutline(GameObject target, bool outlineOnly = true) {
            // Setup
            Transform meshTransform = target.transform;
            // The holder sits beside the target under the same parent, so the copied transform
            // lines up in world space.
            GameObject outlineHolder = new GameObject(target.name + "_Outline");
            Transform outlineTransform = outlineHolder.transform;
            outlineTransform.gameObject.SetActive(false); // deactivate the gameobject while making the outlines, for faster processing
            outlineTransform.parent = meshTransform.parent;
            outlineTransform.CopyTransformation(meshTransform); // copy position, rotation and scale

            Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
            
            // Each renderer becomes a direct child of the holder, whatever its depth in the
            // original hierarchy.
            foreach (Renderer r in renderers) {
                // for outlines to work nicely, they need to preserve the original game object transformation (e.g. pos, rotation)
                GameObject outlineChild = new GameObject(r.name); // set the same name. This matters when game objects call this method multiple times, => meshes will have same order =)
                Transform rendererTransform = r.transform;
                
                // Position (parenting to get position right)
                Vector3 outlinePos = meshTransform.InverseTransformPoint(rendererTransform.position);
                // Rotation relative to the target root, so the child keeps its world rotation once
                // parented under the holder.
                Quaternion outlineRot = Quaternion.Inverse(meshTransform.rotation) * rendererTransform.rotation;
                
                Transform outlineChildTransform = outlineChild.transform;
                outlineChildTransform.parent = outlineTransform;
                outlineChildTransform.localPosition = outlinePos;
                outlineChildTransform.localRotation = outlineRot;
                // lossyScale is divided by the holder's scale, so the child keeps its world scale
                // under the holder.
                Vector3 rendererScale = rendererTransform.lossyScale;
                Vector3 holderScale = meshTransform.lossyScale;
                outlineChildTransform.localScale = new Vector3(rendererScale.x / holderScale.x, rendererScale.y / holderScale.y, rendererScale.z / holderScale.z);
                
                // Other renderer component changes
                if (r is MeshRenderer childrenRenderer) {
                    var newRenderer = outlineChild.AddComponent<MeshRenderer>();
                    // Empty material slots matching the original count keep one slot per submesh;
                    // the materials themselves are left null.
                    newRenderer.sharedMaterials = new Material[childrenRenderer.sharedMaterials.Length];
                
                    var filter = r.GetComponent<MeshFilter>();
                    // Assumes every MeshRenderer has a MeshFilter; a missing one throws here.
                    outlineChild.AddComponent<MeshFilter>().sharedMesh = filter.sharedMesh;
                    // A zero rendering layer mask keeps the copy out of every rendering layer.
                    newRenderer.renderingLayerMask = 0;
                } else if (r is SkinnedMeshRenderer skinnedMeshRenderer) {
                    var newRenderer = outlineChild.AddComponent<SkinnedMeshRenderer>();
                    newRenderer.sharedMaterials = new Material[skinnedMeshRenderer.sharedMaterials.Length];
                    // Bones are not copied, so the skinned copy renders its bind pose.
                    newRenderer.sharedMesh = skinnedMeshRenderer.sharedMesh;
                    newRenderer.renderingLayerMask = 0;
                }
            }

            OutlineGroup outline = outlineTransform.AddComponent<OutlineGroup>();
            outline.OutlineOnly = outlineOnly;
            // The outline only becomes active after OutlineOnly is set, so its enable logic sees
            // the final value.
            outlineTransform.gameObject.SetActive(true);
            return outline;
        }
    }
}
