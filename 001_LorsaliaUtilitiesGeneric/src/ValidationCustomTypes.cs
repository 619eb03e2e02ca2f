using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Net.Mail;
using System.Drawing;
using Lorsalia.Utilities.Generic.ValidationSupport;
using System.Net;
using System.IO;

namespace Lorsalia.Utilities.Generic
{
#region type info
    /// <summary>
    /// Serializable information about a type used in a PropertySet that can be saved
    /// </summary>
    /// <remarks>
    /// We could have done this in the XML Schema with xsd:unionType but then subsequent versions would require
    /// revlockes between binary parts.
    /// </remarks>
    [Serializable]
    [RequiresBackwardCompatibility]
    public abstract class PropertySetTypeInfo
    {
        /// <summary>
        /// Registry of built-in type infos keyed by Name. It is filled by the static field
        /// initializers below, which run in textual order, so this dictionary must stay declared
        /// above them or RegisterTypeInfo would see a null dictionary.
        /// </summary>
        private static Dictionary<string, PropertySetTypeInfo> s_Types = new Dictionary<string,PropertySetTypeInfo>();

        // unfortunately we need static constructors here; but it does not deserialize properly from a previous build
        private static PropertySetTypeInfo sm_StringInfo = RegisterTypeInfo(new PropertyValueString());
        /// <summary>
        /// Each registration returns its info so the static field both holds the instance and
        /// forces the registration to happen when the class is first touched.
        /// </summary>
        private static PropertySetTypeInfo sm_BoolInfo = RegisterTypeInfo(new PropertyValueBool());
        private static PropertySetTypeInfo sm_IntInfo = RegisterTypeInfo(new PropertyValueInt());
        /// <summary>
        /// List types reuse fresh scalar infos as their element type and use "," as separator, so a
        /// list(string) whose items contain commas does not survive a Render/Parse round trip.
        /// </summary>
        private static PropertySetTypeInfo sm_ListString = RegisterTypeInfo(new ListTypeInfo<string>("list(string)","List<String>", new PropertyValueString(), ","));
        private static PropertySetTypeInfo sm_ListInt = RegisterTypeInfo(new ListTypeInfo<Int32>("list(int)", "List<int>", new PropertyValueInt(), ","));
        private static PropertySetTypeInfo sm_ListBool = RegisterTypeInfo(new ListTypeInfo<Boolean>("list(bool)", "List<bool>", new PropertyValueBool(), ","));

        // When adding a new type:
        // 1. Add it here calling RegisterTypeInfo
        // 2. Add a new template type in Codec.cs
        // 3. Add in UpgradeGenerator.cs

        /// <summary>
        /// Registers a property set property type info
        /// </summary>
        /// <param name="info">Type information</param>
        /// <returns></returns>
        /// <remarks>When adding a new type add a new entry to Codec.xml</remarks>
        public static PropertySetTypeInfo RegisterTypeInfo(PropertySetTypeInfo info)
        {
            // Registering the same name twice is allowed only when the existing entry has the same
            // concrete type; the assert fires otherwise.
            if (s_Types.ContainsKey(info.Name))
                Debugging.AlwaysAssert(UtilityError.MultipleAddsOfSamePropertySetTypeInfoWithDifferentTypes, s_Types[info.Name].GetType() == info.GetType());

            // Last registration wins: a later info of the same type replaces the earlier instance
            // under that name.
            s_Types[info.Name] = info;
            return info;
        }

        /// <summary>
        /// Built-in types take precedence over custom ones, so a custom type reusing a built-in
        /// name is never found here.
        /// </summary>
        private static PropertySetTypeInfo FindRegistration(string xmlTypeName, List<PropertySetTypeInfo> custom)
        {
            if (s_Types.ContainsKey(xmlTypeName))
                return s_Types[xmlTypeName];

            // A null or empty custom list means only built-in types are recognized; the method
            // then returns null rather than throwing.
            if (custom == null || !custom.Any())
                return null;

            // Custom types are matched by exact, case-sensitive Name; with duplicates, the first
            // in list order is returned.
            return custom.FirstOrDefault(tt => tt.Name == xmlTypeName);
        }

