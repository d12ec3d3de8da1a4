/*
 * Pairs a key with its text and the Language that owns it. The owner is null for placeholders made
 * for missing keys.
 */
namespace ELNERA.Localization
{
    public class Term
    {
        public string     Id;
        public string     Value;
        public Language Language;

        public Term(string id, string value, Language language)
        {
            Id    = id;
            Value = value;
            Language = language;
        }
    }
}
