/*
 * Holds the configuration of the business-logic standalone server as a space object.
 * CloudConnectBLServiceConfig carries the common standalone-server fields from its base plus one
 * property set. CloudConnectBLServiceConfigurationProperties is that set, defined by an XML
 * definition that is loaded once. The property set also converts to and from a DbConfiguration by
 * storing server, database, user, password and an authentication flag under fixed keys, so
 * SetDbConfiguration and GetDbConfiguration must agree on those keys.
 */
using System;
using GigaSpaces.XAP.Space;
using GigaSpaces.XAP.Space.Metadata;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;
using Lorsalia.CloudConnect.Utilities;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [SpaceClass]
    [RequiresBackwardCompatibility]
    public class CloudConnectBLServiceConfig : StandaloneServerConfig, IDeepComparable
    {
        public virtual CloudConnectBLServiceConfigurationProperties ConfigProperties { get; set; }

        public CloudConnectBLServiceConfig()
        {
        }

        public virtual void SetProperties(IPropertySet props)
        {
            // This is an explicit cast: a property set of any other type throws
            // InvalidCastException, while null is stored as null.
            ConfigProperties = (CloudConnectBLServiceConfigurationProperties)props;
        }

        public virtual IPropertySet GetProperties()
        {
            return ConfigProperties;
        }

        public override bool DeepCompare(object _compareTo)
        {
            // The expected count is the base class's count plus ConfigProperties, so adding a
            // property here without updating the number trips the assertion.
            DeepCompareUtils.AssertPropertyCount<CloudConnectBLServiceConfig>(this, BasePropertyCount + 1);
            CloudConnectBLServiceConfig compareTo = _compareTo as CloudConnectBLServiceConfig;
            return DeepCompareUtils.Result(
                this == _compareTo ||
                (compareTo != null
                    && DeepCompareUtils.DeepCompare(ConfigProperties, compareTo.ConfigProperties)
                    && base.DeepCompare(compareTo)
                ));
        }

        public override StandaloneServerType StandaloneServerType
        {
            get { return StandaloneServerType.CloudConnectBLService; }
        }

        public CloudConnectBLServiceConfig IfEnabled()
        {
            // Returns this only when InUse is set and true; a null InUse counts as disabled, so
            // callers get null in both cases.
            return InUse.HasValue && InUse.Value ? this : null;
        }

        public override string ToString()
        {
            return String.Format("<CloudConnectBLServiceConfig ServerId {0}, Version {1}, ConfigProperties {2}, InUse {3}>",
                                 StandaloneServerId, Version, ConfigProperties, InUse);
        }
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class CloudConnectBLServiceConfigurationProperties : SpacePropertySet
    {
        /// <summary>
        /// Built once during type initialization from the definition file found in the assembly's
        /// directory and shared by every instance. Both the static property and Definition() return
        /// this same object.
        /// </summary>
        static PropertySetDefinition sm_PropertySetDefinition = new PropertySetDefinition(
                FileUtilities.FindInCurrentAssemblyDirectory("CloudConnectBLPropertyDefinition.xml"),
                CcLogFilterCustomType.CustomType);

        public static PropertySetDefinition PropertySetDefinition
        {
            get { return sm_PropertySetDefinition; }
        }

        /// <summary>
        /// The container type and id are passed to the base twice, filling both of its container
        /// pairs with the same values.
        /// </summary>
        public CloudConnectBLServiceConfigurationProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId)
            : base(name, rootOfInheritanceTree, containerType, containerId, containerType, containerId)
        {
        }

        public override PropertySetDefinition Definition()
        {
            return sm_PropertySetDefinition;
        }

        public void SetDbConfiguration(DbConfiguration db)
        {
            // A null or empty user selects Windows authentication, and the user value itself is
            // still stored as given.
            bool windowsAuthentication = string.IsNullOrEmpty(db.User);
            this.SetValue(CloudConnectBLConfigurationProperties.SqlServer, db.Server);
            this.SetValue(CloudConnectBLConfigurationProperties.SqlDatabase, db.Database);
            this.SetValue(CloudConnectBLConfigurationProperties.SqlUser, db.User);
            this.SetValue(CloudConnectBLConfigurationProperties.SqlPassword, db.GetPassword());
            this.SetValue(CloudConnectBLConfigurationProperties.SqlUseWindowsAuthentication, windowsAuthentication);
        }

         public DbConfiguration GetDbConfiguration()
        {
            return GetDbConfiguration(this);
        }

        public static DbConfiguration GetDbConfiguration(IPropertySet props)
        {
             // Reads back the keys written by SetDbConfiguration. The authentication flag comes
             // from its stored value, not from whether the user is empty.
             bool windowsAuthentication = props.GetValue<bool>(CloudConnectBLConfigurationProperties.SqlUseWindowsAuthentication);
            return new DbConfiguration(
                                        props.GetValue<string>(CloudConnectBLConfigurationProperties.SqlServer),
                                        props.GetValue<string>(CloudConnectBLConfigurationProperties.SqlDatabase),
                                        props.GetValue<string>(CloudConnectBLConfigurationProperties.SqlUser),
                                        props.GetValue<string>(CloudConnectBLConfigurationProperties.SqlPassword),
                                        windowsAuthentication,
                                        null,
                                        typeof(CloudConnectSystemConfiguration).Assembly
                );
        }
    }
}
