using System;

namespace ELNERA.BaseUnity {
  public static class StringExtensions {
    public static bool IsNullOrEmpty(this string @string) =>
      string.IsNullOrEmpty(@string);

    public static string SelfOrNull(this string @string) =>
      !string.IsNullOrEmpty(@string) ? @string : null;

    /// <summary>
    /// Tries "name", then "name (1)", "name (2)" and so on until nameExists returns false. It never
    /// ends if nameExists always returns true.
    /// </summary>
    public static string GetUniqueName(this string name, Func<string, bool> nameExists) {
      var i = 1;
      var baseName = name;

      while (nameExists(name))
        name = $"{baseName} ({i++})";

      return name;
    }

    /// <summary>
    /// "TextureAnimation" becomes "Texture Animation"; a run of capitals stays together
    /// ("XRModelPart" becomes "XR Model Part").
    /// </summary>
    public static string SplitByCapitals(this string @string) =>
      System.Text.RegularExpressions.Regex.Replace(@string, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
  }
}
