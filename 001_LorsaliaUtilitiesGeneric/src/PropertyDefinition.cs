/*
 * Describes one property of a property set, built from an XML element. The constructor reads the
 * name, type, default, UI flags, impact, allowed computation methods and variable names, and
 * asserts that they agree with each other. Spaces in names are swapped for a token so that
 * qualified names hold no spaces, and separate properties restore the spaces for display. Literal
 * defaults are parsed through the type registration, while variable and formula defaults are kept
 * as raw text. Visibility and read-only expressions are checked with NCalc when the definition is
 * built, and are evaluated later against a variable dictionary supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using NCalc.Domain;
using NCalc;
using Newtonsoft.Json;

namespace Lorsalia.Utilities.Generic
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class PropertyDefinition
    {
        /// <summary>
        /// Token that stands in for a space in names, so "Font Size" is stored as "Font_S_Size".
        /// </summary>
        public const string SPACE = "_S_";

        /// <summary>
        /// Fully qualified name of the property.
        /// It should not have any spaces in it (but see QualifiedNameWithSpace).
        /// </summary>
        public string QualifiedName
        {
            get;
            private set;
        }

        /// <summary>
        /// Reverses the space substitution for display, so "Font_S_Size" reads as "Font Size"
        /// again.
        /// </summary>
        public string QualifiedNameWithSpace
        {
            get { return QualifiedName.Replace(SPACE, " "); }
        }

        public string UnqualifiedName
        {
            get;
            private set;
        }

        public string UnqualifiedNameWithSpace
        {
            get { return UnqualifiedName.Replace(SPACE, " "); }
        }

        public PropertySetTypeInfo TypeInfo
        {
            get;
            private set;
        }

        public ValidationInfo ValidationInfo
        {
            get;
            private set;
        }

        public PropertyValue BuiltInDefault
        {
            get;
            private set;
        }

        public ImpactType Impact
        {
            get;
            private set;
        }

        public bool VisibleInUI
        {
            get;
            set;
        }

        /// <summary>
        /// Newtonsoft.Json skips this flag, so it is not written or restored when the definition
        /// goes through JSON.
        /// </summary>
        [JsonIgnore]
        public bool VisibleInCommonUI
        {
            get;
            set;
        }
        
        public bool ReadonlyInUI
        {
            get;
            set;
        }

        /// <summary>
        /// Non-null: the expression to evaluate to determine whether the property is visible or not
        /// (Read-only outside this class since the value is computed.)
        /// </summary>
        public string IsVisibleExpr
        {
            get;
            private set;
        }

        /// <summary>
        /// Non-null: the expression to evaluate to determine whether the property is readonly or not.
        /// (Read-only outside this class since the value is computed.)
        /// </summary>
        public string IsReadOnlyExpr
        {
            get;
            private set;
        }

        public bool Multiline
        {
            get;
            set;
        }

        /// <summary>
        /// If specified, overrides the automatically generated label message descriptor.
        /// </summary>
        public string LabelMessageDescriptor
        {
            get;
            set;
        }

        /// <summary>
        /// If specified overrides the automatically generated description message descriptor.
        /// </summary>
        public string DescriptionMessageDescriptor
        {
            get;
            set;
        }

        public AllowablePropertyComputation AllowableComputation
        {
            get;
            private set;
        }

        /// <summary>
        /// Convenience method.
        /// </summary>
        public Type DataType
        {
            get { return TypeInfo.DataType; }
        }

        /// <summary>
        /// None if empty
        /// </summary>
        public string[] VariableNames { get; internal set; }

        public string AppBehavior { get; internal set; }

        public PropertyDefinition() { }

        public PropertyDefinition Clone()
        {
            // MemberwiseClone makes a shallow copy, so the clone shares TypeInfo, BuiltInDefault,
            // ValidationInfo and the VariableNames array with the original.
            return (PropertyDefinition)this.MemberwiseClone();
        }

        internal PropertyDefinition(XElement elt, List<PropertySetTypeInfo> cts, string qualifiedNamePrefix, bool allowUnregisteredCustomTypes, 
            string attrBase,
            IDictionary<string, object> attributeVariables)
        {
            UnqualifiedName = elt.Attribute("name").Value;
            // Replaces spaces before the qualified name is built, so both names and the message
            // keys derived from them contain no literal spaces.
            UnqualifiedName = UnqualifiedName.Replace(" ", SPACE);

            if (!string.IsNullOrEmpty(qualifiedNamePrefix))
            {
                QualifiedName = qualifiedNamePrefix + PropertySection.SECTION_SEPARATOR + UnqualifiedName;
            }
            else
            {
                QualifiedName = UnqualifiedName;
            }

            // The label and description keys share this root and differ only in their suffix, and
            // both can later be overridden through the settable descriptor properties.
            var messageKeyRoot = attrBase + "." + PropertySetDefinition.GenerateName(QualifiedName.Replace(PropertySection.SECTION_SEPARATOR, "_"));

            LabelMessageDescriptor = messageKeyRoot + "Label";
            DescriptionMessageDescriptor = messageKeyRoot + "Description";

            var typeName = elt.Attribute("type").Value;
            TypeInfo = PropertySetTypeInfo.PropertyTypeRegistration(typeName, cts);

            BuiltInDefault = new PropertyValue();
            
            // Literal is the computation used when defaultComputation is absent; the attribute
            // value is matched case-insensitively.
            BuiltInDefault.ComputeBy = PropertyComputation.Literal;
            if (elt.Attribute("defaultComputation") != null)
            {
                BuiltInDefault.ComputeBy = (PropertyComputation)Enum.Parse(typeof(PropertyComputation), elt.Attribute("defaultComputation").Value, true);
            }

            // With no default attribute, only a Literal computation is accepted, and the value
            // comes from the type's own default constructor.
            if (elt.Attribute("default") == null)
            {
                Debugging.AlwaysAssert(UtilityError.MustHaveADefaultForPropertiesWithANonLiteralDefaultComputation, BuiltInDefault.ComputeBy == PropertyComputation.Literal, QualifiedName);
                BuiltInDefault.LocalValue = TypeInfo.ConstructDefaultValue();
            }
            else if (BuiltInDefault.ComputeBy == PropertyComputation.Literal)
            {
                BuiltInDefault.LocalValue = TypeInfo.Parse(elt.Attribute("default").Value);
            }
            else if (BuiltInDefault.ComputeBy == PropertyComputation.Variable ||
                BuiltInDefault.ComputeBy == PropertyComputation.Formula)
            {
                // Variable and formula defaults are stored as unparsed text, and RenderLocalValue
                // returns them as strings. For any other computation, LocalValue keeps whatever
                // the new PropertyValue held.
                BuiltInDefault.LocalValue = elt.Attribute("default").Value;
            }

            // These attributes are read through .Value directly, so the element must carry each of
            // them or a NullReferenceException is thrown.
            ReadonlyInUI = elt.Attribute("readonlyInUI").Value.ParseXmlBool();
            VisibleInUI = elt.Attribute("visibleInUI").Value.ParseXmlBool();
            VisibleInCommonUI = elt.Attribute("visibleInCommonUI").Value.ParseXmlBool();
            IsVisibleExpr = XDocumentUtilities.AttributeValue(elt, "isVisible").EmptyAsNull();
            IsReadOnlyExpr = XDocumentUtilities.AttributeValue(elt, "isReadOnly").EmptyAsNull();
            Multiline = elt.Attribute("multiline").Value.ParseXmlBool();
            // Checks the expressions while the definition is loaded, so a syntax error or an
            // unknown variable surfaces here rather than at evaluation time.
            CheckAttributeExpr(IsVisibleExpr, attributeVariables);
            CheckAttributeExpr(IsReadOnlyExpr, attributeVariables);
            // An expression and a fixed flag must not both decide the same thing. isReadOnly
            // requires ReadonlyInUI to be false, and isVisible requires both visibility flags to
            // be true.
            DebuggingNoTranslate.AlwaysAssert(IsReadOnlyExpr == null || !ReadonlyInUI, "Do not set ReadonlyInUI==true and also provide isReadOnly ({0})", QualifiedName);
            DebuggingNoTranslate.AlwaysAssert(IsVisibleExpr == null || (VisibleInUI && VisibleInCommonUI), "Do not set VisibleIn[Common]UI==false and also provide isVisible ({0})", QualifiedName);

            Impact = (ImpactType)Enum.Parse(typeof(ImpactType),
                elt.Attribute("impact").Value, true
                );


            AppBehavior = elt.AttributeValue("appBehavior", "");

            // Trim prevents an empty first token, which Enum.Parse would reject. For example, "
            // Literal Formula" becomes Literal|Formula.
            foreach (var s in Regex.Split(elt.Attribute("computationMethods").Value.Trim(), @"\s+"))
            {
                var c = (AllowablePropertyComputation)Enum.Parse(typeof(AllowablePropertyComputation), s, true);
                AllowableComputation |= c;
            }

            // If neither Literal nor Inherit is allowed, no implicit default can be built, so both
            // defaultComputation and default must be stated.
            if (!AllowableComputation.HasFlag(AllowablePropertyComputation.Literal) &&
                !AllowableComputation.HasFlag(AllowablePropertyComputation.Inherit)
                )
            {
                Debugging.AlwaysAssert(UtilityError.DefaultComputationAndDefaultMustBeExplictilyGivenFor,
                    elt.Attribute("defaultComputation") != null &&
                    elt.Attribute("default") != null,
                    QualifiedName);
            }

            // An empty array, not null, means that no variables are declared.
            VariableNames = new string[0];
            if (elt.Element("Variables") != null)
            {
                VariableNames = elt.Element("Variables").Elements("Variable").Select(v => v.Attribute("name").Value).ToArray();
            }

            // Variable computation needs at least one variable, Formula may have variables or
            // none, and any other set of methods must declare none.
            if (AllowableComputation.HasFlag(AllowablePropertyComputation.Variable))
            {
                Debugging.AlwaysAssert(UtilityError.MustHaveVariablesWhenVariableIsSet, this.VariableNames.Length != 0);
            }
            else if (!AllowableComputation.HasFlag(AllowablePropertyComputation.Formula))
            {
                Debugging.AlwaysAssert(UtilityError.MustNotHaveVariablesUnlessVariableOrFormulaIsSet, this.VariableNames.Length == 0);
            }

            // When unregistered custom types are allowed, ValidationInfo is not built and stays
            // null.
            if (!allowUnregisteredCustomTypes)
            {
                ValidationInfo = new ValidationInfo(elt, this);
            }
        }

        /// <summary>
        /// Literal values are rendered through the type registration. Other computations return the
        /// stored text, and a null value becomes an empty string.
        /// </summary>
        public string RenderLocalValue(PropertyValue pv)
        {
            if (pv.ComputeBy == PropertyComputation.Literal)
            {
                return RenderLiteralValue(pv.LocalValue);
            }
            else
            {
                if (pv.LocalValue == null) return "";
                return (string)pv.LocalValue;
            }
        }

        public string RenderLiteralValue(object value)
        {
            return TypeInfo.Render(value);
        }

        /// <summary>
        /// Result is null if IsVisibleExpr==null.
        /// </summary>
        public bool? EvaluateIsVisible(IDictionary<string, object> variables)
        {
            return EvaluteAttributeExpr( variables, this.IsVisibleExpr );
        }


        /// <summary>
        /// Result is null if IsReadonlyExpr==null.
        /// </summary>
        public bool? EvaluateIsReadOnly(IDictionary<string, object> variables)
        {
            return EvaluteAttributeExpr( variables, this.IsReadOnlyExpr );
        }

        /// <summary>
        /// Returns null for a null or empty expression. Otherwise it evaluates with NCalc and
        /// asserts that the result is a bool before casting it.
        /// </summary>
        public static bool? EvaluteAttributeExpr(IDictionary<string, object> variables, string expr)
        {
            if (string.IsNullOrEmpty(expr))
            {
                return null;
            }

            // The parameters are copied into a new dictionary, so evaluation does not share the
            // caller's dictionary instance.
            var e = new Expression(expr) { Parameters = variables == null ? null : new Dictionary<string, object>(variables) };
            var res = e.Evaluate();
            DebuggingNoTranslate.AlwaysAssert(res is bool, "Expression {0} did not evaluate to a bool", expr);
            return (bool)res;
        }

        public void CheckAttributeExpr(string expr, IDictionary<string, object> variables)
        {
            if (string.IsNullOrEmpty(expr)) { return; }
            // Parsing here raises an error for malformed syntax even when no variables are
            // supplied.
            LogicalExpression e = Expression.Compile(expr, true);

            // With a null dictionary, only the syntax is checked. Otherwise the static analyzer
            // visits the expression tree with these variables as its parameters.
            if (variables != null)
            {
                PropertySetFormulaStaticAnalyzer siblv = new PropertySetFormulaStaticAnalyzer();

                // No user-defined functions are given to the analyzer, so these expressions are
                // checked against none.
                siblv.UserDefinedFunctions = Array.Empty<PropertySetNcalcExtensions.NCalcFunction>();
                siblv.Parameters = variables;
                e.Accept( siblv );
            }
        }
    }
}
