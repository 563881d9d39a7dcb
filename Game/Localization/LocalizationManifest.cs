/*
 * Looks up display text by key for a language name. Built-in texts are read from a Resources JSON
 * object of string pairs the first time a language is asked for, and then cached. A missing file
 * is cached as an empty table, so the file is not looked for again. Mod keys live in a separate
 * table per language, so ClearModLocalizations removes them while the built-in cache stays. All
 * handler methods go through TryGetTextIn.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace SongsOfConquest.Common.Localization
{
    public interface ILocalizationManifest
    {
        void AddModKey(string languageName, string key, string value);
        void ClearModLocalizations();
    }

    public interface ILocalizationHandler
    {
        /// <summary>
        /// Returns the key itself when there is no text for it.
        /// </summary>
        string GetText(string key);
        string TryGetText(string key, string fallback);
        bool HasKey(string key);
    }

    public static class GlobalLocalizationVariables
    {
        public static ILocalizationHandler LocalizationHandler { get; set; }
    }

    /// <summary>
    /// Texts by language name: pack keys first, then the built-in texts of
    /// Resources/Localization/&lt;language name&gt;.json. The handler shows English, and becomes
    /// GlobalLocalizationVariables.LocalizationHandler when created.
    /// </summary>
    public class LocalizationManifest : ILocalizationManifest, ILocalizationHandler
    {
        public const string CurrentLanguage = "English";

        private readonly Dictionary<string, Dictionary<string, string>> _builtInTexts = new Dictionary<string, Dictionary<string, string>>();
        private readonly Dictionary<string, Dictionary<string, string>> _modTexts = new Dictionary<string, Dictionary<string, string>>();

        public LocalizationManifest()
        {
            // Because registration happens in the constructor, the most recently created instance
            // becomes the global handler and replaces any earlier one.
            GlobalLocalizationVariables.LocalizationHandler = this;
        }

        public void AddModKey(string languageName, string key, string value)
        {
            if (!_modTexts.TryGetValue(languageName, out var texts))
            {
                // Creates a language's table on its first key; a repeated key overwrites its
                // earlier value.
                texts = _modTexts[languageName] = new Dictionary<string, string>();
            }

            texts[key] = value;
        }

        public void ClearModLocalizations()
        {
            _modTexts.Clear();
        }

        public bool TryGetTextIn(string languageName, string key, out string text)
        {
            // A mod key wins even when the built-in file has the same key, and in that case no
            // file is loaded.
            if (_modTexts.TryGetValue(languageName, out var modTexts) && modTexts.TryGetValue(key, out text))
            {
                return true;
            }

            if (!_builtInTexts.TryGetValue(languageName, out var builtInTexts))
            {
                var asset = Resources.Load<TextAsset>("Localization/" + languageName);
                // The cache entry is written before the lookup, so a later request for the same
                // language skips Resources.Load even when no file was found.
                builtInTexts = _builtInTexts[languageName] = asset == null
                    ? new Dictionary<string, string>()
                    : JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
            }

            return builtInTexts.TryGetValue(key, out text);
        }

        public string GetText(string key)
        {
            // For example, GetText("menu_start") with no text anywhere returns "menu_start".
            return TryGetText(key, key);
        }

        public string TryGetText(string key, string fallback)
        {
            return TryGetTextIn(CurrentLanguage, key, out var text) ? text : fallback;
        }

        public bool HasKey(string key)
        {
            return TryGetTextIn(CurrentLanguage, key, out _);
        }
    }
}
