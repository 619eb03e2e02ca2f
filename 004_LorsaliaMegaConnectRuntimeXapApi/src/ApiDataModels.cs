/*
 * Serializable data classes passed through the runtime API. Most pair a constraints class derived
 * from SearchConstraints with a result or info class: remote hosts, standalone servers, recent
 * launches, resource definitions, resource groups, VDI platforms and host groups. Others carry
 * Active Directory search requests and results, admin UI setup values, binding group creation
 * input, app publishing and validation results, and wake-on-LAN parameters. Nearly all members are
 * plain settable values. The exceptions are the read-only members
 * StandAloneServerSearchResult.State and PrepareToPublishAppResult.FoundApp, which derive from
 * other properties, and the ToString overrides, which render identifying fields as one bracketed
 * line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorsalia.CloudConnect.Utilities;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;
using Lorsalia.VdiInterface;
using MoreEnumerable = System.Linq.Enumerable;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    /// <summary>
    /// Remote host filter. Its nullable enum and int members can be left null, unlike the bool
    /// members, which default to false when not set.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class RemoteHostSearchConstraints : SearchConstraints
    {
        public string HostnamePattern { get; set; }
        public RemoteHostStateSearch? RemoteHostState { get; set; }
        public AccessServerInfoStateSearch? AccessServerState { get; set; }
        public string IpAddress { get; set; }
        public string RemoteHostGroupId { get; set; }
        public int? ServerLastSeenTimeSeconds { get; set; }
        public HostType? RemoteHostType { get; set; }
        public bool BrowsableOnly { get; set; }
        public bool IgnoreSystemInfo { get; set; }
        public string FreeSearchPattern { get; set; }
        public string AssignedToUser { get; set; }
        public string RemoteHostId { get; set; }
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class RemoteHostSearchResult
    {
        public string RemoteHostId { get; set; }

        public string IpAddress { get; set; }
        public string AccessServerState { get; set; }
        public string HostName { get; set; }

        public HostType HostType { get; set; }

        public string DomainQualifiedHostName { get; set; }
        public string Status { get; set; }
        public int CpuUsagePercent { get; set; }
        public long MemoryInUseBytes { get; set; }
        public int NumberOfSessions { get; set; }
        public RemoteHostState RemoteState { get; set; }
        public DateTime? LastContact { get; set; }
        public bool Enabled { get; set; }
        public bool IsUsable { get; set; }

        public string BuildVersion { get; set; }
        public DateTime LastStateChange { get; set; }

        /// <summary>
        /// string.Format renders a null property as empty text, so a result with only RemoteHostId
        /// "h1" set prints RemoteHostId='h1', IpAddress='', HostName='', Status=,
        /// AccessServerState=. Status and AccessServerState are not quoted.
        /// </summary>
        public override string ToString()
        {
            return string.Format("<RemoteHostSearchResult RemoteHostId='{0}', IpAddress='{1}', HostName='{2}', Status={3}, AccessServerState={4}>",
                RemoteHostId, IpAddress, HostName, Status, AccessServerState);
        }
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class StandAloneServerSearchConstraints : SearchConstraints
    {
        public string HostnamePattern { get; set; }
        /// <summary>
        /// Nullable, like StandaloneServerType and ServerLastSeenTimeSeconds, so these can be left
        /// null rather than taking an enum or zero default.
        /// </summary>
        public StandaloneServerStateSearch? StandaloneServerState { get; set; }
        
        public  StandaloneServerType? StandaloneServerType { get; set; }
        public string IpAddress { get; set; }
        public int? ServerLastSeenTimeSeconds { get; set; }
        public string FreeSearchPattern { get; set; }
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class StandAloneServerSearchResult
    {
        public string StandAloneServerId { get; set; }
        public string IpAddress { get; set; }
        public string HostName { get; set; }
        public string DomainQualifiedHostName { get; set; }
        public string Status { get; set; }
        public string DisplayName { get; set; }
        public StandaloneServerType Type { get; set; }
        public StandaloneServerLusMode LusMode { get; set; }
        public string LusList { get; set; }
        /// <summary>
        /// Computed on every read from Status. It takes the text after the last '.' and parses it
        /// with Enum.Parse as a StandaloneServerState name. For example, "A.B" yields the name "B".
        /// With no '.', LastIndexOf returns -1, so the +1 gives 0 and the whole string is parsed. A
        /// null Status throws NullReferenceException. Text that matches no member throws
        /// ArgumentException. Matching is case-sensitive.
        /// </summary>
        public StandaloneServerState State { get { return (StandaloneServerState)Enum.Parse(typeof(StandaloneServerState), Status.Substring(Status.LastIndexOf(".") + 1)); } }
        public DateTime? LastContact { get; set; }

        public string BuildVersion { get; set; }
        
    }

    /// <summary>
    /// Declares no members of its own, so a recent-launches search is limited to whatever the
    /// SearchConstraints base class carries.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class RecentLaunchesSearchConstraints : SearchConstraints
    {

    }

    /// <summary>
    /// Unlike the other classes here, this one exposes public fields rather than properties, so
    /// values are read and assigned directly with no accessor logic.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class RecentLaunchesSearchResult
    {
        public DateTime SessionLaunchTime;
        public DateTime ResourceLaunchTime;
        public string EndUserId;
        public string EndUserSessionId;
        public string RemoteSessionId;
        public string RemoteHostId;
        public string ResourceDefinitionId;
        public string ResourceGroupId;
        public string ResourceDefinitionName;
        public string ResourcGroupName;
        public string HostName;
        public string PrincipalName;
        public string UserName;
        public string TenantId;
        public WTS_CONNECTSTATE_CLASS RemoteSessionStatus;
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class AdminUiSetupInfo
    {
        public int AdminIdleTimeoutSeconds { get; set; }
        public int AdminIdleWarningSeconds { get; set; }
        public int Version { get; set; }
        public DateTime SystemStartupTimeUTC { get; set; }
        public CcSystemStatus SystemStatus { get; set; }
        public SystemConfigurationProperties SystemProperties { get; set; }
        public string OrganizationName { get; set; }
        public int RemoteSessionOperationTimeoutSeconds { get; set; }
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class ActiveDirectorySearchRequest
    {
        public string DomainName { get; set; }
        public Utilities.Generic.ActiveDirectoryHelper.SearchFor SearchFor { get; set; }
        public string SearchRegex { get; set; }
        public Utilities.Generic.ActiveDirectoryHelper.HowMany HowMany { get; set; }
        public bool IncludeDistributionGroups { get; set; }

        /// <summary>
        /// An explicit empty constructor. Strings start null, bool starts false, and the SearchFor
        /// and HowMany enums start at their zero value until assigned.
        /// </summary>
        public ActiveDirectorySearchRequest()
        {
        }
    }
        [Serializable]
    [RequiresBackwardCompatibility]
    public class ActiveDirectorySearchResult
    {
        public string ActiveDirectoryDomain { get; set; }

        public string Description { get; set; }

        public string Name { get; set; } //First name is called Name if non user, and also Common Name [CN].
        
        public string AccountName { get; set; } //The account name is the one commonly used for login [User and/Or Computer].
        
        public string UserPrincipalName { get; set; } //The login name in UPN format.

        public BindingGroupType BindingGroupType { get; set; }
      
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class ResourceDefinitionSearchConstraints : SearchConstraints
    {
        public string FreeSearchPattern { get; set; }
        public string ResourceGroupId { get; set; }
        /// <summary>
        /// The array is not initialized here, so it is null unless the caller sets it.
        /// </summary>
        public string[] Projections { get; set; }
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class ResourceDefinitionInfo
    {
        public string ResourceDefinitionId { get; set; }

        public string DisplayName { get; set; }
        public string Icon { get; set; }

        public string Location { get; set; }

        public string Parameters { get; set; }

        public string WorkingDirectory { get; set; }

        public string Description { get; set; }

        public string DisplayFolderPath { get; set; }

        /// <summary>
        /// The list is not created by this class, so ResourceGroups is null on a new instance. Code
        /// that adds to it must assign a list first.
        /// </summary>
        public List<string> ResourceGroups { get; set; }

        public bool Enabled { get; set; }

        public bool IsApp { get; set; }

        public ResourceType ResourceType { get; set; }

        public DateTime CreationTimeUtc { get; set; }

        public DateTime LastModificationTimeUtc { get; set; }
    }




    [Serializable]
    [RequiresBackwardCompatibility]
    public class ResourceGroupSearchConstraints : SearchConstraints
    {
        public string FreeSearchPattern { get; set; }
        /// <summary>
        /// Nullable, so a group search can leave the computation mode unset. The same holds for the
        /// host group ComputationMode below.
        /// </summary>
        public ResourceGroupMemberComputationMode? ComputationMode { get; set; }
        public string ContainsResourceDefinition { get; set; }
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class ResourceGroupInfo
    {
        public string TenantId { get; set; }
        public string ResourceGroupId { get; set; }
        public int Version { get; set; }
        public string DisplayName { get; set; }
        public bool IsAllResources { get; set; }
        public bool Enabled { get; set; }

        public int SessionLimit { get; set; }

        public string DisplayFolderPath { get; set; }

        /// <summary>
        /// The format string uses no quotes and has two spaces after the type name. Null
        /// DisplayName or DisplayFolderPath prints as empty. TenantId, Version and SessionLimit are
        /// not included.
        /// </summary>
        public override string ToString()
        {
            return string.Format("<ResourceGroupInfo  ResourceGroupId {0}, DisplayName {1}, IsAllResources {2}, Enabled {3}, DisplayFolderPath {4}>", ResourceGroupId, DisplayName, IsAllResources, Enabled, DisplayFolderPath);
        }
    }

    /// <summary>
    /// Passes false to RequiresBackwardCompatibility, as do the classes from ResourceStatusDataItem
    /// onward and VdiPlatfromSearchResult. The other classes use the attribute with no argument.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class VdiPlatformSearchConstraints : SearchConstraints
    {
        public string FreeSearchPattern { get; set; }
    }

    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class VdiPlatfromSearchResult
    {
        public string VdiPlatformId { get; set; }
        public string PlatformName { get; set; }
        public VdiPlatformType PlatformType { get; set; }
        public bool Enabled { get; set; }
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class HostGroupSearchConstraints : SearchConstraints
    {
        public string FreeSearchPattern { get; set; }
        public RemoteHostMembershipComputation? ComputationMode { get; set; }
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class HostGroup
    {
        public string RemoteHostGroupId { get; set; }
        public string TenantId { get; set; }
        public int Version { get; set; }
        public int HostCount { get; set; }
        public bool Enabled { get; set; }
        public bool IsAllHosts { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Name is not part of the output. Version is quoted like the identifiers, while HostCount
        /// and the two flags are not.
        /// </summary>
        public override string ToString()
        {
            return string.Format("<HostGroup RemoteHostGroupId='{0}', TenantId='{1}', Version='{2}', HostCount={3}, Enabled={4}, IsAllHosts={5}>",
                RemoteHostGroupId, TenantId, Version, HostCount, Enabled, IsAllHosts);
        }
    }

    /// <summary>
    /// Has the same four members as ResourceStatusDataItem below. The two classes differ only in
    /// the RequiresBackwardCompatibility argument.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility]
    public class ResourceStatusItem
    {
        public string ResourceDefinitionDisplayName { get; set; }
        public string ResourceDefinitionSpaceId { get; set; }

        public int ResourceDefinitionNumberOfActiveSessions { get; set; }
        public int ResourceDefinitionNumberOfDisconnectedSessions { get; set; }
    }

    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class ResourceStatusDataItem
    {
        public string ResourceDefinitionDisplayName { get; set; }
        public string ResourceDefinitionSpaceId { get; set; }

        public int ResourceDefinitionNumberOfActiveSessions { get; set; }
        public int ResourceDefinitionNumberOfDisconnectedSessions { get; set; }
    }

    /// <summary>
    /// BindingGroupType selects the kind of group. The Active Directory fields and
    /// CustomActiveDirectoryRule are plain strings with no checks in this class.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class NewBindingGroupInfo
    {
        public BindingGroupType BindingGroupType { get; set; }
        public string BindingGroupName { get; set; }
        public string ActiveDirectoryDomain { get; set; }
        public string ActiveDirectoryId { get; set; }
        public string CustomActiveDirectoryRule { get; set; }
    }

    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class PrepareToPublishAppResult
    {
        public string HostName { get; set; }

        public string RemoteHostId { get; set; }

        /// <summary>
        /// Computed from RemoteHostId alone. Null means not found, while any non-null value, even
        /// an empty string, makes FoundApp true. The other fields are not consulted.
        /// </summary>
        public bool FoundApp { get { return RemoteHostId != null; } }

        public int NumHostsSearched { get; set; }
        public string AppName { get; set; }
        public PathType PathType { get; set; }
        public string PathName { get; set; }
        public string IconString { get; set; }
    }

    /// <summary>
    /// Three independent counters plus free text. Nothing here ties NumberOfValidationErrors or
    /// NumberOfCrashErrors to NumberObjectsChecked.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class ValidateAllObjectsResult
    {
        public int NumberObjectsChecked { get; set; }
        public int NumberOfValidationErrors { get; set; }
        public int NumberOfCrashErrors { get; set; }
        public string ErrorsDescription { get; set; }
    }

    /// <summary>
    /// The MAC, IP, subnet mask and broadcast addresses are held as unparsed strings, and Port is a
    /// plain int. No format or range is checked in this class.
    /// </summary>
    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class WakeOnLanParameters
    {
        public string MacAddress { get; set; }
        public int Port { get; set; }
        public string IpAddress { get; set; }

        public string SubnetMask { get; set; }

        public string BroadcastAddress { get; set; }

        public string Error { get; set; }
    }

}
