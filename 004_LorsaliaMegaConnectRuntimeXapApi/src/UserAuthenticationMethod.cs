/*
 * Turns a user authentication setting into XML and back. ToXml wraps the subclass's element in an
 * Authentication root. Create checks that the root has exactly one child and builds the first
 * subclass whose IsRoot accepts that child's name. Subclasses supply the inner element, the user
 * name and the algorithm.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public abstract class UserAuthenticationMethod
    {
        public const string ROOT_XML_ELEMENT = "Authentication";

        protected abstract XElement DoToXml();
        /// <summary>
        /// For a password method the result is an Authentication element holding one UserPassword
        /// element, which is the shape Create reads.
        /// </summary>
        public XElement ToXml()
        {
            return new XElement(ROOT_XML_ELEMENT, DoToXml());
        }
        public static UserAuthenticationMethod Create(XElement elt)
        {
            DebuggingNoTranslate.AlwaysAssert(elt.Name == ROOT_XML_ELEMENT, string.Format("Unexpected AuthenticationInfo <{0}>", elt.Name));
            DebuggingNoTranslate.AlwaysAssert(elt.Elements().Count() == 1, $"<{ROOT_XML_ELEMENT}> should have exactly one child");

            // If the count assertion returns, Single still throws on zero or several children.
            var child = elt.Elements().Single();
            if (UserAuthenticationUserPassword.IsRoot(child))
                return new UserAuthenticationUserPassword(child);
            if (UserAuthenticationKerberos.IsRoot(child))
                return new UserAuthenticationKerberos(child);
            if (UserAuthenticationOAuth.IsRoot(child))
                return new UserAuthenticationOAuth(child);
            if (UserAuthenticationSAML.IsRoot(child))
                return new UserAuthenticationSAML(child);
            if (IisWithWindowsAuthentication.IsRoot(child))
                return new IisWithWindowsAuthentication(child);

            // If this assertion returns, an unknown child name yields null.
            DebuggingNoTranslate.AlwaysAssert(false, string.Format("Unexpected AuthenticationInfo <{0}>", child));
            return null;
        }

        protected UserAuthenticationMethod() { }

        public abstract string UserName { get; }
        public abstract AuthenticationAlgorithm Algorithm { get; }
    }
}
