/*
 * Declares two property-set types for a resource. Each is a SpacePropertySet subclass that names
 * its stored properties with static typed keys and ties every instance to one definition loaded
 * from an XML file in the current assembly's directory. ResourceAppBasicProperties holds
 * descriptive and shortcut settings. ResourceBindingProperties holds host-selection limits, gives
 * all of its keys the same two computation flags, and supplies one implicit variable binding. In
 * both classes the keys are declared above the static definition field, so static initialization,
 * which runs in textual order, creates every key before the definition is built.
 */
using System.Collections.Generic;
using System;

using Lorsalia.Utilities.Generic;
using Lorsalia.CloudConnect.Utilities;

namespace Lorsalia.MegaConnect.Runtime.XapApi {
	
	/// <summary>
	/// Uses RequiresBackwardCompatibility with the argument false, unlike the other classes in
	/// these files, which use the attribute without an argument.
	/// </summary>
	[Serializable]
	[RequiresBackwardCompatibility(false)]
	public class ResourceAppBasicProperties: SpacePropertySet
	{
		/// <summary>
		/// Passes containerType and containerId twice, so the base gets the same container as both
		/// owning container and parent object; a set whose parent differs cannot be built with this
		/// constructor.
		/// </summary>
		public ResourceAppBasicProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId)
			: base (name, rootOfInheritanceTree, containerType, containerId, containerType, containerId) {}

		/// <summary>
		/// Each key is built only from its name string and type argument, and the field name plays
		/// no part in it: renaming a field keeps the key, while editing the string gives a
		/// different key.
		/// </summary>
		public static readonly PropertySetKey<String> Icon = PropertySetKey<String>.Create ("icon");
		public static readonly PropertySetKey<bool> Enabled = PropertySetKey<bool>.Create ("enabled");
		public static readonly PropertySetKey<String> Name = PropertySetKey<String>.Create ("name");
		public static readonly PropertySetKey<string> Location = PropertySetKey<string>.Create ("location");
		/// <summary>
		/// The key's name is the string working_S_directory, not the field name.
		/// </summary>
		public static readonly PropertySetKey<string> WorkingDirectory = PropertySetKey<string>.Create ("working_S_directory");
		public static readonly PropertySetKey<string> Parameters = PropertySetKey<string>.Create ("parameters");
		public static readonly PropertySetKey<string> Description = PropertySetKey<string>.Create ("description");
		/// <summary>
		/// This key has no computation flags; ResourceBindingProperties declares its own
		/// RestrictViaActiveDirectory with the same name string but with both flags, as a separate
		/// static field.
		/// </summary>
		public static readonly PropertySetKey<string> RestrictViaActiveDirectory = PropertySetKey<string>.Create ("RestrictViaActiveDirectory");
		public static readonly PropertySetKey<bool> ShortcutDesktop = PropertySetKey<bool>.Create ("ShortcutDesktop");
		public static readonly PropertySetKey<bool> ShortcutMenuAccessPad = PropertySetKey<bool>.Create ("ShortcutMenuAccessPad");
        public static readonly PropertySetKey<bool> ShortcutMenuProgram = PropertySetKey<bool>.Create("ShortcutMenuProgram");
        public static readonly PropertySetKey<string> DisplayFolderPath = PropertySetKey<string>.Create ("DisplayFolderPath");
		public static readonly PropertySetKey<bool> Hidden = PropertySetKey<bool>.Create ("Hidden");

        public static readonly PropertySetKey<string> Id = PropertySetKey<string>.Create ("id");

		public static readonly PropertySetKey<List<ItemDescriptor>> ResourceGroups = PropertySetKey<List<ItemDescriptor>>.Create ("resource_S_groups");

		/// <summary>
		/// Returns the one definition shared by all instances, the same object the static
		/// PropertySetDefinition property gives. It is built once, at type initialization, from
		/// ResourceAppBasicPropertyDefinition.xml, the attribute evaluation variables for the
		/// ResourceDefinition context of an RdpApplication resource, and the two
		/// ItemDescriptorTypeInfo custom types. If building it throws, first use of the class
		/// raises a TypeInitializationException.
		/// </summary>
		public override PropertySetDefinition Definition ()
		{
			return sm_PropertySetDefinition;
		}

		/// <summary>
		/// Gives callers the definition without needing an instance.
		/// </summary>
		public static PropertySetDefinition PropertySetDefinition
		{
			get
			{
				return sm_PropertySetDefinition;
			}
		}

