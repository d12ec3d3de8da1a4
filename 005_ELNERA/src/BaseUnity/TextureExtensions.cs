/*
 * Converts between render textures, textures, encoded image bytes and sprites. ToTexture2D copies
 * the GPU contents into a new readable texture, the byte-based methods decode images through
 * LoadImage, and each sprite is cut from the whole texture.
 */
using UnityEngine;

namespace ELNERA.BaseUnity {
  public static class TextureExtensions {
    public static Texture2D ToTexture2D(this RenderTexture renderTexture, TextureFormat format = TextureFormat.RGB24, bool mipMap = true, bool compress = true) {
      // ReadPixels reads from the active render texture, so this assignment must come before the
      // read.
      RenderTexture.active = renderTexture;

      var texture2D = new Texture2D(renderTexture.width, renderTexture.height, format, mipMap) {
        anisoLevel = 1,
      };

      texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
      if (compress)
        texture2D.Compress(true);

      // Apply uploads the read, and possibly compressed, pixels so the texture can be rendered.
      texture2D.Apply();

      return texture2D;
    }

    public static Texture2D CreateTexture(this byte[] bytes, TextureFormat format = TextureFormat.ARGB32) {
      // The 1x1 size is only a placeholder, because LoadImage resizes the texture to the decoded
      // image.
      var texture = new Texture2D(1, 1, format, false);
      texture.LoadImage(bytes);

      return texture;
    }

    public static Sprite ToSprite(this Texture2D texture, float pixelsPerInch = 100) {
      // The pivot (0.5, 0.5) is the texture's center; pixelsPerInch is passed to Sprite.Create as
      // its pixels-per-unit value.
      return texture.ToSprite(new Vector2(0.5f, 0.5f), pixelsPerInch);
    }

    public static Sprite ToSprite(this Texture2D texture, Vector2 pivot, float pixelsPerInch = 100) {
      var rect = new Rect(0, 0, texture.width, texture.height);
      return Sprite.Create(texture, rect, pivot, pixelsPerInch);
    }

    public static Sprite CreateSprite(byte[] bytes) {
      // Uses the default texture format and passes 100 explicitly, which matches the ToSprite
      // default.
      var texture = new Texture2D(1, 1);
      texture.LoadImage(bytes);

      return texture.ToSprite(100f);
    }
  }
}
