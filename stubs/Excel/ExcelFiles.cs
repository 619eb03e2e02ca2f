// Stand-in for Excel's file handling and cell typing (Microsoft.Office.Interop.Excel stand-in): CSV text and xlsx packages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using X = DocumentFormat.OpenXml.Spreadsheet;

namespace Microsoft.Office.Interop.Excel {
    internal static class ExcelFiles {
        // What a cell keeps of a value, as Excel types what is put in: numbers become doubles
        // (decimal stays currency), text that reads as a number, TRUE/FALSE or a date becomes
        // one, a leading apostrophe keeps the rest as plain text, and null or DBNull empties it.
        internal static object Coerce(object value, CultureInfo culture = null) {
            culture = culture ?? CultureInfo.InvariantCulture;
            switch (value) {
                case null: case DBNull _: case "": return null;
                case string s when s.StartsWith("'"): return s.Substring(1);
                case string s when double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, culture, out var d): return d;
                case string s when s.Equals("TRUE", StringComparison.OrdinalIgnoreCase): return true;
                case string s when s.Equals("FALSE", StringComparison.OrdinalIgnoreCase): return false;
                case string s: return DateTime.TryParse(s, culture, DateTimeStyles.None, out var t) ? (object)t : s;
                case bool _: case DateTime _: case decimal _: return value;
                case IConvertible c when c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.Double:
                    return c.ToDouble(CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        // The text a cell shows (number formats are not applied).
        internal static string Display(object v, CultureInfo culture) {
            switch (v) {
                case null: return "";
                case bool b: return b ? "TRUE" : "FALSE";
                case double d: return d.ToString("G15", culture);
                case IFormattable f: return f.ToString(null, culture);
                default: return v.ToString();
            }
        }

        // An item by 1-based position or by name (without case), as Excel's collections find them.
        internal static T Find<T>(List<T> items, object index, Func<T, string> name) where T : class =>
            (index is string s ? items.FirstOrDefault(i => string.Equals(name(i), s, StringComparison.OrdinalIgnoreCase))
                               : items.ElementAtOrDefault(Convert.ToInt32(index) - 1))
            ?? throw new System.Runtime.InteropServices.COMException("Invalid index.", unchecked((int)0x8002000B));

        // An A1-style address ("B3", "$B$3", "A1:C4") on a sheet.
        internal static Range Address(_Worksheet ws, string address) {
            var cells = address.Split(':').Select(Cell).ToList();
            var last = cells[cells.Count - 1];
            return new Range(ws, cells[0].Row, cells[0].Col, last.Row, last.Col);
        }

        private static (int Row, int Col) Cell(string a1) {
            // A malformed address is not rejected here: the match fails, its groups are empty, and
            // int.Parse throws FormatException. Excel rejects a bad address with a COMException.
            var m = Regex.Match(a1.Replace("$", ""), "^([A-Za-z]+)([0-9]+)$");
            var col = m.Groups[1].Value.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);
            return (int.Parse(m.Groups[2].Value), col);
        }

