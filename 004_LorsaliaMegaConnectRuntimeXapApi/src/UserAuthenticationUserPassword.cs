/*
 * Holds a user name, a password and an encryption setting, and maps them to and from a
 * UserPassword element with User, Password and Encryption children.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Linq;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class UserAuthenticationUserPassword : UserAuthenticationMethod
    {
        public UserAuthenticationUserPassword(string user, string password, PasswordEncryption encryption = PasswordEncryption.None)
        {
            User = user;
            Password = password;
            Encryption = encryption;
        }

        internal static bool IsRoot(XElement elt) { return elt.Name == "UserPassword"; }
        /// <summary>
        /// User and Password are required: if either child is missing, Element returns null and
        /// reading Value throws.
        /// </summary>
        internal UserAuthenticationUserPassword(XElement elt)
        {
            User = elt.Element("User").Value;
            Password = elt.Element("Password").Value;
            // Encryption is optional; the default string passed is None's name. Parsing ignores
            // case, so "none" also parses, while an unknown name throws.
            Encryption = (PasswordEncryption)Enum.Parse(typeof(PasswordEncryption), XDocumentUtilities.XPathValue(elt, "Encryption", PasswordEncryption.None.ToString()), true);
        }
        protected override XElement DoToXml()
        {
            // Encryption is always written, so a round trip keeps it.
            return new XElement("UserPassword",
                new XElement("User", User),
                new XElement("Password", Password),
                new XElement("Encryption", Encryption.ToString()));
        }

        internal string User { get; set; }
        internal string Password { get; set; }
        internal PasswordEncryption Encryption { get; set; }

        public override string UserName { get { return User; } }
        public override AuthenticationAlgorithm Algorithm { get { return AuthenticationAlgorithm.UserPassword; } }
    }

}
