/*
 * Defines three sets of typed configuration keys. AppDisplayProperties and BindingGroupProperties
 * derive from SpacePropertySet: each loads its definition once from an XML file found in the
 * assembly's directory, returns that shared instance from Definition(), and has a copy constructor
 * taking a ShareMode. AppDisplayProperties keys are all ClientSide, and its definition gets the
 * attribute evaluation variables for RdpApplication resources. BindingGroupProperties mixes Static
 * keys with two rule flags marked ServerSide and Dynamic. CloudConnectBLConfigurationProperties
 * has no base type and no instance fields, so it only names keys and holds no values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using System.Security.Cryptography;
using System.IO;
using System.Linq;


using Lorsalia.Utilities.Generic;
using Lorsalia.CloudConnect.Utilities;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
	[RequiresBackwardCompatibility]
	public class AppDisplayProperties : SpacePropertySet
	{
		/// <summary>
		/// Only a root of the inheritance tree is accepted: AlwaysAssert checks
		/// rootOfInheritanceTree with the RootMustBeTrueForAppDisplayProperties error. As with the
		/// admin settings, the container is passed as its own parent.
		/// </summary>
		public AppDisplayProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId)
			: base(name, rootOfInheritanceTree, containerType, containerId, containerType, containerId)
		{
			Debugging.AlwaysAssert(RuntimeClientServerInterfaceError.RootMustBeTrueForAppDisplayProperties, rootOfInheritanceTree);
		}

		/// <summary>
		/// Copy constructor; the base class uses mode to decide how state from the source set is
		/// shared.
		/// </summary>
		public AppDisplayProperties(AppDisplayProperties from, ShareMode mode)
			: base(from, mode)
		{
		}

		/// <summary>
		/// Here the second argument is the attribute evaluation variables for the RdpApplication
		/// resource type in the ResourceDefinition display context, not a type list or null.
		/// </summary>
		static PropertySetDefinition sm_PropertySetDefinition =
			new PropertySetDefinition(
				FileUtilities.FindInCurrentAssemblyDirectory("ApplicationDisplayPropertyDefinition.xml", true),
				ResourceDefinition.AttributeEvaluationVariables(PropertySetDisplayContext.ResourceDefinition, ResourceType.RdpApplication));

		public override PropertySetDefinition Definition()
		{
			return sm_PropertySetDefinition;
		}

		//Backward compat: property must be implemented!
		public static PropertySetDefinition PropertySetDefinition { get { return sm_PropertySetDefinition; } }

		/// <summary>
		/// Every key in this class is ClientSide. This DisplayName is a separate key object from
		/// BindingGroupProperties.DisplayName, which is Static.
		/// </summary>
		public static readonly PropertySetKey<string> DisplayName = PropertySetKey<string>.Create("DisplayName", AllowablePropertyComputation.ClientSide);
		public static readonly PropertySetKey<string> DisplayPath = PropertySetKey<string>.Create("DisplayPath", AllowablePropertyComputation.ClientSide);
		public static readonly PropertySetKey<string> Description = PropertySetKey<string>.Create("Description", AllowablePropertyComputation.ClientSide);
		public static readonly PropertySetKey<string> ExternVarNames = PropertySetKey<string>.Create("ExternVarNames", AllowablePropertyComputation.ClientSide);
		public static readonly PropertySetKey<string> IconString = PropertySetKey<string>.Create("IconString", AllowablePropertyComputation.ClientSide);
		public static readonly PropertySetKey<int> IconLength = PropertySetKey<int>.Create("IconLength", AllowablePropertyComputation.ClientSide);
		public static readonly PropertySetKey<ApplicationClientType> ClientTypeId = PropertySetKey<ApplicationClientType>.Create("ClientTypeId", AllowablePropertyComputation.ClientSide);
		public static readonly PropertySetKey<bool> ShortcutDesktop = PropertySetKey<bool>.Create("ShortcutDesktop", AllowablePropertyComputation.ClientSide);
		public static readonly PropertySetKey<bool> ShortcutMenuAccessPad = PropertySetKey<bool>.Create("ShortcutMenuAccessPad", AllowablePropertyComputation.ClientSide);
		public static readonly PropertySetKey<bool> ShortcutMenuProgram = PropertySetKey<bool>.Create("ShortcutMenuProgram", AllowablePropertyComputation.ClientSide);
		public static readonly PropertySetKey<string> DisplayFolderPath = PropertySetKey<string>.Create("DisplayFolderPath", AllowablePropertyComputation.ClientSide);
		public static readonly PropertySetKey<bool> ShowInRoot = PropertySetKey<bool>.Create("ShowInRoot", AllowablePropertyComputation.ClientSide);
		public static readonly PropertySetKey<bool> Hidden = PropertySetKey<bool>.Create("Hidden", AllowablePropertyComputation.ClientSide);
	}

	[Serializable]
	[RequiresBackwardCompatibility]
	public class BindingGroupProperties : SpacePropertySet
	{
		public BindingGroupProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId)
			: base(name, rootOfInheritanceTree, containerType, containerId, containerType, containerId)
		{
		}
		/// <summary>
		/// Only this constructor lets the parent differ from the container; the four-argument one
		/// passes the container for both.
		/// </summary>
		public BindingGroupProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId, PropertySetContainerType parentObjectType, string parentObjectId)
			: base(name, rootOfInheritanceTree, containerType, containerId, parentObjectType, parentObjectId)
		{
		}
		public BindingGroupProperties(BindingGroupProperties from, ShareMode mode)
			: base(from, mode)
		{
		}

		/// <summary>
		/// The cast makes the PropertySetDefinition call take the overload that accepts a variable
		/// dictionary, since a bare null could also match other overloads such as the
		/// PropertySetTypeInfo[] one. No evaluation variables are supplied.
		/// </summary>
		static PropertySetDefinition sm_PropertySetDefinition =
			new PropertySetDefinition(
				FileUtilities.FindInCurrentAssemblyDirectory("BindingGroupPropertyDefinition.xml", true),
				(IDictionary<string, object>)null);

		// backwards compatibility support
		public BindingGroupProperties(ConnectionProperties from, ShareMode mode)
			: base(from, mode)
		{
		}

		public override PropertySetDefinition Definition()
		{
			return sm_PropertySetDefinition;
		}

		//Backward compat: property must be implemented!
		public static PropertySetDefinition PropertySetDefinition { get { return sm_PropertySetDefinition; } }

		public static readonly PropertySetKey<string> ActiveDirectoryName = PropertySetKey<string>.Create("ActiveDirectoryName", AllowablePropertyComputation.Static);

		public static readonly PropertySetKey<string> DisplayName = PropertySetKey<string>.Create("DisplayName", AllowablePropertyComputation.Static);
		
		/// <summary>
		/// These two rule flags combine ServerSide and Dynamic. They are the only keys in this file
		/// with more than one computation flag; every other BindingGroupProperties key is Static.
		/// </summary>
		public static readonly PropertySetKey<bool> ActiveDirectoryRule = PropertySetKey<bool>.Create("ActiveDirectoryRule", AllowablePropertyComputation.ServerSide | AllowablePropertyComputation.Dynamic);
		public static readonly PropertySetKey<bool> ConnectionRule = PropertySetKey<bool>.Create("ConnectionRule", AllowablePropertyComputation.ServerSide | AllowablePropertyComputation.Dynamic);
		public static readonly PropertySetKey<BindingGroupType> BindingGroupType = PropertySetKey<BindingGroupType>.Create("BindingGroupType", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<string> ActiveDirectoryDomain = PropertySetKey<string>.Create("ActiveDirectoryDomain", AllowablePropertyComputation.Static);
	}

	/// <summary>
	/// Most key name strings here are lower camel case. The exceptions are
	/// StandaloneServerKeepAliveFrequencySeconds, LoggingConfiguration and
	/// RestartAfterNonRecoverableMirrorErrorMin. The first two use the same name strings as keys in
	/// AdminWebServiceConfigurationProperties.
	/// </summary>
	public class CloudConnectBLConfigurationProperties
	{
		public CloudConnectBLConfigurationProperties()
		{
		}

		public static readonly PropertySetKey<int> StandaloneServerKeepAliveFrequencySeconds = PropertySetKey<int>.Create("StandaloneServerKeepAliveFrequencySeconds", AllowablePropertyComputation.Static);
		
		public static readonly PropertySetKey<int> NumberPartitions = PropertySetKey<int>.Create("numberPartitions", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<int> NumberBackups = PropertySetKey<int>.Create("numberBackups", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<int> NumberGscForThisMachine = PropertySetKey<int>.Create("numberGscForThisMachine", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<bool> UseLocalGsm = PropertySetKey<bool>.Create("useLocalGsm", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<int> MaxInstancesPerMachine = PropertySetKey<int>.Create("maxInstancesPerMachine", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<string> ClusterName = PropertySetKey<string>.Create("clusterName", AllowablePropertyComputation.Static);
		
		public static readonly PropertySetKey<string> SqlServer = PropertySetKey<string>.Create("sqlServer", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<string> SqlDatabase = PropertySetKey<string>.Create("sqlDatabase", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<string> SiteUid = PropertySetKey<string>.Create("siteUid", AllowablePropertyComputation.Static);
		
		public static readonly PropertySetKey<bool> SqlUseWindowsAuthentication = PropertySetKey<bool>.Create("sqlUseWindowsAuthentication", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<string> SqlUser = PropertySetKey<string>.Create("sqlUser", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<string> SqlPassword = PropertySetKey<string>.Create("sqlPassword", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<string> SqlConnectionString = PropertySetKey<string>.Create("sqlConnectionString", AllowablePropertyComputation.Static);

		public static readonly PropertySetKey<CcLogFilter> LoggingConfiguration = PropertySetKey<CcLogFilter>.Create("LoggingConfiguration", AllowablePropertyComputation.Static);
		public static readonly PropertySetKey<int> RestartAfterNonRecoverableMirrorErrorMin = PropertySetKey<int>.Create("RestartAfterNonRecoverableMirrorErrorMin", AllowablePropertyComputation.Static);
	}
}
