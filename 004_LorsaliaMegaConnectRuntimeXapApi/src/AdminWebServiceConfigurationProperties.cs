/*
 * Declares the typed setting keys for the admin web service and ties them to a property set
 * definition loaded from an XML file found in the assembly's directory. Every instance returns one
 * static definition, built when the type is initialized, with CcLogFilterCustomType registered as
 * an extra property type. GetImplicitVariableBindings supplies two variables: the value of an
 * admin-service certificate extension OID and the local host's domain-qualified DNS name. All keys
 * are marked Static except UrlHost and CertificateFindValue, which are Dynamic.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;


using Lorsalia.Utilities.Generic;
using Lorsalia.CloudConnect.Utilities;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
	[RequiresBackwardCompatibility]
	public class AdminWebServiceConfigurationProperties : SpacePropertySet
	{
		/// <summary>
		/// The container type and id are passed twice because the base constructor's last two
		/// arguments are the parent object type and id, as the six-argument BindingGroupProperties
		/// constructor shows. The container is therefore its own parent.
		/// </summary>
		public AdminWebServiceConfigurationProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId)
			: base(name, rootOfInheritanceTree, containerType, containerId, containerType, containerId)
		{
		}

		/// <summary>
		/// Built once at type initialization and shared by all instances. The second argument adds
		/// CcLogFilterCustomType.CustomType to the definition's type information.
		/// </summary>
		static PropertySetDefinition sm_PropertySetDefinition =
			new PropertySetDefinition(
				FileUtilities.FindInCurrentAssemblyDirectory("AdminWebServicePropertyDefinition.xml", true),
				new PropertySetTypeInfo[] { CcLogFilterCustomType.CustomType });

		public override PropertySetDefinition Definition()
		{
			return sm_PropertySetDefinition;
		}

		//Backward compat: property must be implemented!
		public static PropertySetDefinition PropertySetDefinition { get { return sm_PropertySetDefinition; } }

		/// <summary>
		/// Ignores propertyName and builds a new dictionary on each call, so every property gets
		/// the same two bindings. The first entry is keyed by the shared
		/// CloudConnectDefaultSettings variable name and holds the Value of the extension OID for
		/// the AdminService component. LocalHostDnsName holds the local host's domain-qualified
		/// name.
		/// </summary>
		public override IDictionary<string, object> GetImplicitVariableBindings(string propertyName)
		{
			return new Dictionary<string, object>
				{
					{ CloudConnectDefaultSettings.LorsaliaConnectExtensionOidVariableName, CertificateUtilities.GetCertificateExtensionOid(CertificateUtilities.ComponentCertificateOidSuffix.AdminService).Value },
					{ "LocalHostDnsName", NetworkUtilities.LocalhostDomainQualifiedName(true) },
				};
		}

		public static readonly PropertySetKey<string> UrlProtocol = PropertySetKey<string>.Create("UrlProtocol", AllowablePropertyComputation.Static);
		/// <summary>
		/// Marked Dynamic, unlike the Static protocol, port and folder keys beside it.
		/// </summary>
		public static readonly PropertySetKey<string> UrlHost = PropertySetKey<string>.Create("UrlHost", AllowablePropertyComputation.Dynamic);
		public static readonly PropertySetKey<int> UrlPort = PropertySetKey<int>.Create("UrlPort", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<string> UrlFolder = PropertySetKey<string>.Create("UrlFolder", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<X509FindType> CertificateFindBy = PropertySetKey<X509FindType>.Create("CertificateFindBy", AllowablePropertyComputation.Static);
		/// <summary>
		/// Read together with CertificateFindBy, whose X509FindType sets how this Dynamic value is
		/// matched when a certificate is searched for.
		/// </summary>
		public static readonly PropertySetKey<string> CertificateFindValue = PropertySetKey<string>.Create("CertificateFindValue", AllowablePropertyComputation.Dynamic);
		public static readonly PropertySetKey<CcLogFilter> LoggingConfiguration = PropertySetKey<CcLogFilter>.Create("LoggingConfiguration", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<int> StandaloneServerKeepAliveFrequencySeconds = PropertySetKey<int>.Create("StandaloneServerKeepAliveFrequencySeconds", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<int> AdminIdleTimeoutSeconds = PropertySetKey<int>.Create("AdminIdleTimeoutSeconds", AllowablePropertyComputation.Static);
        public static readonly PropertySetKey<int> AdminIdleWarningSeconds = PropertySetKey<int>.Create("AdminIdleWarningSeconds", AllowablePropertyComputation.Static);
        public static readonly PropertySetKey<int> DashboardRefreshSeconds = PropertySetKey<int>.Create("DashboardRefreshSeconds", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<int> AnalyticsHttpsPort = PropertySetKey<int>.Create("AnalyticsHttpsPort", AllowablePropertyComputation.Static);
		#region Security settings (Static)
		public static readonly PropertySetKey<string> XFrameOptions = PropertySetKey<string>.Create("XFrameOptions", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<string> ContentSecurityPolicy = PropertySetKey<string>.Create("ContentSecurityPolicy", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<string> AccessControlAllowOrigin = PropertySetKey<string>.Create("AccessControlAllowOrigin", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<string> StrictTransportSecurity = PropertySetKey<string>.Create("StrictTransportSecurity", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<bool> ExcludeServerHeader = PropertySetKey<bool>.Create("ExcludeServerHeader", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<string> CacheControl = PropertySetKey<string>.Create("CacheControl", AllowablePropertyComputation.Static);
		#endregion
	}
}
