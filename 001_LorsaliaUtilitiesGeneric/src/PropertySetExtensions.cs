/*
 * Extension methods that read, write, serialize and compare the values held in an IPropertySet,
 * where each property's PropertyValue says how its value is computed: a literal, inherited from a
 * parent set, bound to a variable, or a formula. Reads go through GetPropertyValueWithInheritance,
 * which walks the InheritFrom chain to the first value that is not Inherit or else to the
 * definition's built-in default. DoGetValue then evaluates that value and checks its type. Writes
 * change the PropertyValue returned by GetLocalPropertyValue in place, after checking that the
 * definition allows the requested computation. ToXml and ImportXml round-trip a set through an XML
 * section tree, and SetNewPropertyValues applies a PropertySetFlattened snapshot back onto a set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Lorsalia.Utilities.Generic
{
    public static class PropertySetExtensions
    {
        /// <summary>
        /// Maps each PropertyComputation, by its integer value, to the AllowablePropertyComputation
        /// flag that a definition must carry for it. SetValue indexes this array with
        /// (int)computeBy, so the order here has to follow the numeric order of
        /// PropertyComputation. Entry 0 is None, and HasFlag with a zero flag is always true, which
        /// is why SetValue rejects None separately.
        /// </summary>
        private static AllowablePropertyComputation [] sm_RequiredComputations =
            new AllowablePropertyComputation[] { AllowablePropertyComputation.None,
                                         AllowablePropertyComputation.Literal,
                                         AllowablePropertyComputation.Inherit,
                                         AllowablePropertyComputation.Variable,
                                         AllowablePropertyComputation.Formula };

        /// <summary>
        /// When true, GetPropertyValueWithInheritance treats every set as having no parent, so
        /// lookups stop at the first set and fall back to the built-in default. The property is
        /// static, so it affects every property set in the process.
        /// </summary>
        public static bool GloballyDisableInheritance { get; set; }

        /// <summary>
        /// Every GetValue overload funnels into DoGetValue. The generic forms cast its object
        /// result to T, so a T that does not match the stored runtime type fails at the cast with
        /// InvalidCastException; for example, a boxed int cannot be read as long.
        /// </summary>
        public static T GetValue<T>(this IPropertySet propertySet, PropertySetKey<T> key, IDictionary<string, object> variableBindings=null, bool readOnly=false) =>
            (T)DoGetValue(propertySet, key.Name, variableBindings, out IPropertySet _, readOnly);

        public static T GetValue<T>(this IPropertySet propertySet, string propertyName, IDictionary<string, object> variableBindings = null, bool readOnly = false) =>
            (T)DoGetValue(propertySet, propertyName, variableBindings, out IPropertySet _, readOnly);

        public static T GetValue<T>(this IPropertySet propertySet, PropertySetKey<T> key, out IPropertySet foundIn, IDictionary<string, object> variableBindings = null, bool readOnly = false) =>
           (T)DoGetValue(propertySet, key.Name, variableBindings, out foundIn, readOnly);

        public static object GetValue(this IPropertySet propertySet, string propertyName, IDictionary<string, object> variableBindings = null, bool readOnly = false) =>
            DoGetValue(propertySet, propertyName, variableBindings, out IPropertySet _, readOnly);

        public static object GetValue(this IPropertySet propertySet, PropertySetKey key, IDictionary<string, object> variableBindings = null, bool readOnly = false) =>
            DoGetValue(propertySet, key.Name, variableBindings, out IPropertySet _, readOnly);

        public static object GetValue(this IPropertySet propertySet, string propertyName, out IPropertySet foundIn, IDictionary<string, object> variableBindings = null, bool readOnly = false) =>
            DoGetValue(propertySet, propertyName, variableBindings, out foundIn, readOnly);

        public static PropertyValue GetPropertyValueWithInheritance(this IPropertySet propertySet, PropertySetKey propertyKey, bool readOnly = false) =>
            propertySet.GetPropertyValueWithInheritance(propertyKey.Name, out IPropertySet _, readOnly: readOnly);

        /// <summary>
        /// Walks the InheritFrom chain starting at propertySet. With asIfNoLocalValue, the starting
        /// set's own value is skipped once, which gives what the property would be if it were set
        /// to Inherit. The flag is cleared after the first step, so parent sets are read normally.
        /// Example: A is Inherit and its parent B holds Literal 5, so the result is B's value with
        /// foundIn = B.
        /// </summary>
        public static PropertyValue GetPropertyValueWithInheritance(this IPropertySet propertySet, string propertyName, out IPropertySet foundIn, bool asIfNoLocalValue = false, bool readOnly = false)
        {
            while (true)
            {
                PropertyValue ret = propertySet.GetLocalPropertyValue(propertyName);
                if (ret.ComputeBy != PropertyComputation.Inherit && !asIfNoLocalValue)
                {
                    foundIn = propertySet;
                    return ret;
                }
                // When the chain ends, or inheritance is switched off globally, the definition's
                // built-in default is returned with foundIn null. PropertySetFlattened uses that
                // null to tell a default apart from an inherited value.
                IPropertySet inheritFrom = !GloballyDisableInheritance ? propertySet.InheritFrom() : null;
                if (inheritFrom == null)
                {
                    foundIn = null;
                    return propertySet.Definition(propertyName).BuiltInDefault;
                }
                // Each parent must share the definition, because the same property name is
                // resolved against the parent on the next pass of the loop.
                Debugging.AlwaysAssert(UtilityError.MustInheritFromIPropertySetWithTheSameDefinition,
                                              inheritFrom.Definition() == propertySet.Definition());
                propertySet = inheritFrom;
                asIfNoLocalValue = false;
            }
        }

        /// <summary>
        /// Resolves the effective PropertyValue, evaluates it according to ComputeBy, asserts the
        /// result against the definition's DataType, and returns it. Variable and formula bindings
        /// come from the caller. When the caller passes null, they come from
        /// GetImplicitVariableBindings on the original set, not on the set where the value was
        /// found.
        /// </summary>
        private static object DoGetValue(
            this IPropertySet propertySet, string propertyName,
            IDictionary<string, object> variableBindings, out IPropertySet foundIn, bool readOnly)
        {
            PropertyDefinition propDef = propertySet.Definition(propertyName);
            PropertyValue propertyValue = propertySet.GetPropertyValueWithInheritance(propertyName, out foundIn);
            object value;
            switch (propertyValue.ComputeBy)
            {
                case PropertyComputation.Literal:
                    value = propertyValue.LocalValue;
                    break;

                case PropertyComputation.Variable:
                    variableBindings = variableBindings ?? propertySet.GetImplicitVariableBindings(propertyName);
                    value = EvaluateVariableValue((string)propertyValue.LocalValue, propertyName, variableBindings);
                    break;

                case PropertyComputation.Formula:
                    variableBindings = variableBindings ?? propertySet.GetImplicitVariableBindings(propertyName);
                    value = EvaluateFormulaValue(propertySet, (string)propertyValue.LocalValue, propertyName, propDef.DataType, variableBindings);
                    break;

                // Inherit can only reach this point through a built-in default, since the
                // inheritance walk passes over Inherit values. None and any other value also throw
                // here.
                default:
                    throw new NotImplementedException(string.Format("{0} not implemented", propertyValue.ComputeBy));
            }

            AssertPropertyValueType(propDef, value);
            // A read that is not readOnly and yields a non-null reference-type value returns the
            // result of TypeInfo.DeepCopy. Value types and null skip that step.
            return (readOnly || value == null || propDef.DataType.IsValueType) ? value : propDef.TypeInfo.DeepCopy(value);
        }

        /// <summary>
        /// Looks the variable name up in the bindings. A name that is not bound raises a
        /// TranslationException naming both the property and the variable.
        /// </summary>
        private static object EvaluateVariableValue(string variableName, string propertyName, IDictionary<string, object> variableBindings)
        {
            DebuggingNoTranslate.AlwaysAssertArgNotNull(variableBindings,
                "variableBindings must be non-null for variableName={0} and propertyName={1}",
                variableName, propertyName);
            if (variableBindings.TryGetValue(variableName, out object value))
            {
                return value;
            }
            throw new TranslationException(
                TranslatableMessage.Create(
                    UtilityException.WhileGettingValueOfTheVariableIsNotDefined,
                    propertyName, variableName));
        }

        /// <summary>
        /// Evaluates the formula text through the set's Evaluate using the given bindings. When the
        /// result's runtime type differs from dataType, an IConvertible result is converted with
        /// Convert.ChangeType. If that conversion throws, the value is left as it was and the
        /// assertion reports the mismatch. Example: a formula that yields double 2.5 for an int
        /// property becomes 2, because Convert rounds halves to even.
        /// </summary>
        private static object EvaluateFormulaValue(
            IPropertySet propertySet, string exprString, string propertyName, Type dataType, 
            IDictionary<string, object> variableBindings)
        {
            var expr = new NCalc.Expression(exprString);

            object value = propertySet.Evaluate(exprString, variableBindings);
            if (value.GetType() != dataType)
            {
                if( value is IConvertible)
                {
                    try
                    {
                        value = Convert.ChangeType(value, dataType);
                    }
                    catch
                    {
                        // never mind, we'll get an error below
                    }
                }
                Debugging.AlwaysAssert(UtilityError.WhileEvaluatingExpressionReturnedType,
                                              value.GetType() == dataType, propertyName, value.GetType().Name, dataType.Name);
            }
            return value;
        }

        /// <summary>
        /// The key and definition overloads forward by name. The definition overload uses
        /// QualifiedName, the same key that ToDictionary and PropertySetFlattened use.
        /// </summary>
        public static PropertyValue GetLocalPropertyValue(this IPropertySet propertySet, PropertySetKey key, bool suppressInheritanceCheck = false) =>
            propertySet.GetLocalPropertyValue(key.Name, suppressInheritanceCheck);

        public static PropertyValue GetLocalPropertyValue(this IPropertySet propertySet, PropertyDefinition def, bool suppressInheritanceCheck = false) =>
            propertySet.GetLocalPropertyValue(def.QualifiedName, suppressInheritanceCheck);

        /// <summary>
        /// Writes a typed literal in place on the local PropertyValue after asserting that the key
        /// permits literals. suppressInternalChecks is passed on as GetLocalPropertyValue's
        /// suppressInheritanceCheck argument. Unlike SetObjectValue, this makes no runtime type
        /// assertion, because T already ties the value to the key's type.
        /// </summary>
        public static void SetValue<T>(this IPropertySet propertySet, PropertySetKey<T> key, T value, bool suppressInternalChecks = false)
        {
            Debugging.AlwaysAssertNoStack(UtilityError.DoesNotSupportLiteral, key.AllowableComputation.HasFlag(AllowablePropertyComputation.Literal), key.Name);
            PropertyValue propertyValue = propertySet.GetLocalPropertyValue((PropertySetKey)key, suppressInternalChecks);
            propertyValue.LocalValue = value;
            propertyValue.ComputeBy = PropertyComputation.Literal;
        }

        /// <summary>
        /// Marks the property as Inherit and clears its local value, so later reads go to the
        /// parent set or to the built-in default.
        /// </summary>
        public static void SetValueInherit(this IPropertySet propertySet, PropertySetKey key)
        {
            Debugging.AlwaysAssertNoStack(UtilityError.DoesNotSupportInherit, key.AllowableComputation.HasFlag(AllowablePropertyComputation.Inherit), key.Name);
            PropertyValue propertyValue = propertySet.GetLocalPropertyValue(key);
            propertyValue.LocalValue = null;
            propertyValue.ComputeBy = PropertyComputation.Inherit;
        }

        /// <summary>
        /// The variable and formula setters route through SetValue(string, string,
        /// PropertyComputation). That method checks the definition's allowed computations and
        /// stores the text without parsing it.
        /// </summary>
        public static void SetValueVariable(this IPropertySet propertySet, PropertySetKey key, string varName) =>
            propertySet.SetValue(key.Name, varName, PropertyComputation.Variable);

        public static void SetValueFormula(this IPropertySet propertySet, PropertySetKey key, string varName) =>
            propertySet.SetValue(key.Name, varName, PropertyComputation.Formula);

        /// <summary>
        /// Replays a PropertyValue onto the set through the setter that matches its ComputeBy, so
        /// each computation gets that setter's checks instead of the PropertyValue being stored as
        /// given.
        /// </summary>
        public static void SetLocalPropertyValue(this IPropertySet propertySet, PropertySetKey key, PropertyValue val)
        {
            switch (val.ComputeBy)
            {
                case PropertyComputation.Formula:
                    propertySet.SetValueFormula(key, (string)val.LocalValue);
                    break;

                case PropertyComputation.Inherit:
                    propertySet.SetValueInherit(key);
                    break;

                case PropertyComputation.Literal:
                    propertySet.SetObjectValue(key, val.LocalValue);
                    break;

                case PropertyComputation.Variable:
                    propertySet.SetValueVariable(key, (string)val.LocalValue);
                    break;

                default:
                    Debugging.AlwaysAssert((LogMessageDescriptor<object>)UtilityError.UnexpectedComputeBy1, false, val.ComputeBy);
                    break;
            }
        }

        /// <summary>
        /// Asserts the value's type, then writes it in place as a literal on the PropertyValue
        /// returned by GetLocalPropertyValue.
        /// </summary>
        public static void SetObjectValue(this IPropertySet propertySet, string propertyName, object value)
        {
            AssertPropertyValueType(propertySet.Definition(propertyName), value);
            PropertyValue propertyValue = propertySet.GetLocalPropertyValue(propertyName);
            propertyValue.LocalValue = value;
            propertyValue.ComputeBy = PropertyComputation.Literal;
        }

        public static void SetObjectValue(this IPropertySet propertySet, PropertySetKey key, object value) =>
            propertySet.SetObjectValue(key.Name, value);

        public static void SetValue(this IPropertySet propertySet, PropertySetKey id, string value, PropertyComputation computeBy) =>
            propertySet.SetValue(id.Name, value, computeBy);

        /// <summary>
        /// Sets a property from text. The definition must allow the computation: Formula, for
        /// example, looks up its entry in sm_RequiredComputations and needs that flag on
        /// propDef.AllowableComputation. None is always refused.
        /// </summary>
        public static void SetValue(this IPropertySet propertySet, string propertyName, string value, PropertyComputation computeBy)
        {
            PropertyDefinition propDef = propertySet.Definition(propertyName);
            PropertyValue propertyValue = propertySet.GetLocalPropertyValue(propertyName);

            AllowablePropertyComputation required = sm_RequiredComputations[(int)computeBy];
            DebuggingNoTranslate.AlwaysAssertArg(computeBy != PropertyComputation.None && propDef.AllowableComputation.HasFlag(required),
                  "Property {0} does not allow {1}.  It only allows {2}", propertyName, computeBy, propDef.AllowableComputation);

            switch (computeBy)
            {
                case PropertyComputation.Literal:
                    // Literal text is parsed by the property's TypeInfo and goes through
                    // SetObjectValue, so it gets the runtime type check. Variable and formula text
                    // below is stored without parsing.
                    propertySet.SetObjectValue(propertyName, propDef.TypeInfo.Parse(value));
                    break;

                case PropertyComputation.Inherit:
                    propertyValue.ComputeBy = computeBy;
                    propertyValue.LocalValue = null;
                    break;

                case PropertyComputation.Variable:
                    propertyValue.ComputeBy = computeBy;
                    propertyValue.LocalValue = value;   // variable name
                    break;

                case PropertyComputation.Formula:
                    propertyValue.ComputeBy = computeBy;
                    propertyValue.LocalValue = value;
                    break;

                default:
                    throw new NotImplementedException(string.Format("{0} not implemented", computeBy));
            }

        }

        /// <summary>
        /// Applies a flattened snapshot back onto a set property by property, using only each
        /// entry's local value.
        /// </summary>
        public static void SetNewPropertyValues(IPropertySet properties, PropertySetFlattened propertiesFlattened)
        {
            foreach (var pnvp in propertiesFlattened.PropertyValues)
            {
                PropertyDefinition def = properties.Definition(pnvp.Key);
                if (!def.ReadonlyInUI || !string.IsNullOrEmpty(def.IsReadOnlyExpr))     // if ReadonlyInUI then value could not have changed, unless it has an expr
                {
                    SetPropertyValue(properties, pnvp.Key, pnvp.Value);
                }
            }
        }

        /// <summary>
        /// When PropertyComputation.Literal is deserialized from JSON, sometimes it produces the value that
        /// was originally serialized; other times it is just a string.  If it is a string and the property is
        /// actually a variable, then convert it to a variable.
        /// </summary>
        private static bool TreatAsVariable(PropertyDefinition def, PropertyValue value)
        {
            return def.AllowableComputation.HasFlag(AllowablePropertyComputation.Variable) &&
                   value.LocalValue != null && value.LocalValue is string &&
                   def.VariableNames != null && def.VariableNames.Contains((string)value.LocalValue);
        }

        /// <summary>
        /// Writes one flattened entry's local value and undoes effects of JSON round-tripping. A
        /// Literal string that names one of the definition's variables becomes a Variable. A
        /// Variable whose text is not a known variable name becomes a Literal when literals are
        /// allowed.
        /// </summary>
        public static void SetPropertyValue(IPropertySet properties, string propertyName, PropertySetFlattenedItem propertySetFlattenedItem)
        {
            PropertyDefinition def = properties.Definition(propertyName);
            Debugging.AlwaysAssert(UtilityError.CanNotSetTheValueOfAREADOnlyValue,
                                          !def.ReadonlyInUI);

            PropertyValue pval = propertySetFlattenedItem.LocalValue;
            if (pval.ComputeBy == PropertyComputation.Literal)
            {
                if (TreatAsVariable(def, pval))
                {
                    properties.SetValue(propertyName, (string)pval.LocalValue, PropertyComputation.Variable);
                }
                else
                {
                    object value = pval.LocalValue;
                    // AssertPropertyValueType rejects a long for an int property, so the value is
                    // narrowed first; for example, 42L is stored as 42.
                    if (value is long && def.DataType == typeof(int))    // from json deserialization
                    {
                        value = (int)((long)value);
                    }
                    properties.SetObjectValue(propertyName, value);
                }
            }
            else if (pval.ComputeBy == PropertyComputation.Inherit)
            {
                // The cast selects the string overload; Inherit ignores the value.
                properties.SetValue(propertyName, (string)null, PropertyComputation.Inherit);
            }
            else if (pval.ComputeBy == PropertyComputation.Formula)
            {
                properties.SetValue(propertyName, (string)pval.LocalValue, pval.ComputeBy);
            }
            else if (pval.ComputeBy == PropertyComputation.Variable)
            {
                if (TreatAsVariable(def, pval))
                {
                    properties.SetValue(propertyName, (string)pval.LocalValue, PropertyComputation.Variable);
                }
                else if (def.AllowableComputation.HasFlag(AllowablePropertyComputation.Literal))  // after deserialization, Literal can become string
                {
                    properties.SetObjectValue(propertyName, pval.LocalValue);
                }
                else
                {
                    Debugging.AlwaysAssert((LogMessageDescriptor<object>)UtilityError.UnexpectedComputeBy1, false, pval.LocalValue);
                }
            }
            else
            {
                Debugging.AlwaysAssert((LogMessageDescriptor<object>)UtilityError.UnexpectedComputeBy1, false, pval.ComputeBy);
            }
        }

        /// <summary>
        /// Normalizes both the local and the inherited value of each snapshot entry, but only those
        /// computed as Literal. Variable names and formula text stay strings.
        /// </summary>
        public static void FixPropertySetFlattened(this PropertySetFlattened propertySetFlattened, PropertySetDefinition propertySetDefinition)
        {
            foreach (var kvp in propertySetFlattened.PropertyValues)
            {
                if (kvp.Value.LocalValue.ComputeBy == PropertyComputation.Literal)
                {
                    PropertySetFlattened.FixValue(kvp.Key, kvp.Value.LocalValue, propertySetDefinition);
                }
                if (kvp.Value.InheritedValue.ComputeBy == PropertyComputation.Literal)
                {
                    PropertySetFlattened.FixValue(kvp.Key, kvp.Value.InheritedValue, propertySetDefinition);
                }
            }
        }

        /// <summary>
        /// Creates a ValidationResult and fills it by running each property definition's
        /// ValidationInfo against the set. The optional function supplies variable bindings per
        /// definition.
        /// </summary>
        public static ValidationResult Validate(this IPropertySet propertySet, ValidationFlags flags, Func<PropertyDefinition, IDictionary<string, object>> variableBindings = null)
        {
            var result = new ValidationResult();
            Validate(propertySet, result, flags, variableBindings);
            return result;
        }

        public static void Validate(this IPropertySet propertySet, ValidationResult validationResult, ValidationFlags flags,
                                     Func<PropertyDefinition, IDictionary<string, object>> variableListFn = null)
        {
            foreach (PropertyDefinition pd in propertySet.Definition().PropertyDefinitions)
            {
                pd.ValidationInfo.Validate(validationResult, propertySet, pd, variableListFn, null, flags: flags);
            }
        }

        /// <summary>
        /// Builds a PropertySet root element carrying the definition's version and the root section
        /// tree. The name attribute falls back to an empty string when PsName is null.
        /// </summary>
        public static XDocument ToXml(this IPropertySet propertySet, bool includeInherited = true, bool forceLiteral = false, bool includeHidden = true) =>
            new XDocument(
                new XElement("PropertySet",
                            new XAttribute("name", propertySet.PsName ?? ""),
                            new XAttribute("version", propertySet.Definition().Version),
                            SectionToXml(propertySet, propertySet.Definition().RootSection, includeInherited,forceLiteral, includeHidden)));

        /// <summary>
        /// Sections and properties excluded here come back as null, which XElement ignores as
        /// content, so they simply drop out. With includeInherited false, properties whose local
        /// value is Inherit are left out, and ImportXml then leaves those properties unchanged.
        /// </summary>
        private static XElement SectionToXml(IPropertySet propertySet, PropertySection section, bool includeInherited, bool forceLiteral, bool includeHidden) =>
            !section.VisibleInUI && !includeHidden
                ? null
                : new XElement("Section", new XAttribute("name", section.Name),
                           section.Sections.Select(subSect => SectionToXml(propertySet, subSect, includeInherited, forceLiteral, includeHidden)),
                           section.Properties.Where(a => includeInherited || propertySet.GetLocalPropertyValue(a).ComputeBy != PropertyComputation.Inherit)
                                             .Select(a => PropToXml(propertySet, a, forceLiteral, includeHidden)));

        /// <summary>
        /// Formula and Variable values are written as raw text with a lower-case computation
        /// attribute, which ImportXml parses case-insensitively. Inherit is written without a value
        /// unless forceLiteral is set. In that case the resolved value is written like a literal
        /// with no computation attribute, so ImportXml reads it back as a literal.
        /// </summary>
        private static XElement PropToXml(IPropertySet propertySet, PropertyDefinition propDef, bool forceLiteral, bool includeHidden)
        {
            if( !propDef.VisibleInUI && !includeHidden)
            {
                return null;
            }
            PropertyValue propertyValue = propertySet.GetLocalPropertyValue(propDef);
            if (propertyValue.ComputeBy == PropertyComputation.Formula || propertyValue.ComputeBy == PropertyComputation.Variable)
            {
                return new XElement("Property",
                                    new XAttribute("name", propDef.UnqualifiedName),
                                    new XAttribute("computation", propertyValue.ComputeBy.ToString().ToLower()),
                                    new XAttribute("type", propDef.TypeInfo.Name),
                                    new XAttribute("value", (string)propertyValue.LocalValue)
                                    );
            }
            else if (propertyValue.ComputeBy == PropertyComputation.Inherit && !forceLiteral)
            {
                return new XElement("Property",
                                   new XAttribute("name", propDef.UnqualifiedName),
                                   new XAttribute("type", propDef.TypeInfo.Name),
                                   new XAttribute("computation", propertyValue.ComputeBy.ToString().ToLower()));
            }
            else
            {
                // Multi-valued properties are written as Value children with no value attribute.
                // ImportXml uses that missing attribute to recognize a list.
                return propDef.TypeInfo.IsMultiValued
                    ? ListToXml(propertySet, propDef)
                    : ScalarToXml(propertySet, propDef);
            }
        }

        /// <summary>
        /// GetValue resolves inheritance, variables and formulas, so the rendered value is the
        /// effective value, not the local setting.
        /// </summary>
        private static XElement ScalarToXml(IPropertySet propertySet, PropertyDefinition propDef)
        {
            object value = propertySet.GetValue(propDef.QualifiedName);
            return new XElement("Property",
                                new XAttribute("name", propDef.UnqualifiedName),
                                new XAttribute("type", propDef.TypeInfo.Name),
                                new XAttribute("value", propDef.RenderLiteralValue(value)));
        }

        /// <summary>
        /// Each item of the resolved list is rendered by the inner type's TypeInfo into its own
        /// Value element.
        /// </summary>
        private static XElement ListToXml(IPropertySet propertySet, PropertyDefinition propDef)
        {
            PropertySetTypeInfo innerDef = propDef.TypeInfo.InnerType;
            var value = (System.Collections.IEnumerable)propertySet.GetValue(propDef.QualifiedName);
            return new XElement("Property",
                                new XAttribute("name", propDef.UnqualifiedName),
                                new XAttribute("type", propDef.TypeInfo.Name),
                                value.Cast<object>().Select(v => new XElement("Value", innerDef.Render(v))));
        }

        /// <summary>
        /// Reads each Property element at any depth below doc, maps its name to a qualified name,
        /// and applies it. A missing computation attribute means literal.
        /// </summary>
        public static void ImportXml(this IPropertySet propertySet, XElement doc)
        {
            foreach (XElement propElem in doc.Descendants("Property"))
            {
                string name = QualifiedPropertyName(propertySet.Definition(), propElem);
                var computeBy = (PropertyComputation) Enum.Parse(typeof(PropertyComputation), XDocumentUtilities.AttributeValue(propElem, "computation", "literal"), ignoreCase: true);
                if (computeBy == PropertyComputation.Inherit)
                {
                    propertySet.SetValue(name, null, PropertyComputation.Inherit);
                    continue;
                }
                if (computeBy == PropertyComputation.Literal && propElem.Attribute("value") == null)        // then it is multi-valued
                {
                    PropertyDefinition def = propertySet.Definition(name);
                    Debugging.AlwaysAssert(UtilityError.ShouldBeMultivaluedIfNoValueAttribute, def.TypeInfo.IsMultiValued);
                    // The list is created empty and stored through SetObjectValue first. It is
                    // then filled with each Value element, parsed by the inner type.
                    var result = (System.Collections.IList)((ListTypeInfo)def.TypeInfo).ConstructDefaultValue();
                    propertySet.SetObjectValue(name, result);
                    PropertySetTypeInfo innerDef = def.TypeInfo.InnerType;
                    foreach (XElement valueElem in propElem.Elements("Value"))
                    {
                        result.Add(innerDef.Parse(valueElem.Value));
                    }
                }
                else
                {
                    propertySet.SetValue(name, propElem.Attribute("value").Value, computeBy);
                }
            }
        }

        /// <summary>
        /// ToXml writes unqualified names inside the section tree; following the section names through the
        /// definition gives the qualified name. A name not found that way is taken as the full key.
        /// </summary>
        internal static string QualifiedPropertyName(PropertySetDefinition definition, XElement propElem)
        {
            string name = propElem.Attribute("name").Value;
            PropertySection section = definition.RootSection;
            // Ancestors lists the nearest Section first. Reversing puts the outermost first, and
            // skipping it drops the Section that ToXml writes for the RootSection. Example:
            // Section root > Section A > Property x walks from RootSection into A and returns x's
            // qualified name from there. A section name that matches nothing leaves section null,
            // and the raw name is returned.
            foreach (XElement sectElem in propElem.Ancestors("Section").Reverse().Skip(1))
            {
                section = section?.Sections.FirstOrDefault(s => s.Name == XDocumentUtilities.AttributeValue(sectElem, "name", "").Trim());
            }
            return section?.Properties.FirstOrDefault(p => p.UnqualifiedName == name)?.QualifiedName ?? name;
        }

        public static PropertyDefinition Definition(this IPropertySet propertySet, string propertyName) =>
            propertySet.Definition()[propertyName];

        public static bool HasProperty(this IPropertySet propertySet, string propertyName) =>
            propertySet.Definition().HasProperty(propertyName);

        /// <summary>
        /// Compares two sets by PsName, then, for each definition of the second set, by ComputeBy
        /// and local value. Resolved and inherited values are not compared, so two sets with equal
        /// local settings match even if their parents differ. Mismatches pass through
        /// DeepCompareUtils.Result and are written to DeepCompareStream when DeepCompareDebug is
        /// on.
        /// </summary>
        public static bool DeepCompare(IPropertySet ps1, Object ps2Obj)
        {
            if (object.ReferenceEquals(ps1, ps2Obj))
            {
                return true;
            }
            if (ps1 == null || ps2Obj == null)
            {
                return DeepCompareUtils.Result(false);
            }
            var ps2 = ps2Obj as IPropertySet;
            if (ps1.PsName != ps2.PsName)
            {
                if (DeepCompareUtils.DeepCompareDebug)
                {
                    DeepCompareUtils.DeepCompareStream.WriteLine("DC: property set name {0}: {1} not equal {2}", ps1.GetType().Name, ps1.PsName, ps2.PsName);
                }
                return DeepCompareUtils.Result(false);
            }

            foreach (PropertyDefinition def in ps2.PropertyDefinitions())
            {
                PropertyValue pval1 = ps1.GetLocalPropertyValue(def);
                PropertyValue pval2 = ps2.GetLocalPropertyValue(def);
                if (pval1.ComputeBy != pval2.ComputeBy || !DeepCompareUtils.DeepCompare(pval1.LocalValue, pval2.LocalValue))
                {
                    if (DeepCompareUtils.DeepCompareDebug)
                    {
                        DeepCompareUtils.DeepCompareStream.WriteLine("DC: property {0} {1}: '{2}' not equal '{3}'", ps1.GetType().Name, def.QualifiedName, pval1.LocalValue, pval2.LocalValue);
                    }
                    return DeepCompareUtils.Result(false);
                }
            }
            return true;
        }

        /// <summary>
        /// A null value is accepted only for reference-type properties. A non-null value must be
        /// assignable to DataType, so a subclass passes but a long for an int property fails.
        /// </summary>
        private static void AssertPropertyValueType(PropertyDefinition def, object obj)
        {
            if (obj == null)
            {
                Debugging.AlwaysAssert(UtilityError.ExpectTypeOfToBeButHaveNULL,
                                              !def.DataType.IsValueType, def.QualifiedName, def.DataType.Name);
            }
            else
            {
                Debugging.AlwaysAssert(UtilityError.ExpectTypeOfToBeButHaveValueOfType,
                               def.DataType.IsAssignableFrom(obj.GetType()), def.QualifiedName, def.DataType.Name, string.Format("{0} of type {1}", obj, obj.GetType()));
            }
        }

        /// <summary>
        /// Maps each qualified property name to its resolved value. Each read takes GetValue's
        /// default path with implicit bindings and without readOnly, so reference values are
        /// DeepCopy results.
        /// </summary>
        public static Dictionary<string, object> ToDictionary(this IPropertySet propertySet)
        {
            var map = new Dictionary<string, object>();
            foreach (PropertyDefinition def in propertySet.Definition().PropertyDefinitions)
            {
                map[def.QualifiedName] = propertySet.GetValue(def.QualifiedName);
            }
            return map;
        }

        /// <summary>
        /// Replaces each property's computation with a literal of its current resolved value, so
        /// inheritance, variables and formulas no longer affect it afterwards.
        /// </summary>
        public static void MakeAllValuesLiteral(this IPropertySet propertySet)
        {
            foreach (PropertyDefinition def in propertySet.Definition().PropertyDefinitions)
            {
                propertySet.SetObjectValue(def.QualifiedName, propertySet.GetValue(def.QualifiedName));
            }
        }

        public static IEnumerable<PropertyDefinition> PropertyDefinitions(this IPropertySet propertySet) =>
            propertySet.Definition().PropertyDefinitions;

        /// <summary>
        /// Stores each entry's ShallowCopy in the target, overwriting keys already present and
        /// leaving other target keys untouched.
        /// </summary>
        public static void ShallowCopy(this IDictionary<string, PropertyValue> from, IDictionary<string, PropertyValue> to)
        {
            foreach (var kvp in from)
            {
                to[kvp.Key] = kvp.Value.ShallowCopy();
            }
        }

    }
}
