/*
 * Declares a fixed catalog of shared static log message descriptors and has no methods or logic of
 * its own. Each descriptor is created once, when the class is first initialized, from an
 * identifier string made of the class name, a dot and the field name. The generic type arguments
 * of each LogMessageDescriptor fix how many values a caller supplies when logging that message,
 * and of which types and in which order. LogMessageDescriptorNoArgs covers messages that take no
 * values. The class carries the LogMessageDescriptors attribute, as do the other descriptor
 * classes here.
 */
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [LogMessageDescriptors]
    public static class EndUserMessageDescriptors
    {
        /// <summary>
        /// The identifier string repeats the class name and field name exactly, and every field in
        /// this class follows that pattern. Renaming a field does not update its string, so the two
        /// must be edited together or they stop matching.
        /// </summary>
        public static LogMessageDescriptor<string, string> BindingAppNotInResourceGroup = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingAppNotInResourceGroup");
        /// <summary>
        /// The type arguments are positional: the first type is the first value a caller passes.
        /// Changing or reordering them changes what every call site must pass, and calls that no
        /// longer match fail to compile.
        /// </summary>
        public static LogMessageDescriptor<string, string> BindingFailedResourceNotEnabled = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingFailedResourceNotEnabled");
        public static LogMessageDescriptor<string, string> BindingFailedResourceGroupNotEnabled = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingFailedResourceGroupNotEnabled");
        public static LogMessageDescriptor<string, string> BindingFailedResourceGroupHasNoHostGroups = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingFailedResourceGroupHasNoHostGroups");
        /// <summary>
        /// Unlike the group-level descriptors just above, which take two strings, this one takes a
        /// single string.
        /// </summary>
        public static LogMessageDescriptor<string> BindingBlazeFile = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingBlazeFile");
        /// <summary>
        /// The int comes first and the string second, so callers pass the number before the text.
        /// The sharing and existing-session descriptors below use the same int-then-string order.
        /// </summary>
        public static LogMessageDescriptor<int, string> BindingConsidering = new LogMessageDescriptor<int, string>("EndUserMessageDescriptors.BindingConsidering");
        /// <summary>
        /// LogMessageDescriptorNoArgs is a separate type rather than a generic with no parameters.
        /// A message that later needs a value must move to a LogMessageDescriptor&lt;T&gt; form,
        /// and every call site changes with it.
        /// </summary>
        public static LogMessageDescriptorNoArgs BindingNoDisconnectedSessions = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingNoDisconnectedSessions");
        public static LogMessageDescriptor<string, string> BindingFindLimitedAvailableHost = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingFindLimitedAvailableHost");
        public static LogMessageDescriptor<string, string> BindingHostRestriction = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingHostRestriction");
        public static LogMessageDescriptor<string> BindingFindLimitedHostNotAvailable = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingFindLimitedHostNotAvailable");
        public static LogMessageDescriptor<string> BindingFindLimitedHostNotSet = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingFindLimitedHostNotSet");
        public static LogMessageDescriptor<int, string> BindingConsideringSessionsForSharingOnHosts = new LogMessageDescriptor<int, string>("EndUserMessageDescriptors.BindingConsideringSessionsForSharingOnHosts");
        public static LogMessageDescriptorNoArgs BindingNoConsideringSessionsForSharingOnHosts = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingNoConsideringSessionsForSharingOnHosts");
        public static LogMessageDescriptor<int, string> BindingConsideringHostsWithExistingSessions = new LogMessageDescriptor<int, string>("EndUserMessageDescriptors.BindingConsideringHostsWithExistingSessions");
        public static LogMessageDescriptorNoArgs BindingNoConsideringHostsWithExistingSessions = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingNoConsideringHostsWithExistingSessions");
        public static LogMessageDescriptor<string> BindingLoginNameStylePreventsSharing = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingLoginNameStylePreventsSharing");
        public static LogMessageDescriptor<string, string> BindingStartResourceBindingAttempt = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingStartResourceBindingAttempt");
        /// <summary>
        /// Argument-free, even though the start and launch descriptors around it all carry one or
        /// two strings.
        /// </summary>
        public static LogMessageDescriptorNoArgs BindingConsideringAllRelevantHosts = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingConsideringAllRelevantHosts");
        public static LogMessageDescriptor<string> BindingLaunchAnalysisUsingExistingSession = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingLaunchAnalysisUsingExistingSession");
        public static LogMessageDescriptor<string> BindingLaunchAnalysisUsingNewSession = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingLaunchAnalysisUsingNewSession");
        public static LogMessageDescriptor<string, string> BindingLaunchAnalysisInfo = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingLaunchAnalysisInfo");
        /// <summary>
        /// Two strings, the same shape as the earlier group-level failure descriptors at the top of
        /// the class.
        /// </summary>
        public static LogMessageDescriptor<string, string> BindingFailedNoMachine = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingFailedNoMachine");

        /// <summary>
        /// The middle slot is typed object, so any value compiles there, including null or a value
        /// type that is boxed when passed. The slots on either side accept only strings.
        /// BindingConsiderHostGroup further down has the same three-part shape.
        /// </summary>
        public static LogMessageDescriptor<string, object, string> BindingSummarySucceeded = new LogMessageDescriptor<string, object, string>("EndUserMessageDescriptors.BindingSummarySucceeded");
        public static LogMessageDescriptor<string, string> BindingFindResourceBinding = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingFindResourceBinding");

        /// <summary>
        /// The Available form takes two strings, and its NotAvailable counterpart further down has
        /// the same shape. Most of the BindingHostIsNotAvailable descriptors that follow take one
        /// string. The drain-mode one takes two strings, and the two too-many-sessions ones take
        /// three values.
        /// </summary>
        public static LogMessageDescriptor<string, string> BindingHostIsAvailableForUseAvailable = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingHostIsAvailableForUseAvailable");
        public static LogMessageDescriptor<string> BindingHostIsNotAvailableNoConfig = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingHostIsNotAvailableNoConfig");
        public static LogMessageDescriptor<string> BindingHostIsNotAvailableDisabled = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingHostIsNotAvailableDisabled");
        public static LogMessageDescriptor<string> BindingHostIsNotAvailableDisabledInBindingStatus = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingHostIsNotAvailableDisabledInBindingStatus");
        public static LogMessageDescriptor<string> BindingHostIsNotAvailableAccessServerNotAvailable = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingHostIsNotAvailableAccessServerNotAvailable");
        public static LogMessageDescriptor<string> BindingHostIsNotAvailableNoSystemInfo = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingHostIsNotAvailableNoSystemInfo");
        public static LogMessageDescriptor<string> BindingHostIsNotAvailableNotRunning = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingHostIsNotAvailableNotRunning");
        public static LogMessageDescriptor<string, string> BindingHostIsNotAvailableInDrainMode = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingHostIsNotAvailableInDrainMode");
        public static LogMessageDescriptor<string> BindingHostIsNotAvailableApplicationsCannotBeLaunched = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingHostIsNotAvailableApplicationsCannotBeLaunched");
        /// <summary>
        /// This descriptor and the variant with the 2 suffix differ only in the type of their
        /// second argument: int here, string there. A call site must use whichever matches the
        /// types it passes, because the two are not interchangeable.
        /// </summary>
        public static LogMessageDescriptor<string, int, int> BindingHostIsNotAvailableTooManySessions = new LogMessageDescriptor<string, int, int>("EndUserMessageDescriptors.BindingHostIsNotAvailableTooManySessions");
        public static LogMessageDescriptor<string, string, int> BindingHostIsNotAvailableTooManySessions2 = new LogMessageDescriptor<string, string, int>("EndUserMessageDescriptors.BindingHostIsNotAvailableTooManySessions2");
        public static LogMessageDescriptor<string> BindingHostIsNotAvailableServerNotLicensed = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingHostIsNotAvailableServerNotLicensed");
        /// <summary>
        /// Takes a string, a string and an int. BindingFindBindingLocalEnterLimitedTo further down
        /// takes three strings under a different identifier, so the two cannot be swapped.
        /// </summary>
        public static LogMessageDescriptor<string, string, int> BindingFindBindingLocalEnterLimitedToV2 = new LogMessageDescriptor<string, string, int>("EndUserMessageDescriptors.BindingFindBindingLocalEnterLimitedToV2");

        /// <summary>
        /// Takes one int, whereas the neighbouring local-enter descriptors take three values.
        /// </summary>
        public static LogMessageDescriptor<int> BindingFindBindingLocalAmbiguous = new LogMessageDescriptor<int>("EndUserMessageDescriptors.BindingFindBindingLocalAmbiguous");
        public static LogMessageDescriptor<string, string, int> BindingFindBindingLocalEnterNotLimitedTo = new LogMessageDescriptor<string, string, int>("EndUserMessageDescriptors.BindingFindBindingLocalEnterNotLimitedTo");
        
        /// <summary>
        /// The assigned-host descriptors that follow all take two strings, except
        /// BindingFoundUnassignedHosts, which puts an int before its two strings.
        /// </summary>
        public static LogMessageDescriptor<string, string> BindingFoundAssignedHost = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingFoundAssignedHost");
        public static LogMessageDescriptor<string, string> BindingDidNotFindAssignedHost = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingDidNotFindAssignedHost");
        public static LogMessageDescriptor<int, string, string> BindingFoundUnassignedHosts = new LogMessageDescriptor<int, string, string>("EndUserMessageDescriptors.BindingFoundUnassignedHosts");
        public static LogMessageDescriptor<string, string> BindingDidNotFindUnassignedHosts = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingDidNotFindUnassignedHosts");
        public static LogMessageDescriptor<string, string> BindingAssignedHostToUser = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingAssignedHostToUser");
        public static LogMessageDescriptor<string, string> BindingUnableToAssignHostToUser = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingUnableToAssignHostToUser");


        /// <summary>
        /// The 1 and 2 suffixes mark separate identifiers of different arity: one string and two
        /// strings. BindingConsiderHostGroup, declared later with a string, an object and a string,
        /// is a third identifier.
        /// </summary>
        public static LogMessageDescriptor<string> BindingConsiderHostGroup1 = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingConsiderHostGroup1");
        public static LogMessageDescriptor<string, string> BindingConsiderHostGroup2 = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingConsiderHostGroup2");
        public static LogMessageDescriptor<string> BindingHostGroupNotEnabled = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingHostGroupNotEnabled");

        /// <summary>
        /// Both the field name and its identifier spell Avaialble this way. Correcting only one of
        /// them would break the name-to-identifier pattern the class keeps.
        /// </summary>
        public static LogMessageDescriptor<string, string> BindingFindBindingResourceIsAvaialble = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingFindBindingResourceIsAvaialble");
        public static LogMessageDescriptor<string, string> BindingFindBindingResourceIsNotAvailable = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingFindBindingResourceIsNotAvailable");
        /// <summary>
        /// The list, assuming and error descriptors here each take a single string, unlike the
        /// two-string available and not-available pair above them.
        /// </summary>
        public static LogMessageDescriptor<string> BindingFindBindingResourceListNotAvailable = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingFindBindingResourceListNotAvailable");
        public static LogMessageDescriptor<string> BindingFindBindingAssumingDesktop = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingFindBindingAssumingDesktop");
        public static LogMessageDescriptor<string> BindingFindBindingLocalErrorOccurred = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingFindBindingLocalErrorOccurred");
        /// <summary>
        /// The constraint descriptors that follow take a string and two ints each. The Rdp2 variant
        /// is the exception: its last argument is a string instead of an int.
        /// </summary>
        public static LogMessageDescriptor<string, string> BindingHostSatisfiesResourceBindingConstraintsAvailable = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingHostSatisfiesResourceBindingConstraintsAvailable");
        public static LogMessageDescriptor<string, int, int> BindingHostNotSatisfyConstraintsPrimaryDisk = new LogMessageDescriptor<string, int, int>("EndUserMessageDescriptors.BindingHostNotSatisfyConstraintsPrimaryDisk");
        public static LogMessageDescriptor<string, int, int> BindingHostNotSatisfyConstraintsSecondaryDisk = new LogMessageDescriptor<string, int, int>("EndUserMessageDescriptors.BindingHostNotSatisfyConstraintsSecondaryDisk");
        public static LogMessageDescriptor<string, int, int> BindingHostNotSatisfyConstraintsFreeMemory = new LogMessageDescriptor<string, int, int>("EndUserMessageDescriptors.BindingHostNotSatisfyConstraintsFreeMemory");
        public static LogMessageDescriptor<string, int, int> BindingHostNotSatisfyConstraintsCpu = new LogMessageDescriptor<string, int, int>("EndUserMessageDescriptors.BindingHostNotSatisfyConstraintsCpu");
        public static LogMessageDescriptor<string, int, int> BindingHostNotSatisfyConstraintsDiskIO = new LogMessageDescriptor<string, int, int>("EndUserMessageDescriptors.BindingHostNotSatisfyConstraintsDiskIO");
        public static LogMessageDescriptor<string, int, int> BindingHostNotSatisfyConstraintsRdp = new LogMessageDescriptor<string, int, int>("EndUserMessageDescriptors.BindingHostNotSatisfyConstraintsRdp");
        /// <summary>
        /// Same first two slots as the Rdp form above, but the third value is a string. A caller
        /// switching between the two must change that argument's type.
        /// </summary>
        public static LogMessageDescriptor<string, int, string> BindingHostNotSatisfyConstraintsRdp2 = new LogMessageDescriptor<string, int, string>("EndUserMessageDescriptors.BindingHostNotSatisfyConstraintsRdp2");

        /// <summary>
        /// Has the same two-string shape as the Available counterpart at the start of the
        /// constraint block.
        /// </summary>
        public static LogMessageDescriptor<string, string> BindingHostSatisfiesResourceBindingConstraintsNotAvailable = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingHostSatisfiesResourceBindingConstraintsNotAvailable");
        /// <summary>
        /// Takes an int, whereas the next descriptor takes a string. A caller cannot pass the same
        /// value to both without a conversion.
        /// </summary>
        public static LogMessageDescriptor<int> BindingFailedInvalidParameter = new LogMessageDescriptor<int>("EndUserMessageDescriptors.BindingFailedInvalidParameter");
        public static LogMessageDescriptor<string> BindingFailedParameterNotDefined = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingFailedParameterNotDefined");
        /// <summary>
        /// Every descriptor from here through BindingFailedApplicationAmbiguous is argument-free,
        /// so their calls pass no values.
        /// </summary>
        public static LogMessageDescriptorNoArgs BindingFailureUserNoLicense = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingFailureUserNoLicense");
        public static LogMessageDescriptorNoArgs BindingFailureUserConfigurationChanged = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingFailureUserConfigurationChanged");
        public static LogMessageDescriptorNoArgs BindingFailureUserConfigurationError = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingFailureUserConfigurationError");
        public static LogMessageDescriptorNoArgs BindingFailureUserNoHost = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingFailureUserNoHost");
        public static LogMessageDescriptorNoArgs BindingFailureStartingHost = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingFailureStartingHost");
        public static LogMessageDescriptorNoArgs BindingFailedLaunchModeNotAllowed = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingFailedLaunchModeNotAllowed");
        public static LogMessageDescriptorNoArgs BindingFailedUserNotAllowedToLaunchApp = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingFailedUserNotAllowedToLaunchApp");
        public static LogMessageDescriptorNoArgs BindingFailedApplicationAmbiguous = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingFailedApplicationAmbiguous");
        /// <summary>
        /// Has the same string, object, string shape as BindingSummarySucceeded, including the
        /// untyped middle slot.
        /// </summary>
        public static LogMessageDescriptor<string, object, string> BindingConsiderHostGroup = new LogMessageDescriptor<string, object, string>("EndUserMessageDescriptors.BindingConsiderHostGroup");
        /// <summary>
        /// Both partition descriptors take three ints in the same positions. A caller can therefore
        /// switch between this and the TE form without changing its arguments.
        /// </summary>
        public static LogMessageDescriptor<int, int, int> BindingPartitionResult = new LogMessageDescriptor<int, int, int>("EndUserMessageDescriptors.BindingPartitionResult");
        public static LogMessageDescriptor<int, int, int> BindingPartitionResultTE = new LogMessageDescriptor<int, int, int>("EndUserMessageDescriptors.BindingPartitionResultTE");
        public static LogMessageDescriptorNoArgs BindingFailedTEOnlyWeb = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingFailedTEOnlyWeb");
        /// <summary>
        /// This and BindingStartHost both take two strings.
        /// </summary>
        public static LogMessageDescriptor<string, string> BindingConsideringMachineToStart = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingConsideringMachineToStart");
        public static LogMessageDescriptor<string, string> BindingStartHost = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingStartHost");
        public static LogMessageDescriptorNoArgs BindingReconnectIsDisabled = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingReconnectIsDisabled");
        /// <summary>
        /// The one descriptor in this run of failure messages that carries a value, a single
        /// string; those around it take none.
        /// </summary>
        public static LogMessageDescriptor<string> BindingFailedWithError = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingFailedWithError");
        public static LogMessageDescriptorNoArgs BindingFailedHostRestrictionFromLaunchRequest = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingFailedHostRestrictionFromLaunchRequest");
        public static LogMessageDescriptorNoArgs BindingFailedCredentialsExpired = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingFailedCredentialsExpired");

        /// <summary>
        /// Takes three strings, whereas the V2 form declared earlier takes two strings and an int.
        /// </summary>
        public static LogMessageDescriptor<string, string, string> BindingFindBindingLocalEnterLimitedTo = new LogMessageDescriptor<string, string, string>("EndUserMessageDescriptors.BindingFindBindingLocalEnterLimitedTo");
        public static LogMessageDescriptor<string, string> BindingHostIsAvailableForUseNotAvailable = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingHostIsAvailableForUseNotAvailable");
        /// <summary>
        /// The numbered CheckingHost and Exit descriptors are distinct identifiers, not overloads.
        /// CheckingHost2 takes two ints and then a bool, CheckingHost1 a string and a bool, Exit1
        /// two strings, and Exit2 a bool followed by two ints.
        /// </summary>
        public static LogMessageDescriptor<int, int, bool> BindingFindBindingLocalCheckingHost2 = new LogMessageDescriptor<int, int, bool>("EndUserMessageDescriptors.BindingFindBindingLocalCheckingHost2");
        public static LogMessageDescriptor<int> BindingNumberHostsToConsider = new LogMessageDescriptor<int>("EndUserMessageDescriptors.BindingNumberHostsToConsider");
        public static LogMessageDescriptor<string, bool> BindingFindBindingLocalCheckingHost1 = new LogMessageDescriptor<string, bool>("EndUserMessageDescriptors.BindingFindBindingLocalCheckingHost1");
        public static LogMessageDescriptor<string, string> BindingFindBindingLocalExit1 = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingFindBindingLocalExit1");
        /// <summary>
        /// The bool comes first here but last in CheckingHost2. Passing values in CheckingHost2's
        /// order, for example (3, 5, true), would not compile against this descriptor.
        /// </summary>
        public static LogMessageDescriptor<bool, int, int> BindingFindBindingLocalExit2 = new LogMessageDescriptor<bool, int, int>("EndUserMessageDescriptors.BindingFindBindingLocalExit2");
        public static LogMessageDescriptor<string, string> BindingEndResourceBindingAttempt1 = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.BindingEndResourceBindingAttempt1");
        /// <summary>
        /// The first slot is object, so any value fits there. Its Attempt1 counterpart takes two
        /// strings.
        /// </summary>
        public static LogMessageDescriptor<object, string> BindingEndResourceBindingAttempt2 = new LogMessageDescriptor<object, string>("EndUserMessageDescriptors.BindingEndResourceBindingAttempt2");
        /// <summary>
        /// The access-server descriptors from here through BindingUsingAccessServer each take one
        /// string.
        /// </summary>
        public static LogMessageDescriptor<string> BindingFailureNoAccessServerFarmSpecified = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingFailureNoAccessServerFarmSpecified");
        public static LogMessageDescriptor<string> BindingFailureNoAccessServerFarmDisabled = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingFailureNoAccessServerFarmDisabled");
        public static LogMessageDescriptor<string> BindingSearchForAccessServer = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingSearchForAccessServer");
        public static LogMessageDescriptor<string> BindingFailedNoAccessServerFound = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingFailedNoAccessServerFound");
        public static LogMessageDescriptor<string> BindingUsingAccessServer = new LogMessageDescriptor<string>("EndUserMessageDescriptors.BindingUsingAccessServer");
        /// <summary>
        /// Argument-free, unlike the single-string access-server descriptors before it.
        /// </summary>
        public static LogMessageDescriptorNoArgs BindingInfoRdpClientPreference = new LogMessageDescriptorNoArgs("EndUserMessageDescriptors.BindingInfoRdpClientPreference");

        // ReSharper disable InconsistentNaming
        public static LogMessageDescriptor<string, string> LaunchModeNotAllowed = new LogMessageDescriptor<string, string>("EndUserMessageDescriptors.LaunchModeNotAllowed");
        /// <summary>
        /// Takes three strings. It falls inside the region where the InconsistentNaming inspection
        /// is switched off.
        /// </summary>
        public static LogMessageDescriptor<string, string, string> LaunchRequestExpiration = new LogMessageDescriptor<string, string, string>("EndUserMessageDescriptors.LaunchRequestExpiration");
        /// <summary>
        /// LicenseUsageReport, LicenseCheckExceeded and LicenseCheckOk share a two-int shape.
        /// GroupLicenseUsageReport puts a string before the same two ints.
        /// </summary>
        public static LogMessageDescriptor<int, int> LicenseUsageReport = new LogMessageDescriptor<int, int>("EndUserMessageDescriptors.LicenseUsageReport");
        public static LogMessageDescriptor<string, int, int> GroupLicenseUsageReport = new LogMessageDescriptor<string, int, int>("EndUserMessageDescriptors.GroupLicenseUsageReport");
        public static LogMessageDescriptor<int, int> LicenseCheckExceeded = new LogMessageDescriptor<int, int>("EndUserMessageDescriptors.LicenseCheckExceeded");
        public static LogMessageDescriptor<int, int> LicenseCheckOk = new LogMessageDescriptor<int, int>("EndUserMessageDescriptors.LicenseCheckOk");
        // ReSharper restore InconsistentNaming
    }
}
