/*
 * Tests cover LocalizationSource, the singleton that loads each language's CSV terms, picks the
 * active language from the saved PlayerPrefs choice and then from the LANG environment variable,
 * and resolves "{Key}" tokens regardless of case. Most tests write "CurrentLanguage" before
 * touching the source, because a saved choice overrides the system language. The other tests use
 * helpers built on the source: scene terms that come and go with a component, TextMeshPro and
 * dropdown localization, enum names, the CSV reader and Language.AddTerms.
 */
using System.Collections.Generic;
using System.Linq;
using ELNERA.Localization;
using TMPro;
using UnityEngine;
using Xunit;

namespace ELNERA.Tests
{
    /// <summary>
    /// Its members localize to "High", "Medium" and "Low" in English and "Alta", "Média" and
    /// "Baixa" in Portuguese; Med giving "Medium" shows that the term text, not the member name, is
    /// used.
    /// </summary>
    public enum ConversionQuality { High, Med, Low }

    public class LocalizationTests : StandInTest
    {
        /// <summary>
        /// Every test reads the singleton after setting the PlayerPrefs or environment state it
        /// depends on.
        /// </summary>
        private static LocalizationSource Source => LocalizationSource.Instance;

        [Fact]
        public void LoadsEveryLanguageOfTheAssetFromItsCsvFiles()
        {
            PlayerPrefs.SetString("CurrentLanguage", "en-US");

            // Languages come in the asset's order; term keys are stored lowercase ("text.yes"),
            // while lookups such as GetTerm("Text.Yes") ignore case.
            Assert.Equal(new[] { "en-US", "pt-BR" }, Source.LanguageIds);
            Assert.Equal("Português", Source.Languages["pt-BR"].Name);
            Assert.Equal("Sim", Source.Languages["pt-BR"].Terms["text.yes"].Value);
            Assert.Equal("Yes", Source.GetTerm("Text.Yes").Value);
        }

        [Theory]
        [InlineData(null, "pt_BR.UTF-8", "pt-BR")]   // system language, exact match
        [InlineData(null, "pt_PT.UTF-8", "pt-BR")]   // system language, same base language
        [InlineData(null, "fr_FR.UTF-8", "en-US")]   // no match: English
        [InlineData("pt-BR", "en_US.UTF-8", "pt-BR")] // the saved choice wins
        [InlineData("de-DE", "pt_BR.UTF-8", "en-US")] // unknown saved language: the first one
        public void ChoosesTheSavedThenTheSystemLanguage(string saved, string lang, string expected)
        {
            // LANG is in POSIX form, for example "pt_PT.UTF-8": with no exact match only the base
            // language "pt" is compared, which selects pt-BR.
            System.Environment.SetEnvironmentVariable("LANG", lang);
            if (saved != null) PlayerPrefs.SetString("CurrentLanguage", saved);

            Assert.Equal(expected, Source.ActiveLanguageId);
        }

        [Fact]
        public void SetActiveLanguageSavesTheChoiceAndRaisesTheEvent()
        {
            PlayerPrefs.SetString("CurrentLanguage", "en-US");
            var changed = new List<string>();
            Source.OnLanguageChanged.AddListener(l => changed.Add(l.LanguageId));

            // One switch raises the event once with the new language, stores the id under
            // CurrentLanguage and changes what GetTerm returns.
            Source.SetActiveLanguage("pt-BR");

            Assert.Equal(new[] { "pt-BR" }, changed);
            Assert.Equal("pt-BR", PlayerPrefs.GetString("CurrentLanguage"));
            Assert.Equal("Não", Source.GetTerm("text.no").Value);
        }

        [Fact]
        public void LooksTermsUpAndReplacesTokens()
        {
            PlayerPrefs.SetString("CurrentLanguage", "en-US");

            Assert.True(Source.ContainsTerm("TEXT.ERROR"));
            Assert.True(Source.TryGetTerm("Text.Error", out var term));
            Assert.Equal("Error", term.Value);
            // Each braced token is replaced by its term, and the text around the tokens is kept.
            Assert.Equal("Error: Room not found", "{Text.Error}: {Text.RoomNotFound}".GetLocalizedText());
            Assert.Equal("Medium", ConversionQuality.Med.LocalizedName());
            // With false, the whole string is looked up as a key instead of being scanned for
            // braces.
            Assert.Equal("Cancel", "Text.Cancel".GetLocalizedText(false));
        }

        [Fact]
        public void AMissingTermShowsItsKeyAndIsCachedInTheActiveLanguage()
        {
            PlayerPrefs.SetString("CurrentLanguage", "en-US");
            var errors = 0;
            // Only Error logs are counted: the key is looked up twice but logs once, because the
            // first lookup caches a term for it in the active language.
            Application.logMessageReceived += (c, s, t) => { if (t == LogType.Error) errors++; };

            // The missing term's value is its key in lowercase.
            Assert.Equal("Missing: text.nothing.here", "Missing: {Text.Nothing.Here}".GetLocalizedText());
            Assert.Same(Source.ActiveLanguage, Source.GetTerm("Text.Nothing.Here").Language);
            Assert.Equal(1, errors);
            Assert.False(Source.Languages["pt-BR"].Terms.ContainsKey("text.nothing.here"));
        }

