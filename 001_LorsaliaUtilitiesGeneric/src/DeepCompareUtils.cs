using System;
using System.Collections;
using System.IO;
using System.Linq;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// An object that compares all its members with another object of its type.
    /// </summary>
    public interface IDeepComparable
    {
        bool DeepCompare(object compareTo);
    }

    /// <summary>
    /// Member-by-member comparison of objects, dictionaries and lists.
    /// </summary>
    public static class DeepCompareUtils
    {
        /// <summary>
        /// When set, each failed comparison is written to <see cref="DeepCompareStream"/>.
        /// </summary>
        public static bool DeepCompareDebug { get; set; }

        public static TextWriter DeepCompareStream { get; set; } = Console.Out;

        /// <summary>
        /// Returns the result of a comparison; a false one is traced with its caller's stack when debugging.
        /// </summary>
        public static bool Result(bool result)
        {
            if (!result && DeepCompareDebug)
            {
                DeepCompareStream.WriteLine("DC: not equal at {0}", Environment.StackTrace);
            }
            return result;
        }

        public static bool DeepCompare(object o1, object o2)
        {
            if (ReferenceEquals(o1, o2)) return true;
            if (o1 == null || o2 == null) return Result(false);
            if (o1 is IDeepComparable dc) return Result(dc.DeepCompare(o2));
            if (o1 is string || o2 is string) return Result(o1.Equals(o2));
            if (o1 is IDictionary d1)
            {
                var d2 = o2 as IDictionary;
                return Result(d2 != null && d1.Count == d2.Count &&
                    d1.Keys.Cast<object>().All(k => d2.Contains(k) && DeepCompare(d1[k], d2[k])));
            }
            if (o1 is IEnumerable e1)
            {
                var e2 = o2 as IEnumerable;
                if (e2 == null) return Result(false);
                var l1 = e1.Cast<object>().ToList();
                var l2 = e2.Cast<object>().ToList();
                return Result(l1.Count == l2.Count && l1.Zip(l2, DeepCompare).All(x => x));
            }
            return Result(o1.Equals(o2));
        }

        public static bool DeepCompareUniqueId(string id1, string id2)
        {
            return Result(string.Equals(id1, id2, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Asserts that the type has the number of members that its DeepCompare was written for, so that a
        /// member added later is not silently left out of the comparison.
        /// </summary>
        public static void AssertPropertyCount<T>(T obj, int expected)
        {
            AssertPropertyCount(typeof(T), expected);
        }

        public static void AssertPropertyCount(Type type, int expected)
        {
            int actual = ReflectionUtilities2.GetNumberOfPropertiesAndMembers(type);
            DebuggingNoTranslate.AlwaysAssert(actual == expected, "{0} has {1} members; DeepCompare expects {2}", type.Name, actual, expected);
        }
    }
}
