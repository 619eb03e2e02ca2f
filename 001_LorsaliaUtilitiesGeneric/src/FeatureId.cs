using System;
using System.Collections.Generic;

using Lorsalia.Utilities.Generic;

using System.Drawing;
using System.Text.RegularExpressions;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Data;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Simple class to implement a type-safe association list.  A simple use case is when you want a class to simulate having optional named properties.
    /// It would be difficult to implement each as a simple, typesafe .NET property because of the huge number of them.
    /// Example:
    /// static public FeatureId&lt;int&gt; TcpPort = FeatureId&lt;int&gt;.Create("TcpPort"); 
    /// fs.Set(TcpPort,8468);
    /// int x = fs.Get(TcpPort);
    /// </summary>
    public class FeatureId
    {
        /// <summary>
        /// The hash is precomputed from name plus type so lookup keys stay cheap; it agrees with
        /// Equals, which compares the same two fields.
        /// </summary>
        private readonly int m_HashCode;                // The hash code we pre-compute.
        private readonly Type m_Type;

        protected FeatureId(string name, Type type)
        {
            Name = name;
            m_Type = type;
            // Registration is last-wins: a later FeatureId with the same name replaces the earlier
            // one in the registry, even with a different type.
            m_HashCode = (name + type.ToString()).GetHashCode();

            // Note: if there are multiple instances with the same name we won't notice.  That's ok.  It also means
            // That this class is not intended to implement an 'equivalence relation'.  This overly generous definition
            // or equality is good and intentionally designed that way so that you can you FeatureSets which have
            // been stored outside of the c# program without having to worry about client/server issues.
            AllFeatures[name] = this;
        }

        /// <summary>
        /// The registry is a plain Dictionary with no locking, so concurrent Create calls from
        /// several threads can corrupt it.
        /// </summary>
        static private Dictionary<string, FeatureId> AllFeatures = new Dictionary<string, FeatureId>();
        public static FeatureId ByName(string name)
        {
            FeatureId ans = null;
            AllFeatures.TryGetValue(name, out ans);
            return ans;
        }

        public string Name {get; private set;}

        /// <summary> so-called domain value of a feature </summary>
        public Type ValueType { get { return m_Type; } }
        public override string ToString()
        {
            return string.Format("{0}<{1}>", Name, m_Type.Name);
        }
        public override int GetHashCode()
        {
            return m_HashCode;
        }
        public override bool Equals(Object obj)
        {
            // Equality is by name and type, not by reference, so separately created ids with the
            // same name and type find the same FeatureSet entries.
            return (obj is FeatureId && ((FeatureId)obj).Name == Name && ((FeatureId)obj).m_Type.Equals(m_Type));
        }

        /// <summary>
        /// Can we parse a string to an value of this kind of FeatureID.  A good way to initialize a particular FeatureSet instance with a string literal.
        /// </summary>
        public bool IsParsable()
        {
            // Nullable types parse as their underlying type, so int? is parsable like int.
            var x = Nullable.GetUnderlyingType(ValueType) ?? ValueType;
            return (x == typeof(int) || x == typeof(double) || x == typeof(string)
                || x == typeof(Rectangle) || x == typeof(bool) || x.IsEnum);
        }
        /// <summary> Parses this value </summary>
        /// <returns>parsed value</returns>
        public object Parse(string val)
        {
            Debugging.AlwaysAssert<object>(UtilityError.DoNotKnowHowToParse, IsParsable(), ValueType);
            if (val == null)
            {
                // Null is allowed only for reference types and Nullable types; for a plain int
                // this assert fails.
                Debugging.AlwaysAssert(UtilityError.CannotAssignNullTo, ValueType.IsValueType == false || Nullable.GetUnderlyingType(ValueType) != null, ValueType);
                return null;
            }
            // Number parsing uses the current culture, so "1,5" as a double reads differently on
            // different machines.
            var x = Nullable.GetUnderlyingType(ValueType) ?? ValueType;
            if (x == typeof(int)) return int.Parse(val);
            if (x == typeof(double)) return double.Parse(val);
            if (x == typeof(string)) return val;
            if (x == typeof(bool)) return bool.Parse(val);
            if (x == typeof(Rectangle))
            {
                // syntax is: X,Y WxH
                // Note: could use int.TryParse to avoid using an exception handler, but I prefer throwing.
                Match m = Regex.Match(val, @"(\d+)[^0-9]+(\d+)+[^0-9]+(\d+)[^0-9]+(\d+)");
                Debugging.AlwaysAssert(UtilityError.CannotParse, m.Success, val);
                return new Rectangle(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value),
                    int.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value));
            }
            // A Nullable enum parses as its underlying enum type.
            if (x.IsEnum) { return Enum.Parse(x, val); }
            throw new TranslationException(TranslatableMessage.Create<object>(UtilityException.CannotParseFeatureOfTypeThis, this));
        }
        public object Parse(Object val)
        {
            if (val == null) {
                Debugging.AlwaysAssert(UtilityError.CannotAssignNullTo, ValueType.IsValueType == false || Nullable.GetUnderlyingType(ValueType) != null, ValueType);
                return null;
            }

            // Only an exact type match is returned as is; any other value, even a subclass,
            // round-trips through ToString and Parse.
            if (val.GetType() == m_Type) {
                return val;
            }

            return Parse(val.ToString());
        }
    }

    /// <summary>
    /// See FeatureId.  What is the advantage of a generic derived class over simply using FeatureId directly?  You can instantiate it with 
    /// Create, so you don't have to write the type twice.
    /// </summary>
    public class FeatureId<T> : FeatureId
    {
        public static FeatureId<T> Create(string name)
        {
            // The cast throws if the name was first registered with a different type T.
            return (FeatureId<T>)FeatureId.ByName(name) ?? new FeatureId<T>(name);
        }
        /// <summary>
        /// Private so that only Create can be used to create one.
        /// </summary>
        /// <param name="name"></param>
        private FeatureId(string name) : base(name, typeof(T)) { }
    }

    /// <summary>
    /// A simple class to implement a kind of open discriminated union type without clients of the class knowing what the members of the union are.
    /// </summary>
    public class FeatureSet
    {
        Dictionary<FeatureId, object> m_Dict;
        public FeatureSet()
        {
            m_Dict = new Dictionary<FeatureId, object>();
        }

        public T Get<T>(FeatureId<T> key)
        {
            // Throws KeyNotFoundException when the key is missing; use the overload with a default
            // value to avoid it.
            return (T)m_Dict[key];
        }
        public T Get<T>(FeatureId<T> key, T defaultValue)
        {
            Object ans;
            if (m_Dict.TryGetValue(key, out ans))
            {
                return (T)ans;
            }
            return defaultValue;
        }

        public Object Get(FeatureId key)
        {
            return m_Dict[key];
        }

        #region Setting
        /// <summary>
        /// Sets the value of a feature, replacing any value already there.
        /// </summary>
        public void Set<T>(FeatureId<T> key, T value)
        {
            m_Dict[key] = value;
        }
        /// <summary>
        /// This method is 'type checked' at runtime not compile time.
        /// </summary>
        public void Set(FeatureId key, Object value)
        {
            if (value == null)
            {
                Debugging.AlwaysAssert(UtilityError.CannotAssignNullTo, key.ValueType.IsValueType == false || Nullable.GetUnderlyingType(key.ValueType) != null, key.ValueType);
            }
            else
            {
                // The value type must match exactly (for a Nullable key, its underlying type, as
                // boxing leaves); a subclass or boxed int for a long key is rejected.
                Debugging.AlwaysAssert<object, object>(UtilityError.CannotSetToBe, value.GetType() == (Nullable.GetUnderlyingType(key.ValueType) ?? key.ValueType), key, value);
            }
            m_Dict[key] = value;
        }
        #endregion

        /// <summary> All known features </summary>
        public IEnumerable<FeatureId> Keys { get { return m_Dict.Keys; } }
        public bool ContainsKey(FeatureId id) { return m_Dict.ContainsKey(id); }
        public bool Remove(FeatureId featureId)
        {
            return m_Dict.Remove(featureId);
        }

        #region exporting to and reading from CSV files and console tables.
        private static string CsvValue(object obj)
        {
            if (obj == null) return "";
            if (obj is Rectangle) {
                var r = (Rectangle)obj;
                // Rectangles are quoted because their text contains commas, keeping them in one
                // CSV cell.
                return string.Format("\"{0},{1}, {2}x{3}\"", r.X, r.Y, r.Width, r.Height);
            }
            // Arrays export only their first-dimension length, for example "Array[3]", not their
            // contents.
            if (obj is Array) { var arr = obj as Array; return string.Format("Array[{0}]", arr.GetLength(0)); }
            if (obj is System.TimeSpan) {
                var t = (System.TimeSpan)obj; var ms = t.TotalMilliseconds;
                // TimeSpan is written as total milliseconds in the current culture, so 1.5 seconds
                // becomes 1500.
                return ms.ToString();
            } else if (obj is System.DateTime) {
                // Format is designed so that excel can read in the date time as a time.
                var t = (System.DateTime)obj;
                return t.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            } else {
                var txt = obj.ToString();
                // Text with quotes or commas is wrapped, and inner quotes are doubled.
                if (txt.Contains('\"') || txt.Contains(',')) return "\"" + txt.Replace("\"", "\"\"") + "\"";
                return txt;
            }
        }

        static IList<Dictionary<string, object>> PrepareExcelData(IList<FeatureSet> sets)
        {
            IList<Dictionary<string, object>> ans = new List<Dictionary<string, object>>();
            // Columns are the union of all keys in first-seen order; every row gets every column,
            // with null where absent.
            var props = sets.Select(s => s.Keys).SelectMany(i => i).Distinct().ToList();
            foreach (var set in sets) {
                var h = new Dictionary<string, object>();
                ans.Add(h);
                foreach (var prop in props) {
                    if (set.ContainsKey(prop)) {
                        h[prop.Name] = set.Get(prop);
                    } else {
                        h[prop.Name] = null;
                    }
                }
            }
            return ans;
        }
        #endregion
        #region exporting to csv and console table
        public static void WriteWidth(TextWriter w, string fmt, int width, object value)
        {
            // The '*' in the format is replaced by the width, so "{0,*}" with width 8 becomes
            // "{0,8}"; the result is then cut to width.
            var x = string.Format(fmt.Replace("*", width.ToString()), value);
            w.Write(StringUtilities.Truncate(x, width));
        }

        /// <summary>
        /// Helper method to write a single object to a string muchly limited to a given size.
        /// </summary>
        private static bool WriteTableValue(TextWriter txt, string columnName, object val, int width, bool isHeader)
        {
            // If we want it to be right aligned we'd use PadLeft instead of PadRight.
            // We don't have to do val.ToString() before padding because format is being prescribed on a per type basis
            // (String, int, double).  Otherwise just using the type-insensitive {0,19} format is ok.
            if (isHeader) {
                WriteWidth(txt, "{0,*}", width, columnName);
            } else if (val == null) {
                WriteWidth(txt, "{0,*}", width, "");
            } else if (val is string) {
                // Warning: we DO truncate strings.  Live with it.
                WriteWidth(txt, "{0,-*} ", width, val);
            } else if (val is System.Int32) {
                WriteWidth(txt, "{0,*:N0} ", width, val);
            } else if (val is double) {
                // NaN and infinities are shown as blank cells rather than symbols.
                if (Double.IsNaN((double)val) || Double.IsInfinity((double)val)) {
                    WriteWidth(txt, "{0,*}", width, "");
                } else {
                    WriteWidth(txt, "{0,*:N1} ", width, val);
                }
            } else {
                var x = CsvValue(val);
                WriteWidth(txt, "{0,-*} ", width, x);
            }
            return true;
        }

#pragma warning disable IDE1006 // Naming Styles
        internal static void SaveAsTable(IList<FeatureSet> sets, TextWriter txt, int defaultWidth = 8, int colSep = 1, Func<TextWriter, string, object, bool, bool> columnWriter = null)
#pragma warning restore IDE1006 // Naming Styles
        {
            var props = sets.Select(s => s.Keys).SelectMany(i => i).Distinct().ToList();
            var sep = StringUtilities.Spaces(colSep);

            #region
            foreach (var col in props) {
                // The custom writer is tried first; returning false falls back to the default
                // format for that cell.
                if (columnWriter == null || !columnWriter(txt, col.Name, col.Name, true)) {
                    WriteTableValue(txt, col.Name, col.Name, defaultWidth, true);
                }
                txt.Write(sep);
            }
            txt.WriteLine();
            #endregion
            #region data items
            foreach (var set in sets) {
                foreach (var col in props) {
                    if (set.ContainsKey(col)) {
                        if (columnWriter == null || !columnWriter(txt, col.Name, set.Get(col), false)) {
                            WriteTableValue(txt, col.Name, set.Get(col), defaultWidth, false);
                        }
                    } else {
                        if (columnWriter == null || !columnWriter(txt, col.Name, null, false)) {
                            WriteTableValue(txt, col.Name, null, defaultWidth, false);
                        }
                    }
                    txt.Write(sep);
                }
                txt.WriteLine();
            }
            #endregion
        }

        /// <summary>
        /// Save and or display a set of FeatureSets
        /// </summary>
        public static void SaveAs(IList<FeatureSet> sets, bool excel = false, bool table = false, string filename = null, Func<string, string> excelColumnFormat = null, Func<TextWriter, string, object, bool, bool> columnWriter = null, TextWriter destStream = null, List<string> columns = null)
        {
            // At least one set is required because the Excel paths read column names from the
            // first row.
            Debugging.AlwaysAssertNoStack(UtilityError.NoDataToSave, sets.Count > 0);
            if (table) {
                SaveAsTable(sets, destStream ?? Console.Out, 8, 1, columnWriter);
            }
            if (excel) {
                IList<Dictionary<string, object>> vals = PrepareExcelData(sets);
                // Column names come from the first row only; since every row holds all columns
                // this covers the full union.
                using (ExcelApp.SendToNewExcel(columns ?? vals[0].Keys.ToList(), vals, excelColumnFormat, true)) {
                }
            }
            if (!string.IsNullOrEmpty(filename)) {
                // The extension is compared case-insensitively by uppercasing it.
                var ext = System.IO.Path.GetExtension(filename).ToUpper();
                if (ext == ".CSV") {
                    SaveAsCsv(sets, filename);
                } else if (ext == ".XLSX" || ext == ".XLS") {
                    IList<Dictionary<string, object>> vals = PrepareExcelData(sets);
                    // NOTE: because we are saving, we don't set the '-gridview' parameter.  Note that if you need to save to CSV rather than Excel, call SaveAsCsv instead.
                    using (var eApp = ExcelApp.SendToNewExcel(vals[0].Keys.ToList(), vals, excelColumnFormat, false)) {
                        // Saving closes Excel, and the using block then releases the wrapper.
                        eApp.SaveAs(null, filename); // this closes the application
                    }
                } else {
                    Console.WriteLine("Unknown /saveAs extension");
                }
            }
        }

        /// <summary>
        /// Here allFeatures is the list of columns.
        /// The idea is that we want to print them out so that later you can write code to read the file, and the columns order will be the same.
        /// So we pass it in here only so we can make sure we always write the columns out in the same order so later we can read them back in
        /// again if we want to.
        /// Why don't we do it automatically?  Because we want to be able to dump only some of the columns if we want
        /// to save space in our CSV file e.g.
        /// </summary>
        public static void WriteCsvHeaders(TextWriter txt, IEnumerable<FeatureId> allFeatures)
        {
            bool first = true;
            foreach (var col in allFeatures) {
                if (!first) txt.Write(",");
                first = false;
                txt.Write(col.Name);
            }
            txt.WriteLine();
        }

        public static void SaveAsCsv(IEnumerable<FeatureSet> sets, string filename)
        {
            using (TextWriter txt = new StreamWriter(filename)) {
                SaveAsCsv(sets, txt);
            }
        }

        /// <summary>
        /// Save the data to a CSV file.  If allFeatures is non-null then save them in that (standard) order.
        /// This is useful if you have different datasets, want the columns to appear in the same order in the
        /// CSV file OR if you want to read the CSV file back in again later.
        /// </summary>
        public static void SaveAsCsv(IEnumerable<FeatureSet> sets, TextWriter txt, bool header = true, List<FeatureId> allFeatures = null)
        {
            bool first = true;
            if (allFeatures == null) {
                // Without an explicit column list the order is first-seen across sets, so it can
                // differ between datasets.
                allFeatures = sets.Select(s => s.Keys).SelectMany(i => i).Distinct().ToList();
            }
            if (header) {
                WriteCsvHeaders(txt, allFeatures);
            }
            foreach (var set in sets) {
                first = true;
                foreach (var col in allFeatures) {
                    // The comma is written before the value, so missing features still leave an
                    // empty cell and keep columns aligned.
                    if (!first) txt.Write(",");
                    if (set.ContainsKey(col)) {
                        var val = set.Get(col);
                        var x = CsvValue(val);
                        txt.Write(x);
                    }
                    first = false;
                }
                txt.WriteLine();
            }
        }
        #endregion
    }
}
