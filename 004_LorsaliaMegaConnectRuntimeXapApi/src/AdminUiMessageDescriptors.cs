/*
 * Holds public static message descriptors whose keys name dashboard widgets, status rows, license
 * figures and host versions. Each descriptor is built once, when the class is first used, from a
 * key of the form class name, dot, field name. Descriptors with no arguments stand for fixed text
 * such as titles and labels. The generic ones declare the types of the values a caller must
 * supply, in order. Many labels pair with a descriptor of the same stem ending in Val. The class
 * has no methods and no other state.
 */
using Lorsalia.Utilities.Generic;
namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    /// <summary>
    /// Each key below repeats the class name and its field name exactly. When you rename or add a
    /// field, keep the string in step, because the key text is the only value a descriptor is built
    /// from here.
    /// </summary>
    [LogMessageDescriptors]
    public static class AdminUiMessageDescriptors
    {
        /// <summary>
        /// The logged-in users widget has a title and a text descriptor. Both take no arguments, so
        /// neither formats a value such as a count.
        /// </summary>
        public static LogMessageDescriptorNoArgs DashboardLoggedInUsersWidgetTitle = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardLoggedInUsersWidgetTitle");
        public static LogMessageDescriptorNoArgs DashboardLoggedInUsersWidgetText = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardLoggedInUsersWidgetText");
        public static LogMessageDescriptorNoArgs DashboardSystemStatusWidgetTitle = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardSystemStatusWidgetTitle");
        /// <summary>
        /// Startup time is a label only; the descriptors here whose names mention startup take no
        /// arguments.
        /// </summary>
        public static LogMessageDescriptorNoArgs DashboardSystemStartupTime = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardSystemStartupTime");


        /// <summary>
        /// Remote host widget group: one title and five column labels for name, status, CPU, memory
        /// and session count. All take no arguments, so none of them formats a value itself.
        /// </summary>
        public static LogMessageDescriptorNoArgs DashboardRemoteHostStatusWidgetTitle = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardRemoteHostStatusWidgetTitle");
        public static LogMessageDescriptorNoArgs DashboardRemoteHostName = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardRemoteHostName");
        public static LogMessageDescriptorNoArgs DashboardRemoteHostStatus = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardRemoteHostStatus");
        public static LogMessageDescriptorNoArgs DashboardRemoteHostCpu = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardRemoteHostCpu");
        public static LogMessageDescriptorNoArgs DashboardRemoteHostMemory = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardRemoteHostMemory");
        public static LogMessageDescriptorNoArgs DashboardRemoteHostNumSessions = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardRemoteHostNumSessions");

        /// <summary>
        /// Resources widget group: a title and two column labels, again without arguments.
        /// </summary>
        public static LogMessageDescriptorNoArgs DashboardResourcesStatusWidgetTitle = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardResourcesStatusWidgetTitle");
        public static LogMessageDescriptorNoArgs DashboardResourceName = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardResourceName");
        public static LogMessageDescriptorNoArgs DashboardResourceNumSessions = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardResourceNumSessions");

        /// <summary>
        /// Recent launches widget group: a title and five column labels for session and user
        /// details; none takes a value.
        /// </summary>
        public static LogMessageDescriptorNoArgs DashboardRecentLaunchesWidgetTitle = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardRecentLaunchesWidgetTitle");
        public static LogMessageDescriptorNoArgs DashboardSessionStartupTime = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardSessionStartupTime");
        public static LogMessageDescriptorNoArgs DashboardSessionStatus = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardSessionStatus");
        public static LogMessageDescriptorNoArgs DashboardResourceDisplayName = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardResourceDisplayName");
        public static LogMessageDescriptorNoArgs DashboardUserName = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardUserName");
        public static LogMessageDescriptorNoArgs DashboardUserAccountName = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardUserAccountName");

        /// <summary>
        /// The overloaded hosts widget has only a title descriptor in this class, with no column
        /// labels of its own.
        /// </summary>
        public static LogMessageDescriptorNoArgs DashboardOverloadedHostsWidgetTitle = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardOverloadedHostsWidgetTitle");

        /// <summary>
        /// Status indicator widget: a title and two labels, for an indicator's name column and its
        /// value column.
        /// </summary>
        public static LogMessageDescriptorNoArgs DashboardStatusIndicatorWidgetTitle = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardStatusIndicatorWidgetTitle");
        public static LogMessageDescriptorNoArgs DashboardStatusIndicatorIndicatorName = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardStatusIndicatorIndicatorName");
        public static LogMessageDescriptorNoArgs DashboardStatusIndicatorIndicatorValue = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DashboardStatusIndicatorIndicatorValue");

        /// <summary>
        /// Status row labels start here and take no arguments. Several have a matching value
        /// descriptor below; for example, DatabaseStatus pairs with DatabaseStatusVal,
        /// DatabaseStatusOnlineVal and DatabaseStatusOfflineVal.
        /// </summary>
        public static LogMessageDescriptorNoArgs DatabaseStatus = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DatabaseStatus");
        public static LogMessageDescriptorNoArgs GridStatus = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.GridStatus");
        public static LogMessageDescriptorNoArgs EsgConfigured = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.EsgConfigured");
        public static LogMessageDescriptorNoArgs LogMessageQueue = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LogMessageQueue");
        public static LogMessageDescriptorNoArgs DatabaseSize = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DatabaseSize");
        public static LogMessageDescriptorNoArgs ActiveRdpSessions = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.ActiveRdpSessions");
        public static LogMessageDescriptorNoArgs DisconnectedRdpSessions = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DisconnectedRdpSessions");
        public static LogMessageDescriptorNoArgs LicenseStatus = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LicenseStatus");
        /// <summary>
        /// Fixed text with no arguments; no Esg descriptor in this class carries a value.
        /// </summary>
        public static LogMessageDescriptorNoArgs EsgNotConfiguredVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.EsgNotConfiguredVal");
        /// <summary>
        /// Takes one string, so the caller fills in the database status text. The Online and
        /// Offline descriptors that follow are fixed alternatives that need no argument.
        /// </summary>
        public static LogMessageDescriptor<string> DatabaseStatusVal = new LogMessageDescriptor<string>("AdminUiMessageDescriptors.DatabaseStatusVal");
        public static LogMessageDescriptorNoArgs DatabaseStatusOnlineVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DatabaseStatusOnlineVal");
        public static LogMessageDescriptorNoArgs DatabaseStatusOfflineVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DatabaseStatusOfflineVal");
        /// <summary>
        /// The parameter is typed object, so any value can be passed; value types are boxed.
        /// </summary>
        public static LogMessageDescriptor<object> GridStatusVal = new LogMessageDescriptor<object>("AdminUiMessageDescriptors.GridStatusVal");
        /// <summary>
        /// Arguments go object first, then string.
        /// </summary>
        public static LogMessageDescriptor<object, string> GridStatusValWithName = new LogMessageDescriptor<object, string>("AdminUiMessageDescriptors.GridStatusValWithName");
        public static LogMessageDescriptorNoArgs MirrorStatus = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.MirrorStatus");
        /// <summary>
        /// Takes three strings, the only descriptor here with three parameters of one type. A call
        /// that passes them in the wrong order still compiles, so callers must keep the order the
        /// descriptor expects.
        /// </summary>
        public static LogMessageDescriptor<string, string, string> NonrecoverableMirrorError = new LogMessageDescriptor<string, string, string>("AdminUiMessageDescriptors.NonrecoverableMirrorError");
        /// <summary>
        /// Fixed text with no arguments, separate from GridStatusVal, which takes the status as a
        /// value.
        /// </summary>
        public static LogMessageDescriptorNoArgs GridStatusCompromisedVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.GridStatusCompromisedVal");
        /// <summary>
        /// The LusStatus label is followed by six fixed outcome texts. None takes an argument, so
        /// the caller picks which one applies instead of passing a state in.
        /// </summary>
        public static LogMessageDescriptorNoArgs LusStatus = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LusStatus");
        public static LogMessageDescriptorNoArgs LusStatusRecommendedVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LusStatusRecommendedVal");
        public static LogMessageDescriptorNoArgs LusStatusNotRecommendedNonEmptyListVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LusStatusNotRecommendedNonEmptyListVal");
        public static LogMessageDescriptorNoArgs LusStatusNotRecommendedEmptyListVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LusStatusNotRecommendedEmptyListVal");
        public static LogMessageDescriptorNoArgs LusStatusNotRecommendedMixedModeVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LusStatusNotRecommendedMixedModeVal");
        public static LogMessageDescriptorNoArgs LusStatusNotRecommendedMixedListsVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LusStatusNotRecommendedMixedListsVal");
        public static LogMessageDescriptorNoArgs LusStatusUnknownModeFoundVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LusStatusUnknownModeFoundVal");
        public static LogMessageDescriptorNoArgs ComponentsVersionCompatibilityStatus = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.ComponentsVersionCompatibilityStatus");
        /// <summary>
        /// The compatibility error text takes one string, while the label before it takes none.
        /// </summary>
        public static LogMessageDescriptor<string> ComponentsVersionCompatibilityErrorVal = new LogMessageDescriptor<string>("AdminUiMessageDescriptors.ComponentsVersionCompatibilityErrorVal");
        /// <summary>
        /// This descriptor, RedoLogSizeVal and the two RDP session count descriptors each take a
        /// single int. A caller holding a long must narrow it, and values beyond the int range
        /// cannot be passed unchanged.
        /// </summary>
        public static LogMessageDescriptor<int> LogMessageQueueNumberVal = new LogMessageDescriptor<int>("AdminUiMessageDescriptors.LogMessageQueueNumberVal");
        public static LogMessageDescriptorNoArgs RedoLogSize = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.RedoLogSize");
        public static LogMessageDescriptor<int> RedoLogSizeVal = new LogMessageDescriptor<int>("AdminUiMessageDescriptors.RedoLogSizeVal");
        public static LogMessageDescriptor<int> ActiveRdpSessionsNumberVal = new LogMessageDescriptor<int>("AdminUiMessageDescriptors.ActiveRdpSessionsNumberVal");
        public static LogMessageDescriptor<int> DisconnectedRdpSessionsNumberVal = new LogMessageDescriptor<int>("AdminUiMessageDescriptors.DisconnectedRdpSessionsNumberVal");
        /// <summary>
        /// LicenseStatusVal and DatabaseSizeStatusVal each take three ints. The compiler cannot
        /// catch swapped positions, so callers must keep the order each descriptor expects.
        /// </summary>
        public static LogMessageDescriptor<int, int, int> LicenseStatusVal = new LogMessageDescriptor<int, int, int>("AdminUiMessageDescriptors.LicenseStatusVal");
        public static LogMessageDescriptor<int, int, int> DatabaseSizeStatusVal = new LogMessageDescriptor<int, int, int>("AdminUiMessageDescriptors.DatabaseSizeStatusVal");
        /// <summary>
        /// Database size has three alternatives: three ints through DatabaseSizeStatusVal, no
        /// argument here, or a single int through DatabaseSizeStatusUnlimited. The caller picks
        /// one.
        /// </summary>
        public static LogMessageDescriptorNoArgs DatabaseSizeStatusUnknown = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.DatabaseSizeStatusUnknown");
        public static LogMessageDescriptor<int> DatabaseSizeStatusUnlimited = new LogMessageDescriptor<int>("AdminUiMessageDescriptors.DatabaseSizeStatusUnlimited");
        public static LogMessageDescriptorNoArgs NumberOfLicenses = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.NumberOfLicenses");
        public static LogMessageDescriptorNoArgs ExpirationDate = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.ExpirationDate");
        public static LogMessageDescriptorNoArgs LicenseCurrentIsInvalid = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LicenseCurrentIsInvalid");
        public static LogMessageDescriptorNoArgs LicenseExpiration = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LicenseExpiration");
        /// <summary>
        /// Expiration values are typed object, so a date or any other value can be passed with no
        /// compile-time type check.
        /// </summary>
        public static LogMessageDescriptor<object> LicenseExpirationVal = new LogMessageDescriptor<object>("AdminUiMessageDescriptors.LicenseExpirationVal");
        public static LogMessageDescriptorNoArgs LicenseMaintenanceExpirationDate = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LicenseMaintenanceExpirationDate");
        public static LogMessageDescriptor<object> LicenseMaintenanceExpirationDateVal = new LogMessageDescriptor<object>("AdminUiMessageDescriptors.LicenseMaintenanceExpirationDateVal");

        /// <summary>
        /// Each licensed item follows one shape: a label with no arguments, a Val descriptor taking
        /// three ints and a MaxVal descriptor taking one int. The shape repeats four times, for
        /// terminal servers, workstations, applications and tenants.
        /// </summary>
        public static LogMessageDescriptorNoArgs LicenseNumberOfTerminalServersAllowed = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LicenseNumberOfTerminalServersAllowed");
        public static LogMessageDescriptor<int, int, int> LicenseNumberOfTerminalServersAllowedVal = new LogMessageDescriptor<int, int, int>("AdminUiMessageDescriptors.LicenseNumberOfTerminalServersAllowedVal");
        public static LogMessageDescriptor<int> LicenseNumberOfTerminalServersAllowedMaxVal = new LogMessageDescriptor<int>("AdminUiMessageDescriptors.LicenseNumberOfTerminalServersAllowedMaxVal");

        public static LogMessageDescriptorNoArgs LicenseNumberOfWorkstationsAllowed = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LicenseNumberOfWorkstationsAllowed");
        public static LogMessageDescriptor<int, int, int> LicenseNumberOfWorkstationsAllowedVal = new LogMessageDescriptor<int, int, int>("AdminUiMessageDescriptors.LicenseNumberOfWorkstationsAllowedVal");
        public static LogMessageDescriptor<int> LicenseNumberOfWorkstationsAllowedMaxVal = new LogMessageDescriptor<int>("AdminUiMessageDescriptors.LicenseNumberOfWorkstationsAllowedMaxVal");

        public static LogMessageDescriptorNoArgs LicenseNumberOfApplicationsAllowed = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LicenseNumberOfApplicationsAllowed");
        public static LogMessageDescriptor<int, int, int> LicenseNumberOfApplicationsAllowedVal = new LogMessageDescriptor<int, int, int>("AdminUiMessageDescriptors.LicenseNumberOfApplicationsAllowedVal");
        public static LogMessageDescriptor<int> LicenseNumberOfApplicationsAllowedMaxVal = new LogMessageDescriptor<int>("AdminUiMessageDescriptors.LicenseNumberOfApplicationsAllowedMaxVal");

        public static LogMessageDescriptorNoArgs LicenseNumberOfTenantsAllowed = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LicenseNumberOfTenantsAllowed");
        public static LogMessageDescriptor<int, int, int> LicenseNumberOfTenantsAllowedVal = new LogMessageDescriptor<int, int, int>("AdminUiMessageDescriptors.LicenseNumberOfTenantsAllowedVal");
        public static LogMessageDescriptor<int> LicenseNumberOfTenantsAllowedMaxVal = new LogMessageDescriptor<int>("AdminUiMessageDescriptors.LicenseNumberOfTenantsAllowedMaxVal");
        /// <summary>
        /// Windows and Linux hosts get separate labels, but the value descriptors after them are
        /// not split by platform: one takes a string and four are fixed texts.
        /// </summary>
        public static LogMessageDescriptorNoArgs RemoteHostVersionStatusWindows = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.RemoteHostVersionStatusWindows");
        public static LogMessageDescriptorNoArgs RemoteHostVersionStatusLinux = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.RemoteHostVersionStatusLinux");
        public static LogMessageDescriptor<string> RemoteHostVersionStatusVal = new LogMessageDescriptor<string>("AdminUiMessageDescriptors.RemoteHostVersionStatusVal");
        public static LogMessageDescriptorNoArgs RemoteHostVersionUpToDateVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.RemoteHostVersionUpToDateVal");
        public static LogMessageDescriptorNoArgs RemoteHostVersionUpdateRequiredVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.RemoteHostVersionUpdateRequiredVal");
        public static LogMessageDescriptorNoArgs RemoteHostVersionUpdateRecommendedVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.RemoteHostVersionUpdateRecommendedVal");
        public static LogMessageDescriptorNoArgs RemoteHostVersionNoHostsRegisteredVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.RemoteHostVersionNoHostsRegisteredVal");
        public static LogMessageDescriptorNoArgs LoggingLevel = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LoggingLevel");
        /// <summary>
        /// The logging level label and its value text both take no arguments, so the level itself
        /// is not passed through LoggingLevelVal.
        /// </summary>
        public static LogMessageDescriptorNoArgs LoggingLevelVal = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.LoggingLevelVal");

        public static LogMessageDescriptorNoArgs EsgConfiguration = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.EsgConfiguration");
        /// <summary>
        /// Fixed text with no arguments, like the EsgConfiguration label before it.
        /// </summary>
        public static LogMessageDescriptorNoArgs EsgConfigurationNeedsTls10 = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.EsgConfigurationNeedsTls10");
        public static LogMessageDescriptorNoArgs MemoryStatus = new LogMessageDescriptorNoArgs("AdminUiMessageDescriptors.MemoryStatus");
        /// <summary>
        /// Takes a string, then two ints. The spaces inside the angle brackets do not change the
        /// type.
        /// </summary>
        public static LogMessageDescriptor<string, int, int> MemoryStatusLowVal = new LogMessageDescriptor <string, int, int >("AdminUiMessageDescriptors.MemoryStatusLowVal");


    }
}
