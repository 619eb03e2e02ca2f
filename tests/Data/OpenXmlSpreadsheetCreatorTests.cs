/*
 * Writes a DataTable to an xlsx stream with OpenXmlSpreadsheetCreator and reads the package back
 * with the OpenXml SDK. It checks the sheet name, shared strings, typed cell values, number
 * formats and column widths, and that a column type the writer does not support makes the save
 * fail. Cell text is rebuilt by following shared-string indexes. A cell's number format is found
 * through its StyleIndex, then the CellFormats entry, then a NumberingFormats code.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Lorsalia.Utilities.Generic;
using Xunit;

namespace Tests.Data
{
    public class OpenXmlSpreadsheetCreatorTests
    {
        [Fact]
        public void DataTableIsWrittenAsTypedCellsAndReadsBack()
        {
            var tbl = new DataTable();
            tbl.Columns.Add("Name", typeof(string));
            tbl.Columns.Add("Count", typeof(int));
            tbl.Columns.Add("When", typeof(DateTime));
            tbl.Columns.Add("Ok", typeof(bool));
            // Setting the CUSTOM_FORMAT extended property on a column gives that column's data
            // cells the custom number format "0.00".
            tbl.Columns.Add("Price", typeof(double)).ExtendedProperties[OpenXmlSpreadsheetCreator.CUSTOM_FORMAT] = "0.00";
            tbl.Rows.Add("a longer name here", 7, new DateTime(2000, 1, 1, 12, 0, 0), true, 2.5);
            // The DBNull cells in the second row are written with no value, so text() returns null
            // for them.
            tbl.Rows.Add("a longer name here", DBNull.Value, DBNull.Value, false, 1.25);

            var strm = new MemoryStream();
            OpenXmlSpreadsheetCreator.Save(tbl, strm);

            using (var doc = SpreadsheetDocument.Open(new MemoryStream(strm.ToArray()), false))
            {
                var wb = doc.WorkbookPart;
                Assert.Equal("Sheet1", wb.Workbook.Descendants<Sheet>().Single().Name.Value);
                var strings = wb.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Select(i => i.InnerText).ToList();
                // The five headers and the one name, shared by both rows.
                Assert.Equal(6, strings.Count);
                var rows = wb.WorksheetParts.Single().Worksheet.Descendants<Row>().Select(r => r.Elements<Cell>().ToList()).ToList();
                Assert.Equal(3, rows.Count);
                // A SharedString cell stores an index into the string table, so the text is looked
                // up there. Other cells give their CellValue text, or null when there is no
                // CellValue.
                Func<Cell, string> text = c => c.DataType?.Value == CellValues.SharedString ? strings[int.Parse(c.CellValue.Text)] : c.CellValue?.Text;
                Assert.Equal(new[] { "Name", "Count", "When", "Ok", "Price" }, rows[0].Select(text));
                // 2000-01-01 12:00 is stored as the OLE Automation date 36526.5, which is the day
                // count plus half a day. The bools are written as 1 and 0.
                Assert.Equal(new[] { "a longer name here", "7", "36526.5", "1", "2.5" }, rows[1].Select(text));
                Assert.Equal(new[] { "a longer name here", null, null, "0", "1.25" }, rows[2].Select(text));

                var styles = wb.WorkbookStylesPart.Stylesheet;
                Func<Cell, string> format = c =>
                {
                    // A missing StyleIndex counts as format 0. Format ids with no entry in
                    // NumberingFormats, such as built-in ones, give null.
                    var id = styles.CellFormats.Elements<CellFormat>().ElementAt((int)(c.StyleIndex?.Value ?? 0)).NumberFormatId?.Value;
                    return styles.NumberingFormats.Elements<NumberingFormat>().FirstOrDefault(f => f.NumberFormatId.Value == id)?.FormatCode.Value;
                };
                Assert.Equal("dd-mmm-yyyy hh:mm:ss", format(rows[1][2]));
                Assert.Equal("0.00", format(rows[1][4]));
                // The Price header cell does not get the column's "0.00" format, because only data
                // cells do.
                Assert.Null(format(rows[0][4]));
                // Widths: the longest text (18) plus padding 4; a fixed 6 for numbers against the header.
                var widths = wb.WorksheetParts.Single().Worksheet.Descendants<Column>().Select(c => c.Width.Value).ToList();
                // For the Count and Price columns, the header is 5 characters long plus 6, which
                // gives 11.
                Assert.Equal(new double[] { 22, 11, 24, 10, 11 }, widths);
            }
        }

        [Fact]
        public void UnsupportedCellTypeFails()
        {
            var tbl = new DataTable();
            tbl.Columns.Add("Id", typeof(Guid));
            tbl.Rows.Add(Guid.NewGuid());
            // A Guid column has no cell mapping, so the save throws the untranslated, stackless
            // exception type.
            Assert.Throws<ApplicationExceptionNoTranslateNoStack>(() => OpenXmlSpreadsheetCreator.Save(tbl, new MemoryStream()));
        }
    }
}
