/*
 * Keeps the languages on offer: the built-in English and German first, then any that mods add. A
 * mod language is refused when its code matches a known one without regard to case, so a mod
 * cannot replace a built-in language. ClearMods removes only the mod entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SongsOfConquest.Common.Localization
{
    public interface ILanguageManifest
    {
        /// <summary>
        /// False when a language with the same code exists; languageName is then that language's
        /// name, otherwise the added one's.
        /// </summary>
        bool TryAddFromMod(ILanguageDefinition definition, out string languageName);
        void ClearMods();
    }

    public class LanguageManifest : ILanguageManifest
    {
        private readonly List<ILanguageDefinition> _builtInLanguages = new List<ILanguageDefinition>
        {
            new LanguageDefinition("English", "en"),
            new LanguageDefinition("German", "de"),
        };
        private readonly List<ILanguageDefinition> _modLanguages = new List<ILanguageDefinition>();

        /// <summary>
        /// Builds a new list on every read, with built-in languages first; the result is a snapshot
        /// that later adds do not change.
        /// </summary>
        public IReadOnlyList<ILanguageDefinition> Languages => _builtInLanguages.Concat(_modLanguages).ToList();

        public bool TryAddFromMod(ILanguageDefinition definition, out string languageName)
        {
            // For example, a mod language with code "DE" matches German's "de" and is refused.
            var existing = Languages.FirstOrDefault(x => string.Equals(x.LanguageCode, definition.LanguageCode, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                languageName = existing.I2LanguageName;
                return false;
            }

            _modLanguages.Add(definition);
            languageName = definition.I2LanguageName;
            return true;
        }

        public void ClearMods()
        {
            _modLanguages.Clear();
        }
    }
}
