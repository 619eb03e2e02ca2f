/*
 * Declares three static classes of log message descriptors, all of the no-argument type and built
 * the same way as the other descriptor classes. Each key joins the declaring class name and the
 * field name with a dot through nameof. Several field names recur across the classes, and the
 * class name prefix is the only thing keeping their keys apart. The classes hold no state, have no
 * methods and do not refer to each other, and each field is created during its own class's static
 * field initialization.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    /// <summary>
    /// Eleven entries, and every one except SystemProperties is also declared under the same field
    /// name in InstanceLevelPropertySetNames.
    /// </summary>
    [LogMessageDescriptors]
    public static class SystemLevelPropertySetNames
    {
        public static LogMessageDescriptorNoArgs SystemProperties =
        new LogMessageDescriptorNoArgs(nameof(SystemLevelPropertySetNames) + "." + nameof(SystemProperties));

        public static LogMessageDescriptorNoArgs RadiusProperties =
        new LogMessageDescriptorNoArgs(nameof(SystemLevelPropertySetNames) + "." + nameof(RadiusProperties));

        public static LogMessageDescriptorNoArgs ESGSettings =
        new LogMessageDescriptorNoArgs(nameof(SystemLevelPropertySetNames) + "." + nameof(ESGSettings));

        public static LogMessageDescriptorNoArgs EndUserWebServiceSettings =
        new LogMessageDescriptorNoArgs(nameof(SystemLevelPropertySetNames) + "." + nameof(EndUserWebServiceSettings));

        public static LogMessageDescriptorNoArgs BusinessLogicServiceSettings =
        new LogMessageDescriptorNoArgs(nameof(SystemLevelPropertySetNames) + "." + nameof(BusinessLogicServiceSettings));

        public static LogMessageDescriptorNoArgs RemoteAgentSettings =
        new LogMessageDescriptorNoArgs(nameof(SystemLevelPropertySetNames) + "." + nameof(RemoteAgentSettings));

        public static LogMessageDescriptorNoArgs AdminWebServiceSettings =
        new LogMessageDescriptorNoArgs(nameof(SystemLevelPropertySetNames) + "." + nameof(AdminWebServiceSettings));

        public static LogMessageDescriptorNoArgs RemoteAgentWebServiceSettings =
        new LogMessageDescriptorNoArgs(nameof(SystemLevelPropertySetNames) + "." + nameof(RemoteAgentWebServiceSettings));

        public static LogMessageDescriptorNoArgs RemoteHostSettings =
        new LogMessageDescriptorNoArgs(nameof(SystemLevelPropertySetNames) + "." + nameof(RemoteHostSettings));

        /// <summary>
        /// ResourceBindingSettings, ConnectionSettings and RemoteHostSettings appear in all three
        /// classes. For example, "SystemLevelPropertySetNames.ConnectionSettings" and
        /// "TenantLevelPropertySetNames.ConnectionSettings" differ only in the prefix, so moving a
        /// field to another class changes its key even when the field name stays the same.
        /// </summary>
        public static LogMessageDescriptorNoArgs ResourceBindingSettings =
        new LogMessageDescriptorNoArgs(nameof(SystemLevelPropertySetNames) + "." + nameof(ResourceBindingSettings));

        public static LogMessageDescriptorNoArgs ConnectionSettings =
        new LogMessageDescriptorNoArgs(nameof(SystemLevelPropertySetNames) + "." + nameof(ConnectionSettings));
    }

    /// <summary>
    /// Five entries. TenantProperties and RadiusSettings appear in no other class here, while the
    /// other three share field names with both other classes.
    /// </summary>
    [LogMessageDescriptors]
    public static class TenantLevelPropertySetNames
    {
        public static LogMessageDescriptorNoArgs TenantProperties =
        new LogMessageDescriptorNoArgs(nameof(TenantLevelPropertySetNames) + "." + nameof(TenantProperties));

        public static LogMessageDescriptorNoArgs ResourceBindingSettings =
        new LogMessageDescriptorNoArgs(nameof(TenantLevelPropertySetNames) + "." + nameof(ResourceBindingSettings));

        public static LogMessageDescriptorNoArgs ConnectionSettings =
        new LogMessageDescriptorNoArgs(nameof(TenantLevelPropertySetNames) + "." + nameof(ConnectionSettings));

        /// <summary>
        /// Named RadiusSettings, not RadiusProperties as in the system and instance classes, so its
        /// key differs from theirs in the field part as well as the prefix.
        /// </summary>
        public static LogMessageDescriptorNoArgs RadiusSettings =
        new LogMessageDescriptorNoArgs(nameof(TenantLevelPropertySetNames) + "." + nameof(RadiusSettings));

        public static LogMessageDescriptorNoArgs RemoteHostSettings =
        new LogMessageDescriptorNoArgs(nameof(TenantLevelPropertySetNames) + "." + nameof(RemoteHostSettings));
    }

    /// <summary>
    /// Twenty entries: every system-level name except SystemProperties, in the same order, followed
    /// by names found in neither other class, from RemoteHostGroupSettings through
    /// VdiPlatformSettings.
    /// </summary>
    [LogMessageDescriptors]
    public static class InstanceLevelPropertySetNames
    {
        /// <summary>
        /// Has the same field name as SystemLevelPropertySetNames.RadiusProperties. The two keys
        /// are "InstanceLevelPropertySetNames.RadiusProperties" and
        /// "SystemLevelPropertySetNames.RadiusProperties".
        /// </summary>
        public static LogMessageDescriptorNoArgs RadiusProperties =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(RadiusProperties));

        public static LogMessageDescriptorNoArgs ESGSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(ESGSettings));

        public static LogMessageDescriptorNoArgs EndUserWebServiceSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(EndUserWebServiceSettings));

        public static LogMessageDescriptorNoArgs BusinessLogicServiceSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(BusinessLogicServiceSettings));

        public static LogMessageDescriptorNoArgs RemoteAgentSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(RemoteAgentSettings));

        public static LogMessageDescriptorNoArgs AdminWebServiceSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(AdminWebServiceSettings));

        public static LogMessageDescriptorNoArgs RemoteAgentWebServiceSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(RemoteAgentWebServiceSettings));

        public static LogMessageDescriptorNoArgs RemoteHostSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(RemoteHostSettings));

        public static LogMessageDescriptorNoArgs ResourceBindingSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(ResourceBindingSettings));

        public static LogMessageDescriptorNoArgs ConnectionSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(ConnectionSettings));

        /// <summary>
        /// First of the entries unique to this class. RemoteHostGroupSettings and
        /// RemoteHostGroupStatus further down are two separate descriptors with separate keys.
        /// </summary>
        public static LogMessageDescriptorNoArgs RemoteHostGroupSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(RemoteHostGroupSettings));

        public static LogMessageDescriptorNoArgs ResourceAppBasicSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(ResourceAppBasicSettings));

        public static LogMessageDescriptorNoArgs ResourceDesktopBasicSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(ResourceDesktopBasicSettings));

        public static LogMessageDescriptorNoArgs ResourceGroupBasicSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(ResourceGroupBasicSettings));

        public static LogMessageDescriptorNoArgs BindingGroupSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(BindingGroupSettings));

        public static LogMessageDescriptorNoArgs AppDisplayProperties =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(AppDisplayProperties));

        public static LogMessageDescriptorNoArgs SystemInformationProperties =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(SystemInformationProperties));

        public static LogMessageDescriptorNoArgs EndUserProperties =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(EndUserProperties));
        public static LogMessageDescriptorNoArgs RemoteHostGroupStatus =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(RemoteHostGroupStatus));

        /// <summary>
        /// Last entry. A new instance-level name added after it follows the same pattern, with
        /// nameof naming the new field so its key stays unique within this class.
        /// </summary>
        public static LogMessageDescriptorNoArgs VdiPlatformSettings =
        new LogMessageDescriptorNoArgs(nameof(InstanceLevelPropertySetNames) + "." + nameof(VdiPlatformSettings));
    }
}
