/*
 * Writes SAML diagnostics through DebuggingNoTranslate with a "SAML Debug: " prefix, gated by two
 * switches read from environment variables on every access: one for dumping whole XML responses
 * and one for username lookup results.
 */
using Lorsalia.Utilities.Generic;
using System;
using System.Text;
using System.Xml;

namespace Lorsalia.Utilities.Generic
{
    public class SamlDebug
    {
        public static bool AssertionEnabled
        {
            get
            {
                return
                    EnvironmentVariableUtils.GetSystemEnvironmentVariable("EC_DEBUG_SAML_ASSERTION", false, true); // Turned off by default
            }
        }

        public static bool UserEnabled
        {
            get
            {
                return
                    EnvironmentVariableUtils.GetSystemEnvironmentVariable("EC_DEBUG_SAML_USER", false, true); // Turned off by default
            }
        }

        private static void DebugMessage(bool enabled, string fmt, params Object[] args)
        {
            DebuggingNoTranslate.OutputDebugStringPrefix(enabled, "SAML Debug: ", fmt, args);
        }

        /// <summary>
        /// Returns early when assertion output is off, so the indented copy is only built when it
        /// will be shown; the document is then serialised with indentation into a StringBuilder and
        /// output as one message.
        /// </summary>
        public static void Response(XmlDocument xml)
        {
            if (!AssertionEnabled) return;

            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };
            // The writer must be disposed before sb is read, so that its buffered output is
            // flushed.
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                xml.Save(writer);
            }

            DebugMessage(AssertionEnabled, sb.ToString());
        }

        /// <summary>
        /// Writes four lines listing the user found by the claim named usernameClaim, by name and
        /// by NameID.
        /// </summary>
        public static void UserInAssertion(string usernameClaim, string userByClaim, string userByName, string userByNameID)
        {
            if (!UserEnabled) return;

            DebugMessage(UserEnabled, "Username lookup in assertion:");
            DebugMessage(UserEnabled, "    by claim '" + usernameClaim + "': '" + userByClaim + "'");
            DebugMessage(UserEnabled, "    by name: '" + userByName + "'");
            DebugMessage(UserEnabled, "    by nameId: '" + userByNameID + "'");
        }
    }
}
