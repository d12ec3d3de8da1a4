/*
 * Keeps a copy of each registered material, keyed by the material's instance ID, so the material
 * can later be restored in full or have its color or transparency reset. AddState saves a new
 * Material built from the source, and RestoreState copies the saved properties back.
 */
using ELNERA.BaseUnity;
using ELNERA.RuntimeUtilities;
using UnityEngine;
using UnityEngine.Rendering;

namespace ELNERA.XRProjBase
{
    public class MaterialDefaultState : DefaultState<int, Material>
    {
        protected override void CopyProperties(Material objDefault, Material obj)
        {
            obj.CopyPropertiesFromMaterial(objDefault);
        }

        public void AddState(Material mat)
        {
            AddState(mat.GetInstanceID(), new Material(mat));
        }

        public void RestoreState(Material mat)
        {
            RestoreState(mat.GetInstanceID(), mat);
        }

        public Material GetState(Material mat)
        {
            return GetState(mat.GetInstanceID());
        }

        public void ResetColor(Material mat)
        {
            var copyMat = GetState(mat);
            mat.SetBaseColor(copyMat.GetBaseColor());
        }

        public void ResetTransparency(Material mat)
        {
            var copyMat = GetState(mat);

            // Only alpha is taken from the saved copy. For example, current color (1,0,0,0.3) with
            // saved alpha 1 becomes (1,0,0,1), and the saved alpha mode is applied as well.
            mat.SetBaseColor(mat.GetBaseColor().SetA(copyMat.GetBaseColor().a));
            mat.SetAlphaMode(copyMat.GetAlphaMode());
        }
    }
}
