/*
 * Writes property sets and configuration metadata as XML and reads property-set XML back in.
 * Export emits a PropertySet element with container attributes and one Property child for each
 * property whose local value has a computation other than None. Variable and formula properties
 * keep their expression text, list properties get Value children, and scalars get a rendered value
 * attribute. Import walks the Property elements and sets each value by its computation, which
 * defaults to literal. With inheritance switched off globally for the whole pass, it can defer
 * names the current definition lacks into a caller-supplied dictionary.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using System.Linq;
using Lorsalia.Utilities.Generic;
using Lorsalia.Utilities;
using System.Collections;
using Lorsalia.CloudConnect.Utilities;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
  public static class DatabaseUpgradePropertySetUtils
  {
    #region General XML output

    /// <summary>
    /// The change time is written as a UTC string.
    /// </summary>
    static XDocument ToXml1(this ChangeInformation md)
    {
      return new XDocument(
          new XElement("ChangeInformation",
              new XElement("ChangedBy", md.ChangedBy),
              new XElement("ChangeTime", TimeUtilities.ToUtcString(md.ChangeTime))));
    }

    /// <summary>
    /// Embeds the Root of each child document, so the result nests ChangeInformation elements under
    /// Created and LastChange.
    /// </summary>
    public static XDocument ToXml1(this ConfigMetaData md)
    {
      return new XDocument(
          new XElement("ConfigMetaData",
              new XElement("Created", md.Created.ToXml1().Root),
              new XElement("LastChange", md.LastChange.ToXml1().Root)));
    }

    #endregion

    #region GenericPropertySet (old)

    /// <summary>
    /// A null set name is written as an empty string, and the where clause drops None computations
    /// before PropToXml sees them.
    /// </summary>
    public static XDocument ToXml1(this SpacePropertySet propertySet)
    {
      return new XDocument(
          new XElement("PropertySet",
              new XAttribute("name", propertySet.PsName??""),
              new XAttribute("version", propertySet.Definition().Version),
              new XAttribute("ContainerSpaceType", propertySet.ContainerSpaceType.ToString()),
              new XAttribute("ContainerSpaceId", propertySet.ContainerSpaceId),
              new XAttribute("IsRoot", propertySet.IsRoot),
              from a in propertySet.Definition().PropertyDefinitions
              where propertySet.GetLocalPropertyValue(a).ComputeBy != PropertyComputation.None
              select PropToXml(propertySet, a)));
    }

    /// <summary>
    /// Variable and Formula write the local expression text with the computation lowercased, for
    /// example "formula". Other computations go to the list or scalar form and carry no computation
    /// attribute, so import reads them back as literal.
    /// </summary>
    static XElement PropToXml(IPropertySet propertySet, PropertyDefinition propDef)
    {
      PropertyValue v = propertySet.GetLocalPropertyValue(propDef);
      if (v.ComputeBy == PropertyComputation.Variable ||
          v.ComputeBy == PropertyComputation.Formula)
        return new XElement("Property",
                                    new XAttribute("name", propDef.QualifiedName),
                                    new XAttribute("computation", v.ComputeBy.ToString().ToLower()),
                                    new XAttribute("type", propDef.TypeInfo.Name),
                                    new XAttribute("value", v.LocalValue)
                                   );
      else if (v.ComputeBy == PropertyComputation.None)
      {
        DebuggingNoTranslate.AlwaysAssert(false, "should not get here");
        return null;
      }
      else if (propDef.TypeInfo.IsMultiValued)
        return ListToXml(propertySet, propDef);
      else
        return ScalarToXml(propertySet, propDef);
    }

    /// <summary>
    /// Uses GetValue by qualified name, which is the evaluated value, and renders it as a literal
    /// string.
    /// </summary>
    static XElement ScalarToXml(IPropertySet propertySet, PropertyDefinition propDef)
    {
      object v = propertySet.GetValue(propDef.QualifiedName);
      return new XElement("Property",
                              new XAttribute("name", propDef.QualifiedName),
                              new XAttribute("type", propDef.TypeInfo.Name),
                              new XAttribute("value", propDef.RenderLiteralValue(v))
                             );
    }

    /// <summary>
    /// Writes no value attribute, only one Value child for each item rendered by the inner type;
    /// import relies on that missing attribute to rebuild a list.
    /// </summary>
    static XElement ListToXml(IPropertySet propertySet, PropertyDefinition propDef)
    {
      PropertySetTypeInfo innerDef = propDef.TypeInfo.InnerType;
      IEnumerable objectList = (IEnumerable)propertySet.GetValue(propDef.QualifiedName);
      return new XElement("Property",
                              new XAttribute("name", propDef.QualifiedName),
                              new XAttribute("type", propDef.TypeInfo.Name),
                              from v in objectList.Cast<object>()
                              select new XElement("Value", innerDef.Render(v))
                             );
    }

    #endregion

    /// <summary>
    /// changedProps and allowableChangedProps must both be null, or both be supplied with a
    /// non-empty allowed list.
    /// </summary>
    public static void ImportXml1(this SpacePropertySet propertySet, XElement doc, 
      Dictionary<SpacePropertySet, Dictionary<string, XElement>> changedProps = null,
      string[] allowableChangedProps = null)
    {
      DebuggingNoTranslate.AlwaysAssert(changedProps == null && allowableChangedProps == null||
                             changedProps != null && allowableChangedProps != null && allowableChangedProps.Any(),
        "Expected missing data incorrectly set");
      try
      {
        // The finally block sets this back to false even when parsing throws.
        PropertySetExtensions.GloballyDisableInheritance = true; // optimization
        if (changedProps != null)
          changedProps[propertySet] = new Dictionary<string, XElement>();
        foreach (var p in doc.Descendants("Property"))
        {
          string name = p.Attribute("name").Value;
          // The parse ignores case, so lowercase names written by PropToXml map back, and a
          // missing attribute means "literal".
          PropertyComputation computation = (PropertyComputation)Enum.Parse(typeof(PropertyComputation),
            p.AttributeValue("computation", "literal"), true);
          // Properties missing from the definition must be in the allowed list; their elements are
          // stored, not applied.
          if (!propertySet.Definition().HasProperty(name))
          {
            DebuggingNoTranslate.AlwaysAssert(changedProps != null && allowableChangedProps.Contains(name), 
              "Unexpected missing data {0}", name);
            changedProps[propertySet][name] = p; // defer processing until data model updated
            continue;
          }
          
          // None clears the value by setting null.
          if (computation == PropertyComputation.None)
          {
            propertySet.SetValue(name, null, PropertyComputation.None);
            continue;
          }
          else if (computation == PropertyComputation.Literal)
          {
            // A value attribute means a scalar literal; without one the element is treated as a
            // list.
            if (p.Attribute("value") != null)
              propertySet.SetValue(name, p.Attribute("value").Value, PropertyComputation.Literal);
            else
            {
              // Need to add null entry to list
              PropertyDefinition propDef = propertySet.Definition(name);
              Debugging.AlwaysAssert(UtilityError.ShouldBeMultivaluedIfNoValueAttribute, propDef.TypeInfo.IsMultiValued);
              
              ListTypeInfo ltypeInfo = (ListTypeInfo)propDef.TypeInfo;
              // The default list is assigned first and then filled from the Value children in
              // document order, each parsed by the inner type; no Value children gives an empty
              // list.
              IList list = (IList)ltypeInfo.ConstructDefaultValue();
              propertySet.SetObjectValue(name, list);
              
              PropertySetTypeInfo innerDef = propDef.TypeInfo.InnerType;
              foreach (var v in p.Elements("Value"))
                list.Add(innerDef.Parse(v.Value));
            }
            continue;
          }
          else
            propertySet.SetValue(name, p.Attribute("value").Value, computation); // same as literal case above
        }
      }
      finally { PropertySetExtensions.GloballyDisableInheritance = false; }
    }
  }
}
