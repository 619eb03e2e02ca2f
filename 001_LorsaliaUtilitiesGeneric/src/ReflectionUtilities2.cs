using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Lorsalia.Utilities.Generic
{
    public static class ReflectionUtilities2
    {
        /// <summary>
        /// Counts every instance field and property, public or not, skipping compiler-generated
        /// ones, so unlike the writable count it includes getter-only properties.
        /// </summary>
        public static int GetNumberOfPropertiesAndMembers(Type type)
        {
            var members = type.GetMembers(
                  System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public |
                  System.Reflection.BindingFlags.Instance |
                  System.Reflection.BindingFlags.GetField
                  | System.Reflection.BindingFlags.GetProperty
                );

            int total = 0;
            foreach (var member in members)
            {
                if (member.MemberType != MemberTypes.Field &&
                    member.MemberType != MemberTypes.Property)
                {
                    continue;
                }

                if (member.GetCustomAttributes(typeof(CompilerGeneratedAttribute), true).Length > 0)
                {
                    continue;
                }

                total++;
            }
            return total;
        }

        /// <summary>
        /// Uses the static type T, not obj's runtime type, so a derived object passed as its base
        /// type counts only the base's members.
        /// </summary>
        public static int GetNumberOfPropertiesAndMembers<T>(T obj)
        {
            return GetNumberOfPropertiesAndMembers(typeof(T));
        }

        public static string GetProductVersion(bool includeBuildNumber = true, Version defaultVersion = null)
        {
            // GetExecutingAssembly is the assembly holding this code, not the caller's.
            Version frameworkVersion = Assembly.GetExecutingAssembly().GetName().Version;
            if (frameworkVersion == new Version("1.0.0.0") && defaultVersion != null)
            {
                frameworkVersion = defaultVersion;
            }
            if (includeBuildNumber)
            {
                return frameworkVersion.ToString();
            }
            return frameworkVersion.ToString(3);
        }

        public static string GetProductVersion(string pathName, bool includeBuildNumber = true, Version defaultVersion = null)
        {
            // The version comes from the file's FileVersion string rather than its assembly
            // metadata.
            Version frameworkVersion = new Version(FileVersionInfo.GetVersionInfo(pathName).FileVersion);
            if (frameworkVersion == new Version("1.0.0.0") && defaultVersion != null)
            {
                frameworkVersion = defaultVersion;
            }
            if (includeBuildNumber)
            {
                return frameworkVersion.ToString();
            }
            return frameworkVersion.ToString(3);
        }
    }
}
