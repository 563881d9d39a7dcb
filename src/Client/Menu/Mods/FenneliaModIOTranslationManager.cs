/*
 * Routes the mod browser's language switching through the game's own localization. The English
 * translation resource is scanned for msgid entries, and each one is numbered in order as
 * MOD_IO_0, MOD_IO_1 and so on. On a language change, the inherited translations table is rebuilt
 * so that each English string maps to the game text stored under ModBrowser/ plus that number. The
 * rebuilt table is then applied.
 */
using ModIOBrowser;
using SongsOfConquest.Common.Localization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace SongsOfConquest.Client.Menu.Mods
{
    public class FenneliaModIOTranslationManager : TranslationManager
    {
        private Dictionary<string, string> _englishTranslations;

        protected override void Awake()
        {
            // The map is built before the base Awake runs, so it is ready if a language change is
            // reached from there.
            BuildEnglishTranslations();

            base.Awake();
        }

        protected override void ForceChangeLanguage(ModIOBrowser.Implementation.TranslatedLanguages language)
        {
            // The map is rebuilt when it is missing or when the earlier scan matched nothing.
            if (_englishTranslations == null || _englishTranslations.Count == 0)
            {
                BuildEnglishTranslations();
            }

            if (_englishTranslations != null)
            {
                // Old entries are dropped so the table holds only the freshly looked-up texts for
                // the current language.
                translations.Clear();
                foreach (var translation in _englishTranslations)
                {
                    translations.Add(translation.Value, GlobalLocalizationVariables.LocalizationHandler.GetText("ModBrowser/" + translation.Key));
                }

                ApplyTranslations();
            }
            else
            {
                base.ForceChangeLanguage(language);
            }
        }

        private void BuildEnglishTranslations()
        {
            TextAsset textAsset = GetTranslationResource(ModIOBrowser.Implementation.TranslatedLanguages.English);
            _englishTranslations = new Dictionary<string, string>();

            string text = textAsset.text;

            int i = 0;
            // For example, the third msgid line gets the key MOD_IO_2. The pattern needs at least
            // one character, so an empty msgid "" is skipped and does not use up a number.
            foreach (Match match in Regex.Matches(text, "msgid \"(.+)\"", RegexOptions.Multiline))
            {
                string key = string.Format("MOD_IO_{0}", i++);
                string value = match.Groups[1].ToString();
                _englishTranslations.Add(key, value);
            }
        }
    }
}
