/*
 * Turns off shadow receiving and casting and both light-probe and reflection-probe sampling on a
 * renderer.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace ELNERA.BaseUnity {
  public static class RendererExtensions {
    public static void DisableShadowsAndReflections(this Renderer renderer) {
      // Shadows and Reflection
      renderer.receiveShadows = false;
      renderer.shadowCastingMode = ShadowCastingMode.Off;
      renderer.lightProbeUsage = LightProbeUsage.Off;
      renderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
    }
  }
}
