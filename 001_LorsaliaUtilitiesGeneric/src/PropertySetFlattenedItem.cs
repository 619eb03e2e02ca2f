/*
 * Holds one property's entry in a flattened snapshot: its local value, the value it would inherit,
 * and where that comes from. DeepCompare treats two entries as equal only when all three match.
 */
using System;

namespace Lorsalia.Utilities.Generic
{
    public class PropertySetFlattenedItem : IDeepComparable
    {
        public PropertyValue LocalValue { get; set; }
        public string InheritedFrom { get; set; }
        public PropertyValue InheritedValue { get; set; }


        public PropertySetFlattenedItem()
        {
        }

        #region "IDeepComparable"
        public bool DeepCompare(Object compareTo)
        {
            var other = compareTo as PropertySetFlattenedItem;
            return DeepCompareUtils.Result(other != null &&
                other.InheritedFrom == this.InheritedFrom &&
                DeepCompareUtils.DeepCompare(this.LocalValue, other.LocalValue) &&
                DeepCompareUtils.DeepCompare(this.InheritedValue, other.InheritedValue));
        }
        #endregion
    }
}
