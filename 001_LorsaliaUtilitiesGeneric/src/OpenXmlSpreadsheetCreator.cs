using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lorsalia.Utilities.Generic
{
	/// <summary>
	/// Builds a one-sheet workbook ("Sheet1"). Rows are added only through the static Save.
	/// SpreadsheetDocument writes the package when disposed, so every instance must be disposed.
	/// </summary>
	public class OpenXmlSpreadsheetCreator : IDisposable
	{
        private SpreadsheetDocument m_Document;
        private SheetData m_SheetData;
        private SharedStringTable m_StringTable;
        /// <summary>
        /// Maps text to its shared string index. Indexes are handed out in append order, so they
        /// match the item order in m_StringTable.
        /// </summary>
        private Dictionary<string, int> m_SharedStringLookup = new Dictionary<string, int>();
        private uint m_DateTimeStampStyleIndex;
        private uint m_WrapTextStyleIndex;
        private uint m_IntFormatStyleIndex;
        /// <summary>
        /// Caches one cell format per custom format string, so columns with the same format share a
        /// style.
        /// </summary>
        private Dictionary<string, uint> m_FmtToStyleIndex = new Dictionary<string, uint>();
        public OpenXmlSpreadsheetCreator(string filePath, IEnumerable<double> columnWidths = null)
        {
            m_Document = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook);
            Initialize(columnWidths);
        }

        public OpenXmlSpreadsheetCreator(System.IO.Stream stream, IEnumerable<double> columnWidths = null)
        {
            m_Document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook);
            Initialize(columnWidths);
        }

        private NumberingFormats m_NumberingFormats;
        private CellFormats m_CellFormats;
        private void Initialize(IEnumerable<double> columnWidths)
        {
			var workbookpart = m_Document.AddWorkbookPart();
            var sharedStringTablePart = workbookpart.AddNewPart<SharedStringTablePart>();
            sharedStringTablePart.SharedStringTable = new SharedStringTable();
            m_StringTable = sharedStringTablePart.SharedStringTable;

            var formatPart = workbookpart.AddNewPart<WorkbookStylesPart>();
            var numFmts = new NumberingFormats();
            m_NumberingFormats = numFmts;
            var cellFmts = new CellFormats();
            m_CellFormats = cellFmts;
            // The first CellFormat is style index 0, which unstyled cells use. It must be appended
            // first so the fixed styles below land at 1, 2 and 3.
            cellFmts.Append(new CellFormat());
            // Passing null numbering formats adds only the alignment. This becomes style index 1.
            m_WrapTextStyleIndex = AddFormat(null, null, cellFmts, new CellFormat()
            {
                Alignment = new Alignment() { WrapText = true }
            });
            // Style index 2, used by every DateTime cell.
            m_DateTimeStampStyleIndex = AddFormat(numFmts, cellFmts, "dd-mmm-yyyy hh:mm:ss");
            // Style index 3, used by int and long cells.
            m_IntFormatStyleIndex = AddFormat(numFmts, cellFmts, "[Blue]#,###");

            // The default CellFormat refers to font, fill and border 0, so one of each must exist.
            formatPart.Stylesheet = new Stylesheet
            {
                Fonts = new Fonts(new Font()),
                Fills = new Fills(new Fill()),
                Borders = new Borders(new Border()),
                NumberingFormats = numFmts,
                CellFormats = cellFmts
            };

            Workbook workbook = new Workbook();
			workbookpart.Workbook = workbook;
            workbook.AddNamespaceDeclaration("r", @"http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            var allSheets = new Sheets();
            // Id "rId1" must equal the relationship id given to the worksheet part below.
            Sheet s = new Sheet()
            {
                Name = "Sheet1",
                SheetId = 1,
                Id = "rId1",

            };
            allSheets.Append(s);
            workbook.Append(allSheets);

            var wsPart = workbookpart.AddNewPart<WorksheetPart>("rId1");
            var worksheet = new Worksheet();
            wsPart.Worksheet = worksheet;
            // Widths map in order to columns 1, 2, 3 and so on, with Min equal to Max so each
            // entry covers a single column. Columns must come before SheetData in the worksheet,
            // so it is appended first.
            if (columnWidths != null)
            {
                var cols = new Columns();
                uint colIndex = 1;
                foreach (var w in columnWidths)
                {
                    DebuggingNoTranslate.AlwaysAssertNoStack(w > 0, "Width is too small");
                    var c = new Column();
                    c.Width = w;
                    c.Min = colIndex;
                    c.Max = colIndex;
                    cols.Append(c);
                    ++colIndex;
                }
                worksheet.Append(cols);
            }

            var sheetData = new SheetData();
            worksheet.Append(sheetData);
            m_SheetData = sheetData;
        }

        private uint AddFormat(NumberingFormats numFmts, CellFormats cellFmts, string format)
        {
            return AddFormat(numFmts, new NumberingFormat() { FormatCode = format }, cellFmts, new CellFormat());
        }

        private uint AddFormat(NumberingFormats numFmts, NumberingFormat numberingFormat, CellFormats cellFmts, CellFormat cellFormat)
        {
            if (numFmts != null)
            {
                // Number format ids below 164 are built in. Custom ids start at 164 and rise with
                // the count: the first is 164, the second 165.
                uint firstNewNumFmt = 164;
                numberingFormat.NumberFormatId = (firstNewNumFmt + (uint)numFmts.ChildElements.Count);
                numFmts.Append(numberingFormat);
                cellFormat.NumberFormatId = numberingFormat.NumberFormatId;
                cellFormat.ApplyNumberFormat = true;
            }
            cellFmts.Append(cellFormat);
            // The zero-based position of the new format is the StyleIndex that cells refer to.
            return (uint)cellFmts.ChildElements.Count - 1;
        }

        private uint? GetStyleIndex(string fmt)
        {
            // A blank format string means no custom style.
            if (string.IsNullOrWhiteSpace(fmt))
            {
                return null;
            }
            uint existing;
            if (m_FmtToStyleIndex.TryGetValue(fmt, out existing))
            {
                return existing;
            }
            // Formats added after construction are appended after the fixed ones, so they take
            // index 4 and up.
            m_FmtToStyleIndex[fmt] = AddFormat(m_NumberingFormats, m_CellFormats, fmt);
            return m_FmtToStyleIndex[fmt];
        }

        private Cell CreateCell(DateTime tm)
        {
            
           // Dates are stored as OLE Automation serial numbers; for example, 2000-01-01 12:00
           // becomes 36526.5. The invariant culture keeps '.' as the decimal separator whatever
           // the thread culture is.
           var val = tm.ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture);
            var cell = new Cell()
            {
                DataType = new EnumValue<CellValues>(CellValues.Number),
                CellValue = new CellValue(val),
                StyleIndex = m_DateTimeStampStyleIndex
            };
            return cell;
        }

        private Cell CreateCell(string tm, bool doNotUse)
        {
            var val = tm;
            var cell = new Cell()
            {
                DataType = new EnumValue<CellValues>(CellValues.String),
                CellValue = new CellValue(val),
            };
            return cell;
        }

        private Cell CreateCell(bool tm)
        {
            // Boolean cells hold "1" or "0".
            var val = tm ? @"1" : "0";
            var cell = new Cell()
            {
                DataType = new EnumValue<CellValues>(CellValues.Boolean),
                CellValue = new CellValue(val),
            };
            return cell;
        }

        private Cell CreateCell(string tm)
        {
            // XML 1.0 cannot contain U+0000, so null characters become spaces. The length is
            // unchanged.
            if(tm.Contains('\0'))
            {
                tm = tm.Replace('\0', ' ');
            }
            uint sharedTextIndex;
            int existingIndex;
            // Identical strings share one table entry. A new index equals the count before adding,
            // so the first distinct string gets 0 and the second gets 1.
            if(!m_SharedStringLookup.TryGetValue(tm, out existingIndex))
            {
                sharedTextIndex = (uint)m_SharedStringLookup.Count;
                m_SharedStringLookup.Add(tm, (int)sharedTextIndex);
                m_StringTable.AppendChild(new SharedStringItem(new Text(tm)));
            }
            else
            {
                sharedTextIndex = (uint)existingIndex;
            }

            var val = sharedTextIndex.ToString();
            var cell = new Cell()
            {
                DataType = new EnumValue<CellValues>(CellValues.SharedString),
                CellValue = new CellValue(val),
            };
            // Only "\r\n" turns on wrap text; a bare "\n" does not.
            if (tm.Contains("\r\n"))
            {
                cell.StyleIndex = m_WrapTextStyleIndex;
            }
            return cell;
        }

        private Cell CreateCell(int tm)
        {
            var val = tm.ToString();
            var cell = new Cell()
            {
                DataType = new EnumValue<CellValues>(CellValues.Number),
                CellValue = new CellValue(val),
                StyleIndex = m_IntFormatStyleIndex
            };
            return cell;

        }

        private Cell CreateCell(long val)
        {
            var cell = new Cell()
            {
                DataType = new EnumValue<CellValues>(CellValues.Number),
                CellValue = new CellValue(val.ToString()),
                StyleIndex = m_IntFormatStyleIndex
            };
            return cell;
        }

        private Cell CreateCell(double tm)
        {
            // The invariant culture keeps '.' as the decimal separator in the stored value.
            var val = tm.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var cell = new Cell()
            {
                DataType = new EnumValue<CellValues>(CellValues.Number),
                CellValue = new CellValue(val)

            };
            return cell;

        }
        private Cell CreateCell(decimal tm)
        {
            var val = tm.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var cell = new Cell()
            {
                DataType = new EnumValue<CellValues>(CellValues.Number),
                CellValue = new CellValue(val)

            };
            return cell;

        }

        /// <summary>
        /// A cell with no type or value, used for null and DBNull. Cells carry no reference, so
        /// their position comes from their order in the row.
        /// </summary>
        private Cell CreateCell()
        {
            var cell = new Cell()
            {
                
            };
            return cell;
        }

        /// <summary>
        /// DataColumn.ExtendedProperties keys. CUSTOM_FORMAT holds a number format string applied
        /// to data cells, not headers. CUSTOM_WIDTH must hold a boxed int, which is used as-is
        /// without the min/max clamp.
        /// </summary>
        public const string CUSTOM_FORMAT = "customFormat";
        public const string CUSTOM_WIDTH = "customWidth";

        /// <summary>
        /// noNewRows is polled before each data row. Returning true stops adding rows, and the rows
        /// already built are still written.
        /// </summary>
        public static void Save(DataTable tbl, System.IO.Stream strm, Func<bool> noNewRows = null)
        {
            Save(tbl, (w) =>
            {
                return new OpenXmlSpreadsheetCreator(strm, w);
            }, noNewRows);
        }

        public static void Save(DataTable tbl, string filename, Func<bool> noNewRows = null)
        {
            Save(tbl, (w) =>
            {
                return new OpenXmlSpreadsheetCreator(filename, w);
            }, noNewRows);
        }

        /// <summary>
        /// creator receives one computed width per column, in table column order.
        /// </summary>
        public static void Save(DataTable tbl, Func<IList<double>, OpenXmlSpreadsheetCreator> creator, Func<bool> noNewRows = null)
        {
            using (Timed.Block(nameof(OpenXmlSpreadsheetCreator) + "." + nameof(Save)))
            {

                IList<double> columnWidths = new List<double>();

                const int c_minColWidth = 6;
                const int c_maxColWidth = 100;
                const int c_colPadding = 4;
                using (Timed.Block(nameof(OpenXmlSpreadsheetCreator) + "." + nameof(Save) + ".SetupColumns"))
                {
                    foreach (DataColumn dataCol in tbl.Columns)
                    {
                        // Example: a header "Amount" gives 6 + 2 = 8.
                        var headerWidth = dataCol.ColumnName.Length + 2;
                        int contentWidth = 0;
                        if(dataCol.ExtendedProperties.ContainsKey(CUSTOM_WIDTH))
                        {
                            contentWidth = (int)dataCol.ExtendedProperties[CUSTOM_WIDTH];
							columnWidths.Add(contentWidth);
						}
                        else
                        {
                            // Need to calculate
                            if (dataCol.DataType == typeof(DateTime))
                            {
                                // dd-mmm-yyyy hh:mm:ss
                                contentWidth = 20;
                            }
                            else if (dataCol.DataType == typeof(String))
                            {
                                foreach (DataRow row in tbl.Rows)
                                {
                                    var asString = row[dataCol.ColumnName] as string;
                                    if (asString != null)
                                    {
                                        // Only the text before the first '\r' counts, matching the
                                        // first line of a wrapped cell.
                                        var newlineIndex = asString.IndexOf('\r');
                                        if (newlineIndex < 0)
                                        {
                                            // No new lines, i.e. multi-row cell is no this column
                                            contentWidth = Math.Max(contentWidth, asString.Length);
                                        }
                                        else
                                        {
                                            // Only care about first row
                                            contentWidth = Math.Max(contentWidth, newlineIndex);
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // Every type other than DateTime and String gets a fixed content
                                // width of 6.
                                contentWidth = 6;
                            }
                            // Example: header 8 and content 6 give max 8, plus 4 = 12. The result
                            // is clamped to 6..100, so a 200-char string gives 100.
                            var colWidth = Math.Max(headerWidth, contentWidth) + c_colPadding;
                            columnWidths.Add(colWidth < c_minColWidth ? c_minColWidth : colWidth > c_maxColWidth ? c_maxColWidth : colWidth);
                        }
                    }
                }

                // Disposing the spreadsheet writes the package, so all the data must be added
                // inside this block.
                using (var spreadsheet = creator(columnWidths))
                {
                    // The header row is added first, hence the capacity of rows + 1.
                    List<Row> rows = new List<Row>(tbl.Rows.Count + 1);
                    var customFormats = new List<string>();
                    var customFormatIndexes = new List<uint?>();
                    using (Timed.Block(nameof(OpenXmlSpreadsheetCreator) + "." + nameof(Save) + ".CreateHeaderRow"))
                    {
                        var hdr = new Row();
                        rows.Add(hdr);
                        foreach (DataColumn dataCol in tbl.Columns)
                        {
                            // Header text goes through the shared string table. It gets the wrap
                            // style if it contains "\r\n", but never the column's custom format.
                            hdr.Append(spreadsheet.CreateCell(dataCol.ColumnName));
                            if (dataCol.ExtendedProperties.ContainsKey(CUSTOM_FORMAT))
                            {
                                customFormats.Add((string)dataCol.ExtendedProperties[CUSTOM_FORMAT]);
                                var styleIndex = spreadsheet.GetStyleIndex((string)dataCol.ExtendedProperties[CUSTOM_FORMAT]);
                                customFormatIndexes.Add(styleIndex);
                            }
                            else
                            {
                                customFormats.Add(null);
                                customFormatIndexes.Add(null);
                            }
                        }
                    }

                    using (Timed.Block(nameof(OpenXmlSpreadsheetCreator) + ".CreateDataRows"))
                    {
                        foreach (DataRow dataRow in tbl.Rows)
                        {
                            if (noNewRows != null && noNewRows())
                            {
                                break;
                            }
                            // One cell per item in column order, so customFormatIndexes[i] lines
                            // up with column i.
                            var cells = new OpenXmlElement[dataRow.ItemArray.Length];
                            for (int i = 0; i < dataRow.ItemArray.Length; ++i)
                            {
                                var item = dataRow.ItemArray[i];
                                Cell cell;
                                if (item == null)
                                {
                                    cell = spreadsheet.CreateCell();
                                }
                                else if (item == DBNull.Value)
                                {
                                    cell = spreadsheet.CreateCell();
                                }
                                else if (item is string)
                                {
                                    cell = spreadsheet.CreateCell((string)item);
                                }
                                else if (item is int)
                                {
                                    cell = spreadsheet.CreateCell((int)item);
                                }
                                else if (item is double)
                                {
                                    cell = spreadsheet.CreateCell((double)item);
                                }
                                else if (item is decimal)
                                {
                                    cell = spreadsheet.CreateCell((decimal)item);
                                }
                                else if (item is DateTime)
                                {
                                    cell = spreadsheet.CreateCell((DateTime)item);
                                }
                                else if (item is bool)
                                {
                                    cell = spreadsheet.CreateCell((bool)item);
                                }
                                else if (item is long)
                                {
                                    cell = spreadsheet.CreateCell((long)item);
                                }
                                else
                                {
                                    DebuggingNoTranslate.AlwaysAssertNoStack(false, "Unsupported type: {0}", item.GetType());
                                    cell = null;
                                }
                                // A column's custom format replaces the type's default style, for
                                // example the date-time style.
                                if (customFormatIndexes[i].HasValue)
                                {
                                    cell.StyleIndex = customFormatIndexes[i].Value;
                                }
                                cells[i] = cell;
                            }
                            rows.Add(new Row(cells));
                        }
                    }

                    using (Timed.Block(nameof(OpenXmlSpreadsheetCreator) + "." + nameof(Save) + ".AddData"))
                    {
                        // All rows are appended in one call after they are built.
                        spreadsheet.m_SheetData.Append(rows.ToArray());

                        // Save SST
                        spreadsheet.m_StringTable.Save();
                    }
                }// using spreadsheet
            }
        }

        ~OpenXmlSpreadsheetCreator()
        {
            Dispose(false);
        }

        private bool m_Disposed = false;
        /// <summary>
        /// The finalizer path passes false and does not touch m_Document. A document that was never
        /// disposed is therefore not saved by this class.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    if (m_Document != null)
                    {
                        m_Document.Dispose();
                    }
                }
                m_Disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
