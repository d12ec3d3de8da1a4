/*
 * Base component for clip volumes that select clipping variants of a material through shader
 * keywords. Each subclass names its keyword, writes its shader parameters and draws its own gizmo.
 * The base class enables that one keyword while disabling the rest of the set. It also decides
 * whether gizmos appear all the time or only while the object is selected.
 */
using UnityEngine;

namespace ELNERA.BaseUnity
{
    public abstract class ClipArea : MonoBehaviour
    {
        protected const string PLANE1 = "CLIP_PLANE1";
        protected const string PLANE2 = "CLIP_PLANE2";
        protected const string PLANE3 = "CLIP_PLANE3";
        protected const string PLANE4 = "CLIP_PLANE4";
        protected const string PLANE5 = "CLIP_PLANE5";
        protected const string PLANE6 = "CLIP_PLANE6";

        protected const string SPHERE = "CLIP_SPHERE";

        /// <summary>
        /// The complete keyword set, so switching modes can turn off whichever keyword was enabled
        /// before.
        /// </summary>
        private static readonly string[] AllKeywords =
        {
            PLANE1,
            PLANE2,
            PLANE3,
            PLANE4,
            PLANE5,
            PLANE6,
            SPHERE
        };

        public Color GizmoColor = Color.red;
        public bool DrawGizmosOnlyWhenSelected = true;

        public abstract string Keyword { get; }

        public abstract void SetShaderAttributes(Material material);
        public abstract void DrawGizmos();

        protected static int GetPropId(string property)
        {
            return Shader.PropertyToID(property);
        }

        /// <summary>
        /// Disables every other known keyword before enabling this area's keyword, which leaves one
        /// clip mode active on the material.
        /// </summary>
        protected void SetShaderKeywords(Material material)
        {
            for (int i = 0; i < AllKeywords.Length; i++)
            {
                string keyword = AllKeywords[i];
                if (keyword != Keyword && material)
                {
                    material.DisableKeyword(keyword);
                }
            }

            material.EnableKeyword(Keyword);
        }

        /// <summary>
        /// Turns off all clip keywords, which returns the material to its unclipped variant.
        /// </summary>
        public static void NoClipArea(Material material)
        {
            for (int i = 0; i < AllKeywords.Length; i++)
            {
                string keyword = AllKeywords[i];
                material.DisableKeyword(keyword);
            }
        }

        /// <summary>
        /// The two gizmo callbacks test DrawGizmosOnlyWhenSelected with opposite guards, so only
        /// one of them draws in either state.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (DrawGizmosOnlyWhenSelected)
            {
                return;
            }

            Gizmos.color = GizmoColor;
            DrawGizmos();
        }

        private void OnDrawGizmosSelected()
        {
            if (DrawGizmosOnlyWhenSelected == false)
            {
                return;
            }

            Gizmos.color = GizmoColor;
            DrawGizmos();
        }
    }
}
