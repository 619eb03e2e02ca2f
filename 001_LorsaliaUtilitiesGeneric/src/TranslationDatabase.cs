/*
 * Holds localized message text by language id and message id, and formats messages with up to
 * three parameters in a chosen language. Definition files (*Translatable.xml) fill the
 * default-language table and rebuild the message metadata table, and translated files
 * (*Translated.xml) fill the per-language tables; every file is validated against SchemaFile
 * first. Lookups go through TranslateWithoutRender, which tries the requested language, then the
 * default language, then a placeholder or an assertion. RenderEx builds on it to substitute
 * parameters, and it also translates a parameter whose slot is marked ":T". The static
 * Render(Exception) turns exceptions into text, loading a database from the assembly directory
 * when none is passed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Lorsalia.Utilities.Generic
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class TranslationDatabase : IDeepComparable
    {
        /// <summary>
        /// Already in canonical form (lowercase, hyphenated), which LoadTranslationDefinitions
        /// asserts. Definition texts are stored under this key, and it is the fallback table for
        /// ids missing from other languages.
        /// </summary>
        public const string DEFAULT_LANGUAGE = "en-us";

        /// <summary>
        /// Resolved once, when the type is first used; all XML loads in this class validate against
        /// this schema path.
        /// </summary>
        public static readonly string SchemaFile = FileUtilities.FindInCurrentAssemblyDirectory("TranslatableMessages.xsd", true);

        /// <summary>
        /// With a directory, definitions and translations are loaded at once; with null the
        /// database starts with no tables at all.
        /// </summary>
        public TranslationDatabase(string loadFromDirectory = null)
        {
            if (loadFromDirectory != null)
            {
                LoadAllTranslationsFromDirectory(loadFromDirectory);
            }
        }

        /// <summary>
        /// Applied before lowercasing, and matched case-insensitively. Examples: "German" becomes
        /// "DE" and then "de"; "pt_BR" is not a key, so it only becomes "pt-br".
        /// </summary>
        private static Dictionary<string, string> s_LanguageCanonicalNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "FR-FR", "FR" },
            { "DE-DE", "DE" },
            { "IT-IT", "IT" },
            { "RU-RU", "RU" },

            { "Chinese (Simplified)", "ZH-CN" },
            { "Chinese (Traditional)", "ZH-TW" },
            { "English", "EN-US" },
            { "French", "FR" },
            { "German", "DE" },
            { "Italian", "IT" },
            { "Japanese", "JA-JP" },
            { "Korean", "KO-KO" },
            { "Portuguese (Brazil)", "PT-BR" },
            { "Russian", "RU" },
            { "Spanish", "ES-AR" },
        };

        /// <summary>
        /// Keys are the canonical ids as stored, e.g. "en-us", not display names.
        /// </summary>
        public IEnumerable<string> LanguageIds => m_Translations.Keys;

        /// <summary>
        /// Exposes the live dictionary (language id → "groupName.id" → text), so changes made by
        /// callers change this database.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> Translations => m_Translations;

        private Dictionary<string, Dictionary<string, string>> m_Translations = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Metadata per message id; LoadTranslationDefinitions replaces it wholesale rather than
        /// merging.
        /// </summary>
        private Dictionary<string, LogMessageInfo> m_Info = new Dictionary<string, LogMessageInfo>();

        /// <summary>
        /// Builds a new list on each call, so later loads don't change a list already returned.
        /// </summary>
        public List<LogMessageInfo> AllTranslatableMessages => m_Info.Values.ToList();

        public Dictionary<string, LogMessageInfo> TranslatableMessageTable => m_Info;

        /// <summary>
        /// Texts are merged into the existing default table, where a later file overwrites the same
        /// id. Metadata is collected into a fresh table and swapped in only at the end. The same id
        /// appearing twice across the files passed in one call fails the duplicate assertion.
        /// </summary>
        public void LoadTranslationDefinitions(IEnumerable<string> files)
        {
            // If canonicalizing changed the default id, GetTranslationTable would canonicalize to
            // a key that never holds the definitions.
            DebuggingNoTranslate.AlwaysAssert(DEFAULT_LANGUAGE == CanonicalizeLangId(DEFAULT_LANGUAGE));
            if (!m_Translations.TryGetValue(DEFAULT_LANGUAGE, out var defaultTable))
            {
                defaultTable = new Dictionary<string, string>();
                m_Translations[DEFAULT_LANGUAGE] = defaultTable;
            }

            // Kept separate until every file is read, so an exception part-way leaves the previous
            // metadata in m_Info.
            var newInfo = new Dictionary<string, LogMessageInfo>();

            foreach (var fileName in files)
            {
                var document = XDocumentUtilities.LoadWithValidation(fileName, SchemaFile);

                var groups = document.Element("TranslatableMessageGroups").Elements("TranslatableMessages");

                foreach (var group in groups)
                {
                    // Parsed case-insensitively; a missing attribute yields "", which Enum.Parse
                    // rejects with an exception.
                    var purpose = (LogMessageDescriptorType)Enum.Parse(typeof(LogMessageDescriptorType), group.AttributeValue("purpose", ""), true);

                    var groupName = group.AttributeValue("groupName", "");



                    foreach (var child in group.Elements())
                    {
                        // Key form "groupName.id": group "Net" with id "Timeout" gives
                        // "Net.Timeout". Translated files build keys the same way, so the two
                        // kinds of file line up.
                        var id = groupName + "." + child.AttributeValue("id", "");
                        if (child.Name == "TranslatableMessage")
                        {
                            defaultTable[id] = child.Value.Trim();
                        }
                        else if (child.Name == "TranslatableMessageXml")
                        {
                            // The XML variant stores the serialized markup of the first child
                            // element, not its text content.
                            defaultTable[id] = child.Elements().First().ToString();
                        }
                        else
                        {
                            DebuggingNoTranslate.AlwaysAssert(false, "should not get here");
                        }



                        var info = new LogMessageInfo()
                        {
                            DescriptorName = groupName + "." + child.AttributeValue("id", ""),
                            Purpose = purpose,
                            Parameters = child.AttributeValue("parameters", ""),
                        };
                        // Used only to locate the entry in the duplicate report; -1 when the
                        // document carries no line info.
                        int lineNumber = ((IXmlLineInfo)child).HasLineInfo() ? ((IXmlLineInfo)child).LineNumber : -1;
                        // The default text for this id has already been written above, so a
                        // duplicate overwrites the table before the check runs.
                        Debugging.AlwaysAssertNoStack(UtilityError.DuplicateEntriesForAt, !newInfo.ContainsKey(info.DescriptorName), info.DescriptorName, fileName + ":" + lineNumber);

                        newInfo.Add(info.DescriptorName, info);
                    }
                }
            }

            m_Info = newInfo;


        }

        /// <summary>
        /// Each group's langId is canonicalized, and that language's table is created the first
        /// time it is seen; later entries overwrite earlier ones. Neither m_Info nor the default
        /// table is touched, and ids are not checked against the definitions.
        /// </summary>
        public void LoadTranslatedFiles(IEnumerable<string> files)
        {

            foreach (var fileName in files)
            {
                var document = XDocumentUtilities.LoadWithValidation(fileName, SchemaFile);

                var groups = document.Element("TranslatableMessageGroups").Elements("TranslatedMessages");

                foreach (var group in groups)
                {

                    var langId = CanonicalizeLangId(group.AttributeValue("langId", null));
                    Debugging.AlwaysAssert(UtilityError.LangidNotFound, langId != null);
                    if (!m_Translations.TryGetValue(langId, out var table))
                    {
                        table = new Dictionary<string, string>();
                        m_Translations[langId] = table;
                    }


                    var groupName = group.AttributeValue("groupName", "");

                    foreach (var child in group.Elements())
                    {
                        var id = groupName + "." + child.AttributeValue("id", "");
                        // Plain translated text uses the element name TranslatedMessage, while the
                        // XML variant keeps the same element name as in definition files.
                        if (child.Name == "TranslatedMessage")
                        {
                            table[id] = child.Value.Trim();
                        }
                        else if (child.Name == "TranslatableMessageXml")
                        {
                            table[id] = child.Elements().First().ToString();
                        }
                        else
                        {
                            DebuggingNoTranslate.AlwaysAssert(false, "should not get here");
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Definitions load first, so the default table exists for the placeholder pass below.
        /// Returns the number of definition and translated files found.
        /// </summary>
        public int LoadAllTranslationsFromDirectory(string directoryName)
        {
            using (Timed.Block($"{nameof(LoadAllTranslationsFromDirectory)}"))
            {
                var definitionFiles = Directory.GetFiles(directoryName, "*Translatable.xml");
                var translations = Directory.GetFiles(directoryName, "*Translated.xml");
                LoadTranslationDefinitions(definitionFiles);
                LoadTranslatedFiles(translations);

                // Kludge to allow __ to propagate from default language into translated languages
                var defaultTable = m_Translations[DEFAULT_LANGUAGE];
                // A translated entry whose whole text starts and ends with "__" (e.g. "__Name__")
                // takes the default-language text for the same id. An entry with no default
                // counterpart keeps its placeholder.
                foreach (var table in m_Translations.Where(tableInfo => tableInfo.Key != DEFAULT_LANGUAGE))
                {
                    var current = table.Value;
                    // Keys are copied first because the loop assigns into the dictionary it would
                    // otherwise be enumerating.
                    foreach (var key in current.Keys.ToList())
                    {
                        if (Regex.IsMatch(current[key], "^__.*__$") && defaultTable.TryGetValue(key, out var defaultVal))
                        {
                            current[key] = defaultVal;
                        }
                    }
                }

                return definitionFiles.Length + translations.Length;
            }
           
        }



        /// <summary>
        /// Takes precedence over MarkText, and applies even when the lookup fell back to a
        /// placeholder.
        /// </summary>
        public bool ReturnLabels { get; set; }

        /// <summary>
        /// Wraps every returned text in "--", e.g. "Hello" becomes "--Hello--".
        /// </summary>
        public bool MarkText { get; set; }


        /// <summary>
        /// Order of lookup: the requested language's table, which is the default table when the
        /// language is missing and throwIfLanguageIfNotFound is false; then the default table;
        /// then, if preserveNonTranlatable is set, the id itself; else, if returnStringIdIfNotFound
        /// is set, "??id??"; otherwise an assertion. Example: id "A.B" found nowhere, with
        /// returnStringIdIfNotFound set, gives "??A.B??".
        /// </summary>
        public string TranslateWithoutRender(string langId, string stringId, bool returnStringIdIfNotFound = false, bool throwIfLanguageIfNotFound = true, bool preserveNonTranlatable = false)
        {
            var table = GetTranslationTable(langId, throwIfLanguageIfNotFound);
            if (!table.TryGetValue(stringId, out var ret))
            {
                if (!m_Translations[DEFAULT_LANGUAGE].TryGetValue(stringId, out ret))
                {
                    if (preserveNonTranlatable)
                    {
                        ret = stringId;
                    }
                    else
                    {
                        if (returnStringIdIfNotFound)
                        {
                            ret = "??" + stringId + "??";
                        }
                        else
                        {
                            Debugging.AlwaysAssert(UtilityError.StringIdIsNotDefined, false, stringId);
                        }
                    }
                }
            }


            if (ReturnLabels)
            {
                return stringId;
            }
            else if (MarkText)
            {
                return "--" + ret + "--";
            }
            else
            {
                return ret;
            }
        }

        /// <summary>
        /// Maps display names first, then lowercases and turns underscores into hyphens. Example:
        /// "English" becomes "EN-US" and then "en-us"; "zh_CN" becomes "zh-cn".
        /// </summary>
        public string CanonicalizeLangId(string lang)
        {
            if (s_LanguageCanonicalNames.ContainsKey(lang))
            {
                lang = s_LanguageCanonicalNames[lang];
            }

            return lang.ToLower().Replace('_', '-');
        }

        /// <summary>
        /// For a missing language this asserts unless throwIfNotFound is false, and otherwise
        /// returns the default table. The recursive call passes true, so a missing default table
        /// trips the assertion instead of recursing again.
        /// </summary>
        public Dictionary<string, string> GetTranslationTable(string langId, bool throwIfNotFound = true)
        {
            if (!m_Translations.TryGetValue(CanonicalizeLangId(langId), out var ret))
            {
                Debugging.AlwaysAssert(UtilityError.LanguageIsNotDefined, !throwIfNotFound, langId);
                return GetTranslationTable(DEFAULT_LANGUAGE, true);
            }
            else
            {
                return ret;
            }
        }

        public bool ContainsLanguage(string langId)
        {
            // Null or empty ids return false before canonicalization is attempted.
            return !String.IsNullOrEmpty(langId) && m_Translations.ContainsKey(CanonicalizeLangId(langId));
        }

        public bool DeepCompare(object compareTo)
        {
            var other = compareTo as TranslationDatabase;
            // Compares only the translation tables; metadata, CurrentLanguage and the display
            // flags are ignored.
            return DeepCompareUtils.Result(other != null && (other == this || DeepCompareUtils.DeepCompare(m_Translations, other.m_Translations)));
        }

        /// <summary>
        /// The setter below checks the value against the stored keys without canonicalizing it, so
        /// callers must pass canonical ids such as "en-us", not "English".
        /// </summary>
        string m_CurrentLanguage = DEFAULT_LANGUAGE;

        public string CurrentLanguage
        {
            get { return m_CurrentLanguage; }
            set
            {
                Debugging.AlwaysAssert(UtilityError.IsNotASupportedLanguageLanguagesAre, LanguageIds.Contains(value), value, ListUtilities.CslString(LanguageIds));
                m_CurrentLanguage = value;
            }
        }

        public string this[string key]
        {
            // Uses the default flags, so a missing language or id asserts rather than returning a
            // placeholder.
            get { return TranslateWithoutRender(CurrentLanguage, key); }
        }

        public string this[LogMessageDescriptor desc]
        {
            get { return this[desc.Name]; }
        }


        public string Render(string languageId, TranslatableMessage translatableMessage)
        {
            return Render(languageId, translatableMessage.LogMessageDescriptorName, translatableMessage.M1, translatableMessage.M2, translatableMessage.M3);
        }

        public string RenderEx(bool preserverNonTranslatable, string languageId, TranslatableMessage translatableMessage)
        {
            return RenderEx(preserverNonTranslatable, languageId, translatableMessage.LogMessageDescriptorName, translatableMessage.M1, translatableMessage.M2, translatableMessage.M3);
        }


        /// <summary>
        /// Argument nulls are asserted first; after that, any failure in lookup or formatting
        /// becomes "descriptor: p1 p2 p3" instead of an exception.
        /// </summary>
        public string Render(string languageId, ISupportsTranslatableMessage message)
        {
            DebuggingNoTranslate.AlwaysAssertArgNotNull(message, "Message is null");
            DebuggingNoTranslate.AlwaysAssertArgNotNull(message.TranslatableMessage, "Message.TranslatableMessage is null");

            try
            {
                var ret = Render(languageId, message.TranslatableMessage.LogMessageDescriptorName, message.TranslatableMessage.M1, message.TranslatableMessage.M2, message.TranslatableMessage.M3);
                return ret;
            }
            catch
            {
                return $"{message.TranslatableMessage.LogMessageDescriptorName}: {message.TranslatableMessage.M1} {message.TranslatableMessage.M2} {message.TranslatableMessage.M3}";
            }
        }

        // List of language ids http://msdn.microsoft.com/en-us/library/ee825488(v=cs.20).aspx
        public string Render(string languageId, string messageId, object p1 = null, object p2 = null, object p3 = null)
        {
            return RenderEx(false, languageId, messageId, p1, p2, p3);
        }

        /// <summary>
        /// The format string comes from TranslateWithoutRender with "??id??" placeholders and
        /// fallback for missing languages. For each slot 0 to 2 whose "{n:T}" marker appears, the
        /// marker becomes "{n}" and a non-blank string parameter is itself translated as a message
        /// id. Example: "Open {0:T} at {1}" with p1 "Grp.File" formats "Open {0} at {1}" with the
        /// text for "Grp.File". Failures are rethrown as ApplicationException carrying the inputs.
        /// </summary>
        public string RenderEx(bool preserveNonTranslatable, string languageId, string messageId, object p1 = null, object p2 = null, object p3 = null)
        {
            string formatString = null;
            string reportedFormatString = null;

            try
            {
                formatString = TranslateWithoutRender(languageId, messageId, true, false, preserveNonTranslatable);
                // Keeps the format as looked up, because conditionalAdjust rewrites formatString
                // before the error report is built.
                reportedFormatString = formatString;

                // A local function so it can rewrite the captured formatString and replace the
                // caller's parameter through ref.
                void conditionalAdjust(int idx, ref object value)
                {
                    var marker = string.Format("{{{0}:T}}", idx);
                    if (formatString.Contains(marker))
                    {
                        formatString = formatString.Replace(marker, string.Format("{{{0}}}", idx));
                        // Non-string or blank parameters are formatted as they are.
                        if (!StringUtilities.IsNullOrWhiteSpace(value as string))
                        {
                            value = TranslateWithoutRender(languageId, (string)value, true, false, preserveNonTranslatable);
                        }
                    }
                }

                conditionalAdjust(0, ref p1);
                conditionalAdjust(1, ref p2);
                conditionalAdjust(2, ref p3);
                return string.Format(formatString, p1, p2, p3);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("Translation error: languageId={0}, messageId={1}, p1='{2}', p2='{3}', p3='{4}': {5}", languageId, messageId, p1, p2, p3, reportedFormatString), ex);
            }
        }

        /// <summary>
        /// Keeps a database that was passed in; otherwise it tries to load one from the assembly
        /// directory. A failed load is swallowed and reported as false.
        /// </summary>
        private static bool FindTranslationDatabase(ref TranslationDatabase tdb)
        {
            try
            {
                tdb = tdb ?? new TranslationDatabase(FileUtilities.CurrentAssemblyDirectory());
                return true;
            }
            catch { }
            return tdb != null;
        }

        /// <summary>
        /// Four outcomes: a translatable exception with a database gives its rendered text; a
        /// translatable one without a database gives its descriptor and raw parameters; the
        /// no-stack types, or includeStackTrace false, give Message; anything else gives
        /// ToString(). In the first two cases the stack trace is appended after CRLF unless the
        /// exception is ApplicationExceptionNoStack.
        /// </summary>
        public static string Render(Exception exception, TranslationDatabase translationDatabase = null, string languageId = TranslationDatabase.DEFAULT_LANGUAGE, bool includeStackTrace = true)
        {
            if (exception is ISupportsTranslatableMessage ex && ex.TranslatableMessage != null && FindTranslationDatabase(ref translationDatabase))
            {
                var ret = translationDatabase.Render(languageId, ex.TranslatableMessage);

                if (includeStackTrace && !(exception is ApplicationExceptionNoStack))
                {
                    ret = ret + "\r\n" + exception.StackTrace;
                }

                return ret;
            }
            else if (exception is ISupportsTranslatableMessage supportsTranslatableMessage && supportsTranslatableMessage.TranslatableMessage != null)
            {
                string ret = $"{supportsTranslatableMessage.TranslatableMessage.LogMessageDescriptorName} {supportsTranslatableMessage.TranslatableMessage.M1} {supportsTranslatableMessage.TranslatableMessage.M2}  {supportsTranslatableMessage.TranslatableMessage.M3}";

                if (includeStackTrace && !(exception is ApplicationExceptionNoStack))
                {
                    ret = ret + "\r\n" + exception.StackTrace;
                }

                return ret;
            }
            else if (exception is ApplicationExceptionNoTranslateNoStack || exception is ApplicationExceptionNoStack || !includeStackTrace)
            {
                return exception.Message;
            }
            else
            {
                return exception.ToString();
            }
        }

        /// <summary>
        /// Indexes the current language's table directly, with no default-language fallback; a
        /// missing id throws KeyNotFoundException.
        /// </summary>
        public string TranslateEnumValue(object enumValue)
        {
            var eid = TranslateEnumId(enumValue);
            return m_Translations[CurrentLanguage][eid];
        }

        /// <summary>
        /// The key is the enum's full type name plus the value name: value Red of type N.Color
        /// gives "N.Color.Red".
        /// </summary>
        public static string TranslateEnumId(Object enumValue)
        {
            return enumValue.GetType().FullName + "." + enumValue.ToString();
        }

    }
}
