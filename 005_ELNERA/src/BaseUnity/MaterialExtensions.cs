/*
 * Wraps common material shader properties (blend factors, depth write, culling, alpha clip, base
 * color and base map) in typed get/set extensions, using property IDs cached once as static fields
 * so each call skips the string lookup. The opaque and transparent presets both go through one
 * private Setup, which writes the surface value, the RenderType tag, the blend factors, depth
 * write and the render queue together so they stay consistent. UpdateAlphaMode reads the stored
 * surface value back and reapplies the matching preset.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace ELNERA.BaseUnity {
  public static class MaterialExtensions {

    private static readonly int SrcBlend = Shader.PropertyToID("_SrcBlend");
    private static readonly int DstBlend = Shader.PropertyToID("_DstBlend");
    private static readonly int ZWrite = Shader.PropertyToID("_ZWrite");

    /// <summary>
    /// Public so callers can use the same IDs directly; the other three IDs are used only by the
    /// setters in this class.
    /// </summary>
    public static readonly int CullMode = Shader.PropertyToID("_Cull");
    public static readonly int Surface = Shader.PropertyToID("_Surface");
    public static readonly int Cutoff = Shader.PropertyToID("_Cutoff");
    public static readonly int AlphaClip = Shader.PropertyToID("_AlphaClip");
    public static readonly int BaseColor = Shader.PropertyToID("_BaseColor");
    public static readonly int BaseMap = Shader.PropertyToID("_BaseMap");

    public static float GetCutoff(this Material material) {
      return material.GetFloat(Cutoff);
    }

    public static void SetCutoff(this Material material, float value) {
      material.SetFloat(Cutoff, value);
    }

    public static bool GetAlphaClip(this Material material) {
      // The property is stored as a float, so any positive value counts as enabled; SetAlphaClip
      // writes exactly 1 or 0.
      return material.GetFloat(AlphaClip) > 0f;
    }

    public static void SetAlphaClip(this Material material, bool value) {
      material.SetFloat(AlphaClip, value ? 1f : 0f);
    }

    public static CullMode GetCull(this Material material) {
      return (CullMode)material.GetInt(CullMode);
    }

    public static void SetCull(this Material material, CullMode mode) {
      material.SetInt(CullMode, (int)mode);
    }

    public static void SetSrcBlend(this Material material, BlendMode mode) {
      material.SetInt(SrcBlend, (int)mode);
    }

    public static BlendMode GetSrcBlend(this Material material) {
      return (BlendMode)material.GetInt(SrcBlend);
    }

    public static BlendMode GetDstBlend(this Material material) {
      return (BlendMode)material.GetInt(DstBlend);
    }

    public static bool GetZWrite(this Material material) {
      // Only a stored value of exactly 1 reads as enabled, which matches what SetZWrite writes.
      return material.GetInt(ZWrite) == 1;
    }

    public static void SetDstBlend(this Material material, BlendMode mode) {
      material.SetInt(DstBlend, (int)mode);
    }

    public static void SetZWrite(this Material material, bool zWrite) {
      material.SetInt(ZWrite, zWrite ? 1 : 0);
    }

    public static Color GetBaseColor(this Material material) {
      return material.GetColor(BaseColor);
    }

    public static void SetBaseColor(this Material material, Color color) {
      material.SetColor(BaseColor, color);
    }

    public static Texture GetBaseMap(this Material material) {
      return material.GetTexture(BaseMap);
    }

    public static void SetBaseMap(this Material material, Texture texture) {
      material.SetTexture(BaseMap, texture);
    }

    public static void SetAlphaMode(this Material material, SurfaceType alphaMode) {
      // Only Opaque selects the opaque preset; every other value falls into the transparent branch
      // with depth writing turned off.
      switch (alphaMode) {
        case SurfaceType.Opaque:
          material.MakeOpaque();
          break;
        default:
          material.MakeTransparent(false);
          break;
      }
    }

    public static void MakeTransparent(this Material material, bool zWrite) {
      // Standard alpha blending: the result is source times alpha plus destination times one minus
      // alpha, drawn in the Transparent queue (3000).
      material.Setup(SurfaceType.Transparent, BlendMode.SrcAlpha, BlendMode.OneMinusSrcAlpha, zWrite, RenderQueue.Transparent);
    }

    public static void MakeOpaque(this Material material) {
      // Blend One/Zero makes the source overwrite the destination, with depth writes on and the
      // Geometry queue (2000).
      material.Setup(SurfaceType.Opaque, BlendMode.One, BlendMode.Zero, true, RenderQueue.Geometry);
    }

    /// <summary>
    /// Applies every setting of a preset in one place, so the surface value, tag, blend factors,
    /// depth write and queue cannot be set out of step with one another.
    /// </summary>
    private static void Setup(this Material material, SurfaceType mode, BlendMode srcBlend, BlendMode dstBlend, bool zWrite, RenderQueue queue) {
      material.SetInt(Surface, (int)mode);
      material.SetRenderTypeTag(mode);
      material.SetSrcBlend(srcBlend);
      material.SetDstBlend(dstBlend);
      material.SetZWrite(zWrite);
      material.renderQueue = (int)queue;
    }

    public static void SetRenderTypeTag(this Material material, SurfaceType mode) {
      // The tag value is the enum member's name, so Opaque gives "Opaque" and Transparent gives
      // "Transparent".
      material.SetOverrideTag("RenderType", mode.ToString());
    }

    public static SurfaceType GetAlphaMode(this Material material) {
      return (SurfaceType)material.GetInt(Surface);
    }

    public static void UpdateAlphaMode(this Material material) {
      // The check skips shaders that lack the surface property, where GetInt would have no stored
      // mode to read.
      if (material.HasProperty(Surface)) {
        material.SetAlphaMode(material.GetAlphaMode());
      }
    }
  }
}
