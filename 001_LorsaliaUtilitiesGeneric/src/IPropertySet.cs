using System.Collections.Generic;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// A set of property values under one definition; everything else (GetValue, SetValue, Validate,
    /// ToXml...) is in PropertySetExtensions.
    /// </summary>
    public interface IPropertySet
    {
        PropertySetDefinition Definition();

        /// <summary>
        /// The set that Inherit values are taken from; null when there is none.
        /// </summary>
        IPropertySet InheritFrom();

        PropertyValue GetLocalPropertyValue(string propertyName, bool suppressInheritanceCheck = false);

        string PsName { get; }

        /// <summary>
        /// Variables bound when a Variable or Formula value is read without explicit bindings; may be null.
        /// </summary>
        IDictionary<string, object> GetImplicitVariableBindings(string propertyName);
    }

    /// <summary>
    /// Checks one property value; custom validators are created by type name and need a public parameterless constructor.
    /// </summary>
    public interface IPropertySetValidator
    {
        void Validate(ValidationResult validationResult, IPropertySet propertySet, PropertyDefinition propertyDefinition, object value, SourceInfo sourceInfo, ValidationFlags flags);
    }

    public enum CheckSyntaxMode
    {
        /// <summary>
        /// Parse only.
        /// </summary>
        RegularCheck,
        /// <summary>
        /// Parse, then check names of variables and functions and the kinds of function arguments.
        /// </summary>
        Semantics,
    }

    /// <summary>
    /// Parsed case-insensitively from a property definition's "validation" attribute (default "typeOnly").
    /// </summary>
    public enum BuiltInValidationType
    {
        TypeOnly,
        HostnameOrIpAddress,
        HostnameOrIpAddressOptionalPort,
        HostnameNotIpAddressOptionalPort,
        IpAddress,
        IpAddressRange,
        IpAddressRangeV4,
        IpAddressRangeV6,
        IpAddressSet,
        TcpPort,
        EmailAddress,
        Pathname,
        Url,
        Regex,
        Icon,
        UserPrincipalName,
        TrimmedStringWarning,
        TrimmedStringError,
        Base64StringError,
        Base64StringWarning,
        Custom,
    }
}