        /// <summary>
        /// Determines if a property set type info type exists
        /// </summary>
        /// <param name="xmlTypeName">String XML id of a PropertySetTypeInfo, e.g. "string", "int", "list(int)"</param>
        /// <param name="custom">Additional types to recognize</param>
        /// <returns>True if the type is registered, false otherwise.</returns>
        /// <remarks>When adding a new type add a new entry to Codec.cs.t, and regenerate</remarks>
        public static bool PropertyTypeRegistered(string xmlTypeName, List<PropertySetTypeInfo> custom)
        {
            // Same lookup as PropertyTypeRegistration, but reports absence as false instead of
            // throwing.
            return (FindRegistration(xmlTypeName, custom) != null);
        }

        /// <summary>
        /// Gets a property set type info by name
        /// </summary>
        /// <param name="xmlTypeName">String XML id of a PropertySetTypeInfo, e.g. "string", "int", "list(int)"</param>
        /// <param name="custom">Additional types to recognize</param>
        /// <returns>The property type info</returns>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException">Thrown for invalid property typenames</exception>
        /// <remarks>When adding a new type add a new entry to Codec.cs.t, and regenerate</remarks>
        public static PropertySetTypeInfo PropertyTypeRegistration(string xmlTypeName, List<PropertySetTypeInfo> custom)
        {
            // Lookup order is built-in registry first, then the custom list.
            PropertySetTypeInfo toReturned = FindRegistration(xmlTypeName, custom);
            
            if (toReturned != null)
                return toReturned;

            string errorMessage;

            // The two branches differ only in which names are listed in the message; with custom
            // types present they are appended after the built-in names.
            if (custom == null || !custom.Any())
            {
                errorMessage = String.Format("type {0} unknown. supported types are {1}", xmlTypeName, s_Types.Keys.ToList().CslString());
                // The message is also written to the console before throwing, so it shows even if
                // the caller swallows the exception.
                Console.WriteLine("***** {0}", errorMessage);

                throw new KeyNotFoundException(errorMessage);
            }
            else
            {
                errorMessage = String.Format("type {0} unknown.  supported types are {1}", xmlTypeName, s_Types.Keys.ToList().Concat(custom.Select(tt => tt.Name)).CslString());
                Console.WriteLine("***** {0}", errorMessage);

                throw new KeyNotFoundException(errorMessage);
            }
        }

        /// <summary>
        /// Constructs a PropertySetTypeInfo
        /// </summary>
        /// <param name="name">Invariant string name, e.g. "int", "list(string)", or something custom</param>
        protected PropertySetTypeInfo(string name)
        {
            // Name is the key used by the registry; changing it after registration does not re-key
            // the dictionary.
            Name = name;
        }

        /// <summary>
        /// Gets the name assigned at construction of this type.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the underlying data type, i.e. Int32 or string or something custom
        /// </summary>
        public abstract Type DataType { get; }

        /// <summary>
        /// Gets the typename as used in generated code
        /// </summary>
        public abstract string GeneratedCodeTypename { get; }

        /// <summary>
        /// Constructs a default value.
        /// </summary>
        /// <returns>Default value</returns>
        public abstract object ConstructDefaultValue();

        /// <summary>
        /// Parses a value from a string (in the context of ValueLoader) where the value within the loader is unknown.
        /// </summary>
        /// <param name="value">Value to parse, as a string.</param>
        /// <returns>Parsed value.</returns>
        public abstract object Parse(string value);

        /// <summary>
        /// Renders a value as a string
        /// </summary>
        /// <param name="value">The value to render</param>
        /// <returns>Rendered value</returns>
        public virtual string Render(object value) { return value.ToString(); }

        /// <summary>
        /// Creates a deep copy of a value
        /// </summary>
        /// <param name="val">VAlue to copy</param>
        /// <returns>The deep copy</returns>
        public abstract object DeepCopy(object val);

        #region Selections

        /// <summary>
        /// Tests if the type has a well-known set of values
        /// </summary>
        public virtual bool IsSelection { get { return false; } }

