/*
 * Describes a language that a mod adds, for the localization system. Id, obsolescence, type,
 * content profile and system language are fixed values, while name, code and native name come from
 * the constructor. The constructor also resolves a CultureInfo from the code, falling back to the
 * English culture, and DateFormat is read from whichever culture was kept.
 */
using System.Globalization;
using Fennelia.Utilities;
using SongsOfConquest.Common.Localization;
using SongsOfConquest.Common.Utilities;
using UnityEngine;

namespace SongsOfConquest.Mods.Language
{
    public class ModLanguageDefinition : ILanguageDefinition, IManifestableObject
    {
        /// <summary>
        /// Every mod language reports the same id, ushort.MaxValue (65535), whatever its code.
        /// </summary>
        public ushort Id => ushort.MaxValue;
        public bool IsObsolete => false;
        public LanguageType Type => LanguageType.Populated;
        public ContentProfileType ContentProfile => ContentProfileType.Full;
        /// <summary>
        /// Every mod language reports Hindi as its Unity SystemLanguage, independent of
        /// LanguageCode.
        /// </summary>
        public SystemLanguage Language => SystemLanguage.Hindi;
        public string I2LanguageName { get; private set; }
        public string LanguageCode { get; private set; }

        private string _nativeName;
        private CultureInfo _cultureInfo;

        public string NativeName()
        {
            return _nativeName;
        }

        public DateTimeFormatInfo DateFormat => GetCultureInfo().DateTimeFormat;

        public CultureInfo GetCultureInfo()
        {
            return _cultureInfo;
        }

        public ModLanguageDefinition(string languageName, string languageCode, string nativeName)
        {
            I2LanguageName = languageName;
            LanguageCode = languageCode;

            var gotCultureInfo = TryGetCultureInfo(languageCode, out _cultureInfo);
            // An explicit nativeName comes first. When it is empty, the culture's native name is
            // used if the code resolved. Otherwise the raw languageName is used, so an
            // unrecognised code does not pick up the English fallback culture's native name.
            _nativeName = !string.IsNullOrEmpty(nativeName) ? nativeName : 
                gotCultureInfo ? _cultureInfo.NativeName : languageName;
        }

        /// <summary>
        /// CultureInfo.GetCultureInfo throws for an unrecognised or null code. The catch turns that
        /// into false but still returns the English culture, so _cultureInfo is set on both paths.
        /// </summary>
        private bool TryGetCultureInfo(string languageCode, out CultureInfo cultureInfo)
        {
            try
            {
                cultureInfo = CultureInfo.GetCultureInfo(languageCode);
                return true;
            }
            catch (System.Exception)
            {
                cultureInfo = CultureInfo.GetCultureInfo("en");
                return false;
            }
        }
    }
}
