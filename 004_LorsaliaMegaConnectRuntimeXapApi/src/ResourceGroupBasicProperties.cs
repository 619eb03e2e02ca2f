/*
 * Defines the property set of a resource group as a SpacePropertySet subclass whose static keys
 * name its stored properties and whose instances all share one definition. That definition is
 * built once, at type initialization, from ResourceGroupBasicPropertyDefinition.xml in the
 * assembly directory together with the ItemDescriptorTypeInfo custom types; unlike the resource
 * definitions, it gets no attribute evaluation variables.
 */
using System;
using Lorsalia.CloudConnect.Utilities;
using Lorsalia.Utilities;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi {
	[Serializable]
    [RequiresBackwardCompatibility]
	public class ResourceGroupBasicProperties : SpacePropertySet
	{
		/// <summary>
		/// Uses the container as its own parent object.
		/// </summary>
		public ResourceGroupBasicProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId)
			: base(name, rootOfInheritanceTree, containerType, containerId, containerType, containerId) { }

        public static readonly PropertySetKey<bool> Enabled = PropertySetKey<bool>.Create("enabled");
        public static readonly PropertySetKey<string> Name = PropertySetKey<string>.Create("name");
        public static readonly PropertySetKey<string> Description = PropertySetKey<string>.Create("description");
        public static readonly PropertySetKey<bool> ShowInRoot = PropertySetKey<bool>.Create("ShowInRoot");
        public static readonly PropertySetKey<string> DisplayFolderPath = PropertySetKey<string>.Create("DisplayFolderPath");
        public static readonly PropertySetKey<string> Id = PropertySetKey<string>.Create("id");

		/// <summary>
		/// Returns the same static object as the PropertySetDefinition property; a failure while
		/// building it surfaces as a TypeInitializationException on first use of the class.
		/// </summary>
		public override PropertySetDefinition Definition()
		{
			return sm_PropertySetDefinition;
		}

		public static PropertySetDefinition PropertySetDefinition {
			get
			{
				return sm_PropertySetDefinition;
			}
		}

		// Static, because we need to share this across all instances...
		static PropertySetDefinition sm_PropertySetDefinition = new PropertySetDefinition(
			FileUtilities.FindInCurrentAssemblyDirectory("ResourceGroupBasicPropertyDefinition.xml"),
			ItemDescriptorTypeInfo.CustomType,
			ItemDescriptorTypeInfo.CustomTypeList);
	}
}
