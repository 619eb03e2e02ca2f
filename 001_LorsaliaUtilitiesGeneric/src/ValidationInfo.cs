/*
 * Reads validation settings for one property from its XML definition, checks them with assertions
 * and picks a handler: a shared built-in validator from a static table, or a custom type created
 * by reflection. Validate then checks a property set's value in a fixed order. Formula or variable
 * bindings are checked first. The computed value is then checked by data type: strings go through
 * blank rules and optional splitting into several values, ints through hard and warning ranges,
 * and anything else straight to the handler. ValidateValidationInfo needs the full list of
 * definitions to check a blankAllowed property reference. PropertyValuePair formats name/value
 * lists as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace Lorsalia.Utilities.Generic
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class ValidationInfo
    {
        /// <summary>
        /// Parsed case-insensitively from the "validation" attribute, which defaults to "typeOnly"
        /// when absent.
        /// </summary>
        public BuiltInValidationType m_ValidationType;
        public string m_Validator;     // name of type of IPropertySetValidator; null if m_ValidationType != Custom
        public int m_MinInclusive;     // minimum value of int properties
        public int m_MaxInclusive;     // maximum value of int properties
        public int m_WarnIfLessThan;   // if value of int property is less than this, generate a warning
        public int m_WarnIfGreaterThan;// if value of int property is greater than this, generate a warning
        /// <summary>
        /// Compared case-sensitively, so only the exact texts "true" and "false" are literals. Any
        /// other text, including "True", is read as a property name with an optional leading "!".
        /// </summary>
        public string m_BlankAllowed;  // valid values: true, false, !someOtherProperty, someOtherProperty
        public string m_ValueSeparator; // allows multiple values in one string
        /// <summary>
        /// Checked only in the constructor, where the pattern is compiled against an empty string;
        /// the default is an empty pattern.
        /// </summary>
        public string m_Regex;
        /// <summary>
        /// Together with m_MaxNumberValues, this count is enforced only when m_ValueSeparator is
        /// non-empty; the defaults 0 and Int32.MaxValue impose no limit.
        /// </summary>
        public int m_MinNumberValues;  // allows multiple values in one string
        public int m_MaxNumberValues;  // allows multiple values in one string
        /// <summary>
        /// Because this field is not serialized, a deserialized instance has a null handler, and
        /// Validate asserts on that. Built-in handlers are single instances from s_Validators
        /// shared by every ValidationInfo.
        /// </summary>
        [NonSerialized] private IPropertySetValidator m_Handler;   // not necessarily thread-safe!!!

/// <summary>
/// Every setting falls back to a default when its attribute is missing. Each consistency rule is
/// enforced through AlwaysAssert before the handler is resolved.
/// </summary>
internal ValidationInfo(XElement propDefXml, PropertyDefinition propDef)
        {
            // If the text is not a name of BuiltInValidationType, TryParse leaves the field at the
            // enum's default value and the assert reports the offending text.
            if (!Enum.TryParse(XDocumentUtilities.AttributeValue(propDefXml, "validation", "typeOnly"), ignoreCase: true, result: out m_ValidationType))
            {
                Debugging.AlwaysAssert(UtilityError.IsNotAValidBuiltInValidationtype, false,
                    XDocumentUtilities.AttributeValue(propDefXml, "validation", "typeOnly"));
            }
            m_Validator = XDocumentUtilities.AttributeValue(propDefXml, "validator", "");
            // Int32.MinValue and Int32.MaxValue act as "no limit", because the strict comparisons
            // in Validate can never fall outside them.
            m_MinInclusive = XDocumentUtilities.AttributeValue(propDefXml, "minInclusive", Int32.MinValue);
            m_MaxInclusive = XDocumentUtilities.AttributeValue(propDefXml, "maxInclusive", Int32.MaxValue);
            m_WarnIfLessThan = XDocumentUtilities.AttributeValue(propDefXml, "warnIfLessThan", Int32.MinValue);
            m_WarnIfGreaterThan = XDocumentUtilities.AttributeValue(propDefXml, "warnIfGreaterThan", Int32.MaxValue);
            m_BlankAllowed = XDocumentUtilities.AttributeValue(propDefXml, "blankAllowed", "true");
            m_ValueSeparator = XDocumentUtilities.AttributeValue(propDefXml, "valueSeparator", "");
            m_MinNumberValues = XDocumentUtilities.AttributeValue(propDefXml, "minNumberValues", 0);
            m_MaxNumberValues = XDocumentUtilities.AttributeValue(propDefXml, "maxNumberValues", Int32.MaxValue);
            // Warning thresholds must lie strictly inside the hard range unless left at their
            // defaults. For example, minInclusive 1 with warnIfLessThan 5 passes, but minInclusive
            // 5 with warnIfLessThan 5 fails.
            DebuggingNoTranslate.AlwaysAssert(m_WarnIfLessThan == Int32.MinValue || m_MinInclusive < m_WarnIfLessThan,
                String.Format("MinInclusive must be less than WarnIfLessThan: {0} {1} should be < {2}",
                    propDef.QualifiedNameWithSpace, m_MinInclusive, m_WarnIfLessThan));
            DebuggingNoTranslate.AlwaysAssert(m_WarnIfGreaterThan == Int32.MaxValue || m_MaxInclusive > m_WarnIfGreaterThan,
                String.Format("MaxInclusive must be greater than WarnIfGreaterThan: {0} {1} should be < {2}",
                    propDef.QualifiedNameWithSpace, m_WarnIfGreaterThan, m_MaxInclusive));
            DebuggingNoTranslate.AlwaysAssert(m_MinInclusive <= m_MaxInclusive,
                "MinInclusive must be less than or equal to MaxInclusive " + propDef.QualifiedNameWithSpace);
            DebuggingNoTranslate.AlwaysAssert(m_WarnIfLessThan <= m_WarnIfGreaterThan,
                "WarnIfLessThan must be less than or equal to WarnIfGreaterThan " + propDef.QualifiedNameWithSpace);
            m_Regex = XDocumentUtilities.AttributeValue(propDefXml, "regex", "");

            // The two cases form an exclusive-or: Custom needs a validator type name, and every
            // other type must leave "validator" empty.
            Debugging.AlwaysAssert(UtilityError.ValidatorShouldBeSpecifiedIfAndOnlyIfValidationCustom,
                m_ValidationType == BuiltInValidationType.Custom && !String.IsNullOrEmpty(m_Validator)
                || m_ValidationType != BuiltInValidationType.Custom && String.IsNullOrEmpty(m_Validator));

            try
            {
                // Matching against an empty input is enough to construct the pattern; a malformed
                // pattern throws ArgumentException, which is reported together with the property
                // name.
                Regex.Match("", m_Regex);
            }
            catch
            {
                Debugging.AlwaysAssert(UtilityError.BadRegexForWith, false, propDef.QualifiedName, m_Regex);
            }

            if (m_ValidationType == BuiltInValidationType.Custom)
            {
                // With throwOnError false, GetType returns null when the name cannot be resolved;
                // this null is what the next assert checks.
                Type t = Type.GetType(m_Validator, false);
                Debugging.AlwaysAssert(UtilityError.CannotFindCustomValidator, t != null, m_Validator);
                object obj = null;
                try
                {
                    // Requires a public parameterless constructor; any exception from construction
                    // is reported with its message.
                    obj = Activator.CreateInstance(t);
                }
                catch (Exception e)
                {
                    Debugging.AlwaysAssert(UtilityError.CannotDefaultConstruct, false, t.Name, e.Message);
                }
                // The "as" cast yields null rather than throwing when the type does not implement
                // IPropertySetValidator.
                m_Handler = obj as IPropertySetValidator;
                Debugging.AlwaysAssert(UtilityError.DoesNotImplementIpropertysetvalidator, m_Handler != null, t.Name);
            }
            else
            {
                // Any non-Custom type without an entry in s_Validators fails here, so every
                // built-in enum value used in XML needs a table entry.
                if (!s_Validators.TryGetValue(m_ValidationType, out m_Handler))
                {
                    Debugging.AlwaysAssert<object>(UtilityError.UnsupportedValidationType, false, m_ValidationType);
                }
            }
        }

        /// <summary>
        /// One handler instance per built-in type is shared by all properties. The trimmed-string
        /// and base64 entries use the same validator class and differ only in the severity they
        /// report.
        /// </summary>
        private static Dictionary<BuiltInValidationType, IPropertySetValidator> s_Validators =
            new Dictionary<BuiltInValidationType, IPropertySetValidator>()
            {
                { BuiltInValidationType.TypeOnly, new PropertySetValidatorTypeOnly() },
                { BuiltInValidationType.HostnameOrIpAddress, new PropertySetValidatorHostnameOrIpAddress() },
                { BuiltInValidationType.HostnameOrIpAddressOptionalPort, new PropertySetValidatorHostnameOrIpAddressPortOptional() },
                { BuiltInValidationType.HostnameNotIpAddressOptionalPort, new PropertySetValidatorHostnameNotIpAddressOptionalPort() },
                { BuiltInValidationType.IpAddress, new PropertySetValidatorIpAddress() },
                { BuiltInValidationType.IpAddressRange, new PropertySetValidatorIpAddressRange() },
                { BuiltInValidationType.IpAddressRangeV4, new PropertySetValidatorIpv4Address() },
                { BuiltInValidationType.IpAddressRangeV6, new PropertySetValidatorIpv6Address() },
                { BuiltInValidationType.IpAddressSet, new PropertySetValidatorIpAddressSet() },
                { BuiltInValidationType.TcpPort, new PropertySetValidatorTcpPort() },
                { BuiltInValidationType.EmailAddress, new PropertySetValidatorEmailAddress() },
                { BuiltInValidationType.Pathname, new PropertySetValidatorPathname() },
                { BuiltInValidationType.Url, new PropertySetValidatorUrl() },
                { BuiltInValidationType.Regex, new PropertySetValidatorRegex() },
                { BuiltInValidationType.Icon, new PropertySetValidatorIcon() },
                { BuiltInValidationType.UserPrincipalName, new PropertySetValidatorUserPrincipalName() },
                { BuiltInValidationType.TrimmedStringWarning, new PropertySetValidatorTrimmedString(ProblemMessageErrorType.Warning) },
                { BuiltInValidationType.TrimmedStringError, new PropertySetValidatorTrimmedString(ProblemMessageErrorType.Error) },
                { BuiltInValidationType.Base64StringError, new PropertySetValidatorBase64String(ProblemMessageErrorType.Error) },
                { BuiltInValidationType.Base64StringWarning, new PropertySetValidatorBase64String(ProblemMessageErrorType.Warning) }
            };

        /// <summary>
        /// Adds problems to validationResult. An early return follows a formula or variable binding
        /// error, or a blank string, so later checks then do not run.
        /// </summary>
        public void Validate(
            ValidationResult validationResult,
            IPropertySet propertySet, PropertyDefinition propertyDefinition,
            Func<PropertyDefinition, IDictionary<string, object>> variableListFn,
            SourceInfo sourceInfo, ValidationFlags flags)
        {
            Debugging.AlwaysAssert(UtilityError.ValidationHandlerIsNullPossibleSerializationIssue, m_Handler != null);

            // Left null when no function is given; the same dictionary is passed to CheckSyntax
            // and every GetValue call below.
            IDictionary<string, object> variables = null;
            if (variableListFn != null)
            {
                variables = variableListFn(propertyDefinition);
            }

            // Formula syntax errors are the worst problem.
            PropertyValue propValue = propertySet.GetLocalPropertyValue(propertyDefinition, false);
            // For a formula binding, the local value holds the formula text. A blank formula is
            // always an error, whatever m_BlankAllowed says, and a syntax error stops validation
            // because the value cannot be computed.
            if (propValue.ComputeBy == PropertyComputation.Formula)
            {
                string formula = (string)propValue.LocalValue;
                if (String.IsNullOrWhiteSpace(formula))
                {
                    validationResult.Add(flags, ProblemMessageErrorType.Error,
                        propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.BlankNotAllowed), sourceInfo);
                    return;
                }
                TranslatableMessage error = propertySet.CheckSyntax(formula, CheckSyntaxMode.Semantics, variables);
                if (error != null)
                {
                    validationResult.Add(flags, ProblemMessageErrorType.Error, propertyDefinition.QualifiedName, error, sourceInfo);
                    return;
                }
            }
            else if (propValue.ComputeBy == PropertyComputation.Variable)
            {
                // For a variable binding, the local value is the variable name, which must be one
                // of the definition's VariableNames.
                if (!propertyDefinition.VariableNames.Contains((string)propValue.LocalValue))
                {
                    validationResult.Add(flags, ProblemMessageErrorType.Error,
                        propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.UndefinedVariableName,
                            (string)propValue.LocalValue, propertyDefinition.VariableNames.CslString()), sourceInfo);
                    return;
                }
            }
            // The computed value, rather than the local binding, is what the type-specific checks
            // below examine.
            object rawValue = propertySet.GetValue(propertyDefinition.QualifiedName, variables, false);

            if (propertyDefinition.DataType == typeof(string))
            {
                // Get value of blank allowed
                bool blankAllowed = false;
                string dynamicProperty = null;
                // Example: m_BlankAllowed "!UseDefault" reads property UseDefault, cast to bool,
                // and allows a blank only when it is false. The referenced property must therefore
                // yield a bool.
                if (m_BlankAllowed == "true")
                {
                    blankAllowed = true;
                }
                else if (m_BlankAllowed == "false")
                {
                    blankAllowed = false;
                }
                else
                {
                    bool negated = m_BlankAllowed.StartsWith("!");
                    dynamicProperty = negated ? m_BlankAllowed.Substring(1) : m_BlankAllowed;
                    blankAllowed = (bool)propertySet.GetValue(dynamicProperty, variables, false);
                    if (negated)
                    {
                        blankAllowed = !blankAllowed;
                    }
                }
                string value = (string)rawValue;

                // Blank strings that are allowed skip the handler entirely.
                if (blankAllowed && String.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                if (!blankAllowed && String.IsNullOrWhiteSpace(value))
                {
                    // dynamicProperty stays null only for the literal "false". Otherwise the
                    // message quotes the raw setting, including any "!".
                    if (dynamicProperty == null)
                    {
                        validationResult.Add(flags, ProblemMessageErrorType.Error,
                            propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.BlankNotAllowed), sourceInfo);
                    }
                    else
                    {
                        validationResult.Add(flags, ProblemMessageErrorType.Error,
                            propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.ConditionalBlankNotAllowed, m_BlankAllowed), sourceInfo);
                    }
                    return;
                }
                else if (String.IsNullOrEmpty(m_ValueSeparator))
                {
                    // Without a separator, the handler sees the whole string as one value.
                    m_Handler.Validate(validationResult, propertySet, propertyDefinition, rawValue, sourceInfo, flags);
                }
                else if (!String.IsNullOrEmpty(value) || m_MinNumberValues != 0)
                {
                    // Recall "a::".Split(sep) -> ["a",""] and "".Split(sep) -> [""]
                    string[] parts = Regex.Split(value, m_ValueSeparator);
                    // The separator is a regex pattern, so a separator such as "|" or "." must be
                    // escaped in XML. Example: "a,b," split on "," gives three parts, the last
                    // empty, and fails a maxNumberValues of 2. A count error does not stop the
                    // per-part checks that follow.
                    if (parts.Length < m_MinNumberValues || m_MaxNumberValues < parts.Length)
                    {
                        validationResult.Add(flags, ProblemMessageErrorType.Error,
                            propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.NumberValuesOutOfRange,
                                parts.Length, m_MinNumberValues, m_MaxNumberValues), sourceInfo);
                    }
                    foreach (var part in parts)
                    {
                        // When blanks are allowed, an empty part is still handed to the handler
                        // rather than skipped.
                        if (!blankAllowed && String.IsNullOrWhiteSpace(part))
                        {
                            validationResult.Add(flags, ProblemMessageErrorType.Error,
                                propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.BlankNotAllowed), sourceInfo);
                        }
                        else
                        {
                            m_Handler.Validate(validationResult, propertySet, propertyDefinition, part, sourceInfo, flags);
                        }

                    }
                }
            }
            else if (propertyDefinition.DataType == typeof(Int32))
            {
                // Hard range errors take precedence over warnings, and the handler runs only for
                // values inside the recommended range. Example with min 1, max 100, warnIfLessThan
                // 10: 0 is an error, 5 only a warning, and 50 reaches the handler.
                int value = (int)rawValue;
                if (value < m_MinInclusive || m_MaxInclusive < value)
                {
                    validationResult.Add(flags, ProblemMessageErrorType.Error,
                        propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.IntOutOfRange,
                            value, m_MinInclusive, m_MaxInclusive), sourceInfo);
                }
                else if (value < m_WarnIfLessThan || m_WarnIfGreaterThan < value)
                {
                    validationResult.Add(flags, ProblemMessageErrorType.Warning,
                        propertyDefinition.QualifiedName, TranslatableMessage.Create(ValidationErrors.IntOutOfRecommendedRange,
                            value, m_WarnIfLessThan, m_WarnIfGreaterThan), sourceInfo);
                }
                else
                {
                    m_Handler.Validate(validationResult, propertySet, propertyDefinition, rawValue, sourceInfo, flags);
                }
            }
            else
            {
                // Other data types get no range or blank checks here; the raw computed value goes
                // directly to the handler.
                m_Handler.Validate(validationResult, propertySet, propertyDefinition, rawValue, sourceInfo, flags);
            }
        }

        /// <summary>
        /// The constructor does not check the blankAllowed reference, so this must be called with
        /// the complete list of definitions. The name must equal a QualifiedName exactly, after any
        /// leading "!" is removed.
        /// </summary>
        internal void ValidateValidationInfo(List<PropertyDefinition> PropertyDefinitions)
        {
            if (!(m_BlankAllowed == "true" || m_BlankAllowed == "false"))
            {
                bool negated = m_BlankAllowed.StartsWith("!");
                string blankAllowedProperty = negated ? m_BlankAllowed.Substring(1) : m_BlankAllowed;
                Debugging.AlwaysAssert(UtilityError.BlankAllowedDoesNotReferToADefinedProperty,
                    PropertyDefinitions.Any(pd => pd.QualifiedName == blankAllowedProperty), blankAllowedProperty);
            }
        }

    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class PropertyValuePair
    {
        public string Property { get; set; }
        public object Value { get; set; }

        /// <summary>
        /// Writes one "Property: Value" line per pair, each ending with a newline, including the
        /// last. An empty sequence gives an empty string.
        /// </summary>
        public static string Summary(IEnumerable<PropertyValuePair> pairs)
        {
            using (var sw = new System.IO.StringWriter())
            {
                foreach (var pair in pairs)
                {
                    sw.WriteLine("{0}: {1}", pair.Property, pair.Value);
                }
                return sw.ToString();
            }
        }

        public PropertyValuePair()
        {
        }
    }
}