        [Fact]
        public void SceneTermsAreAddedOnAwakeAndRemovedOnDestroy()
        {
            PlayerPrefs.SetString("CurrentLanguage", "en-US");
            // The first row is the "id,value" header; Text.Yes repeats a base term.
            var csv = new TextAsset("id,value\nText.Scene.Title,Workshop\nText.Yes,Sure\n");
            // The terms are supplied through the private _data field; by the next line they are
            // already in the source.
            var data = Create<SceneLocalizationData>("Scene terms", d => SetField(d, "_data", new[] { new SceneLocalization { LanguageId = "en-US", Data = csv } }));

            Assert.Equal("Workshop", Source.GetTerm("Text.Scene.Title").Value);
            // The scene's "Sure" is not taken, because the base term already holds that key.
            Assert.Equal("Yes", Source.GetTerm("Text.Yes").Value); // the first value of a key wins

            // Destroying the component removes only the keys it added, so the base Text.Yes stays.
            Object.DestroyImmediate(data.gameObject);

            Assert.False(Source.ContainsTerm("Text.Scene.Title"));
            Assert.Equal("Yes", Source.GetTerm("Text.Yes").Value); // the base term stays
        }

        [Fact]
        public void TextFollowsTheActiveLanguage()
        {
            PlayerPrefs.SetString("CurrentLanguage", "en-US");
            var text = Create<TextMeshProUGUI>("Label");
            // Tokens can sit among plain text; the text is rendered after one engine step.
            text.SetLocalizedText("{Text.Loading} 50%");
            StandInEngine.Step();

            Assert.Equal("Loading... 50%", text.text);
            Source.SetActiveLanguage("pt-BR");
            Assert.Equal("Carregando... 50%", text.text);
            // SetLocalizedText adds a single TextMeshProLocalizer, which renders the text again
            // when the language changes.
            Assert.Single(text.GetComponents<TextMeshProLocalizer>());
        }

        [Fact]
        public void LanguageDropdownListsLanguagesAndSwitchesOnPick()
        {
            PlayerPrefs.SetString("CurrentLanguage", "pt-BR");
            var go = new GameObject("Languages");
            go.SetActive(false);
            // The test never adds TMP_Dropdown; it is found on the object after activation.
            go.AddComponent<LanguageDropdown>();
            go.SetActive(true);
            var dropdown = go.GetComponent<TMP_Dropdown>();

            // Each option reads "Name (id)", and the selected index follows the saved language, so
            // pt-BR gives 1.
            Assert.Equal(new[] { "English (en-US)", "Português (pt-BR)" }, dropdown.options.Select(o => o.text));
            Assert.Equal(1, dropdown.value);

            // Picking an option switches the active language and saves it.
            dropdown.value = 0;

            Assert.Equal("en-US", Source.ActiveLanguageId);
            Assert.Equal("en-US", PlayerPrefs.GetString("CurrentLanguage"));
        }

        [Fact]
        public void DropdownGetsLocalizedEnumOptionsAndRemovesRanges()
        {
            PlayerPrefs.SetString("CurrentLanguage", "pt-BR");
            var dropdown = Create<TMP_Dropdown>("Quality");

            // One option per member in declaration order, localized into pt-BR.
            dropdown.SetEnumOptions<ConversionQuality>();
            Assert.Equal(new[] { "Alta", "Média", "Baixa" }, dropdown.options.Select(o => o.text));

            // RemoveRange(1) drops everything from index 1 to the end; RemoveRange(0, 2) drops two
            // options starting at 0.
            dropdown.RemoveRange(1);
            Assert.Equal(new[] { "Alta" }, dropdown.options.Select(o => o.text));

            // With false the member names stay unlocalized, which is why "Low" appears while pt-BR
            // is active.
            dropdown.SetEnumOptions(typeof(ConversionQuality), false);
            dropdown.RemoveRange(0, 2);
            Assert.Equal(new[] { "Low" }, dropdown.options.Select(o => o.text));
        }

        [Fact]
        public void CsvReaderKeepsQuotedCommasAndEscapesOnlyTextColumns()
        {
            // Three lines: fields with a quoted comma and doubled quotes, an empty line, and a
            // single field.
            var rows = CSVReader.ReadFile(new[] { "Key\\n,\"One, two\",\"Say \"\"hi\"\" now\",a\\nb", "", "Solo" });

            // The first column keeps "\\n" literally, a later unquoted "a\\nb" becomes a real
            // newline, and doubled quotes become one quote.
            Assert.Equal(new[] { "Key\\n", "One, two", "Say \"hi\" now", "a\nb" }, rows[0]);
            // An empty line gives one empty field, not zero fields.
            Assert.Equal(new[] { "" }, rows[1]);
            Assert.Equal(new[] { "Solo" }, rows[2]);
        }

        [Fact]
        public void AddTermsSkipsBlankKeysAndRowsWithoutValueAndStripsCarriageReturns()
        {
            var language = new Language("en-US", "English");

            // The lines end in CRLF; the row with an empty key and the key-only row are skipped,
            // while the header row becomes the term "id".
            language.AddTerms(new TextAsset("id,value\r\n,orphan\r\nOnlyKey\r\nGreeting,Hello\r\n"));

            Assert.Equal(new[] { "id", "greeting" }, language.Terms.Keys);
            Assert.Equal("Hello", language.Terms["greeting"].Value);
        }
    }
}
