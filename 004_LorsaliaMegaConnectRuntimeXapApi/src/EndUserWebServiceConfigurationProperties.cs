using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Lorsalia.CloudConnect.Utilities;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    /// <summary>
    /// The key names below must match the entries in EndUserWebServicePropertyDefinition.xml.
    /// Because the type is marked for backward compatibility, renaming or removing a key can break
    /// older serialized data and older peers.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class EndUserWebServiceConfigurationProperties : SpacePropertySet
    {
        /// <summary>
        /// Ctor needed by ObjectExtensions.CreateInstance(System.Type, params object[])
        /// </summary>
        /// <param name="name">Used for XAP protocol and logging only - use something appropriate.</param>
        /// <param name="rootOfInheritanceTree">Only the top-most property set in the property set inheritance hierarchy should have this set to <b>true</b> - all others should have it set to <b>false</b>.</param>
        /// <param name="containerType">Type of container of this property set instance.</param>
        /// <param name="containerId">Container ID container of this property set instance (e.g. custom property set on Desktop Group, managed computer, published desktop, managed user, admin user, admin user group, ADNestedComputerOrOuName).</param>
        public EndUserWebServiceConfigurationProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId)
            : base(name, rootOfInheritanceTree, containerType, containerId, containerType, containerId) { }

        /// <summary>
        /// Returns the static definition of the property set type
        /// </summary>
        public override PropertySetDefinition Definition()
        {
            // Returns the one static instance shared by every object of this type, never a copy
            // made per instance.
            return sm_PropertySetDefinition;
        }

        /// <summary>
        /// Defines properties in this property set.  Property names should be the same in their internal use (member names,
        /// property set keys, and property set definition xml).
        /// </summary>
        static readonly PropertySetDefinition sm_PropertySetDefinition =
                                                    new PropertySetDefinition(
                                                        FileUtilities.FindInCurrentAssemblyDirectory("EndUserWebServicePropertyDefinition.xml", true), CcLogFilterCustomType.CustomType);
        /// <summary>
        /// Defines properties in this property set
        /// </summary>
        public static PropertySetDefinition PropertySetDefinition { get { return sm_PropertySetDefinition; } }

        /// <summary>
        /// Returns binding variables that are implicitly (not explicitly) set in the property's constraint
        /// </summary>
        public override IDictionary<string, object> GetImplicitVariableBindings(string propertyName)
        {
            // Each call builds a new dictionary, so the OID and the local DNS name are read again
            // for every property asked about, whatever propertyName is given. Constraints on these
            // keys can refer to the two variable names without setting them.
            return new Dictionary<string, object>
                       {
                           {CloudConnectDefaultSettings.LorsaliaConnectExtensionOidVariableName, CertificateUtilities.GetCertificateExtensionOid(CertificateUtilities.ComponentCertificateOidSuffix.EndUserWebServiceHandler).Value},
                           {"LocalHostDnsName", NetworkUtilities.LocalhostDomainQualifiedName(true) },
                       };
        }

        /// <summary>
        /// UrlHost and CertificateFindValue are the only keys here that allow LocalHostDnsName
        /// computation, which matches the "LocalHostDnsName" binding supplied by
        /// GetImplicitVariableBindings.
        /// </summary>
        public static readonly PropertySetKey<string> UrlHost = PropertySetKey<string>.Create("UrlHost", AllowablePropertyComputation.LocalHostDnsName | AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);//Defaults to .LocalHostDnsName if not set to a valid non-loopback host name or IP address
        public static readonly PropertySetKey<int> UrlPort = PropertySetKey<int>.Create("UrlPort", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> UrlFolder = PropertySetKey<string>.Create("UrlFolder", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<bool> HttpEnabled = PropertySetKey<bool>.Create("HttpEnabled", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<int> HttpPort = PropertySetKey<int>.Create("HttpPort", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> DefaultUrl = PropertySetKey<string>.Create("DefaultUrl", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<X509FindType> CertificateFindBy = PropertySetKey<X509FindType>.Create("CertificateFindBy", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        /// <summary>
        /// CertificateFindValue is matched according to CertificateFindBy, so the two keys are
        /// meant to be changed together. A value valid for one find type may match nothing under
        /// another.
        /// </summary>
        public static readonly PropertySetKey<string> CertificateFindValue = PropertySetKey<string>.Create("CertificateFindValue", AllowablePropertyComputation.LocalHostDnsName | AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);//Used to locate the SSL certificate (for HTTPS enabled) and the Lorsalia Connect Web Service Handler identity certificate (encrypted TCP connections) used in IIS.  Named CertificateFindValueinstead of SslCertificateFindValue because it also relates to the Lorsalia Connect Web Service Handler identity/SSL certificate.  LocalHostDnsName should be used if value left unset or reset.
        public static readonly PropertySetKey<CcLogFilter> LoggingConfiguration = PropertySetKey<CcLogFilter>.Create("LoggingConfiguration", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        /// <summary>
        /// Both keep-alive values are intervals in seconds, as their names state, so any range
        /// check belongs in the constraint in the definition XML.
        /// </summary>
        public static readonly PropertySetKey<int> ClientSessionKeepAliveFrequencySeconds = PropertySetKey<int>.Create("ClientSessionKeepAliveFrequencySeconds", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<int> StandaloneServerKeepAliveFrequencySeconds = PropertySetKey<int>.Create("StandaloneServerKeepAliveFrequencySeconds", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        /// <summary>
        /// The header keys from XFrameOptions to CustomHeaders are stored as raw strings, and this
        /// class applies no escaping or validation of its own.
        /// </summary>
        public static readonly PropertySetKey<string> XFrameOptions = PropertySetKey<string>.Create("XFrameOptions", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> ContentSecurityPolicy = PropertySetKey<string>.Create("ContentSecurityPolicy", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> AccessControlAllowOrigin = PropertySetKey<string>.Create("AccessControlAllowOrigin", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> StrictTransportSecurity = PropertySetKey<string>.Create("StrictTransportSecurity", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<bool> ExcludeServerHeader = PropertySetKey<bool>.Create("ExcludeServerHeader", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> CacheControl = PropertySetKey<string>.Create("CacheControl", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> CustomHeaders = PropertySetKey<string>.Create("CustomHeaders", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        /// <summary>
        /// The minimum-version and installer keys are plain strings, and this class does not check
        /// their format. Any parsing or checking happens in the constraints or in the code that
        /// reads them.
        /// </summary>
        public static readonly PropertySetKey<string> LorsaliaRdpClientMinVersion = PropertySetKey<string>.Create("LorsaliaRdpClientMinVersion", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> LorsaliaRdpClientDownloadPath = PropertySetKey<string>.Create("LorsaliaRdpClientDownloadPath", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> AccessPadWindowsMinVersion = PropertySetKey<string>.Create("AccessPadWindowsMinVersion", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> AccessPadWindows64Installer = PropertySetKey<string>.Create("AccessPadWindows64Installer", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> AccessPadWindows32Installer = PropertySetKey<string>.Create("AccessPadWindows32Installer", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> AccessPadLinuxMinVersion = PropertySetKey<string>.Create("AccessPadLinuxMinVersion", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> AccessPadLinuxInstaller = PropertySetKey<string>.Create("AccessPadLinuxInstaller", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> AccessPadMacMinVersion = PropertySetKey<string>.Create("AccessPadMacMinVersion", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> AccessPadMacInstaller = PropertySetKey<string>.Create("AccessPadMacInstaller", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
        public static readonly PropertySetKey<string> AccessToGoMinVersion = PropertySetKey<string>.Create("AccessToGoMinVersion", AllowablePropertyComputation.Naive | AllowablePropertyComputation.Constraint);
    }
}
