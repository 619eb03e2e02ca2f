/*
 * Declares a fixed set of public static LogMessageDescriptor values, each built once from a string
 * key and exposed as a field for other code to read. Every key is the text
 * "ValidationMessageDescriptors." followed by the field's own name, letter for letter, so keys are
 * unique for as long as field names are. The generic type arguments on each descriptor are the
 * only record here of the values that go with it: none, one or more strings or ints, or a
 * ValidationResult. The class has no methods and no state beyond these fields, and no field refers
 * to another.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    /// <summary>
    /// The attribute sits on the class, not on single fields, so any descriptor added anywhere in
    /// this body falls under it with no further marking.
    /// </summary>
    [LogMessageDescriptors]
    public static class ValidationMessageDescriptors
    {
        /// <summary>
        /// This is the only descriptor here whose type argument is a ValidationResult rather than a
        /// string or an int. Changing that type argument changes the field's type, so every place
        /// that uses this field has to change with it or the build fails.
        /// </summary>
        public static LogMessageDescriptor<ValidationResult> ValidationError = new LogMessageDescriptor<ValidationResult>("ValidationMessageDescriptors.ValidationError");
        /// <summary>
        /// This and RoutingIsUnchangable share the two-string shape, so passing one where the other
        /// was meant still compiles. Only the key, which follows the field name, tells them apart.
        /// </summary>
        public static LogMessageDescriptor<string, string> ConfigNameIsUnchangable = new LogMessageDescriptor<string, string>("ValidationMessageDescriptors.ConfigNameIsUnchangable");
        public static LogMessageDescriptor<string, string> RoutingIsUnchangable = new LogMessageDescriptor<string, string>("ValidationMessageDescriptors.RoutingIsUnchangable");
        /// <summary>
        /// AlreadyExists and DoesNotExist both take two strings. Both are keyed from their field
        /// names, so renaming either field means editing its key string by hand to keep the
        /// pattern.
        /// </summary>
        public static LogMessageDescriptor<string, string> AlreadyExists = new LogMessageDescriptor<string, string>("ValidationMessageDescriptors.AlreadyExists");
        public static LogMessageDescriptor<string, string> DoesNotExist = new LogMessageDescriptor<string, string>("ValidationMessageDescriptors.DoesNotExist");
        /// <summary>
        /// ObjectIsNull takes one string, while ObjectIsNotNull just below takes two. Their types
        /// differ, so swapping one for the other is caught at compile time.
        /// </summary>
        public static LogMessageDescriptor<string> ObjectIsNull = new LogMessageDescriptor<string>("ValidationMessageDescriptors.ObjectIsNull");
        public static LogMessageDescriptor<string, string> ObjectIsNotNull = new LogMessageDescriptor<string, string>("ValidationMessageDescriptors.ObjectIsNotNull");
        /// <summary>
        /// LogMessageDescriptorNoArgs is a separate, non-generic type, so descriptors of this kind
        /// carry only their key and no values.
        /// </summary>
        public static LogMessageDescriptorNoArgs VersionChanged = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.VersionChanged");
        public static LogMessageDescriptor<string, string> InvalidActiveDirectoryRule = new LogMessageDescriptor<string, string>("ValidationMessageDescriptors.InvalidActiveDirectoryRule");
        public static LogMessageDescriptorNoArgs BlankNotAllowed = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.BlankNotAllowed");
        /// <summary>
        /// Three no-argument descriptors with near-identical names share one type. A call site that
        /// picks the wrong one still compiles, so only the name and key show which is meant.
        /// </summary>
        public static LogMessageDescriptorNoArgs EnforcedClientIPWhiteListWhileBothListsAreEmpty = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.EnforcedClientIPWhiteListWhileBothListsAreEmpty");
        public static LogMessageDescriptorNoArgs EnforcedRelayServerIPWhiteListWhileBothListsAreEmpty = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.EnforcedRelayServerIPWhiteListWhileBothListsAreEmpty");
        public static LogMessageDescriptorNoArgs EnforcedTargetHostIPWhiteListWhileBothListsAreEmpty = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.EnforcedTargetHostIPWhiteListWhileBothListsAreEmpty");
        public static LogMessageDescriptorNoArgs HttpFallBackIsEnabled = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.HttpFallBackIsEnabled");
        public static LogMessageDescriptorNoArgs SystemRolesMustHaveOneSuperUser = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.SystemRolesMustHaveOneSuperUser");
        /// <summary>
        /// The declaration spans two lines, but the key still repeats the field name exactly, like
        /// every other key here.
        /// </summary>
        public static LogMessageDescriptor<string, string>
            SystemRolesActiveDirectorySyntaxIsIncorrect = new LogMessageDescriptor<string, string>("ValidationMessageDescriptors.SystemRolesActiveDirectorySyntaxIsIncorrect");
        public static LogMessageDescriptorNoArgs SystemRolesCantChangeExisingRoles = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.SystemRolesCantChangeExisingRoles");
        /// <summary>
        /// Takes three strings, a shape shared only with SystemRolesBindingSyntaxIsIncorrect.
        /// Removing or adding a type argument changes the field's type and breaks every use site.
        /// </summary>
        public static LogMessageDescriptor<string, string, string> ActiveDirectoryRuleIsNoGood = new LogMessageDescriptor<string, string, string>("ValidationMessageDescriptors.ActiveDirectoryRuleIsNoGood");
        public static LogMessageDescriptor<string> AdminDoesNotSatisfyAdRule = new LogMessageDescriptor<string>("ValidationMessageDescriptors.AdminDoesNotSatisfyAdRule");
        public static LogMessageDescriptor<string> CannotCreateActiveDirectoryList = new LogMessageDescriptor<string>("ValidationMessageDescriptors.CannotCreateActiveDirectoryList");
        public static LogMessageDescriptor<string, string> CannotAddActiveDirectoryNetBios = new LogMessageDescriptor<string, string>("ValidationMessageDescriptors.CannotAddActiveDirectoryNetBios");
        /// <summary>
        /// Three descriptors in a row take one int each.
        /// RemoteHostTransitionToLostContactIntervalSecOutOfRange, right after them, takes a string
        /// despite its similar name, so the two kinds cannot be used in place of each other.
        /// </summary>
        public static LogMessageDescriptor<int> EndUserSessionTimeoutSecondsOutOfRange = new LogMessageDescriptor<int>("ValidationMessageDescriptors.EndUserSessionTimeoutSecondsOutOfRange");
        public static LogMessageDescriptor<int> TimeAccelerationOutOfRange = new LogMessageDescriptor<int>("ValidationMessageDescriptors.TimeAccelerationOutOfRange");
        public static LogMessageDescriptor<int> StandaloneServerTransitionToLostContactIntervalSecOutOfRange = new LogMessageDescriptor<int>("ValidationMessageDescriptors.StandaloneServerTransitionToLostContactIntervalSecOutOfRange");
        public static LogMessageDescriptor<string> RemoteHostTransitionToLostContactIntervalSecOutOfRange = new LogMessageDescriptor<string>("ValidationMessageDescriptors.RemoteHostTransitionToLostContactIntervalSecOutOfRange");
        public static LogMessageDescriptor<string> EsgHostAddressBad = new LogMessageDescriptor<string>("ValidationMessageDescriptors.EsgHostAddressBad");
        public static LogMessageDescriptor<string> ActiveDirectoryListBad = new LogMessageDescriptor<string>("ValidationMessageDescriptors.ActiveDirectoryListBad");
        public static LogMessageDescriptor<string> RemoteHostResourceBindingStatusNotSet = new LogMessageDescriptor<string>("ValidationMessageDescriptors.RemoteHostResourceBindingStatusNotSet");
        /// <summary>
        /// This and the seven RemotHostConfigBadCustomWOL descriptors after it, eight in all, take
        /// no values and share one type. Only their names and keys separate them, and each key
        /// repeats its field name letter for letter.
        /// </summary>
        public static LogMessageDescriptorNoArgs RemotHostConfigBadCustomWOLIncorrectNumberFields =
            new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.RemotHostConfigBadCustomWOLIncorrectNumberFields");
        public static LogMessageDescriptorNoArgs RemotHostConfigBadCustomWOLInvalidMacAddress = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.RemotHostConfigBadCustomWOLInvalidMacAddress");
        public static LogMessageDescriptorNoArgs RemotHostConfigBadCustomWOLInvalidIpAddress = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.RemotHostConfigBadCustomWOLInvalidIpAddress");
        public static LogMessageDescriptorNoArgs RemotHostConfigBadCustomWOLInvalidSubnetMask = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.RemotHostConfigBadCustomWOLInvalidSubnetMask");
        public static LogMessageDescriptorNoArgs RemotHostConfigBadCustomWOLInvalidBroadcastAddress = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.RemotHostConfigBadCustomWOLInvalidBroadcastAddress");
        public static LogMessageDescriptorNoArgs RemotHostConfigBadCustomWOLInvalidTcpPort = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.RemotHostConfigBadCustomWOLInvalidTcpPort");
        public static LogMessageDescriptorNoArgs RemotHostConfigBadCustomWOLInvalidIpLengths = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.RemotHostConfigBadCustomWOLInvalidIpLengths");
        public static LogMessageDescriptorNoArgs RemotHostConfigBadCustomWOLMissingRemoteAgentData =
            new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.RemotHostConfigBadCustomWOLMissingRemoteAgentData");
        /// <summary>
        /// PortBad and RdpServerPortBad both take one int, as UrlPortNoGood does further down. Any
        /// of the three can stand in for another without a compile error.
        /// </summary>
        public static LogMessageDescriptor<int> PortBad = new LogMessageDescriptor<int>("ValidationMessageDescriptors.PortBad");
        public static LogMessageDescriptor<int> RdpServerPortBad = new LogMessageDescriptor<int>("ValidationMessageDescriptors.RdpServerPortBad");
        /// <summary>
        /// HostnameMismatch takes no values, while HostNameBad takes one string. The names differ
        /// only in letter case, but the types differ, so a mix-up fails to build.
        /// </summary>
        public static LogMessageDescriptorNoArgs HostnameMismatch = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.HostnameMismatch");
        /// <summary>
        /// Takes two strings, unlike the one-string host descriptors that follow.
        /// </summary>
        public static LogMessageDescriptor<string, string> IpAddressIsNoGood = new LogMessageDescriptor<string, string>("ValidationMessageDescriptors.IpAddressIsNoGood");
        public static LogMessageDescriptor<string> HostNameBad = new LogMessageDescriptor<string>("ValidationMessageDescriptors.HostNameBad");
        public static LogMessageDescriptor<string> HostNotFoundDns = new LogMessageDescriptor<string>("ValidationMessageDescriptors.HostNotFoundDns");
        public static LogMessageDescriptor<string> ProtocolNoGood = new LogMessageDescriptor<string>("ValidationMessageDescriptors.ProtocolNoGood");
        public static LogMessageDescriptor<string> UrlFolderNoGood = new LogMessageDescriptor<string>("ValidationMessageDescriptors.UrlFolderNoGood");
        /// <summary>
        /// Both of these take no values, so nothing the caller knows is passed with them.
        /// </summary>
        public static LogMessageDescriptorNoArgs WebServerBufferSizeKBNotValid = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.WebServerBufferSizeKBNotValid");
        public static LogMessageDescriptorNoArgs NetworkNonSecuredPortNotValid = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.NetworkNonSecuredPortNotValid");
        /// <summary>
        /// The three Url descriptors differ in shape: the protocol and host ones take a string, the
        /// port one an int.
        /// </summary>
        public static LogMessageDescriptor<string> UrlProtocolNoGood = new LogMessageDescriptor<string>("ValidationMessageDescriptors.UrlProtocolNoGood");
        public static LogMessageDescriptor<string> UrlHostNoGood = new LogMessageDescriptor<string>("ValidationMessageDescriptors.UrlHostNoGood");
        public static LogMessageDescriptor<int> UrlPortNoGood = new LogMessageDescriptor<int>("ValidationMessageDescriptors.UrlPortNoGood");
        public static LogMessageDescriptor<string> CertificateFindValueNoGood = new LogMessageDescriptor<string>("ValidationMessageDescriptors.CertificateFindValueNoGood");
        /// <summary>
        /// Seven descriptors in a row, this one through KeepAliveMinNoGood, each take one int. Any
        /// of them compiles where another is expected, so the field name is the only guard.
        /// </summary>
        public static LogMessageDescriptor<int> ClientSessionKeepAliveFrequencySecondsNoGood = new LogMessageDescriptor<int>("ValidationMessageDescriptors.ClientSessionKeepAliveFrequencySecondsNoGood");
        public static LogMessageDescriptor<int> StandaloneServerKeepAliveFrequencySecondsNoGood = new LogMessageDescriptor<int>("ValidationMessageDescriptors.StandaloneServerKeepAliveFrequencySecondsNoGood");
        public static LogMessageDescriptor<int> StaticResourceSamplingRateSecNoGood = new LogMessageDescriptor<int>("ValidationMessageDescriptors.StaticResourceSamplingRateSecNoGood");
        public static LogMessageDescriptor<int> ResourceSamplingRateSecNoGood = new LogMessageDescriptor<int>("ValidationMessageDescriptors.ResourceSamplingRateSecNoGood");
        public static LogMessageDescriptor<int> ResourceSamplingNumNoGood = new LogMessageDescriptor<int>("ValidationMessageDescriptors.ResourceSamplingNumNoGood");
        public static LogMessageDescriptor<int> NotificationThresholdPercentNoGood = new LogMessageDescriptor<int>("ValidationMessageDescriptors.NotificationThresholdPercentNoGood");
        public static LogMessageDescriptor<int> KeepAliveMinNoGood = new LogMessageDescriptor<int>("ValidationMessageDescriptors.KeepAliveMinNoGood");
        /// <summary>
        /// Seven descriptors from here through IconStringNoGood each take one string.
        /// IconLengthNoGood, right after them, takes an int instead.
        /// </summary>
        public static LogMessageDescriptor<string> GroupNameNoGood = new LogMessageDescriptor<string>("ValidationMessageDescriptors.GroupNameNoGood");
        public static LogMessageDescriptor<string> HostRestrictionNoGood = new LogMessageDescriptor<string>("ValidationMessageDescriptors.HostRestrictionNoGood");
        public static LogMessageDescriptor<string> DisplayNameNoGood = new LogMessageDescriptor<string>("ValidationMessageDescriptors.DisplayNameNoGood");
        public static LogMessageDescriptor<string> DisplayPathNoGood = new LogMessageDescriptor<string>("ValidationMessageDescriptors.DisplayPathNoGood");
        public static LogMessageDescriptor<string> DescriptionNoGood = new LogMessageDescriptor<string>("ValidationMessageDescriptors.DescriptionNoGood");
        public static LogMessageDescriptor<string> ExternVarNamesNoGood = new LogMessageDescriptor<string>("ValidationMessageDescriptors.ExternVarNamesNoGood");
        public static LogMessageDescriptor<string> IconStringNoGood = new LogMessageDescriptor<string>("ValidationMessageDescriptors.IconStringNoGood");
        /// <summary>
        /// Takes one int, while its neighbour IconStringNoGood takes a string, so the two are not
        /// interchangeable.
        /// </summary>
        public static LogMessageDescriptor<int> IconLengthNoGood = new LogMessageDescriptor<int>("ValidationMessageDescriptors.IconLengthNoGood");
        public static LogMessageDescriptor<int> ClientTypeIdNoGood = new LogMessageDescriptor<int>("ValidationMessageDescriptors.ClientTypeIdNoGood");
        /// <summary>
        /// Takes one string, set apart from the block of no-argument descriptors after it.
        /// </summary>
        public static LogMessageDescriptor<string> LicenseBad = new LogMessageDescriptor<string>("ValidationMessageDescriptors.LicenseBad");
        /// <summary>
        /// This block of descriptors through DrivesToRedirectMustBeSet takes no values, except
        /// UnknownVariable, which takes two strings.
        /// </summary>
        public static LogMessageDescriptorNoArgs CannotParseCommandLine = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.CannotParseCommandLine");
        public static LogMessageDescriptorNoArgs AlternatShellBlank = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.AlternatShellBlank");
        public static LogMessageDescriptorNoArgs ListOfIntInvalid = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.ListOfIntInvalid");
        /// <summary>
        /// Takes two strings, whereas InvalidSpnVariable further down takes only one.
        /// </summary>
        public static LogMessageDescriptor<string, string> UnknownVariable = new LogMessageDescriptor<string, string>("ValidationMessageDescriptors.UnknownVariable");
        public static LogMessageDescriptorNoArgs ScreenModeNormalExpectsScreenSize = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.ScreenModeNormalExpectsScreenSize");
        public static LogMessageDescriptorNoArgs ScreenSizeDivisibleByFour = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.ScreenSizeDivisibleByFour");
        public static LogMessageDescriptorNoArgs AutoResizeShouldBeOff = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.AutoResizeShouldBeOff");
        public static LogMessageDescriptorNoArgs AutoResizeShouldBeOffWhenScaleToFitIsEnbaled = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.AutoResizeShouldBeOffWhenScaleToFitIsEnbaled");
        public static LogMessageDescriptorNoArgs CustomCredentialsRequired = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.CustomCredentialsRequired");
        public static LogMessageDescriptorNoArgs DrivesToRedirectMustBeSet = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.DrivesToRedirectMustBeSet");
        /// <summary>
        /// Takes one string, the same shape as InvalidValue just below.
        /// </summary>
        public static LogMessageDescriptor<string> SyntheticValidationMessage = new LogMessageDescriptor<string>("ValidationMessageDescriptors.SyntheticValidationMessage");
        public static LogMessageDescriptor<string> InvalidValue = new LogMessageDescriptor<string>("ValidationMessageDescriptors.InvalidValue");
        public static LogMessageDescriptorNoArgs EnabledCannotBeTrue = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.EnabledCannotBeTrue");
        public static LogMessageDescriptorNoArgs AdAttributeNotConfigured = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.AdAttributeNotConfigured");
        /// <summary>
        /// Takes two ints, a shape shared only with MaxApplicationLicenseUsed.
        /// </summary>
        public static LogMessageDescriptor<int, int> GroupSessionLimitTooLarge = new LogMessageDescriptor<int, int>("ValidationMessageDescriptors.GroupSessionLimitTooLarge");
        public static LogMessageDescriptor<string> InvalidServicePointFormat = new LogMessageDescriptor<string>("ValidationMessageDescriptors.InvalidServicePointFormat");
        public static LogMessageDescriptorNoArgs InvalidSslProtocolList = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.InvalidSslProtocolList");
        public static LogMessageDescriptorNoArgs ProductNameIsEmptyForESG = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.ProductNameIsEmptyForESG");
        public static LogMessageDescriptorNoArgs MailSubjectPrefixeIsEmpty = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.MailSubjectPrefixeIsEmpty");
        /// <summary>
        /// These two no-argument descriptors share one type and differ only in key.
        /// </summary>
        public static LogMessageDescriptorNoArgs CannotDeleteAllResources = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.CannotDeleteAllResources");
        public static LogMessageDescriptorNoArgs CannotDeleteAllHosts = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.CannotDeleteAllHosts");
        /// <summary>
        /// Takes one string, as the three Invalid descriptors after it do.
        /// </summary>
        public static LogMessageDescriptor<string> PlatformInUse = new LogMessageDescriptor<string>("ValidationMessageDescriptors.PlatformInUse");
        public static LogMessageDescriptor<string> InvalidHostGroupId = new LogMessageDescriptor<string>("ValidationMessageDescriptors.InvalidHostGroupId");
        public static LogMessageDescriptor<string> InvalidRemoteHostId = new LogMessageDescriptor<string>("ValidationMessageDescriptors.InvalidRemoteHostId");
        public static LogMessageDescriptor<string> InvalidRemoteHostGroupName = new LogMessageDescriptor<string>("ValidationMessageDescriptors.InvalidRemoteHostGroupName");
        public static LogMessageDescriptorNoArgs UnmanagedHostGroupDoesNotSupportStartHost = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.UnmanagedHostGroupDoesNotSupportStartHost");
        /// <summary>
        /// Both of these take no values and share one type.
        /// </summary>
        public static LogMessageDescriptorNoArgs AllResourcesCanNotHaveResourceDefinitionIds = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.AllResourcesCanNotHaveResourceDefinitionIds");
        public static LogMessageDescriptorNoArgs AllRemoteHostsCanNotHaveRemoteHostIds = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.AllRemoteHostsCanNotHaveRemoteHostIds");
        /// <summary>
        /// Takes one string, like the three Repeated descriptors that follow.
        /// </summary>
        public static LogMessageDescriptor<string> InvalidResourceDefinitionId = new LogMessageDescriptor<string>("ValidationMessageDescriptors.InvalidResourceDefinitionId");
        /// <summary>
        /// The three Repeated descriptors each take one string and can stand in for one another
        /// without a compile error.
        /// </summary>
        public static LogMessageDescriptor<string> RepeatedHostGroups = new LogMessageDescriptor<string>("ValidationMessageDescriptors.RepeatedHostGroups");
        public static LogMessageDescriptor<string> RepeatedResourceDefinitions = new LogMessageDescriptor<string>("ValidationMessageDescriptors.RepeatedResourceDefinitions");
        public static LogMessageDescriptor<string> RepeatedRemoteHosts = new LogMessageDescriptor<string>("ValidationMessageDescriptors.RepeatedRemoteHosts");
        /// <summary>
        /// Takes one string. RadiusDefaultDomainFormat, the next descriptor, takes none.
        /// </summary>
        public static LogMessageDescriptor<string> UnableToConnectToRadiusServer = new LogMessageDescriptor<string>("ValidationMessageDescriptors.UnableToConnectToRadiusServer");
        public static LogMessageDescriptorNoArgs RadiusDefaultDomainFormat = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.RadiusDefaultDomainFormat");
        public static LogMessageDescriptor<string> ExtraBindingGroupIds = new LogMessageDescriptor<string>("ValidationMessageDescriptors.ExtraBindingGroupIds");
        /// <summary>
        /// ActiveDirectoryRuleRepeated takes one string, while ActiveDirectoryRulePermissionDenied
        /// right after it takes two.
        /// </summary>
        public static LogMessageDescriptor<string> ActiveDirectoryRuleRepeated = new LogMessageDescriptor<string>("ValidationMessageDescriptors.ActiveDirectoryRuleRepeated");
        public static LogMessageDescriptor<string, string> ActiveDirectoryRulePermissionDenied = new LogMessageDescriptor<string, string>("ValidationMessageDescriptors.ActiveDirectoryRulePermissionDenied");
        /// <summary>
        /// Takes two ints, the same shape as GroupSessionLimitTooLarge.
        /// </summary>
        public static LogMessageDescriptor<int, int> MaxApplicationLicenseUsed = new LogMessageDescriptor<int, int>("ValidationMessageDescriptors.MaxApplicationLicenseUsed");
        /// <summary>
        /// UnknownLanguage and UnknownKeyboard both take two strings.
        /// ChangeRoleWithMorePremissions, declared between them, takes one.
        /// </summary>
        public static LogMessageDescriptor<string, string> UnknownLanguage = new LogMessageDescriptor<string, string>("ValidationMessageDescriptors.UnknownLanguage");
        public static LogMessageDescriptor<string> ChangeRoleWithMorePremissions = new LogMessageDescriptor<string>("ValidationMessageDescriptors.ChangeRoleWithMorePremissions");
        public static LogMessageDescriptor<string, string> UnknownKeyboard = new LogMessageDescriptor<string, string>("ValidationMessageDescriptors.UnknownKeyboard");
        public static LogMessageDescriptor<string> AddDeleteRoleWithMorePremissions = new LogMessageDescriptor<string>("ValidationMessageDescriptors.AddDeleteRoleWithMorePremissions");
        /// <summary>
        /// The three LoginRole descriptors each take one string and share a type.
        /// </summary>
        public static LogMessageDescriptor<string> LoginRoleNameEmpty = new LogMessageDescriptor<string>("ValidationMessageDescriptors.LoginRoleNameEmpty");
        public static LogMessageDescriptor<string> LoginRoleNameRepeated = new LogMessageDescriptor<string>("ValidationMessageDescriptors.LoginRoleNameRepeated");
        public static LogMessageDescriptor<string> LoginRoleRequestedNotAuthorisedMissing = new LogMessageDescriptor<string>("ValidationMessageDescriptors.LoginRoleRequestedNotAuthorisedMissing");
        /// <summary>
        /// Takes three strings, the same shape as ActiveDirectoryRuleIsNoGood. The declaration is
        /// split over two lines, but the key still mirrors the field name.
        /// </summary>
        public static LogMessageDescriptor<string, string, string>
            SystemRolesBindingSyntaxIsIncorrect = new LogMessageDescriptor<string, string, string>("ValidationMessageDescriptors.SystemRolesBindingSyntaxIsIncorrect");
        /// <summary>
        /// No-argument descriptors, like the two after them. AdminUserRepeated, between them, takes
        /// a string.
        /// </summary>
        public static LogMessageDescriptorNoArgs LoginRolesNeedsBuiltIn = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.LoginRolesNeedsBuiltIn");
        public static LogMessageDescriptorNoArgs InsufficientRoleRequested = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.InsufficientRoleRequested");
        public static LogMessageDescriptor<string> AdminUserRepeated = new LogMessageDescriptor<string>("ValidationMessageDescriptors.AdminUserRepeated");
        public static LogMessageDescriptorNoArgs DelegatedAdminNotLicenced = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.DelegatedAdminNotLicenced");
        /// <summary>
        /// The four EncodedOnlyLanchMode descriptors take no values. Their keys repeat the field
        /// names exactly, spelling included.
        /// </summary>
        public static LogMessageDescriptorNoArgs EncodedOnlyLanchModeAppAndShortcutIconsMustBeHidden = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.EncodedOnlyLanchModeAppAndShortcutIconsMustBeHidden");
        public static LogMessageDescriptorNoArgs EncodedOnlyLanchModeDesktopShortcutIconMustBeHidden = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.EncodedOnlyLanchModeDesktopShortcutIconMustBeHidden");
        public static LogMessageDescriptorNoArgs EncodedOnlyLanchModeStartMenuShortcutIconMustBeHidden = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.EncodedOnlyLanchModeStartMenuShortcutIconMustBeHidden");
        public static LogMessageDescriptorNoArgs EncodedOnlyLanchModeAppIconMustBeHidden = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.EncodedOnlyLanchModeAppIconMustBeHidden");
        /// <summary>
        /// Takes no values. ActiveDirectoryTestResult, next, takes one string.
        /// </summary>
        public static LogMessageDescriptorNoArgs CannotHaveRestrictViaActiveDirectoryAndHostRestriction = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.CannotHaveRestrictViaActiveDirectoryAndHostRestriction");
        public static LogMessageDescriptor<string> ActiveDirectoryTestResult = new LogMessageDescriptor<string>("ValidationMessageDescriptors.ActiveDirectoryTestResult");
        public static LogMessageDescriptorNoArgs IncorrectXFrameOptions = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.IncorrectXFrameOptions");
        public static LogMessageDescriptorNoArgs IncorrectCustomHeader = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.IncorrectCustomHeader");
        /// <summary>
        /// These two no-argument descriptors share a type, so only the name picks between them.
        /// </summary>
        public static LogMessageDescriptorNoArgs ResourceTypeIsRdpApplicationButDoNotHaveRemoteApplicationMode = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.ResourceTypeIsRdpApplicationButDoNotHaveRemoteApplicationMode");
        public static LogMessageDescriptorNoArgs ResourceTypeIsRdpDesktopButHaveRemoteApplicationMode = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.ResourceTypeIsRdpDesktopButHaveRemoteApplicationMode");
        public static LogMessageDescriptorNoArgs AlternateShellTooLarge = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.AlternateShellTooLarge");
        /// <summary>
        /// Takes one string, unlike UnknownVariable, which takes two.
        /// </summary>
        public static LogMessageDescriptor<string> InvalidSpnVariable = new LogMessageDescriptor<string>("ValidationMessageDescriptors.InvalidSpnVariable");
        /// <summary>
        /// Both Raws descriptors take no values.
        /// </summary>
        public static LogMessageDescriptorNoArgs RawsChangePort = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.RawsChangePort");
        public static LogMessageDescriptorNoArgs RawsChangeName = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.RawsChangeName");
        public static LogMessageDescriptorNoArgs RadiusNotUsedWithSSO = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.RadiusNotUsedWithSSO");
        /// <summary>
        /// Two no-argument descriptors in a row, distinguished only by name and key.
        /// </summary>
        public static LogMessageDescriptorNoArgs LoadBalanceInfoRequired = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.LoadBalanceInfoRequired");
        public static LogMessageDescriptorNoArgs FarmAddressRequired = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.FarmAddressRequired");
        /// <summary>
        /// Both PermanentlyDelete descriptors take one string each.
        /// </summary>
        public static LogMessageDescriptor<string> PermanentlyDeleteSystemsInvalidState = new LogMessageDescriptor<string>("ValidationMessageDescriptors.PermanentlyDeleteSystemsInvalidState");
        public static LogMessageDescriptor<string> PermanentlyDeleteSystemsMemberOfGroup = new LogMessageDescriptor<string>("ValidationMessageDescriptors.PermanentlyDeleteSystemsMemberOfGroup");
        /// <summary>
        /// The last three descriptors take no values. Field initializers here depend on nothing but
        /// their own key literal, so where a new field is placed in the class does not change how
        /// any descriptor is built.
        /// </summary>
        public static LogMessageDescriptorNoArgs AccessGroupNotFound = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.AccessGroupNotFound");
        public static LogMessageDescriptorNoArgs AccessGroupMultiple = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.AccessGroupMultiple");
        public static LogMessageDescriptorNoArgs AccessGroupShouldBeSet = new LogMessageDescriptorNoArgs("ValidationMessageDescriptors.AccessGroupShouldBeSet");
    }
}
