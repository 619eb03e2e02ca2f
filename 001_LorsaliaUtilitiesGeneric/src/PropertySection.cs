/*
 * Holds one section of a property set definition read from XML, with its nested sections and
 * properties and a qualified name built from its ancestors.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lorsalia.Utilities.Generic
{
    public class PropertySection
    {
        public string Name { get; private set; }
        public string QualifiedName { get; private set; }
        public string DisplayName { get; private set; }
        public bool UseSectionNamePrefix { get; private set; }
        public bool VisibleInUI { get; private set; }

        public string IsVisible { get; private set; }

        public List<PropertySection> Sections { get; private set; }
        public List<PropertyDefinition> Properties { get; set; }
        public PropertySection()
        {
        }
        /// <summary>
        /// The element must have name, useSectionNamePrefix and visibleInUI attributes. A section
        /// is visible only if every ancestor is visible too.
        /// </summary>
        public PropertySection(XElement elt, PropertySection parentSection)
        {
            Name = elt.Attribute("name").Value.Trim();
            UseSectionNamePrefix = XDocumentUtilities.ParseXmlBool(elt.Attribute("useSectionNamePrefix").Value);
            VisibleInUI = XDocumentUtilities.ParseXmlBool(elt.Attribute("visibleInUI").Value) && ((parentSection == null) || parentSection.VisibleInUI);
            IsVisible = XDocumentUtilities.AttributeValue(elt, "isVisible");
            // For example, a root "A" with prefix gives "A", and its prefixed child "B" gives
            // "A$B". A child without prefix, or with an empty name, shares "A". A root without
            // prefix gives "", and its prefixed child "B" gives just "B".
            if (parentSection == null)
            {
                if (UseSectionNamePrefix)
                    QualifiedName = Name;
                else
                    QualifiedName = "";
            }
            else if (!UseSectionNamePrefix)
                QualifiedName = parentSection.QualifiedName;
            else if (Name == "")
                QualifiedName = parentSection.QualifiedName;
            else if (string.IsNullOrEmpty(parentSection.QualifiedName))
                QualifiedName = Name;
            else
                QualifiedName = parentSection.QualifiedName + SECTION_SEPARATOR + Name;
            // The display name falls back to the section name.
            DisplayName = XDocumentUtilities.AttributeValue(elt, "displayName", Name);
            Sections = new List<PropertySection>();
            Properties = new List<PropertyDefinition>();
        }

        public static string SECTION_SEPARATOR = "$";
    }
}
