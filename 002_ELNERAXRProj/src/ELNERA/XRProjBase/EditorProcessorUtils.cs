/*
 * Extension method that calls DisableHierarchy on each direct child of a transform, leaving the
 * transform itself as it is.
 */
using System;
using ELNERA.BaseUnity;
using ELNERA.XRProj;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ELNERA.XRProjBase
{
    public static class EditorProcessorUtils
    {
        public static void DisableChildrenHierarchy(this Transform target)
        {
            for (int i = 0; i < target.childCount; i++)
            {
                target.GetChild(i).DisableHierarchy();
            }
        }
    }
}
