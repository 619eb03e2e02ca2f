// Stand-in for GigaSpaces XAP.NET: parses and evaluates the SQL where-clause of a SqlQuery<T>.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace GigaSpaces.Core
{
  /// <summary>
  /// Grammar: or / and / parentheses over predicates "a op b" (=, &lt;&gt;, !=, &lt;, &gt;, &lt;=, &gt;=), "a [not] like b",
  /// "a [not] rlike b" (regular expression, whole value), "a is [not] null", "a [not] in (b, ...)", "rownum &lt;= n"
  /// (or &lt; n), then "order by f [asc|desc], ...". Operands are member paths (A.B), '?' parameters, numbers,
  /// 'strings', true, false and null. A comparison with a null side is false.
  /// </summary>
  internal class SqlWhere
  {
    static readonly Regex s_Token = new Regex(@"\G\s*(?:(?<s>'(?:[^']|'')*')|(?<n>-?\d+(?:\.\d+)?)|(?<o><>|!=|<=|>=|=|<|>|\(|\)|,|\?)|(?<i>[A-Za-z_][A-Za-z0-9_.]*))\s*");
    static readonly ConcurrentDictionary<string, MemberInfo> s_Members = new ConcurrentDictionary<string, MemberInfo>();
    static readonly object Rownum = new object();

    public Func<object, bool> Filter = x => true;
    public int RowLimit = int.MaxValue;
    public readonly List<KeyValuePair<string, bool>> OrderBy = new List<KeyValuePair<string, bool>>();

    readonly List<KeyValuePair<char, string>> m_Tokens = new List<KeyValuePair<char, string>>();
    readonly IDictionary<int, object> m_Params;
    int m_Pos, m_NextParam = 1;

    public SqlWhere(string text, IDictionary<int, object> parameters)
    {
      m_Params = parameters;
      int at = 0;
      text = text.Trim();
      while (at < text.Length)
      {
        var m = s_Token.Match(text, at);
        if (!m.Success || m.Length == 0)
        {
          throw new ArgumentException("Cannot parse query at: " + text.Substring(at));
        }
        var g = new[] { "s", "n", "o", "i" }.First(n => m.Groups[n].Success);
        m_Tokens.Add(new KeyValuePair<char, string>(g[0], m.Groups[g].Value));
        at += m.Length;
      }
      if (m_Tokens.Count > 0 && !IsWord("order"))
      {
        Filter = ParseOr();
      }
      if (Accept("order"))
      {
        Expect("by");
        do
        {
          var name = Next().Value;
          bool desc = Accept("desc");
          if (!desc) Accept("asc");
          OrderBy.Add(new KeyValuePair<string, bool>(name, desc));
        } while (Accept(","));
      }
      if (m_Pos < m_Tokens.Count)
      {
        throw new ArgumentException("Unexpected '" + m_Tokens[m_Pos].Value + "' in query: " + text);
      }
    }

    bool IsWord(string w)
    {
      return m_Pos < m_Tokens.Count && m_Tokens[m_Pos].Key != 's' && string.Equals(m_Tokens[m_Pos].Value, w, StringComparison.OrdinalIgnoreCase);
    }

    bool Accept(string w)
    {
      if (!IsWord(w)) return false;
      m_Pos++;
      return true;
    }

    void Expect(string w)
    {
      if (!Accept(w)) throw new ArgumentException("Expected '" + w + "' in query");
    }

    KeyValuePair<char, string> Next()
    {
      if (m_Pos >= m_Tokens.Count) throw new ArgumentException("Query ends too early");
      return m_Tokens[m_Pos++];
    }

    Func<object, bool> ParseOr()
    {
      var l = ParseAnd();
      while (Accept("or"))
      {
        var a = l;
        var b = ParseAnd();
        l = x => a(x) || b(x);
      }
      return l;
    }

    Func<object, bool> ParseAnd()
    {
      var l = ParsePrimary();
      while (Accept("and"))
      {
        var a = l;
        var b = ParsePrimary();
        l = x => a(x) && b(x);
      }
      return l;
    }

    Func<object, bool> ParsePrimary()
    {
      if (Accept("("))
      {
        var e = ParseOr();
        Expect(")");
        return e;
      }
      if (Accept("rownum"))
      {
        var op = Next().Value;
        var n = Convert.ToInt32(ParseOperand()(null));
        RowLimit = Math.Min(RowLimit, op == "<" ? n - 1 : n);
        return x => true;
      }
      var left = ParseOperand();
      if (Accept("is"))
      {
        bool not = Accept("not");
        Expect("null");
        return x => (left(x) == null) != not;
      }
      bool neg = Accept("not");
      if (Accept("in"))
      {
        Expect("(");
        var items = new List<Func<object, object>>();
        do { items.Add(ParseOperand()); } while (Accept(","));
        Expect(")");
        return x => { var v = left(x); return v != null && items.Any(i => Equal(v, i(x))) != neg; };
      }
      bool like = IsWord("like");
      if (like || IsWord("rlike"))
      {
        m_Pos++;
        var pattern = ParseOperand();
        return x =>
        {
          var v = left(x);
          var p = pattern(x) as string;
          if (v == null || p == null) return false;
          if (like) p = string.Concat(p.Select(c => c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString())));
          return Regex.IsMatch(v.ToString(), "^(?:" + p + ")$", RegexOptions.Singleline) != neg;
        };
      }
      var oper = Next();
      if (oper.Key != 'o') throw new ArgumentException("Expected an operator instead of '" + oper.Value + "'");
      var right = ParseOperand();
      switch (oper.Value)
      {
        case "=": return x => Compare(left(x), right(x)) == 0;
        case "<>":
        case "!=": return x => { var c = Compare(left(x), right(x)); return c != null && c != 0; };
        case "<": return x => Compare(left(x), right(x)) < 0;
        case ">": return x => Compare(left(x), right(x)) > 0;
        case "<=": return x => Compare(left(x), right(x)) <= 0;
        case ">=": return x => Compare(left(x), right(x)) >= 0;
      }
      throw new ArgumentException("Unknown operator '" + oper.Value + "'");
    }

    Func<object, object> ParseOperand()
    {
      var t = Next();
      switch (t.Key)
      {
        case 's':
          var s = t.Value.Substring(1, t.Value.Length - 2).Replace("''", "'");
          return x => s;
        case 'n':
          object n = t.Value.Contains('.') ? (object)decimal.Parse(t.Value, System.Globalization.CultureInfo.InvariantCulture) : long.Parse(t.Value);
          return x => n;
        case 'o':
          if (t.Value != "?") break;
          int index = m_NextParam++;
          object p;
          if (!m_Params.TryGetValue(index, out p)) throw new ArgumentException("Query parameter " + index + " is not set");
          return x => p;
        case 'i':
          switch (t.Value.ToLowerInvariant())
          {
            case "null": return x => null;
            case "true": return x => true;
            case "false": return x => false;
          }
          var path = t.Value.Split('.');
          return x => GetPath(x, path);
      }
      throw new ArgumentException("Unexpected '" + t.Value + "' in query");
    }

    /// <summary>Value of a (dotted) member path, or null when a step is null, missing or throws.</summary>
    internal static object GetPath(object x, string[] path)
    {
      foreach (var name in path)
      {
        if (x == null) return null;
        var m = FindMember(x.GetType(), name);
        if (m == null) return null;
        try { x = EntryType.Get(m, x); }
        catch (TargetInvocationException) { return null; }
      }
      return x;
    }

    /// <summary>A public readable property (not an indexer) or public field, by exact name, else ignoring case.</summary>
    internal static MemberInfo FindMember(Type t, string name)
    {
      return s_Members.GetOrAdd(t.AssemblyQualifiedName + "|" + name, k =>
      {
        var all = t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
          .Cast<MemberInfo>().Concat(t.GetFields(BindingFlags.Public | BindingFlags.Instance)).ToList();
        return all.FirstOrDefault(m => m.Name == name) ?? all.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
      });
    }

    static bool IsNumber(object v)
    {
      if (v is Enum) return false;
      var c = Type.GetTypeCode(v.GetType());
      return c >= TypeCode.SByte && c <= TypeCode.Decimal;
    }

    /// <summary>Compares values of different but related types (numbers, enums against names or numbers); null when not comparable.</summary>
    internal static int? Compare(object a, object b)
    {
      if (a == null || b == null) return null;
      if (IsNumber(a) && IsNumber(b))
      {
        if (a is double || a is float || b is double || b is float) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
        return Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
      }
      if (a is Enum && IsNumber(b)) return Convert.ToInt64(a).CompareTo(Convert.ToInt64(b));
      if (b is Enum && IsNumber(a)) return Convert.ToInt64(a).CompareTo(Convert.ToInt64(b));
      if ((a is string) != (b is string)) return string.CompareOrdinal(a.ToString(), b.ToString());
      if (a is string sa) return string.CompareOrdinal(sa, (string)b);
      if (a.GetType() == b.GetType() && a is IComparable ca) return ca.CompareTo(b);
      return a.Equals(b) ? 0 : (int?)null;
    }

    /// <summary>Equality by Compare; two collections are equal when their items are, in order.</summary>
    internal static bool Equal(object a, object b)
    {
      if (a == null || b == null) return a == null && b == null;
      if (a is IEnumerable ea && b is IEnumerable eb && !(a is string) && !(b is string))
      {
        var la = ea.Cast<object>().ToList();
        var lb = eb.Cast<object>().ToList();
        return la.Count == lb.Count && la.Zip(lb, Equal).All(v => v);
      }
      return Compare(a, b) == 0;
    }

    /// <summary>Sorts by the order-by list (nulls first) and applies the rownum limit.</summary>
    public IEnumerable<T> Arrange<T>(IEnumerable<T> items, Func<T, object> valueOf)
    {
      IOrderedEnumerable<T> sorted = null;
      foreach (var o in OrderBy)
      {
        var path = o.Key.Split('.');
        Func<T, object> key = i => GetPath(valueOf(i), path);
        var cmp = Comparer<object>.Create((a, b) => a == null ? (b == null ? 0 : -1) : b == null ? 1 : Compare(a, b) ?? 0);
        sorted = sorted == null
          ? (o.Value ? items.OrderByDescending(key, cmp) : items.OrderBy(key, cmp))
          : (o.Value ? sorted.ThenByDescending(key, cmp) : sorted.ThenBy(key, cmp));
      }
      return (sorted ?? items).Take(Math.Max(0, RowLimit));
    }
  }
}