        /// <summary>
        /// Gets the well-known set of values of the type
        /// </summary>
        public virtual IList<SelectionItem> SelectionItems { get { return null; } }

        #endregion

        #region Support for Lists

        /// <summary>
        /// Determines if this type is multi-valued, i.e. a list
        /// </summary>
        public virtual bool IsMultiValued { get { return false; } }

        /// <summary>
        /// Only for multivalued property type infos; returns the type of element.
        /// </summary>
        public virtual PropertySetTypeInfo InnerType { get { return null; } }

        #endregion


        /// <summary>
        /// Creates a deep copy of an object by serializing and deserializing it
        /// </summary>
        /// <param name="val">Value to deep copy; null yields null.</param>
        /// <returns>Deep copy of the object</returns>
        protected object DeepCopyWithSerialization(object val)
        {
            // Null passes through unchanged instead of being serialized.
            if (val == null)
                return null;

            // Round-trips through binary serialization, so the value and everything it references
            // must be serializable or this throws.
            return SerializationUtilities.DeserializeObjectFromByteArray<object>(SerializationUtilities.SerializeObjectToByteArray(val));
        }
    }

    /// <summary>
    /// Information about a type used in a PropertySet that is not declared in XML.  This
    /// happens implicitly as all types of sets, assuming that all types of sets based on a simpleType has
    /// the same type as the simpleType.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public abstract class SimpleTypeInfo<T> : PropertySetTypeInfo
        where T : new()
    {
        /// <summary>
        /// Falls back to Name when no generated-code type name is given, e.g. PropertyValueInt
        /// yields "int".
        /// </summary>
        private string m_GeneratedCodeTypename;
        
        /// <summary>
        /// Additional constructor where the defailt value is constructed based on calling the empty constructor
        /// </summary>
        public SimpleTypeInfo(string name = null, string GeneratedCodeTypename = null)
            : base(name ?? typeof(T).Name)
        {
            // Name has already been resolved by the base constructor here, so a null name gives
            // typeof(T).Name, e.g. "Int32" for T = Int32.
            m_GeneratedCodeTypename = GeneratedCodeTypename ?? Name;
        }

        /// <summary>
        /// Gets the underlying data type, i.e. T
        /// </summary>
        public override Type DataType { get { return typeof(T); } }

        /// <summary>
        /// Constructs a default value.
        /// </summary>
        /// <returns>Default value</returns>
        public override object ConstructDefaultValue() { return new T(); }

        /// <summary>
        /// Gets the typename as used in generated code
        /// </summary>
        public override string GeneratedCodeTypename { get { return m_GeneratedCodeTypename; } }
    }

    /// <summary>
    /// A propert value that is an integer.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class PropertyValueInt : SimpleTypeInfo<Int32>
    {
        #region PropertyValueDefinitionType Members

        /// <summary>
        /// Constructs a PropertyValueInt
        /// </summary>
        public PropertyValueInt() : base("int", null) { }

        /// <summary>
        /// Parses an integer value
        /// </summary>
        /// <param name="value">String value to parse</param>
        /// <returns>Int32 value</returns>
        public override object Parse(string value) { return Int32.Parse(value); }

        /// <summary>
        /// Creates a deep copy of the value
        /// </summary>
        /// <param name="val">Value to copy</param>
        /// <returns>The deep copy</returns>
        public override object DeepCopy(object val) { return val; }

        #endregion
    }

    /// <summary>
    /// A property value that is a simple string.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class PropertyValueString : PropertySetTypeInfo
    {
        #region PropertyValueDefinitionType Members

        /// <summary>
        /// Constructs a PropertyValueString
        /// </summary>
        public PropertyValueString()
            : base("string")
        {
        }

        /// <summary>
        /// Gets the underlying data type, i.e. string
        /// </summary>
        public override Type DataType { get { return typeof(String); } }

        /// <summary>
        /// Constructs a default value.
        /// </summary>
        /// <returns>Default value</returns>
        public override object ConstructDefaultValue() { return ""; }

        /// <summary>
        /// Parses a string value
        /// </summary>
        /// <param name="value">String value to parse</param>
        /// <returns>String value</returns>
        public override object Parse(string value) { return value; }

        /// <summary>
        /// Gets the typename as used in generated code
        /// </summary>
        public override string GeneratedCodeTypename { get { return "string"; } }

        /// <summary>
        /// Creates a deep copy of the value
        /// </summary>
        /// <param name="val">Value to copy</param>
        /// <returns>The deep copy</returns>
        public override object DeepCopy(object val) { return val; }

        #endregion
    }

