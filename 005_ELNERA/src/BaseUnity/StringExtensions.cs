/*
 * Provides null-or-empty string helpers and generates a unique name by adding a counter until a
 * lookup reports the name as free.
 */
using System;

namespace ELNERA.BaseUnity {
  public static class StringExtensions {
    public static bool IsNullOrEmpty(this string @string) =>
      string.IsNullOrEmpty(@string);

    public static string SelfOrNull(this string @string) =>
      !string.IsNullOrEmpty(@string) ? @string : (string)null;

    public static string GetUniqueName(string name, Func<string, bool> nameExists) {
      var i = 1;
      var baseName = name;

      // Appends an increasing counter to the base name: if "Item" and "Item (1)" exist, the result
      // is "Item (2)".
      while (nameExists(name))
        name = $"{baseName} ({i++})";

      return name;
    }
  }
}
