using System.Collections.Generic;

namespace ELNERA.XRProjBase
{
    /// <summary>
    /// Represents a track item that scrolls the textures of an <see cref="XRRenderer"/>.
    /// </summary>
    public class UVTrack : ActionTrack<XRRenderer, UVClip>
    {
        protected override IEnumerable<AnimatedProperty> Internal_CollectAnimatedProperties()
        {
            // The getter returns null, and any assigned value is ignored; setting it puts back the
            // tiling and offset that the renderer's materials are saved with.
            yield return new AnimatedProperty(Target, "UV", () => null, _ => RestoreDefaultUV());
        }

        public void RestoreDefaultUV()
        {
            foreach (var data in Target.XrMaterials)
            {
                Target.UpdateUV(data);
            }
        }
    }
}
