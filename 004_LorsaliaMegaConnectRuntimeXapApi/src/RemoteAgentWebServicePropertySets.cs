/*
 * Defines the space-stored configuration of a remote agent web service and its property set. The
 * config object extends the standalone server config with one property set, which is set through
 * an untyped setter and compared deeply with the base fields. The property set class shares one
 * static definition loaded from an XML file. It declares typed keys with the computations each
 * allows and supplies two implicit variable bindings. A small serializable list type holds the
 * available web server entries in a public static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorsalia.CloudConnect.Utilities;
using Lorsalia.Utilities.Generic;
using System.Security.Cryptography.X509Certificates;
using GigaSpaces.Core.Metadata;
using GigaSpaces.Core;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    // ******************** //
    // GigaSpace instance //
    // ******************** //	

    [SpaceClass]
    [Serializable]
    [RequiresBackwardCompatibility]
    public class RemoteAgentWebServiceConfig : StandaloneServerConfig, IDeepComparable
    {

        #region Instance Public Client Properties


        /// <summary>
        /// Server specific properties and configuration
        /// </summary>
        public virtual RemoteAgentWebServiceConfigurationProperties ConfigProperties { get; set; }

        #endregion

        #region Public Constructor and Destructor

        /// <summary>
        /// ConfigProperties stays null until SetProperties or the setter assigns it.
        /// </summary>
        public RemoteAgentWebServiceConfig()
        {
            return;
        }

        #endregion

        #region Access Private Data Members

        /// <summary>
        /// Sets the Server's configuration and server specific PropertySets
        /// </summary>
        /// <param name="props">PropertySet.  Cast to correct type, since code clearly doesn't know which type
        /// </param>
        public virtual void SetProperties(IPropertySet props)
		{
			// The direct cast throws InvalidCastException for any other property-set type, while
			// null passes through as null.
			ConfigProperties = (RemoteAgentWebServiceConfigurationProperties) props;
		}

        //******************************************************************//
        //            Gets the configuration properties                     //
        //******************************************************************//
        public virtual IPropertySet GetProperties()
        {
            return ConfigProperties;
        }

        #endregion

        #region Implementation of IDeepComparable

        /// <summary>
        /// Compare for values, not references
        /// </summary>
        /// <param name="compareTo"></param>
        /// <returns></returns>
        public override bool DeepCompare(object compareTo)
        {
            // The property count must equal the base count plus one, so adding a property means
            // raising this number and extending the comparison.
            DeepCompareUtils.AssertPropertyCount<RemoteAgentWebServiceConfig>(this, BasePropertyCount + 1);

            RemoteAgentWebServiceConfig that = compareTo as RemoteAgentWebServiceConfig;
            // Same reference returns true at once; otherwise compareTo must be this type with
            // deeply equal ConfigProperties and equal base fields.
            return DeepCompareUtils.Result(this == compareTo ||
              that != null &&
              DeepCompareUtils.DeepCompare(this.ConfigProperties, that.ConfigProperties) &&
              base.DeepCompare(that)
            );
        }

        #endregion

        #region Overridden Properties

        public override StandaloneServerType StandaloneServerType
        {
            get
            {
                // Fixed server type that identifies this config as the remote agent web service.
                return StandaloneServerType.RemoteAgentWebService;
            }
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Return this RemoteAgentWebServiceConfig object if it is enabled.
        /// Returns null, otherwise
        /// </summary>
        /// <returns>If enabled, returns this RemoteAgentWebServiceConfig object
        /// Else returns null
        /// </returns>
        public RemoteAgentWebServiceConfig IfEnabled()
        {
            // Only an InUse value equal to true returns this; any other value returns null.
            return InUse == true ? this : null;
        }

        #endregion
        #region Debugging Support

        public override string ToString()
        {
            // Prints the server id, version, property set and InUse flag.
            return String.Format(
              "<RemoteAgentWebServiceConfig " +
              "ServerId {0}, " +
              "Version {1}, " +
              "ConfigProperties {2}, InUse {3}" +
              ">",
              StandaloneServerId,
              Version,
              ConfigProperties,
              InUse);
        }

        #endregion
    }
    /// <summary>
    /// Serializable list of available web server entries, created empty.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class RemoteAgentWebServicesAvailable
    {
        public List<String> RemoteAgentWebServers { get; set; }
        public RemoteAgentWebServicesAvailable()
        {
            RemoteAgentWebServers = new List<String>();
        }
        public override string ToString()
        {
            // Prints the entry count followed by the entries joined with newline separators.
            return string.Format("<RemoteAgentWebServicesAvailable Count {0}, {1}>",
                RemoteAgentWebServers.Count, RemoteAgentWebServers.ConcatenateToString("\n"));
        }
    }

    /// <summary>
    /// Property set for remote agent web service settings; the same container type and id are
    /// passed to the base twice.
    /// </summary>
    [RequiresBackwardCompatibility]
    [Serializable]
    public class RemoteAgentWebServiceConfigurationProperties : SpacePropertySet
    {
        #region Constructor and Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Descriptive name of this PropertySet</param>
        /// <param name="rootOfInheritanceTree">See base class</param>
        /// <param name="containerType">Type of PropertySetContainer container for this PropertySet</param>
        /// <param name="containerId">Identifier of PropertySetContainer container for this PropertySet</param>
        public RemoteAgentWebServiceConfigurationProperties(
          LogMessageDescriptorNoArgs name,
          bool rootOfInheritanceTree,
            PropertySetContainerType containerType,
            String containerId)
            : base(name, rootOfInheritanceTree, containerType, containerId, containerType, containerId)
        { return; }
        #endregion
        #region Overrides
        /// <summary>
        /// Every instance returns the one shared static definition.
        /// </summary>
        public override PropertySetDefinition Definition()
        {
            return sm_PropertySetDefinition;
        }

        #endregion

        #region Public Static "Client" Properties

        /// <summary>
        /// Use to get the instance of PropertySetDefinition that backs the 
        /// RemoteAgentWebServicePropertyDefinition.xml file (The source of the
        /// PropertySetDefinition)
        /// </summary>
        public static PropertySetDefinition PropertySetDefinition
        {
            get { return sm_PropertySetDefinition; }
        }


        /// <summary>
        /// One public mutable instance shared by all code in the process.
        /// </summary>
        public static RemoteAgentWebServicesAvailable s_CurrentRemoteAgentWebServers = new RemoteAgentWebServicesAvailable();
        #endregion

        #region Private Data Members

        /// <summary>
        /// Loaded once, when the type initializes, from the XML file in the assembly's directory;
        /// if that load throws, first use of the type fails with TypeInitializationException.
        /// </summary>
        static PropertySetDefinition sm_PropertySetDefinition =
          new PropertySetDefinition(
            FileUtilities.FindInCurrentAssemblyDirectory("RemoteAgentWebServicePropertyDefinition.xml"),
              CcLogFilterCustomType.CustomType
              );

        #endregion

        #region Public Static PropertyKeys

        /// <summary>
        /// The canonical name of the Remote Agent Web Service.  
        /// </summary>
        public static readonly PropertySetKey<string> NameForT2 = PropertySetKey<string>.Create(
                  "NameForT2", new AllowablePropertyComputation().LiteralOnly());

        /// <summary>
        /// The protocol, port and folder keys accept literals only, while the host key below also
        /// allows a variable.
        /// </summary>
        public static readonly PropertySetKey<string> UrlProtocol = PropertySetKey<string>.Create(
                "UrlProtocol", new AllowablePropertyComputation().LiteralOnly());

        public static readonly PropertySetKey<string> UrlHost = PropertySetKey<string>.Create(
                "UrlHost", new AllowablePropertyComputation().LiteralVariable());

        public static readonly PropertySetKey<int> UrlPort = PropertySetKey<int>.Create(
                "UrlPort", new AllowablePropertyComputation().LiteralOnly());

        public static readonly PropertySetKey<string> UrlFolder = PropertySetKey<string>.Create(
                "UrlFolder", new AllowablePropertyComputation().LiteralOnly());

        /// <summary>
        /// Holds the standard X509FindType used to search for the certificate, with the value key
        /// that follows as the search input, which may be a variable.
        /// </summary>
        public static readonly PropertySetKey<X509FindType> CertificateFindBy = PropertySetKey<X509FindType>.Create(
          "CertificateFindBy", new AllowablePropertyComputation().LiteralOnly());

        public static readonly PropertySetKey<string> CertificateFindValue = PropertySetKey<string>.Create(
          "CertificateFindValue", new AllowablePropertyComputation().LiteralVariable());

        /// <summary>
        /// Logging filter and keep-alive interval in seconds, both literal only.
        /// </summary>
        public static readonly PropertySetKey<CcLogFilter> LoggingConfiguration = PropertySetKey<CcLogFilter>.Create(
       "LoggingConfiguration", new AllowablePropertyComputation().LiteralOnly());

        public static readonly PropertySetKey<int> StandaloneServerKeepAliveFrequencySeconds = PropertySetKey<int>.Create(
       "StandaloneServerKeepAliveFrequencySeconds", new AllowablePropertyComputation().LiteralOnly());
        #endregion

        #region Implicit variable binding evaluation database space

        /// <summary>
        /// Builds a new dictionary on each call and ignores propertyName. It holds two entries: the
        /// OID of the base component certificate extension under its configured variable name, and
        /// the local host's domain-qualified name under "LocalHostDnsName".
        /// </summary>
        public override IDictionary<string, object> GetImplicitVariableBindings(string propertyName)
        {
            return new Dictionary<string, object>()
        {
            {CloudConnectDefaultSettings.LorsaliaConnectExtensionOidVariableName, CertificateUtilities.GetCertificateExtensionOid(
                    CertificateUtilities.ComponentCertificateOidSuffix.Base).Value},
            {"LocalHostDnsName", NetworkUtilities.LocalhostDomainQualifiedName()}
        };
        }

        #endregion
    }
}
