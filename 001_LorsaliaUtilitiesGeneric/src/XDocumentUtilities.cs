/*
 * Helpers around LINQ to XML. LoadWithValidation loads a file and checks it with
 * ValidateAgainstSchema, and SaveUtf8 writes a document back to disk. The extension methods read
 * attribute, element and boolean values, falling back to a default when the node is missing.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Loading, validating, saving and reading values of XML documents.
    /// </summary>
    public static class XDocumentUtilities
    {
        public static XDocument LoadWithValidation(string xmlFile, string schemaFile)
        {
            // SetLineInfo keeps line and column positions on each loaded node.
            var doc = XDocument.Load(xmlFile, LoadOptions.SetLineInfo);
            ValidateAgainstSchema(doc, schemaFile);
            return doc;
        }

        /// <summary>
        /// Throws an <see cref="XmlSchemaValidationException"/> for the first error against the schema file.
        /// </summary>
        public static void ValidateAgainstSchema(XDocument doc, string schemaFile)
        {
            var schemas = new XmlSchemaSet();
            using (var reader = XmlReader.Create(schemaFile))
            {
                schemas.Add(null, reader);
            }
            // The handler throws on every event, warnings included, so validation stops at the
            // first one.
            doc.Validate(schemas, (o, e) => { throw new XmlSchemaValidationException(e.Message, e.Exception); });
        }

        public static void SaveUtf8(XDocument doc, string fileName)
        {
            // The false argument overwrites rather than appends; UTF8Encoding(false) writes no
            // byte order mark.
            using (var writer = new StreamWriter(fileName, false, new UTF8Encoding(false)))
            {
                doc.Save(writer);
            }
        }

        public static string AttributeValue(this XElement elt, string name, string defaultValue = null)
        {
            var attr = elt.Attribute(name);
            return attr == null ? defaultValue : attr.Value;
        }

        public static int AttributeValue(this XElement elt, string name, int defaultValue)
        {
            var attr = elt.Attribute(name);
            // A present but empty or non-numeric attribute throws FormatException instead of using
            // the default.
            return attr == null ? defaultValue : int.Parse(attr.Value);
        }

        /// <summary>
        /// Reads xs:boolean text: "true"/"1" or "false"/"0".
        /// </summary>
        public static bool ParseXmlBool(this string value)
        {
            // Trimming and lowering first lets " TRUE " parse as true; anything other than true,
            // false, 1 or 0 throws FormatException.
            return XmlConvert.ToBoolean(value.Trim().ToLowerInvariant());
        }

        public static string XPathValue(this XElement elt, string xpath, string defaultValue = null)
        {
            var found = elt.XPathSelectElement(xpath);
            // Returns the first matching element's Value, which joins the text of all its
            // descendants.
            return found == null ? defaultValue : found.Value;
        }

        public static bool XPathValueBool(this XElement elt, string xpath, bool defaultValue)
        {
            var value = XPathValue(elt, xpath);
            return value == null ? defaultValue : ParseXmlBool(value);
        }

        public static int XPathValueInt(this XElement elt, string xpath, int? defaultValue)
        {
            var value = XPathValue(elt, xpath);
            // If the element is missing and defaultValue is null, .Value throws
            // InvalidOperationException.
            return value == null ? defaultValue.Value : int.Parse(value);
        }
    }
}
