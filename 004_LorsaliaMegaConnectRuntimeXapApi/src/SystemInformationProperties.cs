/*
 * Describes a host's system information as a SpacePropertySet: static typed keys name values such
 * as operating system, processors, memory, sessions, drives and status flags, and all instances
 * share one definition. That definition is built once, at type initialization, from
 * SystemInformationPropertyDefinition.xml in the assembly directory. It uses the attribute
 * evaluation variables that AttributeEvaluationVariables returns for the RemoteHost display
 * context. The method is public, so other code can get the variables for any context the same way.
 */
using System;
using Microsoft.Win32;
using Lorsalia.Utilities;
using Lorsalia.Utilities.Generic;
using System.IO;
using Lorsalia.CloudConnect.Utilities;
using System.Collections.Generic;
using NHibernate;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]

    public class SystemInformationProperties: SpacePropertySet
    {
        /// <summary>
        /// Passes the container as both the owning container and the parent object.
        /// </summary>
        public SystemInformationProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId)
            : base(name, rootOfInheritanceTree, containerType, containerId, containerType, containerId) {}

        /// <summary>
        /// Delegates to PropertySetContextHelpers with a new, empty dictionary, so this class adds
        /// no variables of its own to whatever the helper supplies for the given context.
        /// </summary>
        public static IDictionary<string, Object> AttributeEvaluationVariables(PropertySetDisplayContext context)
        {
            return PropertySetContextHelpers.AttributeEvaluationVariables(context, new Dictionary<string, Object>());
        }

        /// <summary>
        /// Each key is built only from its name string and value type, so editing a string gives a
        /// different key while renaming a field does not.
        /// </summary>
        public static readonly PropertySetKey<string> ComputerName = PropertySetKey<string>.Create ("ComputerName");
        public static readonly PropertySetKey<string> Domain = PropertySetKey<string>.Create ("Domain");
        public static readonly PropertySetKey<string> OSManufacturer = PropertySetKey<string>.Create ("OSManufacturer");
        public static readonly PropertySetKey<string> OSName = PropertySetKey<string>.Create ("OSName");
        public static readonly PropertySetKey<string> OSVersion = PropertySetKey<string>.Create ("OSVersion");
		public static readonly PropertySetKey<string> StandaloneServerBuildVersion = PropertySetKey<string>.Create ("StandaloneServerBuildVersion");
        public static readonly PropertySetKey<string> LusMode = PropertySetKey<string>.Create ("LusMode");
        public static readonly PropertySetKey<string> LusList = PropertySetKey<string>.Create ("LusList");
        public static readonly PropertySetKey<int> NumberOfProcessors = PropertySetKey<int>.Create ("NumberOfProcessors");
        public static readonly PropertySetKey<string> Processors = PropertySetKey<string>.Create ("Processors");
        public static readonly PropertySetKey<int> NumberOfLogicalProcessors = PropertySetKey<int>.Create ("NumberOfLogicalProcessors");
        /// <summary>
        /// Memory sizes such as this one, and PageFileSize, are string keys, whereas the limit
        /// MinFreeMemoryMb in ResourceBindingProperties is an int key; any numeric comparison
        /// between them needs a conversion first.
        /// </summary>
        public static readonly PropertySetKey<string> TotalPhysicalMemory = PropertySetKey<string>.Create ("TotalPhysicalMemory");
        public static readonly PropertySetKey<string> FreePhysicalMemory = PropertySetKey<string>.Create ("FreePhysicalMemory");
        public static readonly PropertySetKey<string> TotalVirtualMemory = PropertySetKey<string>.Create ("TotalVirtualMemory");
        public static readonly PropertySetKey<string> FreeVirtualMemory = PropertySetKey<string>.Create ("FreeVirtualMemory");
        /// <summary>
        /// IdlePercent, DiskAvailableTimePercent and NumberRemoteSessions are int keys, the same
        /// value type as MinIdlePercent, MinDiskAvailableTimePercent and MaxNumberRemoteSessions in
        /// ResourceBindingProperties.
        /// </summary>
        public static readonly PropertySetKey<int> IdlePercent = PropertySetKey<int>.Create ("IdlePercent");
        public static readonly PropertySetKey<int> DiskAvailableTimePercent = PropertySetKey<int>.Create ("DiskAvailableTimePercent");
        public static readonly PropertySetKey<bool> IsTerminalServer = PropertySetKey<bool>.Create ("IsTerminalServer");
        public static readonly PropertySetKey<int> NumberRemoteSessions = PropertySetKey<int>.Create ("NumberRemoteSessions");
        public static readonly PropertySetKey<int> NumberOfAllowedSessions = PropertySetKey<int>.Create ("NumberOfAllowedSessions");
        public static readonly PropertySetKey<string> SessionBrokerDrainMode = PropertySetKey<string>.Create ("SessionBrokerDrainMode");
        public static readonly PropertySetKey<string> PageFileSize = PropertySetKey<string>.Create ("PageFileSize");
        public static readonly PropertySetKey<string> LogicalDrives = PropertySetKey<string>.Create ("LogicalDrives");
        public static readonly PropertySetKey<string> Adapters = PropertySetKey<string>.Create ("Adapters");
        public static readonly PropertySetKey<string> Timezone = PropertySetKey<string>.Create ("Timezone");
        public static readonly PropertySetKey<string> Locale = PropertySetKey<string>.Create ("Locale");
        public static readonly PropertySetKey<string> Bios = PropertySetKey<string>.Create ("Bios");
		public static readonly PropertySetKey<string> WindowsDirectory = PropertySetKey<string>.Create ("WindowsDirectory");
        public static readonly PropertySetKey<string> SystemManufacturer = PropertySetKey<string>.Create("SystemManufacturer");
        public static readonly PropertySetKey<string> SystemModel = PropertySetKey<string>.Create("SystemModel");
		public static readonly PropertySetKey<string> SystemType = PropertySetKey<string>.Create("SystemType");
        public static readonly PropertySetKey<bool> IsKerberosSsoInstalled = PropertySetKey<bool>.Create("IsKerberosSsoInstalled");
        public static readonly PropertySetKey<int> ExtendedError = PropertySetKey<int>.Create ("ExtendedError");
        public static readonly PropertySetKey<bool> IsUsable = PropertySetKey<bool>.Create ("IsUsable");
		public static readonly PropertySetKey<bool> IsSuitable = PropertySetKey<bool>.Create ("IsSuitable");
        public static readonly PropertySetKey<string> ErrorMessages = PropertySetKey<string>.Create ("ErrorMessages");

		/// <summary>
		/// Returns the one static definition, the same object the PropertySetDefinition property
		/// gives. Its initializer calls the static AttributeEvaluationVariables method rather than
		/// reading another static field, so it does not depend on the order of field initializers.
		/// An exception there surfaces as a TypeInitializationException on first use of the class.
		/// </summary>
		public override PropertySetDefinition Definition()
		{
			return sm_PropertySetDefinition;
		}

		/// <summary>
		/// Exposes the definition without needing an instance.
		/// </summary>
		public static PropertySetDefinition PropertySetDefinition 
        {
			get
			{
				return sm_PropertySetDefinition;
			}
		}

		// Static, because we need to share this across all instances...
		static PropertySetDefinition sm_PropertySetDefinition = new PropertySetDefinition (
			FileUtilities.FindInCurrentAssemblyDirectory ("SystemInformationPropertyDefinition.xml"),
			AttributeEvaluationVariables(PropertySetDisplayContext.RemoteHost));
	}
}
