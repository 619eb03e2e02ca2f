/*
 * Holds a binding group's id and three property sets: connection settings, resource binding
 * settings and group properties. The Get methods build the first two lazily. They take the owning
 * resource group so that each new set records that group's id as its container and this binding
 * group's id as its parent. Each new set also inherits from the resource group's set of the same
 * kind. DeepCompare and ToString read the stored properties directly, so they see null for any set
 * that no Get call has created yet.
 */
using System;
using Lorsalia.Utilities.Generic;
namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class BindingGroup : IDeepComparable
    {
        public string BindingGroupId { get; set; }
        public ConnectionProperties ConnectionProperties { get; set; }
        /// <summary>
        /// Returns the stored set if there is one. Otherwise it creates a non-root set under a lock
        /// on this instance and links it to resourceGroup.ConnectionProperties. Once the set
        /// exists, the resourceGroup argument is ignored.
        /// </summary>
        public ConnectionProperties GetConnectionProperties(ResourceGroup resourceGroup)
        {
            if (ConnectionProperties == null)
            {
                lock (this)
                {
                    ConnectionProperties = new ConnectionProperties(
                        InstanceLevelPropertySetNames.ConnectionSettings,
                        false,
                        PropertySetContainerType.ResourceGroup,
                        resourceGroup.ResourceGroupId,
                        PropertySetContainerType.BindingGroup,
                        BindingGroupId);
                    // Linking the resource group's set gives the new set somewhere to resolve the
                    // values it does not hold itself.
                    ConnectionProperties.InheritFromPropertySet =
                        resourceGroup.ConnectionProperties;
                }
            }
            return ConnectionProperties;
        }

        public ResourceBindingProperties BindingProperties { get; set; }
        /// <summary>
        /// Follows the same lazy pattern as GetConnectionProperties, for resource binding settings
        /// that inherit from resourceGroup.BindingProperties.
        /// </summary>
        public ResourceBindingProperties GetBindingProperties(ResourceGroup resourceGroup)
        {
            if (BindingProperties == null)
            {
                lock (this)
                {
                    BindingProperties = new ResourceBindingProperties(
                        InstanceLevelPropertySetNames.ResourceBindingSettings,
                        false,
                        PropertySetContainerType.ResourceGroup,
                        resourceGroup.ResourceGroupId,
                        PropertySetContainerType.BindingGroup,
                        BindingGroupId);
                    BindingProperties.InheritFromPropertySet =
                        resourceGroup.BindingProperties;
                }
            }
            return BindingProperties;
        }

        public BindingGroupProperties GroupProperties { get; set; }
        public virtual bool DeepCompare(object compareTo)
        {
            // Fails when BindingGroup's property count differs from four, so adding a property
            // forces this comparison to be updated.
            DeepCompareUtils.AssertPropertyCount<BindingGroup>(this, 4);
            var c = compareTo as BindingGroup;
            // Reference equality is checked first, so comparing an instance with itself returns
            // true without calling DeepCompareUtils.Result.
            if (this == compareTo)
                return true;
            if (c == null)
                return DeepCompareUtils.Result(false);
            return DeepCompareUtils.Result(DeepCompareUtils.DeepCompareUniqueId(BindingGroupId, c.BindingGroupId) &&
                                           DeepCompareUtils.DeepCompare(ConnectionProperties, c.ConnectionProperties) &&
                                           DeepCompareUtils.DeepCompare(BindingProperties, c.BindingProperties) &&
                                           DeepCompareUtils.DeepCompare(GroupProperties, c.GroupProperties));
        }
        public override string ToString()
        {
            return string.Format("<BindingGroup BindingGroupId {0}, ActiveDirectoryName '{1}', DisplayName '{2}', BindingGroupType {3}, ActiveDirectoryDomain '{4}'>",
                                    BindingGroupId,
                                    GroupProperties == null ? null : GroupProperties.GetValue<string>(BindingGroupProperties.ActiveDirectoryName),
                                    GroupProperties == null ? null : GroupProperties.GetValue<string>(BindingGroupProperties.DisplayName),
                                    GroupProperties == null ? BindingGroupType.Unset : GroupProperties.GetValue<BindingGroupType>(BindingGroupProperties.BindingGroupType),
                                    GroupProperties == null ? null : GroupProperties.GetValue<string>(BindingGroupProperties.ActiveDirectoryDomain));
        }
    }
}
