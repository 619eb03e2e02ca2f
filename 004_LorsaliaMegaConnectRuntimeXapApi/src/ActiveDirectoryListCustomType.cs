/*
 * Converts an ActiveDirectoryList to and from XML text. ToXml writes one ActiveDirectoryInfo
 * element per entry, and Render turns that into a string. Parse reads those elements back and
 * rebuilds the entries, filling in defaults for the optional elements. Because DefaultSuffix is
 * written through its getter, a derived suffix is stored as an explicit value after a round trip.
 */
using Lorsalia.Utilities.Generic;
using System;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Xml.Linq;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class ActiveDirectoryListCustomType : SimpleTypeInfo<ActiveDirectoryList>
    {
        private static readonly string[] s_NonStandardUpnSuffixesSeparator = new string[] { ";" };

        /// <summary>
        /// Only this instance exists, because the constructor is private.
        /// </summary>
        public static readonly PropertySetTypeInfo CustomType = new ActiveDirectoryListCustomType();

        private ActiveDirectoryListCustomType()
            : base(null, null)
        {
        }

        /// <exception cref="FormatException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public override object Parse(string value)
        {
            var adl = new ActiveDirectoryList();
            if (!String.IsNullOrEmpty(value))
            {
                // Descendants finds entry elements at any depth. DomainName, User, Password,
                // PasswordIsEncrypted, IsSecure, NonStandardUpnSuffixes and DefaultSuffix must
                // each be present, since Element returns null for a missing element and reading
                // Value then throws.
                foreach (XElement ent in XDocument.Parse(value).Descendants("ActiveDirectoryInfo"))
                {
                    var user = ent.Element("User").Value;
                    var password = ent.Element("Password").Value;
                    // A blank user also clears the password, so an entry without credentials never
                    // keeps a stray password. ToXml writes a null User as an empty element, which
                    // comes back here as null.
                    if (String.IsNullOrWhiteSpace(user))
                    {
                        password = null;
                        user = null;
                    }
                    // ValidationContextOptions and AuthenticationOptions may be absent and then
                    // default to Negotiate and the enum default. Enum.Parse accepts the names,
                    // including comma-joined flags, that ToXml writes.
                    String vco = ContextOptions.Negotiate.ToString();
                    if (ent.Elements("ValidationContextOptions").Any())
                    {
                        vco = ent.Element("ValidationContextOptions").Value;
                    }
                    adl.ActiveDirectories.Add(new ActiveDirectoryInfo()
                    {
                        DomainName = ent.Element("DomainName").Value,
                        User = user,
                        Password = password,
                        PasswordIsEncrypted = Boolean.Parse(ent.Element("PasswordIsEncrypted").Value),
                        IsSecure = Boolean.Parse(ent.Element("IsSecure").Value),
                        NonStandardUpnSuffixes = GetNonStandardUpnSuffixes(ent),
                        DefaultSuffix = ent.Element("DefaultSuffix").Value,
                        ValidationContextOptions = (ContextOptions)Enum.Parse(typeof(ContextOptions), vco),
                        AuthenticationOptions = ent.Element("AuthenticationOptions") == null ? default(AuthenticationOptions) :
                            (AuthenticationOptions)Enum.Parse(typeof(AuthenticationOptions), ent.Element("AuthenticationOptions").Value),
                    });
                }
            }
            return adl;
        }

        private static string[] GetNonStandardUpnSuffixes(XElement adi)
        {
            // An empty list and a null array both serialize to "" and both parse back as null.
            // Empty segments are dropped, so "a;;b" gives ["a", "b"] and ";" gives null.
            string c = adi.Element("NonStandardUpnSuffixes").Value.Collapse();
            if (c == "") return null;
            string[] ret = c.Split(s_NonStandardUpnSuffixesSeparator, StringSplitOptions.RemoveEmptyEntries);
            if (ret == null || ret.Length == 0) return null;
            return ret;
        }

        public static XElement ToXml(ActiveDirectoryList list)
        {
            return new XElement("ActiveDirectoryList",
                from info in list.ActiveDirectories
                select new XElement("ActiveDirectoryInfo",
                     new XElement("DomainName", info.DomainName),
                     new XElement("User", info.User),
                     new XElement("Password", info.Password),
                     new XElement("PasswordIsEncrypted", info.PasswordIsEncrypted),
                     new XElement("IsSecure", info.IsSecure),
                     new XElement("ValidationContextOptions", info.ValidationContextOptions),
                     new XElement("DefaultSuffix", info.DefaultSuffix),
                     new XElement("NonStandardUpnSuffixes", info.NonStandardUpnSuffixes != null ?
                        info.NonStandardUpnSuffixes.ConcatenateToString(s_NonStandardUpnSuffixesSeparator[0], Int32.MaxValue) : ""),
                     new XElement("AuthenticationOptions", info.AuthenticationOptions)
                    )
                );
        }

        public override String Render(Object value)
        {
            return ToXml((ActiveDirectoryList)value).ToString();
        }

        public override Object DeepCopy(Object val)
        {
            // The copy is made by serializing the value and reading it back.
            return DeepCopyWithSerialization(val);
        }
    }
}
