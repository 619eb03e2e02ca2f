using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reflection;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Typed reads of environment variables, with a default when a variable is unset or unreadable.
    /// </summary>
    public static class EnvironmentVariableUtils
    {
        private static readonly ConcurrentDictionary<string, string> s_Cache = new ConcurrentDictionary<string, string>();

        public static string GetSystemEnvironmentVariable(string name, string defaultValue, bool useCache = false)
        {
            string value = useCache ? s_Cache.GetOrAdd(name, Read) : Read(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        public static bool GetSystemEnvironmentVariable(string name, bool defaultValue, bool useCache = false)
        {
            return bool.TryParse(GetSystemEnvironmentVariable(name, (string)null, useCache), out bool b) ? b : defaultValue;
        }

        public static int GetSystemEnvironmentVariable(string name, int defaultValue, bool useCache = false)
        {
            return int.TryParse(GetSystemEnvironmentVariable(name, (string)null, useCache), out int i) ? i : defaultValue;
        }

        public static string GetEnvDefault(string name, string defaultValue)
        {
            return GetSystemEnvironmentVariable(name, defaultValue);
        }

        /// <summary>
        /// The machine-wide value where the platform has one, else the process's.
        /// </summary>
        private static string Read(string name)
        {
            return Environment.GetEnvironmentVariable(name, EnvironmentVariableTarget.Machine)
                ?? Environment.GetEnvironmentVariable(name);
        }
    }

    /// <summary>
    /// The position of an enum member in lists shown to users.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class DisplayOrderAttribute : Attribute
    {
        public DisplayOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }
    }

    public static class EnumUtilities
    {
        /// <summary>
        /// Parses a member name, ignoring case; unlike Enum.TryParse, numbers are refused.
        /// </summary>
        public static bool TryParseNamesOnly(Type enumType, string value, out object result)
        {
            result = null;
            foreach (var name in Enum.GetNames(enumType))
            {
                if (name.Equals(value?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    result = Enum.Parse(enumType, name);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The member's [DisplayOrder], else the fallback.
        /// </summary>
        public static int GetDisplayOrder(Enum value, int fallback)
        {
            var field = value.GetType().GetField(value.ToString());
            var attr = field?.GetCustomAttribute<DisplayOrderAttribute>();
            return attr?.Order ?? fallback;
        }
    }
}
