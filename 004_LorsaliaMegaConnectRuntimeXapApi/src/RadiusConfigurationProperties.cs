/*
 * Declares the typed keys for RADIUS authentication settings held in a SpacePropertySet. The
 * property set definition is built once from RadiusConfigurationPropertyDefinition.xml in the
 * assembly directory, when the type is initialized. Every instance shares that definition, through
 * both Definition() and the static PropertySetDefinition property. Each key is created with
 * AllowablePropertyComputation.Min, and its name comes from nameof of its own field.
 */
using System;
using System.Collections.Generic;
using System.Net.Radius;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable, RequiresBackwardCompatibility]
    public class RadiusConfigurationProperties : SpacePropertySet
    {
        /// <summary>
        /// Passes the same container type and id to both base parameter pairs. An instance is
        /// therefore its own container on both sides.
        /// </summary>
        public RadiusConfigurationProperties(LogMessageDescriptorNoArgs name, bool rootOfInheritanceTree, PropertySetContainerType containerType, string containerId) 
            : base(name, rootOfInheritanceTree, containerType, containerId, containerType, containerId)
        {
            // rootOfInheritanceTree must be true; a false value fails this assertion.
            Debugging.AlwaysAssert(RuntimeClientServerInterfaceError.RootOfInheritanceTreeMustBeTrueForRadiusConfigurationProperties, rootOfInheritanceTree);
        }

        public override PropertySetDefinition Definition()
        {
            return sm_PropertySetDefinition;
        }

        public static PropertySetDefinition PropertySetDefinition => sm_PropertySetDefinition;

        /// <summary>
        /// Runs in the static initializer, so a failure to locate or load the XML file surfaces at
        /// first use of the type. The cast selects the constructor overload that takes a
        /// dictionary, here given null.
        /// </summary>
        private static readonly PropertySetDefinition sm_PropertySetDefinition = new PropertySetDefinition(FileUtilities.FindInCurrentAssemblyDirectory("RadiusConfigurationPropertyDefinition.xml", true), (IDictionary<string, object>)null);

        
        /// <summary>
        /// nameof ties each key's string name to its field name, so renaming a field also renames
        /// the key.
        /// </summary>
        public static readonly PropertySetKey<bool> UseRadius = PropertySetKey<bool>.Create(nameof(UseRadius), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<string> RadiusHostname = PropertySetKey<string>.Create(nameof(RadiusHostname), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<int> RadiusPort = PropertySetKey<int>.Create(nameof(RadiusPort), AllowablePropertyComputation.Min);
        /// <summary>
        /// The bool key RadiusSharedSecretIsEncrypted below records whether this stored value is in
        /// encrypted form.
        /// </summary>
        public static readonly PropertySetKey<string> RadiusSharedSecret = PropertySetKey<string>.Create(nameof(RadiusSharedSecret), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<bool> RadiusSharedSecretIsEncrypted = PropertySetKey<bool>.Create(nameof(RadiusSharedSecretIsEncrypted), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<int> RadiusSocketTimeoutSec = PropertySetKey<int>.Create(nameof(RadiusSocketTimeoutSec), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<int> RadiusRetries = PropertySetKey<int>.Create(nameof(RadiusRetries), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<string> RadiusDefaultDomain = PropertySetKey<string>.Create(nameof(RadiusDefaultDomain), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<bool> RadiusSendUserDomain = PropertySetKey<bool>.Create(nameof(RadiusSendUserDomain), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<string> RadiusBankPinData = PropertySetKey<string>.Create(nameof(RadiusBankPinData), AllowablePropertyComputation.Min);
        /// <summary>
        /// Typed with the RadiusAuthenticationLayer enums, so only those enum values can be stored
        /// for the method and mode.
        /// </summary>
        public static readonly PropertySetKey<RadiusAuthenticationLayer.AuthMethod> RadiusAuthMethod = PropertySetKey<RadiusAuthenticationLayer.AuthMethod>.Create(nameof(RadiusAuthMethod), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<RadiusAuthenticationLayer.Mode> RadiusMode = PropertySetKey<RadiusAuthenticationLayer.Mode>.Create(nameof(RadiusMode), AllowablePropertyComputation.Min);    
        public static readonly PropertySetKey<string> RadiusRecordingsFolder = PropertySetKey<string>.Create(nameof(RadiusRecordingsFolder), AllowablePropertyComputation.Min);
        /// <summary>
        /// The enum key picks the kind of use condition, and the string key RadiusUseConditionEx
        /// below carries an extra textual value for it.
        /// </summary>
        public static readonly PropertySetKey<RadiusUseConditionType> RadiusUseCondition = PropertySetKey<RadiusUseConditionType>.Create(nameof(RadiusUseCondition), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<string> RadiusUseConditionEx = PropertySetKey<string>.Create(nameof(RadiusUseConditionEx), AllowablePropertyComputation.Min);
        /// <summary>
        /// The client and server IP attribute keys are typed RadiusAttributeType.
        /// RadiusServerIpAddress holds the address itself as a string.
        /// </summary>
        public static readonly PropertySetKey<RadiusAttributeType> RadiusClientIpAttribute = PropertySetKey<RadiusAttributeType>.Create(nameof(RadiusClientIpAttribute), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<RadiusAttributeType> RadiusServerIpAttribute = PropertySetKey<RadiusAttributeType>.Create(nameof(RadiusServerIpAttribute), AllowablePropertyComputation.Min);
        public static readonly PropertySetKey<string> RadiusServerIpAddress = PropertySetKey<string>.Create(nameof(RadiusServerIpAddress), AllowablePropertyComputation.Min);

    }
}
