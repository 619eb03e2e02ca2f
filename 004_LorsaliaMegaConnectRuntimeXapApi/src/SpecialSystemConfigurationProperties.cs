/*
 * Holds a serializable translation database and query definition with a deep comparison. ToXml
 * emits only an empty SpecialProperties element and writes neither property.
 */
using System;
using System.Xml.Linq;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class SpecialSystemConfigurationProperties : IDeepComparable
    {
        public TranslationDatabase Translations { get; set; }
        public String QueryDef { get; set; }

        /// <summary>
        /// The count of 2 covers Translations and QueryDef. A null argument is rejected before the
        /// identity check. A QueryDef mismatch returns false directly, skipping Result and the
        /// Translations comparison.
        /// </summary>
        public bool DeepCompare(object compareTo)
        {
            DeepCompareUtils.AssertPropertyCount<SpecialSystemConfigurationProperties>(this, 2);
            var sscp = compareTo as SpecialSystemConfigurationProperties;
            if (sscp == null)
                return DeepCompareUtils.Result(false);
            if (this == sscp)
                return DeepCompareUtils.Result(true);

            return (QueryDef == sscp.QueryDef &&
                DeepCompareUtils.Result(DeepCompareUtils.DeepCompare(Translations, sscp.Translations)));
        }

        public XElement ToXml()
        {
            return new XElement("SpecialProperties");
        }
    }
}
