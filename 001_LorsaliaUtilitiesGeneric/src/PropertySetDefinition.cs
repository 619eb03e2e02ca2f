/*
 * Loads a property set definition from a schema-validated XML file: custom types, code generation
 * settings and a tree of sections holding property definitions. Construction first registers any
 * custom types passed in, then reads the custom types declared in the file. It then builds the
 * section tree, collecting every property into a flat list and a dictionary keyed by qualified
 * name. Finally it checks each property's validation info against the full list. PropertySet
 * instances are built on this definition and look their properties up through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Lorsalia.Utilities.Generic
{
    public class PropertySetDefinition
    {
        public List<PropertyDefinition> PropertyDefinitions { get; private set; }
        public List<PropertySetTypeInfo> CustomTypes { get; private set; }
        public PropertySection RootSection { get; private set; }

        public string Version { get; private set; }

        /// <summary>
        /// Returns the same instance as the internal table, so changes made through it affect
        /// lookups.
        /// </summary>
        public Dictionary<string, PropertyDefinition> PropertyDictionary => m_Properties;
        private Dictionary<string, PropertyDefinition> m_Properties = new Dictionary<string, PropertyDefinition>();

        /// <summary>
        /// Looks up by qualified name and throws KeyNotFoundException naming the property when it
        /// is not defined.
        /// </summary>
        public PropertyDefinition this[string propertyName]
        {
            get
            {
                if (m_Properties.TryGetValue(propertyName, out PropertyDefinition rv))
                    return rv;
                throw new KeyNotFoundException(String.Format("Property {0} is not defined", propertyName));
            }
        }

        public bool HasProperty(string propertyName)
        {
            return m_Properties.ContainsKey(propertyName);
        }

        public PropertyDefinition this[PropertySetKey key]
        {
            get
            {
                if (m_Properties.TryGetValue(key.Name, out PropertyDefinition rv))
                    return rv;
                throw new KeyNotFoundException(String.Format("Property {0} is not defined", key.Name));
            }
        }

        /// <summary>
        /// Resolved on every access: next to the assembly first, then in the ESG_INSTALL directory.
        /// </summary>
        public static string SchemaFile => FileUtilities.FindInCurrentAssemblyDirectory("PropertySetDefinition.xsd") ?? FileUtilities.FindFileWithEnvironmentVarsAndSpecialDirs("%ESG_INSTALL%\\PropertySetDefinition.xsd");

        public string GeneratedClassName { get; set; }
        public string GeneratedNamespaceName { get; set; }
        public string GeneratedAccess { get; set; }
        public bool GeneratedIsPartial { get; set; }

        public PropertySetDefinition(string xmlFile, IDictionary<string, Object> attributeVariables = null) : this(xmlFile, false, new PropertySetTypeInfo[0], attributeVariables)
        {
        }

        public PropertySetDefinition(string xmlFile, params PropertySetTypeInfo[] customTypes) : this(xmlFile, false, customTypes, null)
        {
        }

        public PropertySetDefinition(string xmlFile, IDictionary<string, Object> attributeVariables, params PropertySetTypeInfo[] customTypes) : this(xmlFile, false, customTypes, attributeVariables)
        {
        }

        public PropertySetDefinition(string xmlFile, bool allowUnregisteredCustomTypes) : this(xmlFile, allowUnregisteredCustomTypes, new PropertySetTypeInfo[0], null)
        {
        }

        private PropertySetDefinition(string xmlFile, bool allowUnregisteredCustomTypes, PropertySetTypeInfo[] customTypes, IDictionary<string, Object> attributeVariables)
        {
            // Types passed in are registered through PropertySetTypeInfo.RegisterTypeInfo before
            // the file is read.
            if ((customTypes != null) && (customTypes.Any()))
            {
                foreach (var v in customTypes)
                {
                    PropertySetTypeInfo.RegisterTypeInfo(v);
                }
            }

            XDocument doc = XDocumentUtilities.LoadWithValidation(xmlFile, SchemaFile);

            // CustomTypes must be complete before the section walk, because each
            // PropertyDefinition is built with this list.
            CustomTypes = new List<PropertySetTypeInfo>();
            if (doc.Root.Attribute("class") != null)
                GeneratedClassName = doc.Root.Attribute("class").Value;
            if (doc.Root.Attribute("namespace") != null)
                GeneratedNamespaceName = doc.Root.Attribute("namespace").Value;
            Version = doc.Root.Attribute("version").Value;
            if (doc.Root.Element("CustomTypes") != null)
            {
                // A declared type that PropertyTypeRegistered already knows is skipped. Otherwise,
                // if assemblyName names an enum that Type.GetType can load, an enum type info is
                // added. Failing that, a generic CustomType is added only when
                // allowUnregisteredCustomTypes is set; otherwise the type is left out.
                foreach (var v in doc.Root.Element("CustomTypes").Elements("CustomType"))
                {
                    string name = v.Attribute("name").Value;
                    string code = XDocumentUtilities.AttributeValue(v, "code", v.Attribute("name").Value);
                    string assemblyName = XDocumentUtilities.AttributeValue(v, "assemblyName", "");
                    if (!PropertySetTypeInfo.PropertyTypeRegistered(name, CustomTypes))
                    {
                        bool storeGenericVersion = allowUnregisteredCustomTypes;
                        if (!String.IsNullOrEmpty(assemblyName))
                        {
                            var type = Type.GetType(assemblyName, false);
                            if ((type != null) && type.IsEnum)
                            {
                                CustomTypes.Add(new PropertyValueEnum(v.Attribute("name").Value, XDocumentUtilities.AttributeValue(v, "code", v.Attribute("name").Value), type));
                                storeGenericVersion = false;
                            }
                        }
                        if (storeGenericVersion)
                            CustomTypes.Add(new CustomType(v.Attribute("name").Value, XDocumentUtilities.AttributeValue(v, "code", v.Attribute("name").Value)));
                    }
                }
            }
            // partial, access and version are required attributes on the root element.
            GeneratedIsPartial = XDocumentUtilities.ParseXmlBool(doc.Root.Attribute("partial").Value);
            GeneratedAccess = doc.Root.Attribute("access").Value;

            PropertyDefinitions = new List<PropertyDefinition>();
            XElement elt = doc.Element("PropertySetDefinition").Element("Section");
            RootSection = ProcessSection(elt, null, allowUnregisteredCustomTypes, attributeVariables);
            // Validation info is checked only after every property exists, because each check is
            // given the complete list.
            foreach (var v in PropertyDefinitions)
            {
                if (v.ValidationInfo != null)
                    v.ValidationInfo.ValidateValidationInfo(PropertyDefinitions);
            }
        }

        /// <summary>
        /// Capitalises the first letter of each space-separated word and joins the words, e.g. "max
        /// retry count" becomes "MaxRetryCount"; runs of spaces are ignored.
        /// </summary>
        public static string GenerateName(string varName)
        {
            return varName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Substring(0, 1).ToUpper() + s.Substring(1)).ConcatenateToString("", int.MaxValue);
        }

        /// <summary>
        /// Child sections are processed before this section's own properties, so a child's
        /// properties come first in PropertyDefinitions. A root holding P with a child holding Q
        /// yields Q, P.
        /// </summary>
        private PropertySection ProcessSection(XElement sectionElement, PropertySection parentSection, bool allowUnregisteredCustomTypes, IDictionary<string, Object> attributeVariables)
        {
            var section = new PropertySection(sectionElement, parentSection);
            foreach (var sectionElt in sectionElement.Elements("Section"))
            {
                section.Sections.Add(ProcessSection(sectionElt, section, allowUnregisteredCustomTypes, attributeVariables));
            }

            string generatedClassName = GeneratedClassName;
            foreach (var propElt in sectionElement.Elements("PropertyDefinition"))
            {
                var prop = new PropertyDefinition(propElt, CustomTypes, section.QualifiedName, allowUnregisteredCustomTypes, generatedClassName, attributeVariables);
                // A property is visible only if its own flag is set and its section is visible,
                // and the section's flag already includes all its ancestors.
                prop.VisibleInUI = prop.VisibleInUI && section.VisibleInUI;
                prop.VisibleInCommonUI = prop.VisibleInCommonUI && section.VisibleInUI;
                section.Properties.Add(prop);

                PropertyDefinitions.Add(prop);
                // Dictionary.Add throws ArgumentException if two properties share a qualified
                // name.
                m_Properties.Add(prop.QualifiedName, prop);
            }

            return section;
        }

        /// <summary>
        /// Binds every variable name of each property that allows variable computation to a default
        /// value of that property's type. A name used by several properties keeps the last one's
        /// default.
        /// </summary>
        public Dictionary<string, Object> CreateVariableBindingDictionary()
        {
            Dictionary<string, Object> rv = new Dictionary<string, object>();
            foreach (var v in PropertyDefinitions)
            {
                if (v.AllowableComputation.HasFlag(AllowablePropertyComputation.Variable))
                    foreach (var name in v.VariableNames)
                        rv[name] = v.TypeInfo.ConstructDefaultValue();
            }
            return rv;
        }

        /// <summary>
        /// Type info for a declared custom type with no loaded implementation. Parse gives null for
        /// any text, and DeepCopy fails an assertion.
        /// </summary>
        [Serializable]
        [RequiresBackwardCompatibility]
        internal class CustomType : SimpleTypeInfo<int>
        {
            internal CustomType(string name, string code) : base(name, code)
            {
            }
            public override Object Parse(string value)
            {
                return null;
            }

            public override Object DeepCopy(Object val)
            {
                DebuggingNoTranslate.AlwaysAssert(false, "Should not get here");
                return val;
            }
        }
    }
}
