/*
 * Reflection helpers for dumping objects as text, finding types and members that carry an
 * attribute, reading embedded resources, combining flag enum values, and reading or writing
 * members by MemberInfo. Describe walks an object's instance fields and readable properties and
 * writes them sorted by name; its string overload captures the same output. SetToNullIfPossible
 * looks a member up, checks it with GetMemberUnderlyingType and CanBeAssignedToNull, and only then
 * calls SetMemberValue. The Object-based resource overloads build a namespaced name and defer to
 * the Assembly-based ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Lorsalia.Utilities.Generic
{
    public static class ReflectionUtilities
    {
        /// <summary>
        /// Writes a text dump of obj to stream: a header line, then one line per instance field and
        /// readable property. IDescribable objects write their own description instead, and null
        /// gives a single line.
        /// </summary>
        public static void Describe(this Object obj, TextWriter stream)
        {
            var objType = obj?.GetType();
            if (obj == null)
            {
                stream.WriteLine("Description of <null>");
            }
            else if (obj is IDescribable)
            {
                ((IDescribable)obj).Describe(stream);
            }
            else
            {
                // The header holds the runtime type and obj.ToString() passed through
                // StringUtilities.Chomp. A primitive such as an int produces only this line,
                // because the member listing below is skipped for primitives.
                stream.WriteLine("Description of (" + objType.ToString() + ") " + StringUtilities.Chomp(obj.ToString()));
                // Classes and non-primitive structs, such as DateTime or a user struct, get their
                // members listed.
                if (objType.IsClass ||
                    (objType.IsValueType && !objType.IsPrimitive))
                {
                    var items = new List<Tuple<string, object>>();
                    // Compiler-generated fields, such as auto-property backing fields, are
                    // filtered out so each auto-property appears once, under its property name.
                    foreach (var f
                        in objType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.GetField)
                        .Where(m => !Attribute.IsDefined(m, typeof(CompilerGeneratedAttribute))))
                    {
                        items.Add(Tuple.Create(f.Name, f.GetValue(obj)));
                    }
                    // Only properties with a getter and no index parameters are read, since an
                    // indexer would need arguments that GetValue is not given here.
                    foreach (var p
                        in objType.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                        .Where(m => !Attribute.IsDefined(m, typeof(CompilerGeneratedAttribute)))
                        .Where(m => m.GetMethod != null)
                        .Where(m => !m.GetIndexParameters().Any()))
                    {
                        // A throwing getter must not abort the whole dump, so its failure text
                        // becomes the listed value for that property.
                        try
                        {
                            items.Add(Tuple.Create(p.Name, p.GetValue(obj)));
                        }
                        catch (Exception exc)
                        {
                            items.Add(Tuple.Create(p.Name, (Object)("Error getting value " + DebuggingNoTranslate.InnerMessageOrMessage(exc))));
                        }
                    }

                    // Fields and properties are merged into one list ordered by name, so their
                    // lines interleave rather than forming two groups.
                    foreach (var tuple in items.OrderBy(v => v.Item1))
                    {
                        // A collection prints its ToString and its Count, for example a List<int>
                        // of three items gives "Items:
                        // System.Collections.Generic.List`1[System.Int32] containing 3".
                        System.Collections.ICollection collValue = tuple.Item2 as System.Collections.ICollection;
                        if (collValue != null)
                        {
                            stream.WriteLine("  {0}: {1} containing {2}", tuple.Item1, tuple.Item2, collValue.Count);
                        }
                        else
                        {
                            // Null values are printed as "<null>" instead of an empty string.
                            stream.WriteLine("  {0}: {1}", tuple.Item1, tuple.Item2 ?? "<null>");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text the stream overload writes, collected in a StringWriter.
        /// </summary>
        public static string Describe(this Object obj)
        {
            using (StringWriter writer = new StringWriter())
            {
                Describe(obj, writer);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Returns public instance members of any kind, methods included, that carry attr.
        /// </summary>
        public static List<MemberInfo> MembersWithAttribute(Type type, Type attr)
        {
            return type.GetMembers(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => Attribute.IsDefined(m, attr)).ToList();
        }

        /// <summary>
        /// Returns each type in the assembly that carries attr, whether class, struct, interface or
        /// enum.
        /// </summary>
        public static List<Type> ClassesWithAttribute(Assembly assm, Type attr)
        {
            return assm.GetTypes().Where(t => t.IsDefined(attr)).ToList();
        }

        /// <summary>
        /// Reads a named manifest resource as text. When the name is missing, the available names
        /// are joined one per line and passed with the requested name to Debugging.AlwaysAssert,
        /// whose condition is false so the check fails.
        /// </summary>
        [Obsolete]
        public static string GetEmbeddedTextResource(this Assembly assm, string name)
        {
            if (!assm.GetManifestResourceNames().Contains(name))
            {
                string avail = ListUtilities.ConcatenateToString(assm.GetManifestResourceNames(), ",\r\n  ", Int32.MaxValue);
                var firstIsIt = (name == assm.GetManifestResourceNames().First());
                Debugging.AlwaysAssert(
                    UtilityError.ResourceNotFoundAvailableRN,
                    false,
                    name, avail);
            }
            // StreamReader reads the whole resource at once, detecting the encoding from a byte
            // order mark and otherwise using UTF-8.
            using (StreamReader reader = new StreamReader(assm.GetManifestResourceStream(name)))
            {
                return reader.ReadToEnd();
            }
        }
        /// <summary>
        /// Same name check as the text reader, but the resource is copied into a MemoryStream and
        /// returned as raw bytes.
        /// </summary>
        [Obsolete]
        public static byte[] GetEmbeddedBinaryResource(this Assembly assm, string name)
        {
            if (!assm.GetManifestResourceNames().Contains(name))
            {
                string avail = ListUtilities.ConcatenateToString(assm.GetManifestResourceNames(), ",\r\n  ", Int32.MaxValue);
                var firstIsIt = (name == assm.GetManifestResourceNames().First());
                Debugging.AlwaysAssert(
                    UtilityError.ResourceNotFoundAvailableRN,
                    false,
                    name, avail);
            }
            using (MemoryStream mstream = new MemoryStream())
            {
                // The resource stream is disposed as soon as it is copied, before the buffer
                // becomes an array.
                using (Stream reader = assm.GetManifestResourceStream(name))
                {
                    reader.CopyTo(mstream);
                }
                return mstream.ToArray();
            }
        }
        [Obsolete]
        public static string GetEmbeddedTextResource(Object obj, string name)
        {
            // GetCallingAssembly is the assembly that called this method, and the resource name is
            // prefixed with the namespace of obj's type, for example "Lorsalia.Reports" + "." +
            // "logo.png".
            return GetEmbeddedTextResource(Assembly.GetCallingAssembly(), obj.GetType().Namespace + "." + name);
        }
        /// <summary>
        /// Builds the resource name from obj's namespace and reads it from the assembly that called
        /// this method, like the text overload.
        /// </summary>
        [Obsolete]
        public static byte[] GetEmbeddedBinaryResource(Object obj, string name)
        {
            return GetEmbeddedBinaryResource(Assembly.GetCallingAssembly(), obj.GetType().Namespace + "." + name);
        }

        /// <summary>
        /// GetTypes already lists nested types, so those that recursive adds again are kept once.
        /// </summary>
        public static Type[] ClassesWithCustomAttribute(Assembly assm, Type attributeType, bool recursive = false, bool inherit = true)
        {
            List<Type> allTypes = new List<Type>();
            // Each type from GetTypes is added, and with recursive set its public nested types are
            // walked as well.
            foreach (var t in assm.GetTypes())
            {
                allTypes.Add(t);
                if (recursive)
                {
                    FillAllNestesTypes(t, ref allTypes);
                }
            }

            // Distinct drops the repeats; a type is then kept when GetCustomAttributes finds at
            // least one attributeType, including base types' attributes when inherit is true.
            return allTypes.Distinct().Where(t => t.GetCustomAttributes(attributeType, inherit).Any()).ToArray();
        }

        /// <summary>
        /// Adds type's public nested types depth first, each one before its own nested types, and
        /// returns at once when there are none.
        /// </summary>
        private static void FillAllNestesTypes(Type type, ref List<Type> allTypes)
        {
            var nested = type.GetNestedTypes();
            if (nested == null || nested.Length==0)
            {
                return;
            }
            foreach (var n in nested)
            {
                allTypes.Add(n);
                FillAllNestesTypes(n,ref allTypes);
            }
        }

        /// <summary>
        /// Collects concrete classes: interfaces, structs and abstract classes are skipped, and so
        /// are static classes, which metadata marks abstract.
        /// </summary>
        public static List<Type> GetClasses(Assembly asm)
        {
            List<Type> result = new List<Type>();
            Type[] types = asm.GetTypes();
            foreach (Type type in types)
            {
                if (type.IsClass && !type.IsAbstract)
                {
                    result.Add(type);
                }
            }
            return result;
        }

        /// <summary>
        /// ORs every defined value of enum T as an unsigned 64-bit number and converts the result
        /// back to T; for example values 1, 2 and 4 give 7. An enum with no members yields zero.
        /// </summary>
        public static T AllFlags<T>()
        {
            ulong allFlags = 0;

            foreach (var flagVal in Enum.GetValues(typeof(T)))
            {
                ulong iflagVal = (ulong)Convert.ChangeType(flagVal, TypeCode.UInt64);

                DebuggingNoTranslate.AlwaysAssert(iflagVal >= 0, "Cannot create AllFlags with value < 0");

                allFlags |= iflagVal;
            }
            return (T)Enum.ToObject(typeof(T), allFlags);
        }

        /// <summary>
        /// Clears the bits of flags from AllFlags&lt;T&gt;; with values 1, 2 and 4, excluding 2
        /// gives 7 &amp; ~2 = 5.
        /// </summary>
        public static T AllFlagsExcept<T>(T flags)
        {
            var allFlags = (long)Convert.ChangeType(AllFlags<T>(), TypeCode.Int64);

            var iflags = (long)Convert.ChangeType(flags, TypeCode.Int64);

            return (T)Enum.ToObject(typeof(T), allFlags & ~iflags);
        }

        // http://stackoverflow.com/questions/2650080/how-to-get-c-sharp-enum-description-from-value
        public static string GetDescription<T>(T enumValue)
        {
            // The field is looked up by the value's name, so a combined flags value such as "A, B"
            // or an undefined number finds no field and falls back to ToString.
            FieldInfo fi = typeof(T).GetField(enumValue.ToString());

            if (null != fi)
            {
                var attributes = (System.ComponentModel.DescriptionAttribute[])fi.GetCustomAttributes(
                typeof(System.ComponentModel.DescriptionAttribute), true);

                if (attributes != null && attributes.Length > 0)
                    return attributes[0].Description;
            }
            return enumValue.ToString();
        }

        /// <summary>
        /// Counts instance fields and writable properties, public or not, skipping
        /// compiler-generated members. Every field counts, readonly ones included, while a property
        /// counts only if it has a setter.
        /// </summary>
        public static int GetNumberOfWritablePropertiesAndMembers(this Type type)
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

                if (member is FieldInfo)
                {
                    total++;
                    continue;
                }

                if (((PropertyInfo)member).CanWrite)
                {
                    total++;
                }
            }
            return total;
        }

        /// <summary>
        /// Returns the members that GetNumberOfWritablePropertiesAndMembers counts, using the same
        /// three filters, so the list length matches that count.
        /// </summary>
        public static List<MemberInfo> GetWritablePropertiesAndMembers(Type type)
        {
            var members = type.GetMembers(
                  System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public |
                  System.Reflection.BindingFlags.Instance |
                  System.Reflection.BindingFlags.GetField
                  | System.Reflection.BindingFlags.GetProperty
                );

            return members
                .Where(memberInfo => memberInfo.MemberType == MemberTypes.Field || memberInfo.MemberType == MemberTypes.Property)
                .Where(memberInfo => memberInfo.GetCustomAttributes(typeof(CompilerGeneratedAttribute), true).Length == 0)
                .Where(memberInfo => memberInfo is FieldInfo || ((PropertyInfo)memberInfo).CanWrite)
                .ToList();
        }

        /// <summary>
        /// Determines whether a given type can be assigned <code>null</code>. Checks if type is of 
        /// type Nullable&lt;&gt;, or if type is a reference type (that is, not a value type).
        /// </summary>
        /// <param name="type">Type to check</param>
        /// <returns>True if type can be null, false otherwise</returns>
        public static bool CanBeAssignedToNull(Type type)
        {
            return (!type.IsValueType) || (Nullable.GetUnderlyingType(type) != null);
        }

        /// <summary>
        /// Returns the underlying type of a MemberInfo (FieldInfo or PropertyInfo)
        /// </summary>
        /// <param name="member">The MemberInfo to get the underlying type of</param>
        /// <returns>The underlying type of the MemberInfo, i.e. the type of the property or field</returns>
        public static Type GetMemberUnderlyingType(MemberInfo member)
        {
            // Events report their delegate type, so this accepts one more member kind than
            // SetMemberValue does.
            switch (member.MemberType)
            {
                case MemberTypes.Field:
                    return ((FieldInfo)member).FieldType;
                case MemberTypes.Property:
                    return ((PropertyInfo)member).PropertyType;
                case MemberTypes.Event:
                    return ((EventInfo)member).EventHandlerType;
                default:
                    throw new ArgumentException("MemberInfo must be if type FieldInfo, PropertyInfo or EventInfo", nameof(member));
            }
        }

        /// <summary>
        /// Sets the value of a FieldInfo or PropertyInfo
        /// </summary>
        /// <param name="member">The FieldInfo or PropertyInfo</param>
        /// <param name="target">The target to set the member for</param>
        /// <param name="value">The value to set</param>
        public static void SetMemberValue(MemberInfo member, object target, object value)
        {
            // Any member kind other than field or property, events included, throws
            // ArgumentException.
            switch (member.MemberType)
            {
                case MemberTypes.Field:
                    ((FieldInfo)member).SetValue(target, value);
                    break;
                case MemberTypes.Property:
                    ((PropertyInfo)member).SetValue(target, value, null);
                    break;
                default:
                    throw new ArgumentException("MemberInfo must be if type FieldInfo or PropertyInfo", nameof(member));
            }
        }

        /// <summary>
        /// Sets the public member named memberName to null when its type allows it, such as string
        /// or int?, and leaves obj unchanged when no member has that name or the type is a
        /// non-nullable value type.
        /// </summary>
        public static void SetToNullIfPossible(object obj, string memberName)
        {
            // One name can match several members, such as method overloads; only the first is
            // used.
            MemberInfo member = obj.GetType().GetMember(memberName).FirstOrDefault();
            if (member != null && CanBeAssignedToNull(GetMemberUnderlyingType(member)))
            {
                // Fields are set whenever the type allows null, a property only when it has a
                // public setter, and an event never.
                if (member.MemberType == MemberTypes.Field)
                    SetMemberValue(member, obj, null);

                else if (member.MemberType == MemberTypes.Property && ((PropertyInfo)member).GetSetMethod() != null)
                    SetMemberValue(member, obj, null);
            }
        }

        /// <summary>
        /// Reads a static member, public or not, by name, trying a method first, then a property,
        /// then a field, so a method wins over a property of the same name.
        /// </summary>
        public static object GetValueFromMember(Type parentClass, string memberName)
        {
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

            MethodInfo method = parentClass.GetMethod(memberName, flags);
            PropertyInfo property = parentClass.GetProperty(memberName, flags);
            FieldInfo field = parentClass.GetField(memberName, flags);

            object result;
            // The method is invoked with no arguments, so it has to be parameterless.
            if (method != null)
                result = method.Invoke(null, null);

            else if (property != null)
                result = property.GetValue(null);

            else if (field != null)
                result = field.GetValue(null);

            else
                throw new ApplicationException("Cannot find " + parentClass.Name + "." + memberName);
            return result;
        }
    }
}
