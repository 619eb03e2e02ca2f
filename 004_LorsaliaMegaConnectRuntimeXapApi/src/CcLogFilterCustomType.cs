/*
 * Converts a CcLogFilter to and from text made of semicolon-separated module=level pairs. An entry
 * named 'default' sets the default level, and every other name adds a per-module level. Parse
 * rejects malformed input by throwing a TranslationException. Render writes the module entries and
 * then the default, in a form Parse can read back.
 */
using System;
using System.IO;
using Lorsalia.Utilities.Generic;
using Lorsalia.MegaConnect.Runtime.XapApi;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class CcLogFilterCustomType : SimpleTypeInfo<CcLogFilter>
    {
        /// <summary>
        /// The constructor is private, so this field holds the only instance.
        /// </summary>
        public static readonly PropertySetTypeInfo CustomType = new CcLogFilterCustomType();
        private CcLogFilterCustomType() : base(null, null) { }

        private void SyntaxError(string input, string msg)
        {
            throw new TranslationException(
                TranslatableMessage.Create(
                RuntimeClientServerInterfaceException.ForLoggingSyntaxIsModulelevelmodulelevelMustHaveAModuleNamed,
                input, msg, Enum.GetNames(typeof(PriorityLevel)).CslString()));
        }

        /// <summary>
        /// Example: "net = x; Default=y" gives MessageFilter["net"]=x and DefaultLevel=y, where x
        /// and y are PriorityLevel names matched case-insensitively. A repeated name keeps its last
        /// level. An empty string, or any piece without exactly one '=', fails.
        /// </summary>
        public override object Parse(string value)
        {
            bool foundDefaultValue = false;
            var ret = new CcLogFilter();
            foreach (var item in value.Split(';'))
            {
                var nameSplit = item.Split('=');
                if (nameSplit.Length != 2)
                    SyntaxError(value, "");
                string moduleName = nameSplit[0].Trim();
                PriorityLevel level;
                if (!Enum.TryParse(nameSplit[1].Trim(), true, out level))
                    SyntaxError(value, "");
                if (StringUtilities.EqualsInvariantIgnoreCase(moduleName, "default"))
                {
                    foundDefaultValue = true;
                    ret.DefaultLevel = level;
                }
                else
                    ret.MessageFilter[moduleName] = level;
            }
            if (!foundDefaultValue)
                SyntaxError(
                    value,
                    "default level is required. ");
            return ret;
        }

        public override string Render(object value)
        {
            var ccLogFilter = value as CcLogFilter;
            bool first = true;
            using (var sw = new StringWriter())
            {
                foreach (var item in ccLogFilter.MessageFilter)
                {
                    if (!first)
                        sw.WriteLine(";");
                    // Each ';' separator is followed by a line break. Parse's Trim removes it when
                    // the text is read back.
                    sw.Write("{0}={1}", item.Key, item.Value);
                    first = false;
                }
                if (!first)
                    sw.WriteLine(";");
                sw.Write("default={0}", ccLogFilter.DefaultLevel);
                return sw.ToString();
            }
        }
        public override object DeepCopy(object val)
        {
            return DeepCopyWithSerialization(val);
        }
    }
}
