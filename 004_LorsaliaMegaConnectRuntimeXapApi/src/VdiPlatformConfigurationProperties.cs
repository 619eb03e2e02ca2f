/*
 * Declares the typed keys for a VDI platform's configuration property set and binds them to a
 * definition loaded from an XML file next to the assembly. Each instance passes the same container
 * type and id to the base set twice, and every instance returns the single static definition.
 */
using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi {
    /// <summary>
    /// Passes false to RequiresBackwardCompatibility, whereas the classes in Eum.cs use the
    /// attribute with no argument.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility( false )]
    public class VdiPlatformConfigurationProperties : SpacePropertySet {
        /// <summary>
        /// No root check is made here, unlike in TenantProperties, so isRoot may be either value.
        /// </summary>
        public VdiPlatformConfigurationProperties( LogMessageDescriptorNoArgs name
                                                 , bool isRoot
                                                 , PropertySetContainerType containerType
                                                 , string containerId ) : base( name
                                                                              , isRoot
                                                                              , containerType
                                                                              , containerId
                                                                              , containerType
                                                                              , containerId ) {
        }


        /// <summary>
        /// Every instance returns the same static definition, so the definition's rules are shared
        /// across all platforms.
        /// </summary>
        override public PropertySetDefinition Definition() {
            return s_PropertySetDefinition;
        }

        public static PropertySetDefinition PropertySetDefinition {
            get {
                return s_PropertySetDefinition;
            }
        }

        /// <summary>
        /// Enabled is the only key here that also allows CommandLine computation besides Normal.
        /// </summary>
        public static readonly PropertySetKey<Boolean> Enabled = PropertySetKey<bool>.Create( "Enabled",
                                                                         AllowablePropertyComputation.Normal | AllowablePropertyComputation.CommandLine);

        public static readonly PropertySetKey<string> PlatformType = PropertySetKey<string>.Create("PlatformType",
                                                                                AllowablePropertyComputation.Normal);

        public static readonly PropertySetKey<string> PlatformName = PropertySetKey<string>.Create("PlatformName",
                                                                            AllowablePropertyComputation.Normal);

        public static readonly PropertySetKey<string> VDIProviderUrl = PropertySetKey<string>.Create("VDIProviderUrl",
                                                                            AllowablePropertyComputation.Normal);

        public static readonly PropertySetKey<string> VDIProviderHostandPort = PropertySetKey<string>.Create("VDIProviderHostandPort",
                                                                            AllowablePropertyComputation.Normal);

        public static readonly PropertySetKey<string> VDIProviderUserName = PropertySetKey<string>.Create("VDIProviderUserName",
                                                                        AllowablePropertyComputation.Normal);

        /// <summary>
        /// The plain and encrypted passwords are separate keys, and nothing in this class converts
        /// one into the other.
        /// </summary>
        public static readonly PropertySetKey<string> VDIProviderUserPassword = PropertySetKey<string>.Create("VDIProviderUserPassword",
                                                                        AllowablePropertyComputation.Normal);

        public static readonly PropertySetKey<string> VDIProviderUserPasswordEncrypted = PropertySetKey<string>.Create("VDIProviderUserPasswordEncrypted",
                                                                        AllowablePropertyComputation.Normal);
        
        /// <summary>
        /// Static initializers run in textual order, so all the keys above exist before this
        /// definition is built. It is built once for the type. Any exception while locating the XML
        /// or building the definition surfaces as a TypeInitializationException on first use of the
        /// class.
        /// </summary>
        private static PropertySetDefinition s_PropertySetDefinition = new PropertySetDefinition(FileUtilities.FindInCurrentAssemblyDirectory("VdiPlatformConfigurationPropertyDefinition.xml", true),
            VdiPlatform.AttributeEvaluationVariables( PropertySetDisplayContext.VdiPlatformDetails, VdiPlatformType.Unmanaged, true ));
    }
}
