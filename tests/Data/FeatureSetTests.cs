/*
 * Checks feature sets keyed by typed feature ids: how several sets are written as one CSV table,
 * how text or objects parse to a feature's value type, and how the untyped Set checks a value
 * against its id's type. Each test builds its own sets from the four shared static ids.
 */
using System;
using System.Drawing;
using System.IO;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Data
{
    public class FeatureSetTests
    {
        public enum Shade { Light, Dark }
        private static readonly FeatureId<string> Name = FeatureId<string>.Create("Tests.Data.Name");
        private static readonly FeatureId<int> Port = FeatureId<int>.Create("Tests.Data.Port");
        private static readonly FeatureId<Rectangle> Area = FeatureId<Rectangle>.Create("Tests.Data.Area");
        private static readonly FeatureId<Shade?> Tint = FeatureId<Shade?>.Create("Tests.Data.Tint");

        [Fact]
        public void SetsAreWrittenAsCsvWithTheUnionOfTheirColumns()
        {
            var a = new FeatureSet();
            a.Set(Name, "say \"hi\", bye");
            a.Set(Port, 8468);
            var b = new FeatureSet();
            b.Set(Area, new Rectangle(1, 2, 3, 4));
            b.Set(Port, 1);
            var txt = new StringWriter();
            FeatureSet.SaveAsCsv(new[] { a, b }, txt);
            var nl = txt.NewLine;
            // The header is the union of the sets' ids in the order they first appear, and a
            // feature a set lacks leaves an empty cell. A value holding a comma or quote is
            // quoted, with inner quotes doubled. The rectangle is written as 1,2, 3x4, while Parse
            // also accepts 1,2 3x4.
            Assert.Equal("Tests.Data.Name,Tests.Data.Port,Tests.Data.Area" + nl + "\"say \"\"hi\"\", bye\",8468," + nl + ",1,\"1,2, 3x4\"" + nl, txt.ToString());
        }

        [Fact]
        public void ValuesParseToTheFeatureType()
        {
            Assert.Equal(Shade.Dark, Tint.Parse("Dark"));
            Assert.Equal(Shade.Light, Tint.Parse((object)Shade.Light));
            Assert.Equal(new Rectangle(1, 2, 3, 4), Area.Parse("1,2 3x4"));
            Assert.Throws<TranslationException>(() => Port.Parse((string)null));
        }

        [Fact]
        public void UntypedSetChecksTheValueType()
        {
            var set = new FeatureSet();
            var ex = Assert.Throws<TranslationException>(() => set.Set((FeatureId)Port, 5L));
            Assert.Equal("UtilityError.CannotSetToBe", ex.TranslatableMessage.LogMessageDescriptorName);
            set.Set((FeatureId)Tint, null);
            Assert.Null(set.Get(Tint));
            set.Set((FeatureId)Tint, Shade.Dark);
            Assert.Equal(Shade.Dark, set.Get(Tint));
        }
    }
}
