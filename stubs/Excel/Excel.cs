// Stand-in for Excel's COM automation (Microsoft.Office.Interop.Excel): the members ExcelApp and ExcelUtilities call, workbooks held in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel {
    public enum XlFileFormat { xlCSV = 6, xlExcel5 = 39, xlOpenXMLWorkbook = 51, xlExcel8 = 56 }
    public enum XlSaveAsAccessMode { xlNoChange = 1 }
    public enum XlPlatform { xlWindows = 2 }
    public enum XlCorruptLoad { xlNormalLoad = 0 }
    // One Excel instance. It runs inside this process and has no window, so Hwnd is 0.
    public class Application {
        internal readonly List<Workbook> Books = new List<Workbook>();
        internal Workbook Active;
        public Application() { Workbooks = new Workbooks(this); }
        public int Hwnd => 0;
        public bool Interactive { get; set; } = true;
        public bool Visible { get; set; }
        public bool UserControl { get; set; }
        public bool DisplayAlerts { get; set; } = true;
        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook => Active;
        public _Worksheet ActiveSheet => Active?.ActiveSheet;
        public Sheets Worksheets => Active.Sheets;
        // The rectangle common to all ranges given (other arguments, such as Type.Missing, are
        // skipped), or null when they do not overlap.
        public Range Intersect(Range Arg1, Range Arg2, params object[] Args) {
            var all = new[] { Arg1, Arg2 }.Concat(Args.OfType<Range>()).ToList();
            if (all.Any(r => r.Sheet != Arg1.Sheet)) {
                throw new COMException("Intersect needs ranges of one sheet.");
            }
            int r1 = all.Max(r => r.Row1), c1 = all.Max(r => r.Col1), r2 = all.Min(r => r.Row2), c2 = all.Min(r => r.Col2);
            return r1 > r2 || c1 > c2 ? null : new Range(Arg1.Sheet, r1, c1, r2, c2);
        }
    }

    public class Workbooks {
        private readonly Application m_App;
        internal Workbooks(Application app) { m_App = app; }
        public int Count => m_App.Books.Count;
        // A new workbook with one empty sheet; it becomes the active workbook.
        public Workbook Add(object Template) {
            var wb = new Workbook(m_App);
            wb.Sheets.Add();
            return Opened(wb);
        }

        // Opens an xlsx workbook, or a text file as CSV (Format 2, or any file that is not a
        // zip package). Local reads numbers in the current culture instead of the invariant one.
        // The other arguments change nothing here: there are no links, recent files or repairs.
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null,
                             object IgnoreReadOnlyRecommended = null, object Origin = null, object AddToMru = null,
                             object Local = null, object CorruptLoad = null) {
            var wb = new Workbook(m_App) { FullName = Filename };
            wb.Format = ExcelFiles.Read(wb, Filename, Format is IConvertible f && f.ToInt32(null) == 2, Local is bool l && l);
            return Opened(wb);
        }

        private Workbook Opened(Workbook wb) {
            wb.Saved = true;
            m_App.Books.Add(wb);
            wb.Activate();
            return wb;
        }
    }

    public class _Workbook {
        internal readonly Application App;
        internal readonly List<Worksheet> List = new List<Worksheet>();
        internal readonly NameList NameItems;
        internal Worksheet ActiveSheet;
        internal string FullName;
        internal XlFileFormat Format = XlFileFormat.xlOpenXMLWorkbook;
        internal int SheetCounter;
        internal _Workbook(Application app) {
            App = app;
            Sheets = new Sheets(this);
            NameItems = new NameList(this);
        }

        public Sheets Sheets { get; }
        public Names Names => NameItems;
        // False once anything in the workbook changed since it was opened or saved.
        public bool Saved { get; set; }
        public void Activate() => App.Active = (Workbook)this;
        // Writes the workbook: xlOpenXMLWorkbook as an xlsx package, xlCSV as the active sheet's
        // used range (Local: in the current culture's list separator and numbers). The binary
        // xlExcel5 and xlExcel8 formats are not written. The other arguments change nothing here.
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
                           object CreateBackup, object AccessMode, object ConflictResolution, object AddToMru,
                           object TextCodepage, object TextVisualLayout, object Local) {
            var format = FileFormat is XlFileFormat f ? f : XlFileFormat.xlOpenXMLWorkbook;
            var file = System.IO.Path.GetFullPath((string)Filename);
            ExcelFiles.Write(this, file, format, Local is bool l && l);
            FullName = file;
            Format = format;
            Saved = true;
        }

        // Closes the workbook, first saving changes to its own file when SaveChanges is true.
        public void Close(object SaveChanges = null) {
            if (SaveChanges is bool save && save && !Saved) {
                ExcelFiles.Write(this, FullName, Format, false);
            }
            App.Books.Remove((Workbook)this);
            if (App.Active == this) {
                App.Active = App.Books.LastOrDefault();
            }
        }
    }

    public class Workbook : _Workbook {
        internal Workbook(Application app) : base(app) { }
    }

    public class Sheets : IEnumerable {
        private readonly _Workbook m_Book;
        internal Sheets(_Workbook book) { m_Book = book; }
        // A sheet by 1-based position or by name (without case).
        public Worksheet this[object Index] => ExcelFiles.Find(m_Book.List, Index, s => s.Name);

        // Adds a sheet named "SheetN" before Before, after After, or else before the active
        // sheet; it becomes the active sheet. Only worksheets exist, so Type is not read.
        public Worksheet Add(object Before = null, object After = null, object Count = null, object Type = null) {
            var ws = new Worksheet(m_Book, "Sheet" + (++m_Book.SheetCounter));
            var at = Before is Worksheet b ? m_Book.List.IndexOf(b)
                   : After is Worksheet a ? m_Book.List.IndexOf(a) + 1
                   : m_Book.ActiveSheet != null ? m_Book.List.IndexOf(m_Book.ActiveSheet) : 0;
            m_Book.List.Insert(at, ws);
            m_Book.ActiveSheet = ws;
            m_Book.Saved = false;
            return ws;
        }

        public IEnumerator GetEnumerator() => m_Book.List.ToList().GetEnumerator();
    }

    public class _Worksheet {
        internal const int MaxRows = 1048576, MaxCols = 16384;
        internal readonly _Workbook Book;
        // The non-empty cells by (row, column), both 1-based.
        internal readonly Dictionary<(int, int), object> Data = new Dictionary<(int, int), object>();
        // Number formats in the order set; the last one covering a cell applies.
        internal readonly List<(Range Area, string Format)> Formats = new List<(Range, string)>();
        internal readonly Dictionary<int, double> ColumnWidths = new Dictionary<int, double>();
        private string m_Name;
        internal _Worksheet(_Workbook book, string name) { Book = book; m_Name = name; }

        public string Name {
            get => m_Name;
            set { m_Name = value; Book.Saved = false; }
        }

        public void Activate() {
            Book.ActiveSheet = (Worksheet)this;
            Book.Activate();
        }

        public Range Cells => new Range(this, 1, 1, MaxRows, MaxCols);
        public Range Columns => new Range(this, 1, 1, MaxRows, MaxCols, 'C');
        public Range Rows => new Range(this, 1, 1, MaxRows, MaxCols, 'R');
        public SheetRanges Range => new SheetRanges(this);
        // The smallest rectangle holding every non-empty cell; A1 on an empty sheet.
        public Range UsedRange => Data.Count == 0 ? new Range(this, 1, 1, 1, 1)
            : new Range(this, Data.Keys.Min(k => k.Item1), Data.Keys.Min(k => k.Item2), Data.Keys.Max(k => k.Item1), Data.Keys.Max(k => k.Item2));
        // Nothing here makes or loads a pivot table, so a sheet has none.
        public IEnumerable PivotTables() => new PivotTable[0];
        internal string FormatAt(int row, int col) => Formats.LastOrDefault(f => f.Area.Contains(row, col)).Format;
        internal void Put(int row, int col, object value) {
            value = ExcelFiles.Coerce(value);
            if (value == null) {
                Data.Remove((row, col));
            } else {
                Data[(row, col)] = value;
            }
            Book.Saved = false;
        }
    }

    public class Worksheet : _Worksheet {
        internal Worksheet(_Workbook book, string name) : base(book, name) { }
    }

    // Worksheet.Range[Cell1, Cell2]: the rectangle spanning two ranges or A1-style addresses.
    public class SheetRanges {
        private readonly _Worksheet m_Sheet;
        internal SheetRanges(_Worksheet sheet) { m_Sheet = sheet; }
        public Range this[object Cell1, object Cell2 = null] {
            get {
                var a = Cell1 as Range ?? ExcelFiles.Address(m_Sheet, (string)Cell1);
                var b = Cell2 as Range ?? (Cell2 is string s ? ExcelFiles.Address(m_Sheet, s) : a);
                return new Range(m_Sheet, Math.Min(a.Row1, b.Row1), Math.Min(a.Col1, b.Col1), Math.Max(a.Row2, b.Row2), Math.Max(a.Col2, b.Col2));
            }
        }
    }

    // A rectangle of cells. Kind 'C' and 'R' are a sheet's Columns and Rows, which count and
    // autofit by column and by row.
    public class Range {
        internal readonly _Worksheet Sheet;
        internal readonly int Row1, Col1, Row2, Col2;
        private readonly char m_Kind;
        internal Range(_Worksheet sheet, int row1, int col1, int row2, int col2, char kind = ' ') {
            Sheet = sheet; Row1 = row1; Col1 = col1; Row2 = row2; Col2 = col2; m_Kind = kind;
        }

        internal bool Contains(int row, int col) => row >= Row1 && row <= Row2 && col >= Col1 && col <= Col2;
        public Application Application => Sheet.Book.App;
        // The cell at 1-based (RowIndex, ColumnIndex) counted from this range's top left.
        public Range this[object RowIndex, object ColumnIndex] {
            get {
                int r = Row1 + Convert.ToInt32(RowIndex) - 1, c = Col1 + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(Sheet, r, c, r, c);
            }
        }

        public Range EntireColumn => new Range(Sheet, 1, Col1, _Worksheet.MaxRows, Col2);
        public Range EntireRow => new Range(Sheet, Row1, 1, Row2, _Worksheet.MaxCols);
        public int Count => m_Kind == 'C' ? Col2 - Col1 + 1 : m_Kind == 'R' ? Row2 - Row1 + 1 : checked((Row2 - Row1 + 1) * (Col2 - Col1 + 1));
        // Values as kept: dates as DateTime and currency as decimal.
        public dynamic Value {
            get => Get(v => v);
            set => Set(value);
        }

        // Values with dates and currency as plain doubles.
        public dynamic Value2 {
            get => Get(v => v is DateTime d ? d.ToOADate() : v is decimal m ? (object)(double)m : v);
            set => Set(value);
        }

        // The displayed text of the top left cell.
        public object Text => ExcelFiles.Display(Cell(Row1, Col1), System.Globalization.CultureInfo.CurrentCulture);
        public object NumberFormat {
            get => Sheet.FormatAt(Row1, Col1) ?? "General";
            set { Sheet.Formats.Add((this, (string)value)); Sheet.Book.Saved = false; }
        }

        // Columns.AutoFit sets each column's width to its longest displayed text. Rows need
        // nothing: a row without a set height already fits its text.
        public void AutoFit() {
            foreach (var col in Sheet.Data.Where(kv => m_Kind != 'R' && Contains(kv.Key.Item1, kv.Key.Item2)).GroupBy(kv => kv.Key.Item2)) {
                Sheet.ColumnWidths[col.Key] = col.Max(kv => ExcelFiles.Display(kv.Value, System.Globalization.CultureInfo.CurrentCulture).Length) + 2;
            }
        }

        private object Cell(int row, int col) => Sheet.Data.TryGetValue((row, col), out var v) ? v : null;
        // One cell gives its value; more give a 1-based object[rows, cols].
        private object Get(Func<object, object> convert) {
            if (Row1 == Row2 && Col1 == Col2) {
                return convert(Cell(Row1, Col1));
            }
            var a = (object[,])Array.CreateInstance(typeof(object), new[] { Row2 - Row1 + 1, Col2 - Col1 + 1 }, new[] { 1, 1 });
            for (var r = Row1; r <= Row2; r++) {
                for (var c = Col1; c <= Col2; c++) {
                    a[r - Row1 + 1, c - Col1 + 1] = convert(Cell(r, c));
                }
            }
            return a;
        }

        // A two-dimensional array fills the range from its top left, as far as both reach; a
        // single value fills every cell.
        private void Set(object value) {
            var arr = value as Array;
            int rows = arr?.GetLength(0) ?? Row2 - Row1 + 1, cols = arr?.GetLength(1) ?? Col2 - Col1 + 1;
            for (var r = 0; r < Math.Min(rows, Row2 - Row1 + 1); r++) {
                for (var c = 0; c < Math.Min(cols, Col2 - Col1 + 1); c++) {
                    Sheet.Put(Row1 + r, Col1 + c, arr == null ? value : arr.GetValue(arr.GetLowerBound(0) + r, arr.GetLowerBound(1) + c));
                }
            }
        }
    }

    // A pivot table; no sheet has one here (see _Worksheet.PivotTables).
    public class PivotTable {
        private PivotTable() { }
        public bool RefreshTable() => throw new NotSupportedException("This Excel stand-in keeps no pivot tables.");
    }

    // Workbook.Names: defined names, found without case; a Value is kept as the text given.
    internal class NameList : Names {
        internal readonly List<NameItem> Items = new List<NameItem>();
        private readonly _Workbook m_Book;
        internal NameList(_Workbook book) { m_Book = book; }
        Name Names.Add(object Name, object RefersTo, object Visible, object MacroType, object ShortcutKey, object Category,
                       object NameLocal, object RefersToLocal, object CategoryLocal, object RefersToR1C1, object RefersToR1C1Local) {
            var key = (string)(Name is string ? Name : NameLocal);
            Items.RemoveAll(n => string.Equals(n.Key, key, StringComparison.OrdinalIgnoreCase));
            var item = new NameItem { Book = m_Book, Key = key, Visible = !(Visible is bool v) || v, Text = RefersTo as string };
            Items.Add(item);
            m_Book.Saved = false;
            return item;
        }

        Name Names.Item(object Index, object IndexLocal, object RefersTo) => ExcelFiles.Find(Items, Index, n => n.Key);
        Name Names._Default(object Index, object IndexLocal, object RefersTo) => ExcelFiles.Find(Items, Index, n => n.Key);
        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    internal class NameItem : Name {
        internal _Workbook Book;
        internal string Key, Text;
        internal bool Visible;
        public string _Default => Text;
        public string Value {
            get => Text;
            set { Text = value; Book.Saved = false; }
        }
    }
}
