/*
 * Picks a language id for first launch when nothing is saved in PlayerPrefs. The current method
 * matches the PreciseLocale id against the loaded language ids and falls back to "en-US".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ELNERA.Localization
{
	public class SystemLanguageUtils
	{
		private static readonly Dictionary<SystemLanguage, string> LanguageMap = new Dictionary<SystemLanguage, string>
		{
			{ SystemLanguage.English,  "en-US" },
			{ SystemLanguage.Portuguese,  "pt-BR" }
		};

		/// <summary>
		/// Maps Application.systemLanguage through LanguageMap and falls back to the English entry.
		/// </summary>
		[System.Obsolete]
		public static string GetCurrent()
		{
			var current = Application.systemLanguage;
			if (!LanguageMap.TryGetValue(current, out var result))
			{
				return LanguageMap[SystemLanguage.English];
			}

			return result;
		}
		
		public static string GetSystemCurrent()
		{
			// Underscores become hyphens, so a value of pt_BR becomes pt-BR to match ids in that
			// form.
			var language = PreciseLocale.GetLanguageID().Replace("_", "-");
			var supportedLanguages = LocalizationSource.Instance.LanguageIds;
			
			// An exact id match comes first, and otherwise the first loaded id that contains
			// PreciseLocale.GetLanguage() as a substring is used.
			var match = supportedLanguages.Contains(language)
				? language
				: supportedLanguages.FirstOrDefault(auxLanguage => auxLanguage.Contains(PreciseLocale.GetLanguage()));
			
			if (!string.IsNullOrEmpty(match))
			{
				return match;
			}

			return "en-US";
		}
	}

}