		// Static, because we need to share this across all instances...
		static PropertySetDefinition sm_PropertySetDefinition = new PropertySetDefinition
		(
			FileUtilities.FindInCurrentAssemblyDirectory ("ResourceAppBasicPropertyDefinition.xml"),
			ResourceDefinition.AttributeEvaluationVariables (PropertySetDisplayContext.ResourceDefinition, ResourceType.RdpApplication),
			ItemDescriptorTypeInfo.CustomType,
			ItemDescriptorTypeInfo.CustomTypeList
		);

	} // class ResourceAppBasicProperties

    /// <summary>
    /// Unlike ResourceAppBasicProperties, this class adds a constructor with a separate parent and
    /// a constructor that starts from an existing set.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]

    public class ResourceBindingProperties: SpacePropertySet
    {
        public ResourceBindingProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId)
            : base(name, rootOfInheritanceTree, containerType, containerId, containerType, containerId)
        {
        }

        /// <summary>
        /// Lets the parent object differ from the container by passing parentObjectType and
        /// parentObjectId to the base unchanged.
        /// </summary>
        public ResourceBindingProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId, PropertySetContainerType parentObjectType, string parentObjectId)
            : base(name, rootOfInheritanceTree, containerType, containerId, parentObjectType, parentObjectId)
		{
		}

		/// <summary>
		/// Builds a set from an existing one; the base constructor decides, according to mode, how
		/// the new set relates to the values of from.
		/// </summary>
		public ResourceBindingProperties(ResourceBindingProperties from, ShareMode mode)
			: base(from, mode)
		{
			
		}

        /// <summary>
        /// Both flags are combined with a bitwise OR, so this key allows computation from both
        /// sources at once. Its name string Enabled differs in case from the enabled key of
        /// ResourceAppBasicProperties.
        /// </summary>
        public static readonly PropertySetKey<bool> Enabled = PropertySetKey<bool>.Create ("Enabled", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<string> HostRestriction = PropertySetKey<string>.Create ("HostRestriction", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<int> MinFreeMemoryMb = PropertySetKey<int>.Create ("MinFreeMemoryMb", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<int> MinIdlePercent = PropertySetKey<int>.Create ("MinIdlePercent", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<int> MinDiskAvailableTimePercent = PropertySetKey<int>.Create ("MinDiskAvailableTimePercent", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<int> MaxNumberRemoteSessions = PropertySetKey<int>.Create ("MaxNumberRemoteSessions", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<int> MinFreeDiskCGB = PropertySetKey<int>.Create ("MinFreeDiskCGB", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<int> MinFreeDiskDGB = PropertySetKey<int>.Create ("MinFreeDiskDGB", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		/// <summary>
		/// The field and its value type share the name ResourceLaunchMode; inside the type argument
		/// the name resolves to the type, because only types are looked up there.
		/// </summary>
		public static readonly PropertySetKey<ResourceLaunchMode> ResourceLaunchMode = PropertySetKey<ResourceLaunchMode>.Create ("ResourceLaunchMode", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<bool> ReconnectIfPossible = PropertySetKey<bool>.Create ("ReconnectIfPossible", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<bool> PreferHostWithExistingSession = PropertySetKey<bool>.Create ("PreferHostWithExistingSession", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<bool> UseConnectionSharingIfPossible = PropertySetKey<bool>.Create ("UseConnectionSharingIfPossible", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<bool> IgnoreConditionsOnWorkstations = PropertySetKey<bool>.Create ("IgnoreConditionsOnWorkstations", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<bool> AllowAppsOnWorkstations = PropertySetKey<bool>.Create ("AllowAppsOnWorkstations", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<string> RestrictViaActiveDirectory = PropertySetKey<string>.Create ("RestrictViaActiveDirectory", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<bool> AssumeAvailableEverywhere = PropertySetKey<bool>.Create ("AssumeAvailableEverywhere", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
		public static readonly PropertySetKey<int> SessionLimit = PropertySetKey<int>.Create ("SessionLimit", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);
        public static readonly PropertySetKey<string> RestrictToHosts = PropertySetKey<string>.Create("RestrictToHosts", AllowablePropertyComputation.FromRemoteHostPropertySetBindsAsRoot | AllowablePropertyComputation.FromLocalContainerPropertySetBindsAsRoot);

        /// <summary>
        /// Ignores propertyName and returns the same single binding for every property: the
        /// variable named by CloudConnectTestSettings.AdComputerNameAttribute, mapped to the fixed
        /// text "&lt;user specific host&gt;".
        /// </summary>
        public override IDictionary<string, object> GetImplicitVariableBindings(string propertyName)
        {
            // Each call builds a new dictionary, so a caller that changes the result does not
            // alter what later calls return.
            var implicitBindings = new Dictionary<string, object>();
            implicitBindings[CloudConnectTestSettings.AdComputerNameAttribute] = "<user specific host>";

            return implicitBindings;
        }

		/// <summary>
		/// Returns the shared definition. It is built from ResourceBindingPropertyDefinition.xml
		/// with the same attribute evaluation variables as ResourceAppBasicProperties, but without
		/// the ItemDescriptorTypeInfo arguments.
		/// </summary>
		public override PropertySetDefinition Definition ()
		{
			return sm_PropertySetDefinition;
		}

		public static PropertySetDefinition PropertySetDefinition
		{
			get
			{
				return sm_PropertySetDefinition;
			}
		}

		// Static, because we need to share this across all instances...
		static PropertySetDefinition sm_PropertySetDefinition = new PropertySetDefinition
		(
			FileUtilities.FindInCurrentAssemblyDirectory ("ResourceBindingPropertyDefinition.xml"),
			ResourceDefinition.AttributeEvaluationVariables (PropertySetDisplayContext.ResourceDefinition, ResourceType.RdpApplication)
		);

	} // class ResourceBindingProperties
}
