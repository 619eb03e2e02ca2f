using System;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi {

    [Serializable]
    [RequiresBackwardCompatibility]
    public class TenantProperties : SpacePropertySet {

        /// <summary>
        /// The same container type and id are passed to the base twice, so this set is its own
        /// container and its own owner.
        /// </summary>
        public TenantProperties( LogMessageDescriptorNoArgs name
                            , bool rootOfInheritanceTree
                            , PropertySetContainerType containerType
                            , string containerId ) : base( name
                                                         , rootOfInheritanceTree
                                                         , containerType
                                                         , containerId
                                                         , containerType
                                                         , containerId ) {
            // Tenant settings sit at the top of the inheritance tree. Constructing one with
            // rootOfInheritanceTree false fails this assertion instead of building a non-root
            // tenant set.
            Debugging.AlwaysAssert( RuntimeClientServerInterfaceError.RootMustBeTrueForTenantProperties
                                  , rootOfInheritanceTree );
        }


        /// <summary>
        /// Every instance shares the single static definition, so the set of keys and their
        /// metadata is the same for all tenants.
        /// </summary>
        override public PropertySetDefinition Definition() {
            return sm_PropertySetDefinition;
        }

        public static PropertySetDefinition PropertySetDefinition {
            get {
                return sm_PropertySetDefinition;
            }
        }

        /// <summary>
        /// Each key's string is the stored name the definition and persisted values are matched by.
        /// The class requires backward compatibility, so renaming the string loses existing values,
        /// while renaming the field does not.
        /// </summary>
        public static readonly PropertySetKey<string> TenantName = PropertySetKey<String>.Create( "TenantName"
                                                                                          , AllowablePropertyComputation.Normal );
        public static readonly PropertySetKey<string> TenantLoginkey = PropertySetKey<string>.Create( "TenantLoginkey"
                                                                                     , AllowablePropertyComputation.Normal );


        // Client Login Enabled if true all users can authenticate from Portal Client or Portal Web Site)
        public static readonly PropertySetKey<Boolean> ClientLoginEnabled = PropertySetKey<Boolean>.Create( "ClientLoginEnabled"
                                                                                        , AllowablePropertyComputation.Normal );


        // should the tenant and all users be prohibited from login if the user doesn't have any applications set
        public static readonly PropertySetKey<Boolean> RejectUsersWithoutApplications = PropertySetKey<Boolean>.Create( "RejectUsersWithoutApplications"
                                                                                                         , AllowablePropertyComputation.Normal );


        //if users can save their password for client login
        public static readonly PropertySetKey<Boolean> AllowSavedPasswords = PropertySetKey<bool>.Create( "AllowSavedPasswords"
                                                                           , AllowablePropertyComputation.Normal );


        // The time in seconds after the end of the Portal NC waiting period during which the Agent should attempt to realize the RDC link and hand
        // off to the Portal NC process. Used when the Portal Client processes, including the OCX ActiveX control initially hosted from the Portal
        // Website, determine that they are to realize a session through running an executable, as opposed to displaying an embedded window, which
        // is always the case for HTML5 sessions, and sometimes for RDP sessions.

        //At that time, the ActiveX control will be killed if it has not already exited.
        // Note that hand-off to the Portal NC process will not occur if it has already detected its exit.

        public static readonly PropertySetKey<int> WebPortalNativeClientLaunchTimeoutSec = PropertySetKey<int>
            .Create("WebPortalNativeClientLaunchTimeoutSec", AllowablePropertyComputation.Normal);


        //Active directory collection
        public static readonly PropertySetKey<ActiveDirectoryList> ActiveDirectories = PropertySetKey<ActiveDirectoryList>
            .Create("ActiveDirectories", AllowablePropertyComputation.Normal);

        //login roles collection
        public static readonly PropertySetKey<LoginRolesList> LoginRoles = PropertySetKey<LoginRolesList>
              .Create("LoginRoles", AllowablePropertyComputation.Normal);


        //Users management - Filter all External Users in or out Active Directory Scope
        public static readonly PropertySetKey<Boolean> EndUserActiveDirectoryRule = PropertySetKey<Boolean>.Create("EndUserActiveDirectoryRule",
            AllowablePropertyComputation.CommandLine | AllowablePropertyComputation.DynamicMethodNotifications);

        /// <summary>
        /// Like EndUserActiveDirectoryRule, this key allows command-line and
        /// dynamic-method-notification computation instead of Normal, unlike most keys here.
        /// </summary>
        public static readonly PropertySetKey<Boolean> EndUserConnectionRule = PropertySetKey<Boolean>.Create("EndUserConnectionRule",
            AllowablePropertyComputation.CommandLine | AllowablePropertyComputation.DynamicMethodNotifications);

        /// <summary>
        /// Held as one string. Any list structure inside it is parsed by the consumer.
        /// </summary>
        public static readonly PropertySetKey<string> AdAttributesOfInterest = PropertySetKey<String>.Create( "AdAttributesOfInterest"
                                                                                         , AllowablePropertyComputation.Normal );


        //if users can publish application from odd workstation
        public static readonly PropertySetKey<Boolean> AllowPublishFromWorkstation = PropertySetKey<bool>.Create( "AllowPublishFromWorkstation"
                                                                             , AllowablePropertyComputation.Normal );


        /// <summary>
        /// The enum type is part of the stored value, so reordering or removing members changes how
        /// existing values read back.
        /// </summary>
        public static readonly PropertySetKey<HostBindingRuleType> HostBindingRuleType = PropertySetKey<HostBindingRuleType>.Create( "HostBindingRuleType"
                                                                                                   , AllowablePropertyComputation.Normal );

        /// <summary>
        /// Kept as text. It is only a pattern once a consumer compiles it, so an invalid pattern is
        /// not rejected at this point.
        /// </summary>
        public static readonly PropertySetKey<string> HostBindingRuleRegex = PropertySetKey<String>.Create( "HostBindingRuleRegex"
                                                                                       , AllowablePropertyComputation.Normal );





        /// <summary>
        /// Together with BlazeFileExpirationSec this controls the files issued for sessions. The
        /// two keys are read independently.
        /// </summary>
        public static readonly PropertySetKey<Boolean> BlazeFileSigning = PropertySetKey<Boolean>
            .Create("BlazeFileSigning",
                    AllowablePropertyComputation.Normal);


        /// <summary>
        /// In seconds, like the other keys ending in Sec.
        /// </summary>
        public static readonly PropertySetKey<int> BlazeFileExpirationSec = PropertySetKey<int>
            .Create("BlazeFileExpirationSec",
                    AllowablePropertyComputation.Normal );



        // When Enabled, provides a lock on the reservation process of launching new sessions. Is only relevant if Remote Hosts are sorted
        // other than as Session Size. Sessions launched via methods that directly identify the Remote Host connected to, via
        // LaunchSessionParametesr.RemoteHostId being specified, are not subject to the lock.



        //new session reservation lock enabled
        public static readonly PropertySetKey<Boolean> NewSessionReservationLockEnabled = PropertySetKey<Boolean>
            .Create("NewSessionReservationLockEnabled",
            AllowablePropertyComputation.Normal);


        //new session reservation lock timeout (if we have an exception and the lock is not cleared when using the lock we still need to free it)
        public static readonly PropertySetKey<Int32> NewSessionReservationTimeSec = PropertySetKey<Int32>
            .Create("NewSessionReservationTimeSec",
            AllowablePropertyComputation.Normal);


       // Maximum time in seconds to wait for the actual creation of a remote session to begin. If NewSessionReservationLockEnabled is false, this is not used. Otherwise it must be stipulated as a positive number

        public static readonly PropertySetKey<int> NewSessionMaxFeedbackTimeSec = PropertySetKey<int>
            .Create("NewSessionMaxFeedbackTimeSec",
                    AllowablePropertyComputation.Normal);

        /// <summary>
        /// This key and ViaEsgForLaunchAnalysis are a pair of inputs describing the client and
        /// route to analyse a launch for.
        /// </summary>
        public static readonly PropertySetKey<PortalClientType> ClientForLaunchAnalysis = PropertySetKey<PortalClientType>
            .Create("ClientForLaunchAnalysis",
                    AllowablePropertyComputation.Normal);

        public static readonly PropertySetKey<bool> ViaEsgForLaunchAnalysis = PropertySetKey<bool>
            .Create("ViaEsgForLaunchAnalysis",
                    AllowablePropertyComputation.Normal);


        /// <summary>
        /// Stored as a free string. Nothing here checks it against a list of languages.
        /// </summary>
        public static readonly PropertySetKey<string> DefaultClientLanguage = PropertySetKey<string>
                  .Create("DefaultClientLanguage",
                  AllowablePropertyComputation.Normal);


        /// <summary>
        /// A free string like DefaultClientLanguage, with no locale validation at this point.
        /// </summary>
        public static readonly PropertySetKey<string> DefaultClientKeyboardLocale = PropertySetKey<string>
                  .Create("DefaultClientKeyboardLocale",
                  AllowablePropertyComputation.Normal);

        //new PortalClient exit notification enabled


        /// <summary>
        /// Check if client should reconnect to session when exits without closing the session (Abnormal client exit)
        /// </summary>
        public static readonly PropertySetKey<PortalClientExitNotification> PortalClientExitNotification = PropertySetKey<PortalClientExitNotification>
            .Create("PortalClientExitNotification",
                    AllowablePropertyComputation.Normal);


        //Portal Client App lockout notification timeout (how long the gateway will wait for portal client level end user control activity messages)

        /// <summary>
        ///Key of setting how long will the gateway wait for new abnormal client exit notification
        /// </summary>
        public static readonly PropertySetKey<Int32> PortalClientAppLockoutSec = PropertySetKey<Int32>
            .Create("PortalClientAppLockoutSec",
                    AllowablePropertyComputation.Normal);


        /// <summary>
        ///Key of time unit (second) used to make sure the remote session operation is completed even there is no response from remote session. 
        /// </summary>
        public static readonly PropertySetKey<int> RemoteSessionOperationTimeoutSecond = PropertySetKey<int>
                .Create("RemoteSessionOperationTimeoutSecond",
                        AllowablePropertyComputation.Normal);


        //Setting to limit how many records presented in the list in portal webiste and agent
        public static readonly PropertySetKey<int> MaxResultsToDisplay = PropertySetKey<int>.Create( "MaxResultsToDisplay_S_"
                                                                              , AllowablePropertyComputation.Normal );

        //DashboardIndicatorRowLimit Setting to limit how many records presented in the dashboard table
        public static readonly PropertySetKey<int> DashboardIndicatorRowLimit = PropertySetKey<int>.Create("DashboardIndicatorRowLimit"
                                                                                  , AllowablePropertyComputation.Normal);


        /// <summary>
        /// This key and AdCacheExpirationWithNoErrorMin are in minutes, not seconds. The cache
        /// lifetime depends on whether the last directory read failed, so each case can be tuned
        /// separately.
        /// </summary>
        public static readonly PropertySetKey<int> AdCacheExpirationWithErrorMin = PropertySetKey<int>.Create( "AdCacheExpirationWithErrorMin"
                                                                                   , AllowablePropertyComputation.Normal );

        /// <summary>
        /// The minute-based counterpart used when the last directory read succeeded.
        /// </summary>
        public static readonly PropertySetKey<int> AdCacheExpirationWithNoErrorMin = PropertySetKey<int>.Create( "AdCacheExpirationWithNoErrorMin"
                                                                                    , AllowablePropertyComputation.Normal );


        //User Password login
        public static readonly PropertySetKey<bool> AuthenticateWithUserPasswordEnabled = PropertySetKey<bool>.Create("AuthenticateWithUserPasswordEnabled"
                                                                                            , AllowablePropertyComputation.Normal );

        //Kerberos Single Sign On
        public static readonly PropertySetKey<bool> AuthenticateWithKerberosEnabled = PropertySetKey<bool>.Create("AuthenticateWithKerberosEnabled"
                                                                                        , AllowablePropertyComputation.Normal );

        //OAuth Single Sign On
        public static readonly PropertySetKey<bool> AuthenticateWithOauthEnabled = PropertySetKey<bool>.Create("AuthenticateWithOauthEnabled"
                                                                                    , AllowablePropertyComputation.Normal);
        /// <summary>
        /// This key and the following OAuth keys only take part when AuthenticateWithOauthEnabled
        /// is true.
        /// </summary>
        public static readonly PropertySetKey<string> SsoOAuthEndpoint = PropertySetKey<string>.Create("SsoOAuthEndpoint"
                                                                                    , AllowablePropertyComputation.Normal );

        /// <summary>
        /// Names the claim in the token whose value becomes the user name.
        /// </summary>
        public static readonly PropertySetKey<string> SsoOAuthUsernameClaim = PropertySetKey<string>.Create("SsoOAuthUsernameClaim"
                                                                                    , AllowablePropertyComputation.Normal );

        /// <summary>
        /// Paired with SsoOAuthClientSecret as the client credentials for the OAuth endpoint.
        /// </summary>
        public static readonly PropertySetKey<string> SsoOAuthClientId = PropertySetKey<string>.Create("SsoOAuthClientId"
                                                                                    , AllowablePropertyComputation.Normal );

        /// <summary>
        /// Held as a plain string key, unlike the smart-card and script passwords, which also have
        /// an Encrypted counterpart.
        /// </summary>
        public static readonly PropertySetKey<string> SsoOAuthClientSecret = PropertySetKey<string>.Create("SsoOAuthClientSecret"
                                                                                    , AllowablePropertyComputation.Normal);

        //SAML Single Sign On
        public static readonly PropertySetKey<Boolean> AuthenticateWithSamlEnabled = PropertySetKey<Boolean>.Create("AuthenticateWithSamlEnabled"
                                                                                        , AllowablePropertyComputation.Normal );
        ///The SAMLEndpoint property represents
        ///the idp  SingleSignOnService endpoint URL.
        ///Is used in the Identity Provider initiated login flow and in the SP-Initiated login flow. 
        public static readonly PropertySetKey<string> SsoSAMLEndpoint = PropertySetKey<string>.Create("SsoSAMLEndpoint"
                                                                                    , AllowablePropertyComputation.Normal );
        /// <summary>
        /// Identity-provider metadata kept as text next to the endpoint.
        /// </summary>
        public static readonly PropertySetKey<string> SsoSAMLMetadata = PropertySetKey<string>.Create("SsoSAMLMetadata"
                                                                                    , AllowablePropertyComputation.Normal );
        /// <summary>
        /// Names the assertion claim whose value becomes the user name.
        /// </summary>
        public static readonly PropertySetKey<string> SsoSAMLUsernameClaim = PropertySetKey<string>.Create("SsoSAMLUsernameClaim"
                                                                                    , AllowablePropertyComputation.Normal);
        //Used for SP-Initiated login flow only. If the idp's authn requst is encrypted
        public static readonly PropertySetKey<string> SsoSAMLDecryptCertificate = PropertySetKey<string>.Create("SsoSAMLDecryptCertificate"
                                                                                    , AllowablePropertyComputation.Normal);

        //Windows Integrated Authentication through IIS
        public static readonly PropertySetKey<string> AcceptPortalWindowsAuthenticationFromIisAddressList
            = PropertySetKey<string>.Create("AcceptPortalWindowsAuthenticationFromIisAddressList"
                                , AllowablePropertyComputation.Normal);

        //Smart Card, used only for certificate creation
        public static readonly PropertySetKey<string> SsoSmartCardCreationUser = PropertySetKey<string>.Create("SsoSmartCardCreationUser"
                                                                                    , AllowablePropertyComputation.Normal);
        /// <summary>
        /// This key and SsoSmartCardCreationPasswordEncrypted form a plain/encrypted pair for the
        /// same secret.
        /// </summary>
        public static readonly PropertySetKey<string> SsoSmartCardCreationPassword = PropertySetKey<string>.Create("SsoSmartCardCreationPassword"
                                                                                    , AllowablePropertyComputation.Normal);
        /// <summary>
        /// The encrypted form of SsoSmartCardCreationPassword. The two are separate keys and
        /// nothing here keeps them in step.
        /// </summary>
        public static readonly PropertySetKey<string> SsoSmartCardCreationPasswordEncrypted = PropertySetKey<string>.Create("SsoSmartCardCreationPasswordEncrypted"
                                                                                    , AllowablePropertyComputation.Normal );

        /// <summary>
        /// This key and SsoSmartcardLogonTemplateName name certificate templates used when creating
        /// smart-card certificates.
        /// </summary>
        public static readonly PropertySetKey<string> SsoEnrollmentAgentTemplateName = PropertySetKey<string>.Create("SsoEnrollmentAgentTemplateName"
                                                                                    , AllowablePropertyComputation.Normal );
        /// <summary>
        /// Second template name of the pair, used together with SsoEnrollmentAgentTemplateName.
        /// </summary>
        public static readonly PropertySetKey<string> SsoSmartcardLogonTemplateName = PropertySetKey<string>.Create("SsoSmartcardLogonTemplateName"
                                                                                    , AllowablePropertyComputation.Normal );

        // Seamless Post Login Script
        public static readonly PropertySetKey<string> PostLoginScript = PropertySetKey<string>.Create("PostLoginScript"
                                                    , AllowablePropertyComputation.Normal);
        /// <summary>
        /// This key and the following keys configure how PostLoginScript runs. Password and
        /// passphrase each come as a plain/encrypted pair.
        /// </summary>
        public static readonly PropertySetKey<string> PostLoginScriptUser = PropertySetKey<string>.Create("PostLoginScriptUser"
                                            , AllowablePropertyComputation.Normal);
        /// <summary>
        /// Plain form, paired with PostLoginScriptPasswordEncrypted.
        /// </summary>
        public static readonly PropertySetKey<string> PostLoginScriptPassword = PropertySetKey<string>.Create("PostLoginScriptPassword"
                                            , AllowablePropertyComputation.Normal);
        /// <summary>
        /// Encrypted form of PostLoginScriptPassword.
        /// </summary>
        public static readonly PropertySetKey<string> PostLoginScriptPasswordEncrypted = PropertySetKey<string>.Create("PostLoginScriptPasswordEncrypted"
                                            , AllowablePropertyComputation.Normal);
        /// <summary>
        /// Plain form, paired with PostLoginScriptPassphraseEncrypted.
        /// </summary>
        public static readonly PropertySetKey<string> PostLoginScriptPassphrase = PropertySetKey<string>.Create("PostLoginScriptPassphrase"
                                            , AllowablePropertyComputation.Normal);
        /// <summary>
        /// Encrypted form of PostLoginScriptPassphrase.
        /// </summary>
        public static readonly PropertySetKey<string> PostLoginScriptPassphraseEncrypted = PropertySetKey<string>.Create("PostLoginScriptPassphraseEncrypted"
                                            , AllowablePropertyComputation.Normal);
        /// <summary>
        /// In seconds, bounding the post-login script run.
        /// </summary>
        public static readonly PropertySetKey<int> PostLoginScriptTimeoutSec = PropertySetKey<int>.Create("PostLoginScriptTimeoutSec"
                                            , AllowablePropertyComputation.Normal);

        /// <summary>
        /// Declared after every key because static field initializers run in textual order, so all
        /// key fields are already assigned when this runs. It loads TenantPropertyDefinition.xml
        /// from the assembly directory and registers the custom types behind the ActiveDirectories
        /// and LoginRoles keys. A failure here surfaces as a type initializer exception on first
        /// use of the class.
        /// </summary>
        private static PropertySetDefinition sm_PropertySetDefinition = new PropertySetDefinition( FileUtilities.FindInCurrentAssemblyDirectory( "TenantPropertyDefinition.xml", true )
                                                                                                  , Tenant.AttributeEvaluationVariables( PropertySetDisplayContext.TenantSettings
                                                                                                                                       , true )
                                                                                                  , new PropertySetTypeInfo[] { ActiveDirectoryListCustomType.CustomType, LoginRolesListCustomType.CustomType } );
    }
}
