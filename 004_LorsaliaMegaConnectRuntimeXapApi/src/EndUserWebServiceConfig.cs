/*
 * Space-storable configuration for an end-user web service standalone server that adds one
 * ConfigProperties set to the base server configuration. Callers set and read that set through the
 * IPropertySet methods, compare instances deeply, and use IfEnabled to drop configurations that
 * are not in use.
 */
using System;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [SpaceClass]
    [RequiresBackwardCompatibility]
    public class EndUserWebServiceConfig : StandaloneServerConfig
    {
        public virtual EndUserWebServiceConfigurationProperties ConfigProperties { get; set; }

        public EndUserWebServiceConfig()
        {
        }

        public virtual void SetProperties(IPropertySet props)
        {
            // The cast throws InvalidCastException for any other IPropertySet type, and a null
            // argument clears the properties.
            ConfigProperties = (EndUserWebServiceConfigurationProperties)props;
        }

        public virtual IPropertySet GetProperties()
        {
            return ConfigProperties;
        }

        public override bool DeepCompare(object compareTo)
        {
            // The extra one counts ConfigProperties. Adding a property here means raising this
            // count and extending the comparison below.
            DeepCompareUtils.AssertPropertyCount<EndUserWebServiceConfig>(this, BasePropertyCount + 1);
            var other = compareTo as EndUserWebServiceConfig;
            return DeepCompareUtils.Result(this == compareTo ||
                                        (other != null &&
                                        DeepCompareUtils.DeepCompare(ConfigProperties, other.ConfigProperties) &&
                                         base.DeepCompare(other)
                                        ));
        }

        public override StandaloneServerType StandaloneServerType { get { return StandaloneServerType.EndUserWebService; } }

        public override string ToString()
        {
            return $"<EndUserWebServiceConfig ServerId {StandaloneServerId}, Version {Version}, ConfigProperties {ConfigProperties}, InUse {InUse}>";
        }

        public EndUserWebServiceConfig IfEnabled()
        {
            // The config is kept only when InUse equals true; otherwise null is returned, so
            // callers can chain null checks on the result.
            if (InUse == true)
            {
                return this;
            }
            return null;
        }
    }
}
