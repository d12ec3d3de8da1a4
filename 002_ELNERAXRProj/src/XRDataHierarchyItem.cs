/*
 * Hierarchy item that lets a data object move only under the scene's folder whose FolderId is
 * "Data". That folder is located in Start.
 */
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
    public class XRDataHierarchyItem : MonoBehaviour, IHierarchyItem
    {
        private Transform _dataFolder;

        private void Start()
        {
            var scene = GetComponentInParent<XRScene>();
            var folders = scene.GetObjects<XRFolder>();
            // First throws if the scene holds no folder with that id.
            var folder = folders.First(f => f.FolderId == "Data");
            _dataFolder = folder.transform;
        }

        /// <summary>
        /// This relies on Start having cached the folder. The folder itself qualifies, because
        /// IsChildOf is true for the same transform.
        /// </summary>
        public bool CanChangeParent(Transform target, Transform targetParent)
            => targetParent.IsChildOf(_dataFolder);

        public void OnParentChanged(Transform oldParent, Transform newParent, int siblingIndex)
        {
        }
    }
}