        private static string Letters(int col) => (col > 26 ? Letters((col - 1) / 26) : "") + (char)('A' + (col - 1) % 26);
        // Reads a file into the workbook and gives the format it was in.
        internal static XlFileFormat Read(_Workbook wb, string file, bool csv, bool local) {
            var head = new byte[2];
            using (var f = File.OpenRead(file)) f.Read(head, 0, 2);
            // Excel opens binary .xls workbooks. This stub instead throws NotSupportedException
            // for any file that starts with the two header bytes named in its message.
            if (head[0] == 0xD0 && head[1] == 0xCF) {
                throw new NotSupportedException("This Excel stand-in does not read the binary .xls format: " + file);
            }
            if (csv || head[0] != 'P' || head[1] != 'K') {
                ReadCsv(wb, file, local ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
                return XlFileFormat.xlCSV;
            }
            ReadXlsx(wb, file);
            return XlFileFormat.xlOpenXMLWorkbook;
        }

        internal static void Write(_Workbook wb, string file, XlFileFormat format, bool local) {
            if (format == XlFileFormat.xlCSV) {
                WriteCsv(wb.ActiveSheet, file, local ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
            } else if (format == XlFileFormat.xlOpenXMLWorkbook) {
                WriteXlsx(wb, file);
            } else {
                throw new NotSupportedException("This Excel stand-in writes only xlsx and CSV, not " + format + ": " + file);
            }
        }

        private static void ReadCsv(_Workbook wb, string file, CultureInfo culture) {
            var ws = wb.Sheets.Add();
            ws.Name = Path.GetFileNameWithoutExtension(file);
            var sep = culture == CultureInfo.InvariantCulture ? ',' : culture.TextInfo.ListSeparator[0];
            var text = File.ReadAllText(file, Encoding.Default);
            int row = 1, col = 1;
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i <= text.Length; i++) {
                var ch = i < text.Length ? text[i] : '\n';
                if (quoted && ch == '"' && i + 1 < text.Length && text[i + 1] == '"') {
                    field.Append(text[i++]);
                } else if (ch == '"') {
                    quoted = !quoted;
                } else if (quoted || ch != sep && ch != '\n') {
                    field.Append(ch == '\r' && !quoted ? "" : ch.ToString());
                } else {
                    if (field.Length > 0) {
                        ws.Data[(row, col)] = Coerce(field.ToString(), culture);
                    }
                    field.Clear();
                    col = ch == sep ? col + 1 : 1;
                    row += ch == sep ? 0 : 1;
                }
            }
        }

        private static void WriteCsv(_Worksheet ws, string file, CultureInfo culture) {
            var sep = culture == CultureInfo.InvariantCulture ? "," : culture.TextInfo.ListSeparator;
            var used = ws.UsedRange;
            var sb = new StringBuilder();
            for (var r = used.Row1; r <= used.Row2 && ws.Data.Count > 0; r++) {
                for (var c = used.Col1; c <= used.Col2; c++) {
                    var s = Display(ws.Data.TryGetValue((r, c), out var v) ? v : null, culture);
                    if (s.Contains(sep) || s.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0) {
                        s = "\"" + s.Replace("\"", "\"\"") + "\"";
                    }
                    sb.Append(c > used.Col1 ? sep : "").Append(s);
                }
                sb.Append("\r\n");
            }
            File.WriteAllText(file, sb.ToString(), Encoding.Default);
        }

        /// <summary>
        /// Only cell values, number formats, column widths, sheet names and defined names are
        /// written, with one default font, fill and border. Excel's SaveAs also keeps fonts, fills,
        /// borders and the rest of a sheet's formatting.
        /// </summary>
        private static void WriteXlsx(_Workbook wb, string file) {
            var formats = new List<string>();
            using (var doc = SpreadsheetDocument.Create(file, SpreadsheetDocumentType.Workbook)) {
                var wbPart = doc.AddWorkbookPart();
                var sheets = new X.Sheets();
                foreach (var ws in wb.List) {
                    var part = wbPart.AddNewPart<WorksheetPart>();
                    var data = new X.SheetData();
                    foreach (var row in ws.Data.GroupBy(kv => kv.Key.Item1).OrderBy(g => g.Key)) {
                        var xrow = new X.Row { RowIndex = (uint)row.Key };
                        foreach (var kv in row.OrderBy(kv => kv.Key.Item2)) {
                            // A date with no format of its own gets one, as Excel gives a date typed in.
                            var fmt = ws.FormatAt(kv.Key.Item1, kv.Key.Item2) ?? (kv.Value is DateTime ? "yyyy-mm-dd hh:mm:ss" : null);
                            if (fmt != null && !formats.Contains(fmt)) {
                                formats.Add(fmt);
                            }
                            var cell = new X.Cell { CellReference = Letters(kv.Key.Item2) + kv.Key.Item1 };
                            if (fmt != null) {
                                cell.StyleIndex = (uint)formats.IndexOf(fmt) + 1;
                            }
                            if (kv.Value is string s) {
                                cell.DataType = X.CellValues.InlineString;
                                cell.InlineString = new X.InlineString(new X.Text(s) { Space = SpaceProcessingModeValues.Preserve });
                            } else if (kv.Value is bool b) {
                                cell.DataType = X.CellValues.Boolean;
                                cell.CellValue = new X.CellValue(b ? "1" : "0");
                            } else {
                                var d = kv.Value is DateTime t ? t.ToOADate() : Convert.ToDouble(kv.Value);
                                cell.CellValue = new X.CellValue(d.ToString("R", CultureInfo.InvariantCulture));
                            }
                            xrow.Append(cell);
                        }
                        data.Append(xrow);
                    }
                    var xws = new X.Worksheet();
                    if (ws.ColumnWidths.Count > 0) {
                        xws.Append(new X.Columns(ws.ColumnWidths.OrderBy(w => w.Key).Select(w =>
                            new X.Column { Min = (uint)w.Key, Max = (uint)w.Key, Width = w.Value, CustomWidth = true })));
                    }
                    xws.Append(data);
                    part.Worksheet = xws;
                    sheets.Append(new X.Sheet { Name = ws.Name, SheetId = (uint)sheets.ChildElements.Count + 1, Id = wbPart.GetIdOfPart(part) });
                }
                var workbook = new X.Workbook(sheets);
                if (wb.NameItems.Items.Count > 0) {
                    // A name's text is a formula when it starts with "=", else a string constant.
                    workbook.Append(new X.DefinedNames(wb.NameItems.Items.Select(n => new X.DefinedName(
                        n.Text != null && n.Text.StartsWith("=") ? n.Text.Substring(1) : "\"" + (n.Text ?? "").Replace("\"", "\"\"") + "\"") {
                        Name = n.Key, Hidden = !n.Visible
                    })));
                }
                wbPart.Workbook = workbook;
                var styles = wbPart.AddNewPart<WorkbookStylesPart>();
                var cellFormats = new X.CellFormats(new X.CellFormat());
                cellFormats.Append(formats.Select((f, i) => new X.CellFormat { NumberFormatId = (uint)(164 + i), ApplyNumberFormat = true }));
                styles.Stylesheet = new X.Stylesheet {
                    NumberingFormats = formats.Count == 0 ? null
                        : new X.NumberingFormats(formats.Select((f, i) => new X.NumberingFormat { NumberFormatId = (uint)(164 + i), FormatCode = f })),
                    Fonts = new X.Fonts(new X.Font()),
                    Fills = new X.Fills(new X.Fill(new X.PatternFill { PatternType = X.PatternValues.None }),
                                        new X.Fill(new X.PatternFill { PatternType = X.PatternValues.Gray125 })),
                    Borders = new X.Borders(new X.Border()),
                    CellFormats = cellFormats
                };
            }
        }

        private static void ReadXlsx(_Workbook wb, string file) {
            using (var doc = SpreadsheetDocument.Open(file, false)) {
                var wbPart = doc.WorkbookPart;
                var strings = wbPart.SharedStringTablePart?.SharedStringTable.Elements<X.SharedStringItem>().Select(s => s.InnerText).ToArray();
                var stylesheet = wbPart.WorkbookStylesPart?.Stylesheet;
                var xfs = stylesheet?.CellFormats?.Elements<X.CellFormat>().ToArray() ?? new X.CellFormat[0];
                var codes = stylesheet?.NumberingFormats?.Elements<X.NumberingFormat>().ToDictionary(n => n.NumberFormatId.Value, n => n.FormatCode.Value)
                            ?? new Dictionary<uint, string>();
                // A number shown through a date format (built-in 14-22 and 45-47, or a code with
                // day, year, hour or second parts) is a date.
                bool IsDate(uint style) {
                    var id = style < xfs.Length ? xfs[style].NumberFormatId?.Value ?? 0 : 0;
                    return id >= 14 && id <= 22 || id >= 45 && id <= 47
                        || codes.TryGetValue(id, out var code) && Regex.IsMatch(Regex.Replace(code, "\"[^\"]*\"|\\[[^\\]]*\\]|\\\\.", ""), "[dyhsDYHS]");
                }
                foreach (var sheet in wbPart.Workbook.Sheets.Elements<X.Sheet>()) {
                    var ws = wb.Sheets.Add(After: wb.List.LastOrDefault());
                    ws.Name = sheet.Name;
                    // Only each cell's stored value is read. A formula cell keeps its last
                    // computed result and its formula is dropped, whereas Excel keeps the formula.
                    foreach (var c in ((WorksheetPart)wbPart.GetPartById(sheet.Id)).Worksheet.Descendants<X.Cell>()) {
                        var text = c.CellValue?.Text;
                        var type = c.DataType?.Value ?? X.CellValues.Number;
                        object v = type == X.CellValues.InlineString ? c.InlineString?.InnerText
                                 : text == null ? null
                                 : type == X.CellValues.SharedString ? strings[int.Parse(text)]
                                 : type == X.CellValues.Boolean ? (object)(text == "1")
                                 : type == X.CellValues.Number ? (IsDate(c.StyleIndex?.Value ?? 0)
                                     ? (object)DateTime.FromOADate(double.Parse(text, CultureInfo.InvariantCulture))
                                     : double.Parse(text, CultureInfo.InvariantCulture))
                                 : text;
                        if (v != null) {
                            ws.Data[Cell(c.CellReference)] = v;
                        }
                    }
                }
                // The first sheet becomes active whatever the file recorded. Excel reopens a
                // workbook on the sheet that was active when it was saved.
                wb.ActiveSheet = wb.List.FirstOrDefault();
                foreach (var n in wbPart.Workbook.DefinedNames?.Elements<X.DefinedName>() ?? Enumerable.Empty<X.DefinedName>()) {
                    var t = n.Text;
                    wb.NameItems.Items.Add(new NameItem { Book = wb, Key = n.Name, Visible = !(n.Hidden?.Value ?? false),
                        Text = t.Length > 1 && t.StartsWith("\"") && t.EndsWith("\"") ? t.Substring(1, t.Length - 2).Replace("\"\"", "\"") : "=" + t
                    });
                }
            }
        }
    }
}
