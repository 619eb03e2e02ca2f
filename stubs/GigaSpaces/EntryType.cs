// Stand-in for GigaSpaces XAP.NET: what the space attributes say about an entry type, and how entries are copied.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using GigaSpaces.Core.Metadata;

namespace GigaSpaces.Core
{
  internal class EntryType
  {
    static readonly ConcurrentDictionary<Type, EntryType> s_Types = new ConcurrentDictionary<Type, EntryType>();

    MemberInfo m_Id, m_Routing, m_Version;
    bool m_AutoGenerate;
    /// <summary>Public fields and read/write properties that the space stores (not [SpaceExclude]).</summary>
    readonly List<MemberInfo> m_Members = new List<MemberInfo>();
    readonly List<MemberInfo> m_Excluded = new List<MemberInfo>();

    public static EntryType Of(Type t)
    {
      return s_Types.GetOrAdd(t, k => new EntryType(k));
    }

    EntryType(Type t)
    {
      var members = t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0)
        .Cast<MemberInfo>().Concat(t.GetFields(BindingFlags.Public | BindingFlags.Instance));
      foreach (var m in members)
      {
        var id = (SpaceIDAttribute)Attribute.GetCustomAttribute(m, typeof(SpaceIDAttribute), true);
        if (id != null && m_Id == null)
        {
          m_Id = m;
          m_AutoGenerate = id.AutoGenerate;
        }
        if (m_Routing == null && Attribute.IsDefined(m, typeof(SpaceRoutingAttribute), true)) m_Routing = m;
        if (m_Version == null && Attribute.IsDefined(m, typeof(SpaceVersionAttribute), true)) m_Version = m;
        if (!CanWrite(m)) continue;
        (Attribute.IsDefined(m, typeof(SpaceExcludeAttribute), true) ? m_Excluded : m_Members).Add(m);
      }
    }

    static bool CanWrite(MemberInfo m)
    {
      return m is FieldInfo f ? !f.IsInitOnly : ((PropertyInfo)m).CanRead && ((PropertyInfo)m).GetSetMethod(true) != null;
    }

    static Type TypeOf(MemberInfo m)
    {
      return m is PropertyInfo p ? p.PropertyType : ((FieldInfo)m).FieldType;
    }

    internal static object Get(MemberInfo m, object o)
    {
      return m is PropertyInfo p ? p.GetValue(o) : ((FieldInfo)m).GetValue(o);
    }

    internal static void Set(MemberInfo m, object o, object v)
    {
      if (m is PropertyInfo p) p.SetValue(o, v);
      else ((FieldInfo)m).SetValue(o, v);
    }

    /// <summary>Null, and the default of a non-nullable value type, match anything in a template.</summary>
    static bool IsWildcard(MemberInfo m, object v)
    {
      var t = TypeOf(m);
      return v == null || t.IsValueType && Nullable.GetUnderlyingType(t) == null && v.Equals(Activator.CreateInstance(t));
    }

    /// <summary>The [SpaceID] value; a null id marked AutoGenerate gets a new unique string.</summary>
    public object IdOf(object o)
    {
      if (m_Id == null) return null;
      var id = Get(m_Id, o);
      if (id == null)
      {
        if (!m_AutoGenerate || TypeOf(m_Id) != typeof(string)) throw new ArgumentException("The space id " + m_Id.Name + " of " + o.GetType().Name + " is null");
        id = Guid.NewGuid().ToString("N");
        Set(m_Id, o, id);
      }
      return id;
    }

    public bool IdMatches(object o, object id, object routing)
    {
      return m_Id != null && SqlWhere.Equal(Get(m_Id, o), id) && (routing == null || m_Routing == null || SqlWhere.Equal(Get(m_Routing, o), routing));
    }

    public int VersionOf(object o)
    {
      return m_Version == null ? 0 : Convert.ToInt32(Get(m_Version, o) ?? 0);
    }

    public void SetVersion(object o, int version)
    {
      if (m_Version != null && CanWrite(m_Version)) Set(m_Version, o, Convert.ChangeType(version, Nullable.GetUnderlyingType(TypeOf(m_Version)) ?? TypeOf(m_Version)));
    }

    /// <summary>True when every member set in the template (see IsWildcard) equals the candidate's.</summary>
    public bool Matches(object template, object candidate)
    {
      foreach (var m in m_Members)
      {
        var v = Get(m, template);
        if (!IsWildcard(m, v) && !SqlWhere.Equal(v, Get(m, candidate))) return false;
      }
      return true;
    }

    /// <summary>Partial update: copies the members that are set in the source onto the target.</summary>
    public void MergeInto(object target, object source)
    {
      foreach (var m in m_Members)
      {
        var v = Get(m, source);
        if (!IsWildcard(m, v)) Set(m, target, v);
      }
    }

    public void ClearExcluded(object o)
    {
      foreach (var m in m_Excluded)
      {
        Set(m, o, TypeOf(m).IsValueType ? Activator.CreateInstance(TypeOf(m)) : null);
      }
    }
  }

  /// <summary>Copies entries the way a trip through the space would: by serialization where the type allows it, else field by field.</summary>
  internal static class Cloner
  {
    class ByReference : IEqualityComparer<object>
    {
      public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
      public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
    }

    public static object Copy(object o)
    {
      if (o == null) return null;
      if (o.GetType().IsSerializable)
      {
        try
        {
          var f = new BinaryFormatter();
          using (var ms = new MemoryStream())
          {
            f.Serialize(ms, o);
            ms.Position = 0;
            return f.Deserialize(ms);
          }
        }
        catch (SerializationException)
        {
        }
      }
      return Deep(o, new Dictionary<object, object>(new ByReference()));
    }

    static object Deep(object o, Dictionary<object, object> seen)
    {
      if (o == null) return null;
      var t = o.GetType();
      if (t.IsPrimitive || t.IsEnum || o is string || o is decimal || o is DateTime || o is Type || o is Delegate || o is MemberInfo) return o;
      object copy;
      if (seen.TryGetValue(o, out copy)) return copy;
      if (o is Array a)
      {
        var na = (Array)a.Clone();
        seen[o] = na;
        if (a.Rank == 1 && !t.GetElementType().IsPrimitive)
        {
          for (int i = 0; i < a.Length; i++) na.SetValue(Deep(a.GetValue(i), seen), i);
        }
        return na;
      }
      copy = FormatterServices.GetUninitializedObject(t);
      seen[o] = copy;
      for (var bt = t; bt != null; bt = bt.BaseType)
      {
        foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
          if (!f.IsNotSerialized) f.SetValue(copy, Deep(f.GetValue(o), seen));
        }
      }
      return copy;
    }

    /// <summary>A new instance of the entry's type holding copies of the named members only.</summary>
    public static object Project(object o, string[] names)
    {
      var r = FormatterServices.GetUninitializedObject(o.GetType());
      foreach (var name in names)
      {
        var m = SqlWhere.FindMember(o.GetType(), name);
        if (m != null && (m is FieldInfo || ((PropertyInfo)m).GetSetMethod(true) != null)) EntryType.Set(m, r, Copy(EntryType.Get(m, o)));
      }
      return r;
    }
  }
}
