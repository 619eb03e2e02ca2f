/*
 * Serializable description of one translation language: its id, its name in English and in itself,
 * and whether it is the default.
 */
namespace Lorsalia.Utilities.Generic
{
    [System.Serializable]
    [RequiresBackwardCompatibility]
    public class TranslationLanguageInfo
    {
        public string LangId { get; set; }
        public string LanguageNameInEnglish { get; set; }
        public string LanguageNameInLanguage { get; set; }
        public bool IsDefaultLang { get; set; }
    }
}
