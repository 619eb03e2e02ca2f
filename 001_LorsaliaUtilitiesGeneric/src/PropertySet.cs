/*
 * Holds the values of one property set in a table keyed by qualified name, with an entry for every
 * property in a PropertySetDefinition. The values can be loaded from a schema-validated XML
 * document. A set can also defer to another set, given directly or produced on demand by a
 * function, and InheritFrom decides which one applies.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Lorsalia.Utilities.Generic
{
    public class PropertySet : IPropertySet, IDeepComparable
    {
        private PropertySetDefinition m_Definition;

        private IPropertySet m_InheritFrom = null;
        private object m_InheritData = null;
        /// <summary>
        /// When no fixed parent is given, this is called on every InheritFrom call with this set
        /// and m_InheritData.
        /// </summary>
        private Func<PropertySet, object, IPropertySet> m_InheritFn = null;

        public PropertySetDefinition Definition()
        {
            return m_Definition;
        }

        private ConcurrentDictionary<string, PropertyValue> m_Properties;

        /// <summary>
        /// A fixed parent takes precedence over the function; with neither, the set inherits from
        /// nothing.
        /// </summary>
        public IPropertySet InheritFrom()
        {
            if (m_InheritFrom != null)
                return m_InheritFrom;
            else if (m_InheritFn != null)
                return m_InheritFn(this, m_InheritData);
            return null;
        }
        /// <summary>
        /// Throws KeyNotFoundException for a name that is not a qualified name in the definition.
        /// </summary>
        public PropertyValue GetLocalPropertyValue(string propertyName, bool suppressInheritanceCheck = false)
        {
            return m_Properties[propertyName];
        }

        public string PsName { get; private set; }

        /// <summary>
        /// Inheriting from a set built on a different definition fails the assertion. Every defined
        /// property gets a new PropertyValue before anything is set.
        /// </summary>
        public PropertySet(PropertySetDefinition def, string name = "", IPropertySet inheritFrom = null, Func<PropertySet, object, IPropertySet> inheritFunc = null, object inheritData = null)
        {
            Debugging.AlwaysAssert(UtilityError.MustInheritFromIPropertySetWithTheSameDefinition, (inheritFrom == null) || (def == inheritFrom.Definition()));
            m_Definition = def;
            PsName = name;
            m_InheritFrom = inheritFrom;
            m_InheritData = inheritData;
            m_InheritFn = inheritFunc;
            m_Properties = new ConcurrentDictionary<string, PropertyValue>(def.PropertyDefinitions.Select(v => new KeyValuePair<string, PropertyValue>(v.QualifiedName, new PropertyValue(v, true))));
        }

        public static XDocument LoadPropertySetData(string file)
        {
            // The schema is looked for next to the assembly first, then in the ESG_INSTALL
            // directory.
            return XDocumentUtilities.LoadWithValidation(file, FileUtilities.FindInCurrentAssemblyDirectory("PropertySetData.xsd") ?? FileUtilities.FindFileWithEnvironmentVarsAndSpecialDirs("%ESG_INSTALL%\\PropertySetData.xsd"));
        }

        public static string GetPropertySetDataVersion(XDocument doc)
        {
            return doc.Root.Attribute("version").Value;
        }

        /// <summary>
        /// The document needs a name attribute and a PropertySet root, whose first Section is
        /// walked recursively. Properties the document does not mention keep their initial values.
        /// </summary>
        public PropertySet(PropertySetDefinition def, XDocument doc)
        {
            XDocumentUtilities.ValidateAgainstSchema(doc, FileUtilities.FindInCurrentAssemblyDirectory("PropertySetData.xsd") ?? FileUtilities.FindFileWithEnvironmentVarsAndSpecialDirs("%ESG_INSTALL%\\PropertySetData.xsd"));

            m_Definition = def;
            PsName = doc.Root.Attribute("name").Value;
            m_Properties = new ConcurrentDictionary<string, PropertyValue>(def.PropertyDefinitions.Select(v => new KeyValuePair<string, PropertyValue>(v.QualifiedName, new PropertyValue(v, true))));
            XElement firstSection = doc.Element("PropertySet").Element("Section");
            ProcessSection(firstSection);
        }

        /// <summary>
        /// Copies this set's property entries into the given set's table and returns that set.
        /// </summary>
        protected T ShallowCopy<T>(T to) where T : PropertySet
        {
            m_Properties.ShallowCopy(to.m_Properties);
            return to;
        }
        /// <summary>
        /// Each property's qualified name is found by following the section names through the
        /// definition, so sections without the name prefix add nothing to it.
        /// </summary>
        private void ProcessSection(XElement section)
        {
            foreach (var prop in section.Elements("Property"))
            {
                string qualifiedPropName = PropertySetExtensions.QualifiedPropertyName(m_Definition, prop);
                // The computation attribute defaults to literal and is parsed case-insensitively,
                // so "Inherit" and "inherit" mean the same.
                PropertyComputation computation = (PropertyComputation)(Enum.Parse(typeof(PropertyComputation), XDocumentUtilities.AttributeValue(prop, "computation", "literal"), true));
                if (computation == PropertyComputation.Inherit)
                {
                    this.SetValue(qualifiedPropName, (string)null, PropertyComputation.Inherit);
                }
                else if ((computation != PropertyComputation.Literal) || prop.Attribute("value") != null)
                {
                    // Any computation other than literal requires a value attribute.
                    this.SetValue(qualifiedPropName, prop.Attribute("value").Value, computation);
                }
                else
                {
                    // A literal with no value attribute is a list, so the property must be
                    // multivalued. Each Value child is parsed with the element type and appended
                    // to an empty list of the property's type.
                    PropertyDefinition pd = m_Definition[qualifiedPropName];
                    Debugging.AlwaysAssert(UtilityError.ShouldBeMultivaluedIfNoValueAttribute, pd.TypeInfo.IsMultiValued);
                    var list = (System.Collections.IList)((ListTypeInfo)pd.TypeInfo).ConstructDefaultValue();
                    this.SetObjectValue(qualifiedPropName, list);
                    PropertySetTypeInfo tentative = pd.TypeInfo.InnerType;
                    foreach (var value in prop.Elements("Value"))
                    {
                        list.Add(tentative.Parse(value.Value));
                    }
                }
            }

            // Child sections are processed after this section's properties, depth first.
            foreach (var sect in section.Elements("Section"))
            {
                ProcessSection(sect);
            }
        }

        public bool DeepCompare(object compareTo)
        {
            return PropertySetExtensions.DeepCompare(this, compareTo);
        }

        /// <summary>
        /// A base set has no implicit bindings; subclasses may supply some per property.
        /// </summary>
        public virtual IDictionary<string, Object> GetImplicitVariableBindings(string propertyName)
        {
            return null;
        }
    }
}
