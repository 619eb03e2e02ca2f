/*
 * Declares two argument-free descriptors, built as the NoArgs kind and keyed by class name and
 * field name, under the same attribute as the other descriptor holders.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptorsAttribute]
    public static class LanguageInfo
    {
        public static LogMessageDescriptorNoArgs LanguageNameInEnglish = new LogMessageDescriptorNoArgs(@"LanguageInfo.LanguageNameInEnglish");
        public static LogMessageDescriptorNoArgs LanguageNameInLanguage = new LogMessageDescriptorNoArgs(@"LanguageInfo.LanguageNameInLanguage");
    }
}
