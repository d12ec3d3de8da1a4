// Stand-in for the PreciseLocale plugin: reads the system locale from the environment (LANG, e.g.
// "pt_BR.UTF-8"), as the plugin reads it from the operating system.
using System;

public static partial class PreciseLocale
{
    private static string Locale
    {
        get
        {
            var lang = Environment.GetEnvironmentVariable("LANG");
            if (string.IsNullOrEmpty(lang) || lang == "C" || lang == "POSIX") return "en_US";
            return lang.Split('.', '@')[0];
        }
    }

    /// <summary>The language and region, e.g. "pt_BR".</summary>
    public static string GetLanguageID() { return Locale; }

    /// <summary>The language alone, e.g. "pt".</summary>
    public static string GetLanguage() { return Locale.Split('_', '-')[0]; }

    public static string GetRegion() { var parts = Locale.Split('_', '-'); return parts.Length > 1 ? parts[1] : ""; }
}
