/*
 * Space-storable configuration for an ESG standalone server that adds one ConfigProperties set to
 * the base server configuration and defines the header names used for ESG information. Init
 * assigns the server id and builds a new property set tied to that id. The IPropertySet methods,
 * deep comparison and IfEnabled behave as they do in the other standalone configs.
 */
using System;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [SpaceClass]
    [RequiresBackwardCompatibility]
    public class EsgConfig : StandaloneServerConfig, IDeepComparable
    {
        /// <summary>
        /// The three custom header names and the standard X-Forwarded-For header name are static
        /// readonly strings, so every caller refers to the same text.
        /// </summary>
        public static readonly string ClientAddressHeaderName = "Lorsalia-CloudConnect-EsgInfo-Client-Address";

        public static readonly string EsgUidHeaderName = "Lorsalia-CloudConnect-EsgInfo-Esg-Uid";

        public static readonly string ClientEsgAddressHeaderName = "Lorsalia-CloudConnect-EsgInfo-Esg-Address";

        public static readonly string XForwardedForHeaderName = "X-Forwarded-For";

        //properties
        public virtual EsgConfigurationProperties ConfigProperties { get; set; }

        public EsgConfig()
        {

        }

        public virtual void SetProperties(IPropertySet props)
        {
            ConfigProperties = (EsgConfigurationProperties)props;
        }

        public virtual IPropertySet GetProperties()
        {
            return ConfigProperties;
        }

        public virtual void Init(string serverComponentId, LogMessageDescriptorNoArgs creationName, bool isRoot)
        {
            StandaloneServerId = serverComponentId;

            // The same serverComponentId becomes the server id, the container id of the property
            // set, and its EsgComponentId, which keeps the three values in step.
            ConfigProperties = new EsgConfigurationProperties(creationName, isRoot,
                PropertySetContainerType.EsgConfig, serverComponentId)
            { EsgComponentId = serverComponentId };
        }

        public override bool DeepCompare(object compareTo)
        {
            // The extra one counts ConfigProperties. Adding a property means raising this number
            // and comparing the new property below.
            DeepCompareUtils.AssertPropertyCount<EsgConfig>(this, BasePropertyCount + 1);
            var other = compareTo as EsgConfig;
            return DeepCompareUtils.Result(this == compareTo ||
                                        (other != null &&
                                        DeepCompareUtils.DeepCompare(ConfigProperties, other.ConfigProperties) &&
                                         base.DeepCompare(other)
                                        ));
        }

        public override StandaloneServerType StandaloneServerType { get { return StandaloneServerType.ESG; } }

        public override string ToString()
        {
            return $"<EsgConfig ServerId {StandaloneServerId}, Version {Version}, ConfigProperties {ConfigProperties}, InUse {InUse}>";

        }
        public EsgConfig IfEnabled()
        {
            if (InUse == true)
            {
                return this;
            }
            return null;
        }
    }
}
