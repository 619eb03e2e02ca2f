/*
 * Builds a TranslationDatabase from an English translatable file and a French translated file in a
 * throwaway folder, then checks rendering by language, nested message substitution, exception
 * rendering and the three ways an unknown id or language is reported. Load deletes the folder
 * before any assertion runs, so every test also shows that the database has read both files
 * completely in its constructor.
 */
using System;
using System.IO;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.PropertySets
{
    // A translatable (English) file and a French translation, written to a fresh folder.
    public class TranslationDatabaseTests
    {
        private const string Translatable =
            "<TranslatableMessageGroups>" +
            " <TranslatableMessages purpose=\"Validation\" groupName=\"ValidationErrors\">" +
            "  <TranslatableMessage id=\"IntOutOfRange\" parameters=\"value,min,max\">Value {0} is not between {1} and {2}</TranslatableMessage>" +
            " </TranslatableMessages>" +
            " <TranslatableMessages purpose=\"Ui\" groupName=\"Test\">" +
            "  <TranslatableMessage id=\"Wrapped\">Problem: {0:T}</TranslatableMessage>" +
            "  <TranslatableMessage id=\"Inner\">disk full</TranslatableMessage>" +
            "  <TranslatableMessage id=\"Todo\">only in English</TranslatableMessage>" +
            " </TranslatableMessages>" +
            "</TranslatableMessageGroups>";

        private const string Translated =
            "<TranslatableMessageGroups>" +
            " <TranslatedMessages langId=\"French\" groupName=\"Test\">" +
            "  <TranslatedMessage id=\"Wrapped\">Problème : {0:T}</TranslatedMessage>" +
            "  <TranslatedMessage id=\"Inner\">disque plein</TranslatedMessage>" +
            "  <TranslatedMessage id=\"Todo\">__TODO__</TranslatedMessage>" +
            " </TranslatedMessages>" +
            "</TranslatableMessageGroups>";

        private static TranslationDatabase Load()
        {
            // A Guid-named folder keeps parallel or repeated runs from reading each other's files.
            string dir = Path.Combine(Path.GetTempPath(), "tdb-test-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "TestTranslatable.xml"), Translatable);
                File.WriteAllText(Path.Combine(dir, "TestFrTranslated.xml"), Translated);
                return new TranslationDatabase(dir);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void RendersNestedMessagesAndExceptionsInTwoLanguages()
        {
            var db = Load();
            // The English file yields en-us and the file whose langId is French yields fr, in that
            // order.
            Assert.Equal(new[] { "en-us", "fr" }, db.LanguageIds);
            Assert.Equal(LogMessageDescriptorType.Validation, db.TranslatableMessageTable["ValidationErrors.IntOutOfRange"].Purpose);
            // The second id is rendered and placed into the {0:T} slot of the first, giving
            // "Problem: " followed by "disk full".
            Assert.Equal("Problem: disk full", db.Render("en-us", "Test.Wrapped", "Test.Inner"));
            // FR-FR reaches the fr translation, and the nested id is rendered in French too.
            Assert.Equal("Problème : disque plein", db.Render("FR-FR", "Test.Wrapped", "Test.Inner"));
            // The French entry holds __TODO__, and the English text is returned in its place.
            Assert.Equal("only in English", db.Render("fr", "Test.Todo"));

            var e = new TranslationException(TranslatableMessage.Create(ValidationErrors.IntOutOfRange, 0, 1, 65535));
            // The exception's message comes out with 0, 1 and 65535 filling {0}, {1} and {2}, and
            // in English for fr, because the French file has no ValidationErrors group.
            Assert.Equal("Value 0 is not between 1 and 65535", TranslationDatabase.Render(e, db, "fr", includeStackTrace: false));
        }

        [Fact]
        public void UnknownIdsAndLanguagesFollowTheCallersChoice()
        {
            var db = Load();
            // Render marks an unknown id as ??id??, RenderEx with true returns the bare id, and
            // TranslateWithoutRender throws with a descriptor naming what was unknown: the id, or,
            // for de, the language.
            Assert.Equal("??Test.Missing??", db.Render("fr", "Test.Missing"));
            Assert.Equal("Test.Missing", db.RenderEx(true, "fr", "Test.Missing"));
            Assert.Equal("UtilityError.StringIdIsNotDefined", Assert.Throws<TranslationException>(() => db.TranslateWithoutRender("fr", "Test.Missing")).MessageTranslated.LogMessageDescriptorName);
            Assert.Equal("UtilityError.LanguageIsNotDefined", Assert.Throws<TranslationException>(() => db.TranslateWithoutRender("de", "Test.Inner")).MessageTranslated.LogMessageDescriptorName);
        }
    }
}
