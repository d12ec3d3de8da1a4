/*
 * Names a string-to-string dictionary type that adds no members.
 */
using System.Collections.Generic;

namespace ELNERA.Localization
{
    public class LanguageTerms : Dictionary<string, string> { }
}
