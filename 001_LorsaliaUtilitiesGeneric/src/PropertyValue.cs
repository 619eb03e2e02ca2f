using System;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// The local value of one property: how it is computed and the literal value, variable name or formula text.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class PropertyValue : IDeepComparable
    {
        public PropertyComputation ComputeBy { get; set; }

        public object LocalValue { get; set; }

        public PropertyValue()
        {
        }

        /// <summary>
        /// inherit: a placeholder that takes its value from the parent set; otherwise a copy of the built-in default.
        /// </summary>
        public PropertyValue(PropertyDefinition def, bool inherit)
        {
            ComputeBy = inherit ? PropertyComputation.Inherit : def.BuiltInDefault.ComputeBy;
            LocalValue = inherit ? null : def.BuiltInDefault.LocalValue;
        }

        /// <summary>
        /// New object with the same computation and the same LocalValue reference.
        /// </summary>
        public PropertyValue ShallowCopy()
        {
            return new PropertyValue { ComputeBy = ComputeBy, LocalValue = LocalValue };
        }

        public bool DeepCompare(object compareTo)
        {
            var other = compareTo as PropertyValue;
            return DeepCompareUtils.Result(other != null && other.ComputeBy == ComputeBy && DeepCompareUtils.DeepCompare(LocalValue, other.LocalValue));
        }

        public override string ToString()
        {
            return string.Format("<PropertyValue {0} '{1}'>", ComputeBy, LocalValue);
        }
    }
}
