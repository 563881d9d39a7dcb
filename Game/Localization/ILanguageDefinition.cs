namespace SongsOfConquest.Common.Localization
{
    public interface ILanguageDefinition
    {
        string I2LanguageName { get; }
        /// <summary>
        /// The language's identity: two definitions with the same code are one language.
        /// </summary>
        string LanguageCode { get; }
    }

    public enum LanguageType
    {
        Populated,
    }

    public class LanguageDefinition : ILanguageDefinition
    {
        public string I2LanguageName { get; }
        public string LanguageCode { get; }

        public LanguageDefinition(string languageName, string languageCode)
        {
            I2LanguageName = languageName;
            LanguageCode = languageCode;
        }
    }
}
