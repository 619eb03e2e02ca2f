using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Data
{
    public class ExcelAppTests
    {
        // ExcelApp's constructor asks user32 for the window of a separate Excel process; the stand-in has no window, so
        // the constructor fails on every platform: the wrapper is made without it and drives the in-memory stand-in.
        private static ExcelApp Excel()
        {
            var xl = (ExcelApp)FormatterServices.GetUninitializedObject(typeof(ExcelApp));
            typeof(ExcelApp).GetField("m_Excel", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(xl, new Microsoft.Office.Interop.Excel.Application());
            return xl;
        }

        [Fact]
        public void TableIsExportedInChunksSavedAndReadBack()
        {
            var xl = Excel();
            var wb = xl.CreateWorkbook();
            var data = Enumerable.Range(0, 10001).Select(i => new Dictionary<string, object> { ["N"] = i, ["Text"] = "=x" + i }).ToList();
            xl.SendToExcel(null, new[] { "N", "Text" }, data);
            xl.SetName(wb, "Rows", data.Count);
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
            try
            {
                xl.SaveAs(wb, file);
                var back = Excel();
                back.OpenToWorksheet(file);
                var used = back.GetUsedRange();
                // The header and every row: the second chunk of 10000 starts below the first.
                Assert.Equal(10002, used.GetLength(0));
                Assert.Equal(new object[] { 9999.0, 10000.0 }, new[] { used[10001, 1], used[10002, 1] });
                // Text starting with "=" stays text.
                Assert.Equal("=x5", used[7, 2]);
                Assert.Equal("10001", back.GetName(null, "Rows"));
                Assert.Equal(new Dictionary<string, int> { ["N"] = 1, ["Text"] = 2 }, back.ColumnHeaders());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SaveAsRejectsOtherExtensions()
        {
            var xl = Excel();
            var wb = xl.CreateWorkbook();
            var ex = Assert.Throws<TranslationException>(() => xl.SaveAs(wb, "out.txt"));
            Assert.Equal("UtilityException.ExtensionMustBeEitherCsvXlsOrXlsx", ex.TranslatableMessage.LogMessageDescriptorName);
            // .xls is the Excel 97-2003 format, which the stand-in does not write.
            Assert.Contains("xlExcel8", Assert.Throws<System.NotSupportedException>(() => xl.SaveAs(wb, "out.xls")).Message);
        }

        [Fact]
        public void ASingleColumnSheetHasItsHeader()
        {
            var xl = Excel();
            xl.CreateWorkbook();
            xl.SendToExcel(null, new[] { "N" }, new[] { new Dictionary<string, object> { ["N"] = 1 } });
            Assert.Equal(new Dictionary<string, int> { ["N"] = 1 }, xl.ColumnHeaders());
        }
    }
}
