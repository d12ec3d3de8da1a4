/*
 * Holds one language's terms by id and fills or empties them from CSV assets read with CSVReader,
 * taking a row's first field as key and second as value. Keys are lowercased on load, the first
 * value for a key wins, and later repeats only log a warning.
 */
using System.Collections.Generic;

using UnityEngine;

namespace ELNERA.Localization
{
    public class Language
    {
        public string LanguageId { get; set; }
        public string Name         { get; set; }

        public          Dictionary<string, Term> Terms;

        public Language(string languageId, string name)
        {
            LanguageId = languageId;
            Name         = name;
            Terms      = new Dictionary<string, Term>();
        }

        public void AddTerm(string id, string value)
        {
            
            // A repeated id keeps the earlier term; a repeated "id" is skipped without a warning.
            if (Terms.ContainsKey(id) == false)
            {
                Terms.Add(id, new Term(id, value, this));
            }
            else if (id != "id")
            {
                Debug.LogWarning($"Term: {id} is repeated! - {LanguageId}");
            }
        }

        public void RemoveTerm(string id) { Terms.Remove(id); }
        
        public void AddTerms(TextAsset asset)
        {
            var data = CSVReader.ReadFile(asset);
            foreach (var term in data)
            {
                var termKey = term[0];
                // Rows with a blank key or no second field are skipped; columns after the second
                // are ignored.
                if (string.IsNullOrWhiteSpace(termKey) || term.Length <= 1) { continue; }

                // Since keys are lowercased here, lookups straight in Terms must use lowercase
                // ids; stripping '\r' drops the carriage return left by splitting the asset on
                // '\n'.
                AddTerm(termKey.ToLower(), term[1].Replace("\r", ""));
            }
        }

        public void RemoveTerms(TextAsset asset)
        {
            var data = CSVReader.ReadFile(asset);
            foreach (var term in data)
            {
                var termKey = term[0].ToLower();
                // Removes only a term that holds this file's value, so a base term that shares one
                // of its keys, and kept its own value, stays.
                if (term.Length > 1 && Terms.TryGetValue(termKey, out var kept) && kept.Value == term[1].Replace("\r", ""))
                {
                    Terms.Remove(termKey);
                }
            }
        }
        
    }
}
