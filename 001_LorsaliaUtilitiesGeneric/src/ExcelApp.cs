/*
 * Drives a Microsoft Excel instance through COM interop to create or open workbooks, read and
 * write cells and ranges, and bulk-export tabular data. The constructor starts Excel and finds its
 * process from the main window handle. In non-interactive mode it hides the window and creates a
 * ProcessManager, which Dispose later disposes. Many instance methods accept a null workbook or
 * worksheet and fall back to the active one, so they rely on an earlier CreateWorkbook,
 * OpenToWorksheet or activation. Exports build header names and row dictionaries, and SendToExcel
 * writes them through PrepareData, with FixValue turning each value into something Excel stores.
 * Static readers open a file in a temporary instance and treat the first row of the used range as
 * column headers.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Xml.Linq;
using System.Data;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using _Excel = Microsoft.Office.Interop.Excel;

namespace Lorsalia.Utilities.Generic {
    /// <summary>
    /// Cell coordinates on the public methods are zero-based, and each method adds one for Excel's
    /// one-based Cells indexer.
    /// </summary>
    public class ExcelApp : IDisposable {
        /// <summary>
        /// The automation application, created once in the constructor and used by every instance
        /// method.
        /// </summary>
        private _Excel.Application m_Excel;
        public Process Process { get; private set; }
        /// <summary>
        /// Only set in non-interactive mode; it stays null for a visible instance, which is why
        /// Dispose checks it.
        /// </summary>
        private ProcessManager m_ProcessManager;

        public ExcelApp(bool interactive = false, bool createWorkbook = false) {
            m_Excel = new _Excel.Application();
            uint pid;
            // GetWindowThreadProcessId returns 0 when it cannot resolve the window, so a zero
            // result fails the assertion before any Process lookup.
            DebuggingNoTranslate.AlwaysAssert(NativeMethods.GetWindowThreadProcessId(new IntPtr(m_Excel.Hwnd), out pid) != 0);
            Process = Process.GetProcessById((int)pid);
            // A hidden instance has user input, the window and alert dialogs all switched off, so
            // no prompt can stop automated calls waiting for a user.
            if (!interactive) {
                m_ProcessManager = new ProcessManager(Process, null);
                m_Excel.Interactive = false;
                m_Excel.Visible = false;
                m_Excel.UserControl = false;
                m_Excel.DisplayAlerts = false;
            } else {
                // An interactive instance is only made visible, and no ProcessManager is created
                // for it.
                m_Excel.Visible = true;
            }
            if (createWorkbook) {
                CreateWorkbook(true);
            }
        }

        /// <summary>
        /// Reports false once the process has exited. Otherwise it makes a real COM call; a count
        /// is never below zero, so the comparison is true whenever the call succeeds, and any
        /// exception counts as not alive.
        /// </summary>
        public bool IsAlive {
            get {
                if (Process.HasExited) {
                    return false;
                }
                try {
                    return m_Excel.Workbooks.Count > -1;
                } catch {
                    return false;
                }
            }
        }

        public _Workbook CreateWorkbook(bool activate = true) {
            // Missing.Value leaves the template argument out, so Excel adds a default blank
            // workbook.
            var wb = m_Excel.Workbooks.Add(Missing.Value);
            if (activate) {
                wb.Activate();
            }
            return wb;
        }

        /// <summary>
        /// Scans all sheets for names of the form "name N", ignoring case, and returns the name
        /// with one more than the largest N. With sheets "Data 1" and "data 3", passing "Data"
        /// gives "Data 4"; with no match it gives "Data 1". The name itself is placed into the
        /// pattern as written.
        /// </summary>
        public string UniqueWorksheetName(_Workbook wb, string name) {
            wb = wb ?? m_Excel.ActiveWorkbook;
            var ctr = 0;
            foreach (_Worksheet ws in wb.Sheets) {
                var m = Regex.Match(ws.Name, "^" + name + " (\\d+)$", RegexOptions.IgnoreCase);
                if (m.Success) {
                    ctr = Math.Max(ctr, int.Parse(m.Groups[1].Value));
                }
            }
            return name + " " + (ctr + 1);
        }


        /// <summary>
        /// With a null workbook the active workbook is used and activation is forced on, whatever
        /// the caller passed.
        /// </summary>
        public _Worksheet CreateWorksheet(_Workbook wb, string name, bool activate = false) {
            if (wb == null) {
                activate = true;
                wb = m_Excel.ActiveWorkbook;
            }
            // All four arguments are left out, so Excel adds one worksheet in its default
            // position.
            var ws = (_Worksheet)wb.Sheets.Add(Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            if (!string.IsNullOrEmpty(name)) {
                ws.Name = name;
            }
            if (activate) {
                ws.Activate();
            }
            return ws;
        }

        public void SaveAs(string fileName) {
            SaveAs(null, fileName);
        }


        /// <summary>
        /// The extension is compared in upper case, so "report.Xlsx" saves as xlOpenXMLWorkbook.
        /// Any extension other than .csv, .xls or .xlsx throws before Excel is asked to save.
        /// </summary>
        public void SaveAs(_Workbook wb, string fileName) {
            wb = wb ?? m_Excel.ActiveWorkbook;
            fileName = Path.GetFullPath(fileName);
            var format = XlFileFormat.xlExcel5;
            if (Path.GetExtension(fileName).ToUpper() == ".XLS") {
                format = XlFileFormat.xlExcel8;
            } else if (Path.GetExtension(fileName).ToUpper() == ".CSV") {
                format = XlFileFormat.xlCSV;
            } else if (Path.GetExtension(fileName).ToUpper() == ".XLSX") {
                format = XlFileFormat.xlOpenXMLWorkbook;
            } else {
                throw new TranslationException(
                    TranslatableMessage.Create(UtilityException.ExtensionMustBeEitherCsvXlsOrXlsx));
            }

            // The positional arguments after the format are password, write-reservation password,
            // read-only-recommended false, create-backup false, access mode unchanged, conflict
            // resolution, add-to-recent-files false, and three left out.
            wb.SaveAs(fileName,
                      format,
                      Type.Missing,
                      Type.Missing,
                      false,
                      false,
                      XlSaveAsAccessMode.xlNoChange,
                      Type.Missing,
                      false,
                      Type.Missing,
                      Type.Missing,
                      Type.Missing);

        }

        /// <summary>
        /// Opens the file read-only, without updating links or adding it to the recent-file list,
        /// and activates the requested sheet. A missing file fails the assertion first. A .csv
        /// extension, in any case, selects comma parsing.
        /// </summary>
        public _Worksheet OpenToWorksheet(string xlsFile, string worksheet = null) {
            Debugging.AlwaysAssertNoStack(UtilityError.FileDoesNotExist, File.Exists(xlsFile), xlsFile);
            var format = ExcelOpenFormat.Nothing;
            if (StringUtilities.EqualsInvariantIgnoreCase(Path.GetExtension(xlsFile), ".csv")) {
                format = ExcelOpenFormat.Commas;
            }
            var workbook = m_Excel.Workbooks.Open(Path.GetFullPath(xlsFile),
                                                  ExcelOpenUpdateLinks.Never,
                                                  ReadOnly: true,
                                                  Format: format,
                                                  IgnoreReadOnlyRecommended: true,
                                                  Origin: XlPlatform.xlWindows,
                                                  AddToMru: false,
                                                  Local: true,
                                                  CorruptLoad: XlCorruptLoad.xlNormalLoad);
            // A null or empty sheet name selects the first sheet in the workbook.
            if (string.IsNullOrEmpty(worksheet)) {
                worksheet = ((Worksheet)workbook.Sheets[1]).Name;
            }
            var ws = (_Worksheet)workbook.Sheets[worksheet];
            ws.Activate();
            // Marks the newly opened workbook as unmodified, so GetModifiedFlag reads false until
            // something changes it.
            workbook.Saved = true;
            return ws;
        }

        public _Worksheet ActivateSheet(string worksheet) {
            var ws = (_Worksheet)m_Excel.ActiveWorkbook.Sheets[worksheet];
            ws.Activate();
            return ws;
        }

        /// <summary>
        /// Both modified-flag methods act on the active workbook only, through the inverse of its
        /// Saved property.
        /// </summary>
        public void ClearModifiedFlag() {
            m_Excel.ActiveWorkbook.Saved = true;
        }

        public bool GetModifiedFlag() {
            return !m_Excel.ActiveWorkbook.Saved;
        }

        /// <summary>
        /// Row 0, column 0 is cell A1; row 2, column 1 is B3.
        /// </summary>
        public void SetCell(_Worksheet ws, int row, int col, object value) {
            ws = ws ?? m_Excel.ActiveSheet;
            ((Range)ws.Cells[row + 1, col + 1]).Value2 = value;
        }

        public object GetCell(_Worksheet ws, int row, int col) {
            ws = ws ?? m_Excel.ActiveSheet;
            return ((Range)ws.Cells[row + 1, col + 1]).Value2;
        }

        /// <summary>
        /// Text is the cell as Excel displays it, number format applied, unlike the raw Value2 that
        /// GetCell returns.
        /// </summary>
        public object GetText(_Worksheet ws, int row, int col) {
            ws = ws ?? m_Excel.ActiveSheet;
            return ((Range)ws.Cells[row + 1, col + 1]).Text;
        }

        /// <summary>
        /// The target size comes from the array's bounds, so arrays with any lower bound work. A
        /// 2x3 array at row 4, column 1 fills Excel cells (5,2) through (6,4).
        /// </summary>
        public void SetRange(_Worksheet ws, int row, int col, object[,] value) {
            ws = ws ?? m_Excel.ActiveSheet;
            var rows = value.GetUpperBound(0) - value.GetLowerBound(0) + 1;
            var cols = value.GetUpperBound(1) - value.GetLowerBound(1) + 1;
            ws.Range[ws.Cells[row + 1, col + 1], ws.Cells[row + rows, col + cols]].Value2 = value;
        }

        public object[,] GetRange(_Worksheet ws, int row, int col, int rows, int cols, bool returnDateAndCurrencyTypes = false) {
            ws = ws ?? m_Excel.ActiveSheet;
            var range = ws.Range[ws.Cells[row + 1, col + 1], ws.Cells[row + rows, col + cols]];
            // Value returns dates and currency as DateTime and decimal; Value2 returns them as
            // plain doubles.
            if (returnDateAndCurrencyTypes) {
                return range.Value;
            } else {
                return range.Value2;
            }
        }

        /// <summary>
        /// The first array row supplies the element names. Each later row becomes one rowTag
        /// element whose children are named after non-empty header cells. rowsOfInterest holds
        /// zero-based data-row indexes that leave the header out, and null keeps every row.
        /// </summary>
        public static XDocument ExcelSheetToXml(string xlsFile, string sheetname, string rootTag, string rowTag, List<int> rowsOfInterest = null) {
            var data = ReadSpreadsheet(xlsFile, sheetname);
            // These are dimension numbers for GetLowerBound and GetUpperBound, not counts.
            var rows = 0;
            var cols = 1;
            var headerRow = data.GetLowerBound(rows);
            var rt = new XElement(rootTag);
            for (var i = headerRow + 1; i <= data.GetUpperBound(rows); i++) {
                // With Excel's one-based array, headerRow is 1, so array row 2 is data row 0.
                var row = i - headerRow - 1;
                if (rowsOfInterest == null || rowsOfInterest.Contains(row)) {
                    var newRow = new XElement(rowTag);
                    for (var j = data.GetLowerBound(cols); j <= data.GetUpperBound(cols); j++) {
                        if (!string.IsNullOrEmpty((string)data[headerRow, j])) {
                            newRow.Add(new XElement((string)data[headerRow, j], data[i, j]));
                        }
                    }
                    rt.Add(newRow);
                }
            }
            return new XDocument(new[] { rt });
        }

        /// <summary>
        /// The temporary hidden instance is disposed by the using block whether the read returns or
        /// throws.
        /// </summary>
        public static object[,] ReadSpreadsheet(string xlsFile, string worksheet = null) {
            Debugging.AlwaysAssert(UtilityError.DoesNotExist, File.Exists(xlsFile), xlsFile);
            using (var xl = new ExcelApp()) {
                xl.OpenToWorksheet(xlsFile, worksheet);
                return xl.GetUsedRange();
            }
        }

        /// <summary>
        /// Only header cells that hold strings are collected, so the list can be shorter than the
        /// column count, and it follows column order.
        /// </summary>
        public static List<string> ExcelColumns(object[,] data) {
            var lstColumns = new List<string>();
            var headerRow = data.GetLowerBound(0);
            var lastCol = data.GetUpperBound(1);
            var firstCol = data.GetLowerBound(1);
            for (var j = firstCol; j <= lastCol; j++) {
                if (data[headerRow, j] is string) {
                    lstColumns.Add((string)data[headerRow, j]);
                }
            }
            return lstColumns;
        }

        /// <summary>
        /// Each row after the header becomes one dictionary keyed by the string headers. If two
        /// columns share a header, the later column's value overwrites the earlier one.
        /// </summary>
        public static List<Dictionary<string, object>> ExcelDataToArrayOfHash(object[,] data) {
            var dataList = new List<Dictionary<string, object>>();
            var headerRow = data.GetLowerBound(0);
            var lastRow = data.GetUpperBound(0);
            var lastCol = data.GetUpperBound(1);
            var firstCol = data.GetLowerBound(1);
            for (var i = headerRow + 1; i <= lastRow; i++) {
                var dict = new Dictionary<string, object>();
                for (var j = firstCol; j <= lastCol; j++) {
                    if (data[headerRow, j] is string) {
                        dict[(string)data[headerRow, j]] = data[i, j];
                    }
                }
                dataList.Add(dict);
            }
            return dataList;
        }

        public object[,] GetUsedRange(_Worksheet ws = null) {
            ws = ws ?? m_Excel.ActiveSheet;
            return ws.UsedRange.Value2;
        }

        /// <summary>
        /// Row 0 of the result holds the header texts, so the array has one more row than the grid.
        /// Dates are changed to local time after FixValue, which passes DateTime through unchanged.
        /// </summary>
        private object[,] PrepareData(DataGridView dataGridView1) {
            var array = new object[dataGridView1.Rows.Count + 1, dataGridView1.Columns.Count];
            //Get Header names
            for (var col = 0; col < dataGridView1.Columns.Count; col++) {
                array[0, col] = dataGridView1.Columns[col].HeaderText;
            }
            for (var row = 0; row < dataGridView1.Rows.Count; row++) {
                for (var col = 0; col < dataGridView1.Columns.Count; col++) {
                    var val = FixValue(dataGridView1[col, row].Value);
                    if (val is DateTime) {
                        val = ((DateTime)val).ToLocalTime();
                    }
                    array[(row + 1), col] = val;
                }
            }
            return array;
        }

        /// <summary>
        /// The upper bound of the prepared array equals the grid's row count, so with sendToRow 0
        /// and 3 grid rows the array's 4 rows land in Excel rows 1 to 4. The date format is applied
        /// to sheet column col+1, counted from column A.
        /// </summary>
        public void SendToExcel(_Worksheet ws, int sendToRow, int sendToCol,
            DataGridView dataGridView1, Func<string, string> columnFormatFn = null) {
            ws = ws ?? m_Excel.ActiveSheet;
            var headersCount = 0;
            var datacols = 0;
            var data = PrepareData(dataGridView1);
            var datarows = data.GetUpperBound(0);
            datacols = data.GetUpperBound(1);
            ws.Range[ws.Cells[1 + sendToRow + headersCount, 1 + sendToCol],
                            ws.Cells[sendToRow + datarows + 1 + headersCount, datacols + 1 + sendToCol]].Value2 = data;
            for (var col = 0; col <= datacols; col++) {
                if (dataGridView1.Columns[col].ValueType == typeof(DateTime)) {
                    ws.Range[ws.Cells[1, col + 1], ws.Cells[1, col + 1]]
                        .EntireColumn.NumberFormat = "dd-mmm-yyyy HH:MM";
                }
            }
        }

        public void SendToExcel(_Worksheet ws, int sendToRow, int sendToCol,
                IList<string> allColumns, IList<Dictionary<string, object>> data, Func<string, string> columnFormatFn = null, bool autofit = false) {
            ws = ws ?? m_Excel.ActiveSheet;
            // The assertion requires fewer columns than the worksheet has.
            Debugging.AlwaysAssertNoStack(UtilityError.TooManyColumnsToSendToExcelThisVersionOfExcelSupports, allColumns.Count < ws.Columns.Count, allColumns.Count, ws.Columns.Count);
            var headersCount = 0;
            var datacols = 0;
            // Rows go out in chunks of 10000 so that each array handed to Excel stays bounded.
            // Only the first chunk carries the header row, because headersCount is still zero
            // then. After that, headersCount counts the rows already written, header included,
            // and serves as the row offset for the next chunk.
            foreach (var chunk in data.PartitionToChunksOfSize(10000)) {
                // For 25000 rows, chunks of 10000, 10000 and 5000 are written to Excel rows
                // 1–10001 (header included), 10002–20001 and 20002–25001, and headersCount ends at
                // 25001.
                var array = PrepareData(allColumns, chunk, headersCount == 0);
                var datarows = array.GetUpperBound(0);
                datacols = array.GetUpperBound(1);
                ws.Range[ws.Cells[1 + sendToRow + headersCount, 1 + sendToCol],
                                ws.Cells[sendToRow + datarows + 1 + headersCount, datacols + 1 + sendToCol]].Value2 = array;
                headersCount += datarows + 1;
            }
            // Formats are looked up by column name and applied to the entire sheet column col+1,
            // counted from column A; a null or empty result leaves that column's format alone.
            if (columnFormatFn != null) {
                for (var col = 0; col < allColumns.Count; col++) {
                    var cellFormat = columnFormatFn(allColumns[col]);
                    if (!string.IsNullOrEmpty(cellFormat)) {
                        ws.Range[ws.Cells[1, col + 1], ws.Cells[1, col + 1]]
                            .EntireColumn.NumberFormat = cellFormat;
                    }
                }
            }

            // Autofit runs after all chunks are written, so widths and heights reflect every row.
            if (autofit) {
                ws.Columns.AutoFit();
                ws.Rows.AutoFit();
            }

        }
        /// <summary>
        /// Writes at cell A1 of the given sheet, or of the active sheet when ws is null.
        /// </summary>
        public void SendToExcel(_Worksheet ws,
                IList<string> allColumns, IList<Dictionary<string, object>> data, Func<string, string> columnFormatFn = null, bool autoFit = false) {
            SendToExcel(ws, 0, 0, allColumns, data, columnFormatFn, autoFit);
        }

        /// <summary>
        /// Strings starting with "=" get a leading apostrophe so they are stored as text, not
        /// formulas: "=SUM(A1)" becomes "'=SUM(A1)". Strings are then cut to 500 characters,
        /// apostrophe included. NaN and infinities become null, which is an empty cell.
        /// </summary>
        public static object FixValue(object val) {
            if (val == null) {
                return null;
            }
            if (val is string) {
                string s = val as string;
                if (s.StartsWith("=")) {
                    s = "'" + s;
                }
                if (s.Length > 500) {
                    return s.Substring(0, 500);
                }
                return s;
            }
            if (val is Guid) {
                return val.ToString();
            }
            if (val is System.Drawing.Rectangle) {
                var rect = (System.Drawing.Rectangle)val;
                return $"{rect.X},{rect.Y} {rect.Width}x{rect.Height}";
            }
            if (val is Array) {
                var arr = val as Array;
                return $"Array[{arr.GetLength(0)}]";
            }
            if (val is BitmapData) {
                var data = val as BitmapData;
                return $"Bitmap  {data.Width}x{data.Height}";
            }
            // Enums and strings are tested before the general IConvertible case, which both
            // implement, so enums become their names instead of passing through.
            if (val is Enum) {
                return val.ToString();
            }
            if (val is double) {
                var d = (double)val;
                if (double.IsNaN(d) || double.IsInfinity(d)) {
                    return null;
                }
                return val;
            }
            // Other convertible values, such as numbers, booleans and DateTime, pass through
            // unchanged; anything else becomes its ToString text.
            if (val is IConvertible) {
                return val;
            }
            return val.ToString();
        }


        /// <summary>
        /// With header set, row 0 holds the column names and data starts at row 1. A dictionary
        /// without a given column leaves that cell null, so it is written blank.
        /// </summary>
        private object[,] PrepareData(IList<string> allColumns, IList<Dictionary<string, object>> data, bool header = true) {
            //Get Header names
            var rowOffset = 0;
            var rows = data.Count;
            var cols = allColumns.Count;
            if (header) {
                rowOffset += 1;
                rows += 1;
            }
            var array = new object[rows, cols];
            if (header) {
                for (var col = 0; col < cols; col++) {
                    array[0, col] = allColumns[col];
                }
            }
            for (var row = 0; row < data.Count; row++) {
                var item = data[row];
                for (var col = 0; col < cols; col++) {
                    if (item.ContainsKey(allColumns[col])) {
                        array[(row + rowOffset), col] = FixValue(item[allColumns[col]]);
                    }
                }
            }
            return array;
        }

        /// <summary>
        /// Applies FixValue to every cell within the array's own bounds, so arrays of any lower
        /// bound work.
        /// </summary>
        public static void FixValuesInPlace(object[,] data) {
            var firstRow = data.GetLowerBound(0);
            var lastRow = data.GetUpperBound(0);
            var lastCol = data.GetUpperBound(1);
            var firstCol = data.GetLowerBound(1);
            for (var j = firstCol; j <= lastCol; j++) {
                for (var i = firstRow; i <= lastRow; i++) {
                    data[i, j] = FixValue(data[i, j]);
                }
            }
        }


        /// <summary>
        /// Columns of type DateTime get a date-and-time format. Every column value of every row, in
        /// column order, is copied into one dictionary per row.
        /// </summary>
        public static ExcelApp SendToNewExcel(System.Data.DataTable tbl, bool interactive = true, bool autofit = false) {
            var allColumns = new List<string>();
            var columnFormatDict = new Dictionary<string, string>();
            foreach (DataColumn col in tbl.Columns) {
                allColumns.Add(col.ColumnName);
                if (col.DataType == typeof(DateTime)) {
                    columnFormatDict[col.ColumnName] = "dd-MMM-yyyy hh:mm:ss";
                }
            }
            var data = new List<Dictionary<string, object>>();
            foreach (DataRow row in tbl.Rows) {
                var dict = new Dictionary<string, object>();
                foreach (var colName in allColumns) {
                    dict[colName] = row[colName];
                }
                data.Add(dict);
            }
            return SendToNewExcel(allColumns, data, null, interactive, autofit, columnFormatDict);
        }

        /// <summary>
        /// A non-null columnFormatDict replaces columnFormatFn with a lookup that returns null for
        /// unlisted columns. On success the open instance is returned and the caller must dispose
        /// it; if setup fails it is disposed before the exception is rethrown.
        /// </summary>
        public static ExcelApp SendToNewExcel(IList<string> allColumns, IList<Dictionary<string, object>> data, Func<string, string> columnFormatFn = null, bool interactive = true, bool autofit = false, IDictionary<string, string> columnFormatDict = null) {
            if (columnFormatDict != null) {
                columnFormatFn = c => columnFormatDict.ContainsKey(c) ? columnFormatDict[c] : null;
            }
            ExcelApp excel = null;
            try {
                excel = new ExcelApp(interactive);
                excel.CreateWorkbook();
                excel.SendToExcel(null, allColumns, data, columnFormatFn, autofit);
            } catch (Exception) {
                if (excel != null) {
                    excel.Dispose();
                }
                throw;
            }
            return excel;
        }

        public _Worksheet ActiveSheet {
            get {
                return m_Excel.ActiveSheet;
            }
        }
        /// <summary>
        /// Looks the sheet up by name in the application's active workbook.
        /// </summary>
        public void SetActiveSheet(string wsName) {
            m_Excel.Worksheets[wsName].Activate();
        }
        public void RefreshSheetPivotTables() {
            // Refreshes each pivot table on the active sheet in turn.
            foreach (PivotTable pvt in ActiveSheet.PivotTables()) {
                pvt.RefreshTable();
            }
        }
        /// <summary>
        /// Uses a hidden instance that the using block disposes. The data is written at A1 of the
        /// new workbook, saved, then closed without another save.
        /// </summary>
        public static void SaveAs(string fileName, IList<string> allColumns, IList<Dictionary<string, object>> data, Func<string, string> columnFormatFn) {
            using (var excel = new ExcelApp()) {
                var wb = excel.CreateWorkbook();
                excel.SendToExcel(null, allColumns, data, columnFormatFn);
                excel.SaveAs(wb, fileName);
                wb.Close(false);
            }
        }

        /// <summary>
        /// Maps each non-empty string header in the first sheet row to its column index in the
        /// array returned for the range ExcelUtilities.IntersectRange gives for row 1 and the used
        /// range. That index is one-based from the range's first column. A repeated header keeps
        /// the later column.
        /// </summary>
        public Dictionary<string, int> ColumnHeaders() {
            var ret = new Dictionary<string, int>();
            var ws = m_Excel.ActiveSheet as _Worksheet;
            var headerRange = ExcelUtilities.IntersectRange(ws.Range["A1", "A1"].EntireRow, ws.UsedRange);
            object value = headerRange.Value2;
            var data = value as Object[,];
            // A header row of one cell gives that cell's value, not an array.
            if (data == null) {
                // The 1x1 array is built with lower bounds of 1 to match the one-based arrays
                // Excel returns, so the loop below handles both cases alike.
                data = (Object[,])Array.CreateInstance(typeof(object), new[] { 1, 1 }, new[] { 1, 1 });
                data[1, 1] = value;
            }
            var headerRow = data.GetLowerBound(0);
            var lastRow = data.GetUpperBound(0);
            var lastCol = data.GetUpperBound(1);
            var firstCol = data.GetLowerBound(1);
            for (var j = firstCol; j <= lastCol; j++) {
                if (data[headerRow, j] is string) {
                    var str = (string)data[headerRow, j];
                    if (!string.IsNullOrEmpty(str)) {
                        ret[str] = j;
                    }
                }
            }
            return ret;
        }

        public void SetName(_Workbook wb, string name, object value) {
            wb = wb ?? m_Excel.ActiveWorkbook;
            // The name is added as visible and its value is set to the text of value.ToString().
            wb.Names.Add(name, Visible: true).Value = value.ToString();
        }
        public string GetName(_Workbook wb, string name) {
            wb = wb ?? m_Excel.ActiveWorkbook;
            return wb.Names.Item(name).Value as string;
        }

        /// <summary>
        /// Only the explicit Dispose path disposes the ProcessManager; the finalizer path, with
        /// disposing false, does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                if (m_ProcessManager != null) {
                    m_ProcessManager.Dispose();
                }
            }
        }

        public void Dispose() {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // Suppressing finalization keeps the finalizer from running after cleanup has already
            // happened.
            GC.SuppressFinalize(this);
        }

        ~ExcelApp() {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

    }
}
