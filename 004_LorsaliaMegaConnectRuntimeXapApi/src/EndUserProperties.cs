using System;
using System.Collections.Generic;
using Lorsalia.CloudConnect.Utilities;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    /// <summary>
    /// Serialized through the space, and marked for backward compatibility, so key names and types
    /// must stay stable. Renaming a key here without changing EndUserPropertyDefinition.xml breaks
    /// the match between the two.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class EndUserProperties : SpacePropertySet
    {
        public static EndUserProperties Create(string endUserId, List<string> favorites)
        {
            // The end user's ID is the container, and the set is made the root of its inheritance
            // tree, so it does not inherit values from a parent set.
            var eup = new EndUserProperties(InstanceLevelPropertySetNames.EndUserProperties, true, PropertySetContainerType.EndUserConfig, endUserId);
            // Only Favorites is set here; Enabled, ValidIpRestriction and ValidIps stay at
            // whatever the definition gives them. The list is stored as passed in, not copied by
            // this method.
            eup.SetValue(EndUserProperties.Favorites, favorites, false);
            return eup;
        }

        /// <summary>
        /// Ctor needed for XAP protocol
        /// </summary>
        /// <param name="name">Used for XAP protocol and logging only - use something appropriate.</param>
        /// <param name="rootOfInheritanceTree">Only the top-most property set in the property set inheritance hierarchy should have this set to <b>true</b> - all others should have it set to <b>false</b>.</param>
        /// <param name="containerType">Type of container of this property set instance.</param>
        /// <param name="containerId">Container ID container of this property set instance (e.g. custom property set on Desktop Group, managed computer, published desktop, managed user, admin user, admin user group, ADNestedComputerOrOuName).</param>
        public EndUserProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId)
            : base(name, rootOfInheritanceTree, containerType, containerId, containerType, containerId) { }

        /// <summary>
        /// Returns the static definition of the property set type
        /// </summary>
        public override PropertySetDefinition Definition()
        {
            // Goes through the public static property rather than the field, but both return the
            // same shared definition.
            return PropertySetDefinition;
        }

        /// <summary>
        /// Defines properties in this property set.  Property names should be the same in their internal use (member names,
        /// property set keys, and property set definition xml).
        /// </summary>
        static readonly PropertySetDefinition sm_PropertySetDefinition =
                                                new PropertySetDefinition(
                                                    FileUtilities.FindInCurrentAssemblyDirectory("EndUserPropertyDefinition.xml",
                                                                                        true));
        /// <summary>
        /// Defines properties in this property set
        /// </summary>
        public static PropertySetDefinition PropertySetDefinition { get { return sm_PropertySetDefinition; } }
        
        /// <summary>
        /// Each string name must match a property in the definition XML, and the generic type must
        /// match its declared type. Every key here uses only Naive computation and no constraint.
        /// </summary>
        public static readonly PropertySetKey<bool> Enabled = PropertySetKey<bool>.Create("Enabled", AllowablePropertyComputation.Naive);
        public static readonly PropertySetKey<IpRestrictionMode> ValidIpRestriction = PropertySetKey<IpRestrictionMode>.Create("ValidIpRestriction", AllowablePropertyComputation.Naive);
        /// <summary>
        /// ValidIps is one string, not a list, so any splitting into separate addresses is left to
        /// the code that reads it, in line with ValidIpRestriction.
        /// </summary>
        public static readonly PropertySetKey<string> ValidIps = PropertySetKey<string>.Create("ValidIps", AllowablePropertyComputation.Naive);
        public static readonly PropertySetKey<List<string>> Favorites = PropertySetKey<List<string>>.Create("Favorites", AllowablePropertyComputation.Naive);
    }
}