    /// <summary>
    /// Characterizes a property value of type Bool
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class PropertyValueBool : SimpleTypeInfo<Boolean>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PropertyValueBool()
            : base("bool", null)
        {
        }

        /// <summary>
        /// Parses a boolean value
        /// </summary>
        /// <param name="value">String value to parse</param>
        /// <returns>Parsed value.</returns>
        public override object Parse(string value)
        {
            // Accepts "true"/"false" in any case plus "1"/"0"; "0"/"1" are compared exactly, so "
            // 1" or "yes" fall through to the FormatException.
            if (value.EqualsInvariantIgnoreCase("true") || value == "1")
                return true;
            if (value.EqualsInvariantIgnoreCase("false") || value == "0")
                return false;
            throw new FormatException(String.Format("Legal values for boolean are true, false, 0, 1"));
        }

        /// <summary>
        /// Renders the value
        /// </summary>
        /// <param name="value">Value to render</param>
        /// <returns>Rendered value</returns>
        public override string Render(object value)
        {
            // Always renders lower-case "true"/"false", which Parse accepts, so values round-trip.
            if ((Boolean)value == false)
                return "false";

            return "true";
        }

        /// <summary>
        /// Creates a deep copy of the value
        /// </summary>
        /// <param name="val">Value to copy</param>
        /// <returns>The deep copy</returns>
        public override object DeepCopy(object val) { return val; }
    }

    /// <summary>
    /// Characterizes a property set type based on an enum.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class PropertyValueEnum : PropertySetTypeInfo
    {
        /// <summary>
        /// The enum type supplied at construction; all members below assume it is an enum type.
        /// </summary>
        private Type m_DataType;
        private string m_GenTypeName;

        /// <summary>
        /// Constructs a PropertyValueEnum
        /// </summary>
        public PropertyValueEnum(string name, string generatedTypeName, Type enumType) : base(name) { m_DataType = enumType; m_GenTypeName = generatedTypeName; }

        /// <summary>
        /// Gets the underlying data type, i.e. the enum type
        /// </summary>
        public override Type DataType { get { return m_DataType; } }

        /// <summary>
        /// Constructs a default value.
        /// </summary>
        /// <returns>Default value</returns>
        public override object ConstructDefaultValue() { return Enum.GetValues(m_DataType).GetValue(0); }

        /// <summary>
        /// Gets the typename as used in generated code
        /// </summary>
        public override string GeneratedCodeTypename { get { return m_GenTypeName; } }

        /// <summary>
        /// Parses an enum value
        /// </summary>
        /// <param name="value">String value to parse</param>
        /// <returns>Enum value</returns>
        public override object Parse(string value)
        {
            // Matching is case-insensitive, and Enum.Parse also accepts numeric strings and
            // comma-separated member names.
            try
            {
                return Enum.Parse(m_DataType, value, true);
            }
            catch (Exception ex)
            {
                // On failure the assert reports the value and enum name, and null is returned to
                // callers that continue past it.
                DebuggingNoTranslate.AlwaysAssert(false, "Unable to parse '{0}' as a member of enum '{1}': {2}", value, m_DataType.Name, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Tests if the type has a well-known set of values
        /// </summary>
        public override bool IsSelection { get { return true; } }

        /// <summary>
        /// Gets the well-known set of values of the type
        /// </summary>
        public override IList<SelectionItem> SelectionItems
        {
            get
            {
                var si = new List<SelectionItem>();
                // Declaration index passed to EnumUtilities.GetDisplayOrder, incremented once per
                // member in GetValues order.
                var skewedDisplayOrder = 0;
                foreach (Enum item in Enum.GetValues(m_DataType))
                {
                    // LangId is the enum's full type name plus "." plus the member name, e.g.
                    // "Ns.Color.Red".
                    si.Add(new SelectionItem { Key = item, LangId = m_DataType.FullName + "." + item, DisplayOrder = EnumUtilities.GetDisplayOrder(item, skewedDisplayOrder++) });
                }
                // A new list is built and sorted on every read, so callers may modify it freely.
                return si.OrderBy(f => f.DisplayOrder).ToList();
            }
        }

        /// <summary>
        /// Creates a deep copy of the value
        /// </summary>
        /// <param name="val">Value to copy</param>
        /// <returns>The deep copy</returns>
        public override object DeepCopy(object val) { return val; }
    }

    /// <summary>
    /// Characterizes a property value of type list.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public abstract class ListTypeInfo : PropertySetTypeInfo
    {
        /// <summary>
        /// String placed between items by Render and split on by Parse.
        /// </summary>
        private string m_ItemSeparator;
        private PropertySetTypeInfo m_InnerType;
        private string m_GeneratedCodeTypename;


        /// <summary>
        /// Constructs a ListTypeInfo
        /// </summary>
        protected ListTypeInfo(string name, PropertySetTypeInfo innerType, string generatedCodeTypename, string separator)
            : base(name)
        {
            m_InnerType = innerType;
            m_ItemSeparator = separator;
            m_GeneratedCodeTypename = generatedCodeTypename;
        }


        /// <summary>
        /// Gets the typename as used in generated code
        /// </summary>
        public override string GeneratedCodeTypename { get { return m_GeneratedCodeTypename; } }

        /// <summary>
        /// Only for multivalued property type infos; returns the type of element.
        /// </summary>
        public override PropertySetTypeInfo InnerType { get { return m_InnerType; } }

        /// <summary>
        /// Determines if this type is multi-valued, i.e. a list
        /// </summary>
        public override bool IsMultiValued { get { return true; } }

        /// <summary>
        /// Parses a list value
        /// </summary>
        /// <param name="value">String value to parse</param>
        /// <returns>List value</returns>
        public override object Parse(string value)
        {
            // An empty input string yields an empty list; otherwise Split keeps empty entries.
            // Inner Parse exceptions propagate.
            var list = (IList)ConstructDefaultValue();
            if (value.Length == 0)
                return list;
            foreach (var item in value.Split(new string[] { m_ItemSeparator }, StringSplitOptions.None))
                list.Add(InnerType.Parse(item));
            return list;
        }

        /// <summary>
        /// Renders the value
        /// </summary>
        /// <param name="value">Value to render</param>
        /// <returns>Rendered value</returns>
        public override string Render(object value)
        {
            // Separator is written only between items, e.g. [1, 2, 3] renders as "1,2,3"; an empty
            // list renders as "", which Parse reads back as empty.
            bool first = true;
            StringBuilder sb = new StringBuilder();
            foreach (var val in (IList)value)
            {
                if (!first)
                    sb.Append(m_ItemSeparator);
                sb.Append(InnerType.Render(val));
                first = false;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Creates a deep copy of the value
        /// </summary>
        /// <param name="val">Value to copy</param>
        /// <returns>The deep copy</returns>
        public override object DeepCopy(object val)
        {
            // Always returns a new list of the type made by ConstructDefaultValue, never the input
            // instance.
            var list = (IList)val;
            var toReturn = (IList)ConstructDefaultValue();
            // Value-type items are boxed copies already, so they are added directly without
            // calling the inner DeepCopy.
            if (InnerType.DataType.IsValueType)
            {
                foreach (var item in list)
                    toReturn.Add(item);
            }
            else
            {
                // Null elements stay null so inner DeepCopy implementations never receive null.
                foreach (var item in list)
                    if (item != null)
                        toReturn.Add(InnerType.DeepCopy(item));
                    else
                        toReturn.Add(null);

            }

            return toReturn;
        }
    }

    /// <summary>
    /// Characterizes a property value of type list.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class ListTypeInfo<T> : ListTypeInfo
    {
        /// <summary>
        /// Constructs a ListTypeInfo
        /// </summary>
        public ListTypeInfo(string name, string generatedCodeTypename, PropertySetTypeInfo innerType, string itemSeparator) : base(name, innerType, generatedCodeTypename, itemSeparator) { }

        /// <summary>
        /// Gets the underlying data type, i.e. the list type
        /// </summary>
        public override Type DataType { get { return typeof(List<T>); } }

        /// <summary>
        /// Constructs a default value.
        /// </summary>
        /// <returns>Default value</returns>
        public override object ConstructDefaultValue() { return new List<T>(); }
    }
    #endregion

    #region validators

    /// <summary>
    /// Validator that reports nothing; type checking is left to whatever parses the value.
    /// </summary>
    internal class PropertySetValidatorTypeOnly : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
        }
    }

    /// <summary>
    /// Accepts anything Uri.CheckHostName classifies as Basic, Dns, IPv4 or IPv6; only Unknown is
    /// reported.
    /// </summary>
    internal class PropertySetValidatorHostnameOrIpAddress : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            using (Timed.Block("PropertySetValidatorHostnameOrIpAddress.Validate"))
            {
                // The validators below assume a string value; a null value throws here before the
                // assert is evaluated.
                Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(string));
                string hostOrAddr = (string)value;
                UriHostNameType retval = Uri.CheckHostName(hostOrAddr);
                if (UriHostNameType.Unknown == retval)
                    validationResult.Add(flags, ProblemMessageErrorType.Error, propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.InvalidHostOrIP, hostOrAddr), sourceInfo);
            }
        }
    }

    /// <summary>
    /// Like the host-or-address validator, but the value may carry a port.
    /// </summary>
    internal class PropertySetValidatorHostnameOrIpAddressPortOptional : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            using (Timed.Block("PropertySetValidatorHostnameOrIpAddress.Validate"))
            {
                Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(string));
                string hostOrAddr = (string)value;
                string host;
                int port;
                // The 1 is passed as the port used when the value has none, so a bare host passes
                // the port check.
                NetworkUtilities.ParseHostAndPort(hostOrAddr, 1, out host, out port);
                UriHostNameType retval = Uri.CheckHostName(host);
                // Ports must be in 1..65535 (0xffff); the error message repeats the full input,
                // port included.
                if (UriHostNameType.Unknown == retval || port < 1 || port > 0xffff)
                    validationResult.Add(flags, ProblemMessageErrorType.Error, propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.InvalidHostOrIP, hostOrAddr), sourceInfo);
            }
        }
    }

    /// <summary>
    /// Only plain host names are accepted: IPv4 and IPv6 literals are reported even when well
    /// formed.
    /// </summary>
    internal class PropertySetValidatorHostnameNotIpAddressOptionalPort : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            using (Timed.Block("PropertySetValidatorHostnameNotIpAddressOptionalPort.Validate"))
            {
                Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(string));
                string hostOrAddr = (string)value;
                string host;
                int port;
                NetworkUtilities.ParseHostAndPort(hostOrAddr, 1, out host, out port);
                UriHostNameType retval = Uri.CheckHostName(host);
                if ((retval != UriHostNameType.Basic && retval != UriHostNameType.Dns) || port < 1 || port > 0xffff)
                    validationResult.Add(flags, ProblemMessageErrorType.Error, propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.InvalidHostNotIP, hostOrAddr), sourceInfo);
            }
        }
    }

    internal class PropertySetValidatorIpv4Address : IPropertySetValidator
    {
        /// <summary>
        /// Shared by the IPv4, IPv6 and generic range validators; which family is required is
        /// chosen by reference identity of msg, so any other message allows either family.
        /// </summary>
        internal static void ValidateIpAddressRange(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, LogMessageDescriptor<string> msg, SourceInfo sourceInfo, ValidationFlags flags)
        {
            Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(string));
            string addrRange = (string)value;
            // A range is "a" or "a-b"; more than one '-' is rejected.
            string[] parts = addrRange.Split('-');
            bool validRange;
            // Split always yields at least one part, so only the upper bound matters in practice.
            if (parts.Length < 1 || parts.Length > 2)
                validRange = false;
            else
            {
                UriHostNameType o1 = Uri.CheckHostName(parts[0]);
                UriHostNameType o2 = parts.Length == 2 ? Uri.CheckHostName(parts[1]) : UriHostNameType.Unknown;
                validRange = parts.Length == 1 || o1 == o2;

                // Only the first part's family is checked against the allowed family; the second
                // part is covered by the equality test above.
                if ((o1 != UriHostNameType.IPv4 && o1 != UriHostNameType.IPv6))
                    validRange = false;
                else if (Object.ReferenceEquals(msg, ValidationErrors.InvalidIPv6AddressRange) && o1 != UriHostNameType.IPv6)
                    validRange = false;
                else if (Object.ReferenceEquals(msg, ValidationErrors.InvalidIPv4AddressRange) && o1 != UriHostNameType.IPv4)
                    validRange = false;
            }
            // The whole input string is reported, not the failing part.
            if (!validRange)
                validationResult.Add(flags, ProblemMessageErrorType.Error, propertyDefinition.QualifiedName, TranslatableMessage.Create(msg, addrRange), sourceInfo);
        }

        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            ValidateIpAddressRange(validationResult, propertySet, propertyDefinition, value, ValidationErrors.InvalidIPv4AddressRange, sourceInfo, flags);
        }
    }

    internal class PropertySetValidatorIpv6Address : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            PropertySetValidatorIpv4Address.ValidateIpAddressRange(validationResult, propertySet, propertyDefinition, value, ValidationErrors.InvalidIPv6AddressRange, sourceInfo, flags);
        }
    }

    internal class PropertySetValidatorIpAddress : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(string));
            string ipAddress = (string)value;
            IPAddress ip;
            // IPAddress.TryParse also accepts short IPv4 forms, so inputs such as "1" pass this
            // check.
            if (!IPAddress.TryParse(ipAddress, out ip))
                validationResult.Add(flags, ProblemMessageErrorType.Error, propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.InvalidIPAddress, ipAddress), sourceInfo);
        }
    }

    internal class PropertySetValidatorIpAddressRange : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            PropertySetValidatorIpv4Address.ValidateIpAddressRange(validationResult, propertySet, propertyDefinition, value, ValidationErrors.InvalidIPAddressRange, sourceInfo, flags);
        }
    }

    internal class PropertySetValidatorIpAddressSet : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            using (Timed.Block("PropertySetValidatorIpAddressSet.Validate"))
            {
                Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(string));

                IpAddressSet ipAddrSet;
                // The parsed set is discarded; only parseability is checked, and the message
                // carries no input text.
                if (!IpAddressSet.TryParse((string)value, out ipAddrSet))
                    validationResult.Add(flags, ProblemMessageErrorType.Error, propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.InvalidIpAddressSet), sourceInfo);
            }
        }
    }

    internal class PropertySetValidatorTcpPort : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            // Ports are stored as Int32, not strings; a value of another type fails the assert.
            Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(Int32));
            var info = propertyDefinition.ValidationInfo;
            int inValue = (Int32)value;
            // Valid TCP ports are 1..65535 (0xffff); 0 is rejected.
            if (inValue < 1 || inValue > 0xffff)
                validationResult.Add(flags, ProblemMessageErrorType.Error, propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.InvalidTcpPort, inValue), sourceInfo);
        }
    }

    internal class PropertySetValidatorEmailAddress : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(string));

            string emailAddress = (string)value;
            try
            {
                var email = new MailAddress(emailAddress);
            }
            catch
            {
                validationResult.Add(flags, ProblemMessageErrorType.Error, propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.InvalidEmailAddress, emailAddress), sourceInfo);
            }
        }
    }

    internal class PropertySetValidatorPathname : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(string));
            var pathname = (string)value;

            bool success = false;
            try
            {
                // FileInfo construction does not touch the file system beyond path syntax checks,
                // so a nonexistent path still passes.
                var info = new FileInfo(pathname);
                success = true;
            }
            catch 
            {
            }

            if (success == false)
                validationResult.Add(flags, ProblemMessageErrorType.Error, propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.InvalidPathname, pathname), sourceInfo);
        }
    }

    internal class PropertySetValidatorUrl : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(string));
            var urlString = (string)value;

            Uri result;
            // Only absolute URIs pass; relative ones such as "/a/b" are reported.
            if (Uri.TryCreate(urlString, UriKind.Absolute, out result) == false)
                validationResult.Add(flags, ProblemMessageErrorType.Error, propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.InvalidUrl, urlString), sourceInfo);
        }
    }

    internal class PropertySetValidatorRegex : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(string));
            string regexValue = (string)value;

            // The pattern comes from the property definition and is not anchored here, so it
            // matches anywhere in the value unless the pattern itself uses ^ and $.
            if (Regex.IsMatch(regexValue, propertyDefinition.ValidationInfo.m_Regex) == false)
                validationResult.Add(flags, ProblemMessageErrorType.Error, propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.FailsRegex, regexValue, propertyDefinition.ValidationInfo.m_Regex), sourceInfo);
        }
    }

    internal class PropertySetValidatorIcon : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(string));
            string iconString = (string)value;
            
            try
            {
                // Valid means Base64 that decodes to an image GDI+ can load; the decoded image is
                // disposed at once.
                using (var m = new MemoryStream(Convert.FromBase64String(iconString)))
                {
                    using (var image = Image.FromStream(m))
                    {
                    }
                }
            }
            catch 
            {
                validationResult.Add(flags, ProblemMessageErrorType.Error, propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.InvalidIcon), sourceInfo);
            }
        }
    }

    internal class PropertySetValidatorUserPrincipalName : IPropertySetValidator
    {
        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(string));
            string upn = (string)value;
            // Requires exactly one '@', a non-space first and last character, and at least one
            // character on each side.
            if (Regex.IsMatch(upn, @"^\S[^@]*@[^@]*\S$") == false)
                validationResult.Add(flags, ProblemMessageErrorType.Error, propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.InvalidUserPrincipalName), sourceInfo);
        }
    }

    internal class PropertySetValidatorBase64String : IPropertySetValidator
    {
        /// <summary>
        /// Severity used when reporting, set by whoever constructs this validator.
        /// </summary>
        ProblemMessageErrorType m_MsgType;

        internal PropertySetValidatorBase64String(ProblemMessageErrorType msg) { m_MsgType = msg; }

        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(string));
            byte[] ipBytes = null;

            try
            {
                // Any whitespace is rejected up front because Convert.FromBase64String would
                // otherwise ignore it.
                if (!((string)value).Any(ch => Char.IsWhiteSpace(ch)))
                    ipBytes = Convert.FromBase64String((string)value);
            }
            catch
            {
            }

            // Null means either whitespace was found or decoding threw. An empty string decodes to
            // an empty array and passes.
            if (ipBytes == null)
                validationResult.Add(flags, m_MsgType, propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.InvalidBase64String), sourceInfo);
        }
    }

    internal class PropertySetValidatorTrimmedString : IPropertySetValidator
    {
        ProblemMessageErrorType m_MsgType;

        internal PropertySetValidatorTrimmedString(ProblemMessageErrorType msg) { m_MsgType = msg; }

        public void Validate(ValidationResult validationResult, IPropertySet propertySet,  PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags)
        {
            Debugging.AlwaysAssert(UtilityError.UnexpectedDataType, value.GetType() == typeof(string));

            var inStr = (string)value;

            // Reported when Trim would change the value, i.e. any leading or trailing whitespace;
            // the empty string passes.
            if (inStr != inStr.Trim())
                validationResult.Add(flags, m_MsgType, propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.InvalidTrimmedString, inStr), sourceInfo);
        }
    }

    #endregion
}
