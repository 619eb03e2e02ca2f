/*
 * A serializable snapshot of a property set that keeps, for each property, the local
 * PropertyValue, the value the property would take if inherited, and a name for where that
 * inherited value comes from. The snapshot is built from an IPropertySet or read back from JSON.
 * DeserializeJson then runs FixPropertySetFlattened so that literal values regain the types the
 * definition expects. SetNewPropertyValues applies a snapshot back onto a set.
 */
using Microsoft.SqlServer.Management.Smo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;


namespace Lorsalia.Utilities.Generic
{
    public class PropertySetFlattened : IDeepComparable
    {
        public string ClassName { get; set; }
        public Dictionary<string, PropertySetFlattenedItem> PropertyValues { get; set; }

        public PropertySetFlattened()
        {
        }


        /// <summary>
        /// Builds one entry per property definition, keyed by qualified name. The inherited value
        /// is computed with asIfNoLocalValue, so it shows what Inherit would give even when a local
        /// value is set. InheritedFrom holds the source set's PsName, a built-in-default marker
        /// when the chain ends, or a not-inheritable marker when the definition does not allow
        /// Inherit.
        /// </summary>
        public PropertySetFlattened(IPropertySet from, string languageId)
        {
            this.ClassName = from.Definition().GeneratedClassName;
            this.PropertyValues = new Dictionary<string, PropertySetFlattenedItem>();

            foreach (var v in from.PropertyDefinitions())
            {
                var localValue = from.GetLocalPropertyValue(v);
                IPropertySet inheritedFrom;
                string inheritedFromName;
                PropertyValue v2 = from.GetPropertyValueWithInheritance(v.QualifiedName, out inheritedFrom, asIfNoLocalValue: true);
                if (v.AllowableComputation.HasFlag(AllowablePropertyComputation.Inherit))
                {
                    if (inheritedFrom != null)
                    {
                        inheritedFromName = inheritedFrom.PsName;
                    }
                    else
                    {
                        inheritedFromName = "PropertySetInheritedFrom.BuiltInDefault";
                    }
                }
                else
                {
                    inheritedFromName = "PropertySetInheritedFrom.NotInheritable";
                }

                this.PropertyValues.Add(v.QualifiedName, new PropertySetFlattenedItem() { LocalValue = localValue, InheritedValue = v2, InheritedFrom = inheritedFromName });
            }
        }


        #region "IDeepComparable"
        /// <summary>
        /// Equal only when the other object is a PropertySetFlattened with the same class name and
        /// deep-equal entries.
        /// </summary>
        public bool DeepCompare(Object compareTo)
        {
            var other = compareTo as PropertySetFlattened;
            return DeepCompareUtils.Result(other != null &&
                other.ClassName == this.ClassName &&
                DeepCompareUtils.DeepCompare(this.PropertyValues, other.PropertyValues));
        }
        #endregion


        /// <summary>
        /// JSON leaves literals as longs, doubles, strings or JSON containers, so the result is
        /// corrected against the definition before it is returned.
        /// </summary>
        public static PropertySetFlattened DeserializeJson(string json,PropertySetDefinition propertySetDefinition)
        {
            PropertySetFlattened r= JsonConvert.DeserializeObject<PropertySetFlattened>(json);
            r.FixPropertySetFlattened(propertySetDefinition);
            return r;
        }

        private static bool IsNumericType(Type type)
        {
            TypeCode typeCode = Type.GetTypeCode(type);
            switch (typeCode)
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Coerces one literal to the definition's DataType, trying these steps in order: keep
        /// assignable values, parse enum names, narrow numbers to int, convert other IConvertible
        /// values, and re-deserialize JSON containers. Example: 7L for an int property becomes 7,
        /// while 3000000000L overflows and is reported as a NonCriticalUserError.
        /// </summary>
        public static void FixValue(string propertyName, PropertyValue propertyValue, PropertySetDefinition propertySetDefinition)
        {
            var pd = propertySetDefinition[propertyName];

            if (propertyValue.LocalValue == null)
            {
                Debugging.AlwaysAssert(UtilityError.ValueIsNullButTheUnderlyingTypeIsNotNullable,
                                              !pd.DataType.IsValueType);
            }
            else if (!pd.DataType.IsAssignableFrom(propertyValue.LocalValue.GetType()))
            {
                if (pd.DataType.IsEnum)
                {
                    if (propertyValue.LocalValue is string)
                    {
                        propertyValue.LocalValue = Enum.Parse(pd.DataType, (string)propertyValue.LocalValue);
                    }
                    else
                    {
                        Debugging.AlwaysAssert(UtilityError.HowDidWeGetHereWhereAreWeUsingEnumsAsNumbers, false);
                        propertyValue.LocalValue = Enum.ToObject(pd.DataType, propertyValue.LocalValue);
                    }
                }
                else if(propertyValue.LocalValue != null && IsNumericType( propertyValue.LocalValue.GetType()) && pd.DataType==typeof(int))
                {
                    try
                    {
                        propertyValue.LocalValue = Convert.ChangeType(propertyValue.LocalValue, pd.DataType);
                    }
                    catch (OverflowException)
                    {
                        throw new NonCriticalUserError(
                            TranslatableMessage.Create(
                                ValidationErrors.PropertyValueIntOutOfRange,
                                pd.LabelMessageDescriptor));
                    }
                }
                else if (propertyValue.LocalValue is IConvertible)
                {
                    propertyValue.LocalValue = Convert.ChangeType(propertyValue.LocalValue, pd.DataType);
                }
                else if (propertyValue.LocalValue is JContainer) //only multi-valued properties are deserialized this way
                {
                    string s = JsonConvert.SerializeObject(propertyValue.LocalValue);
                    propertyValue.LocalValue = JsonConvert.DeserializeObject(s, pd.DataType);
                }
                else
                {
                    Debugging.AlwaysAssert(UtilityError.CannotConvertFromTo, false, propertyValue.LocalValue.GetType().Name, pd.DataType.Name);
                }
            }
        }
    }
}
