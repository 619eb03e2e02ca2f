/*
 * Declares the administration contract that clients call through GigaSpaces XAP remoting. The
 * operations cover admin sessions, licensing, remote hosts and standalone servers, end users,
 * tenants, resource definitions and groups, remote host groups, system configuration, reports,
 * translations and VDI platforms. Most operations take an admin session id as their first argument
 * and mark it with [ServiceRouting]. The XAP remoting proxy uses the marked argument to choose the
 * partition that runs the call, so calls made with the same session id go to the same partition. A
 * few members mark another argument or mark none. Many object types come as a Get/Search, Check,
 * Update trio, and some also have Create/Copy and Add members.
 */
namespace Lorsalia.MegaConnect.Runtime.XapApi;

using System;
using Lorsalia.MegaConnect;
using Lorsalia.Utilities.Generic;
using GigaSpaces.XAP.Client;
using GigaSpaces.XAP.Remoting.Routing;
using System.Collections.Generic;
using System.Data;

/// <summary>
/// Both the proxy and the implementation are bound to these signatures. Renaming a member,
/// reordering its parameters, or moving a [ServiceRouting] mark changes the remote call shape or
/// where the call is routed, so both sides must change together.
/// </summary>
public interface IAdministrationProcessingUnit
{
    /// <summary>
    /// Takes credentials, a tenant URL, a language and a time zone rather than a session id, so
    /// nothing here is marked for routing. sessInfo defaults to null, so callers may leave it out.
    /// </summary>
    CreateAdminSessionResponse CreateAdminSession(string userName, string password, string tenantUrl, string languageId, string timeZone,
        SessionCreationInfo sessInfo = null);
    /// <summary>
    /// The Obsolete attribute makes every call to this four-argument overload compile with a
    /// warning. The five-argument overload above is the one that takes a time zone.
    /// </summary>
    [Obsolete("Use the version of CreateAdminSession with a timezone parameter")]
    CreateAdminSessionResponse CreateAdminSession(string userName, string password, string tenantUrl, string languageId);

    /// <summary>
    /// Routed on the same id it ends, so the logout reaches the partition that receives that
    /// session's other routed calls.
    /// </summary>
    void LogoutAdminSession([ServiceRouting] string adminSessionId);
    /// <summary>
    /// Looks up the session object for an id. It is routed on that id like the calls that use it.
    /// </summary>
    AdminSession GetAdminSession([ServiceRouting] string adminSessionId);
    /// <summary>
    /// Takes a list of directory entries plus one domain, user and password, and returns a
    /// ValidationResult rather than a bool, so the caller gets the result object instead of a yes
    /// or no.
    /// </summary>
    ValidationResult TestActiveDirectoryInfo(
        [ServiceRouting] string adminSessionId,
        List<ActiveDirectoryInfo> activeDirectoryList,
        string domainName, string user, string password);
    /// <summary>
    /// Takes a user name and password directly, unlike TestActiveDirectoryInfo, and returns a
    /// string. The caller chooses clearCache on each call.
    /// </summary>
    string TestUserAuthentication([ServiceRouting] string adminSessionId, string user, string password, bool clearCache);
    /// <summary>
    /// The license queries below return separate types: one for the license state, one for usage by
    /// tenant, and one for site information.
    /// </summary>
    LicenseOperationState GetLicenseState([ServiceRouting] string adminSessionId);
    LicenseUsage GetTenantLicenseUsage([ServiceRouting] string adminSessionId);
    /// <summary>
    /// The two feature checks below return plain bools, so a caller cannot tell from the result
    /// alone why a feature is off.
    /// </summary>
    bool IsSessionShadowEnabled([ServiceRouting] string adminSessionId);
    bool IsDelegatedAdminEnabled([ServiceRouting] string adminSessionId);
    SiteLicenseInfo GetSiteLicenseInfo([ServiceRouting] string adminSessionId);
    /// <summary>
    /// The host lookups below route on the admin session id and pass remoteHostId as an ordinary
    /// argument, so the host id has no effect on which partition runs the call.
    /// </summary>
    RemoteHostStatus GetRemoteHostStatus([ServiceRouting] string adminSessionId, string remoteHostId);
    /// <summary>
    /// Returns an int count for one host rather than the sessions themselves.
    /// </summary>
    int RemoteHostNumberPendingSession([ServiceRouting] string adminSessionId, string remoteHostId);
    RemoteHostConfig GetRemoteHostConfig([ServiceRouting] string adminSessionId, string remoteHostId);

    /// <summary>
    /// RemoteHostConfig.BrowsingInfo must not be null for this operation.
    /// It is used to create the RemoteHostConfig.
    /// Returns a Remote Host Config with a TenantUrl which is the host key,
    /// and the AdminUrl and UserUrl properties.  These two urls are site level
    /// and may be used without a host key.
    /// </summary>
    /// <param name="adminSessionId"></param>
    /// <param name="hostType"></param>
    /// <returns></returns>
    RemoteHostConfig CreateHostForValidationTesting([ServiceRouting] string adminSessionId, HostType hostType);
    /// <summary>
    /// Returns the parameters object for one host and does not itself send anything.
    /// </summary>
    WakeOnLanParameters GetWakeOnLanParameters([ServiceRouting] string adminSessionId, string remoteHostId);
    /// <summary>
    /// Sets the state of one host. PermanentlyDeleteRemoteHosts depends on the state set here, as
    /// its own comment states.
    /// </summary>
    void SetRemoteHostState([ServiceRouting] string adminSessionId, string remoteHostId, RemoteHostState state);
    /// <summary>
    /// Takes a host name string and an IP string and returns a string. The parameter names are kept
    /// as declared.
    /// </summary>
    string RegisterClientlessRemoteAgent([ServiceRouting] string adminSessionId, string fdqn, string ip);

    /// <summary>
    /// remote hosts must be in state Terminated to be deleted
    /// </summary>
    /// <param name="adminSessionId"></param>
    /// <param name="toDelete"></param>
    /// <returns>the number actually deleted</returns>
    int PermanentlyDeleteRemoteHosts([ServiceRouting] string adminSessionId, string[] toDelete);
    /// <summary>
    /// Sets the state of a standalone server. PermanentlyDeleteStandaloneServices depends on that
    /// state.
    /// </summary>
    void SetStandaloneServerState([ServiceRouting] string adminSessionId, string standaloneServerId, StandaloneServerState state);
    /// <summary>
    /// standalone servers must be in state Offline to be deletable
    /// </summary>
    /// <param name="adminSessionId"></param>
    /// <param name="toDelete"></param>
    /// <returns>the number actually deleted</returns>
    int PermanentlyDeleteStandaloneServices([ServiceRouting] string adminSessionId, string[] toDelete);

    /// <summary>
    /// Every filter after the session id is nullable and defaults to null, so callers pass only the
    /// filters they want by name, for example RemoteHostStatusSearch(id, state: s, rowLimit: 10).
    /// </summary>
    RemoteHostStatus[] RemoteHostStatusSearch([ServiceRouting] string adminSessionId,
        RemoteHostState? state = null, string hostNameLike = null, int? rowLimit = null,
        int? idlePercentLte = null,
        long? freePhysicalMemoryByteLte = null, string remoteHostId = null,
        bool? isSuitableForUse = null, bool? isUsable = null, bool? isTerminalServer = null);

    /// <summary>
    /// Same optional-filter pattern as the status search, but returns configuration objects, and
    /// can filter by remoteHostGroupId.
    /// </summary>
    RemoteHostConfig[] RemoteHostConfigSearch([ServiceRouting] string adminSessionId, string hostNameLike = null,
        int? rowLimit = null, string remoteHostGroupId = null);

    /// <summary>
    /// projections is a string array and orderBy a string, both passed through as given. endUserIds
    /// is an IList, so callers can pass a List or an array.
    /// </summary>
    RemoteSession[] RemoteSessionSearch(
        [ServiceRouting] string adminSessionId,
        WTS_CONNECTSTATE_CLASS? state = null, string hostNameLike = null, string orderBy = null,
        string[] projections = null, IList<string> endUserIds = null, int? rowLimit = null, string remoteHostId = null);
    /// <summary>
    /// Single-session lookup by id. It routes on the admin session, not on remoteSessionId.
    /// </summary>
    RemoteSession GetRemoteSession([ServiceRouting] string adminSessionId, string remoteSessionId);

    /// <summary>
    /// verbose is a required bool here, with no default.
    /// </summary>
    ValidateAllObjectsResult ValidateAllObjects(
        [ServiceRouting] string adminSessionId,
        bool verbose);

    /// <summary>
    /// rowLimit is optional, and omitting it passes null.
    /// </summary>
    List<ResourceStatusDataItem> ApplicationCounts([ServiceRouting] string adminSessionId, int? rowLimit = null);
    /// <summary>
    /// The end-user members below all route on the admin session id. The end user or session id is
    /// only an ordinary argument.
    /// </summary>
    EndUserSession GetEndUserSession([ServiceRouting] string adminSessionId, string endUserSessionId);
    AuthenticationInfo GetAuthenticationInfo([ServiceRouting] string adminSessionId, string userDqn);
    /// <summary>
    /// Returns only a bool, while CreateEndUserConfigEx returns a tuple with an
    /// AuthenticationErrorId alongside the bool.
    /// </summary>
    bool CreateEndUserConfig([ServiceRouting] string adminSessionId, string userDqn);
    /// <summary>
    /// Item1 of the result holds the AuthenticationErrorId and Item2 the bool. throwIfError
    /// defaults to false.
    /// </summary>
    Tuple<AuthenticationErrorId, bool> CreateEndUserConfigEx([ServiceRouting] string adminSessionId, string userDqn,
        bool throwIfError = false);
    /// <summary>
    /// endUserId and endUserIds are separate optional filters. Either or both may be passed by
    /// name.
    /// </summary>
    EndUserSession[] EndUserSessionSearch([ServiceRouting] string adminSessionId,
        string endUserId = null,
        IList<string> endUserIds = null, string[] projections = null, int? rowLimit = null);
    /// <summary>
    /// Returns an int count rather than the sessions.
    /// </summary>
    int EndUserSessionCount([ServiceRouting] string adminSessionId);
    EndUserStatus GetEndUserStatus([ServiceRouting] string adminSessionId, string endUserId);
    /// <summary>
    /// Takes only a name pattern and a row limit, both optional.
    /// </summary>
    EndUserStatus[] EndUserStatusSearch([ServiceRouting] string adminSessionId, string userLike = null,
        int? rowLimit = null);
    /// <summary>
    /// endUserConfigSearchType is required. The name pattern and row limit stay optional.
    /// </summary>
    EndUserConfig[] EndUserConfigSearch([ServiceRouting] string adminSessionId, EndUserConfigSearchType endUserConfigSearchType, string userLike = null, int? rowLimit = null);
    EndUserConfig GetEndUserConfig([ServiceRouting] string adminSessionId, string endUserId);
    /// <summary>
    /// Update and Check both take the whole EndUserConfig object. Check returns a ValidationResult
    /// while Update returns nothing.
    /// </summary>
    void UpdateEndUserConfig([ServiceRouting] string adminSessionId, EndUserConfig endUserConfig);
    ValidationResult CheckEndUserConfig([ServiceRouting] string adminSessionId, EndUserConfig endUserConfig);

    /// <summary>
    /// If accounts and tenants are disabled and new tenants are not allowed, creation for a new account will fail
    /// However, it will succeed in placing the account in the current tenant.
    /// </summary>
    /// <param name="adminSessionId"></param>
    /// <param name="endUserId"></param>
    /// <param name="tenantId"></param>
    /// <returns></returns>
    bool ReassignEndUserTenantByIds([ServiceRouting] string adminSessionId, string endUserId, string tenantId);
    
    /// <summary>
    /// If accounts and tenants are disabled and new tenants are not allowed, creation for a new account will fail
    /// However, it will succeed in placing the account in the current tenant.
    /// </summary>
    /// <param name="adminSessionId"></param>
    /// <param name="userName"></param>
    /// <param name="tenantLoginKeyOrURL"></param>
    /// <returns></returns>
    bool ReassignEndUserTenant([ServiceRouting] string adminSessionId, string userName, string tenantLoginKeyOrURL);
    /// <summary>
    /// This overload and the next differ only in the type of the second argument. Because both
    /// types are reference types, a null literal there does not compile without a cast to pick an
    /// overload.
    /// </summary>
    List<ResourceItem> EndUserResourceTree(
        [ServiceRouting] string adminSessionId, string username, SessionCreationInfo sessInfo);
    /// <summary>
    /// The same lookup as the overload above, but it takes an AuthenticationInfo, such as one
    /// returned by GetAuthenticationInfo, in place of a user name.
    /// </summary>
    List<ResourceItem> EndUserResourceTree(
        [ServiceRouting] string adminSessionId, AuthenticationInfo auth, SessionCreationInfo sessInfo);
    /// <summary>
    /// Takes the user, resource definition, resource group and binding group ids as separate
    /// strings and returns connection information.
    /// </summary>
    EstablishConnectionInfo LaunchAnalysis(
        [ServiceRouting] string adminSessionId,
        string username, SessionCreationInfo sessInfo, string resourceDefinitionId, string resourceGroupId,
        string bindingGroupId);
    /// <summary>
    /// Status lookup for one server by id. The search below takes optional state, type, name and
    /// row-limit filters.
    /// </summary>
    StandaloneServerStatus GetStandaloneServerStatus([ServiceRouting] string adminSessionId, string serverUid);
    StandaloneServerStatus[] StandaloneServerStatusSearch([ServiceRouting] string adminSessionId, StandaloneServerState? serverState = null,
        StandaloneServerType? serverType = null, string hostNameLike = null, int? rowLimit = null);

    /// <summary>
    /// type is nullable but has no default, so every caller must pass it, even if only as null.
    /// </summary>
    StandaloneServerConfig GetStandaloneServerConfig([ServiceRouting] string adminSessionId, string serverId, StandaloneServerType? type);
    void UpdateStandaloneServer([ServiceRouting] string adminSessionId, StandaloneServerConfig ssc);
    /// <summary>
    /// Returns a dictionary keyed by string instead of an array. A caller indexing it with an
    /// absent key gets a KeyNotFoundException from Dictionary.
    /// </summary>
    Dictionary<string, StandaloneServerConfig> AllStandaloneServerConfigs([ServiceRouting] string adminSessionId, int? rowLimit = null);
    /// <summary>
    /// The configuration searches below all take only the session and an optional rowLimit, and
    /// each returns an array of one configuration type.
    /// </summary>
    EsgConfig[] EsgConfigSearch([ServiceRouting] string adminSessionId, int? rowLimit = null);
    EndUserWebServiceConfig[] EndUserWebServiceConfigSearch([ServiceRouting] string adminSessionId, int? rowLimit = null);
    AdminWebServiceConfig[] AdminWebServiceConfigSearch([ServiceRouting] string adminSessionId, int? rowLimit = null);
    RemoteAgentWebServiceConfig[] RemoteAgentWebServiceConfigSearch([ServiceRouting] string adminSessionId, int? rowLimit = null);
    CloudConnectBLServiceConfig[] CloudConnectBLServiceConfigSearch([ServiceRouting] string adminSessionId, int? rowLimit = null);
    RemoteAgentConfig[] RemoteAgentConfigSearch([ServiceRouting] string adminSessionId, int? rowLimit = null);
    /// <summary>
    /// Both shutdown requests take a session id and a serverId string and return nothing, so the
    /// caller gets no result from the call itself.
    /// </summary>
    void RequestServerShutdown([ServiceRouting] string adminSessionId, string serverId);
    void RequestRemoteHostShutdown([ServiceRouting] string adminSessionId, string serverId);
    /// <summary>
    /// The Get…Configuration members below each return one configuration object for a serverId.
    /// Most have a matching Update…Config member further down.
    /// </summary>
    EsgConfig GetEsgHostConfiguration([ServiceRouting] string adminSessionId, string serverId);
    void UpdateEsgConfig([ServiceRouting] string adminSessionId, EsgConfig esgConfig);
    EndUserWebServiceConfig GetEndUserWebServiceHostConfiguration([ServiceRouting] string adminSessionId, string serverId);
    CloudConnectBLServiceConfig GetCloudConnectBLServiceHostConfiguration([ServiceRouting] string adminSessionId,
        string serverId);
    AdminWebServiceConfig GetAdminWebServiceHostConfiguration([ServiceRouting] string adminSessionId, string serverId);
    RemoteAgentConfig GetRemoteAgentHostConfiguration([ServiceRouting] string adminSessionId, string serverId);
    RemoteAgentWebServiceConfig GetRemoteAgentWebServiceConfiguration([ServiceRouting] string adminSessionId, string serverId);

    /// <summary>
    /// Writes back a whole RemoteAgentWebServiceConfig object, as returned by the Get member above.
    /// </summary>
    void UpdateRemoteAgentWebServiceConfiguration(
        [ServiceRouting] string adminSessionId,
        RemoteAgentWebServiceConfig remoteAgentWebServiceConfig);

    /// <summary>
    /// Sends a custom request to a running standalone server
    /// </summary>
    /// <param name="adminSessionId">a session id</param>
    /// <param name="serverId">id of the target server</param>
    /// <param name="requestType">request identifier, between 100 and 150 inclusive</param>
    /// <param name="requestData">Data to be added to the wire message</param>
    /// <param name="replyRequested">set to true if the caller needs to get a response back</param>
    /// <param name="replyTimeout">reply timeout in milliseconds (optional)</param>
    /// <returns>The result of the request, if any</returns>
    object SendCustomRequestStandaloneServer([ServiceRouting] string adminSessionId, string serverId, StandaloneServerRequestType requestType,
        object requestData, bool replyRequested = false, long? replyTimeout = null);
    /// <summary>
    /// Mirrors SendCustomRequestStandaloneServer for a remote host, using RemoteHostRequestType and
    /// the same reply flag and optional timeout defaults.
    /// </summary>
    object SendCustomRequestRemoteHost([ServiceRouting] string adminSessionId, string remoteHostId,
        RemoteHostRequestType requestType, object requestData, bool replyRequested = false, long? replyTimeout = null);
    /// <summary>
    /// This version is routed on the session id. The next one has no [ServiceRouting] argument at
    /// all.
    /// </summary>
    void ClearApplicationCache([ServiceRouting] string adminSessionId);
    /// <summary>
    /// The same arguments as ClearApplicationCache but with no routing mark, so the proxy has no
    /// argument marked to pick a partition.
    /// </summary>
    void ClearApplicationCacheBroadcast(string adminSessionId);
    /// <summary>
    /// Routes on remoteHostId, not on the session id, so calls for the same host go to the same
    /// partition whatever the admin session.
    /// </summary>
    List<BrowsingApplication> GetApplicationsForServer(string adminSessionId, [ServiceRouting] string remoteHostId);
    /// <summary>
    /// Routed on the session id. The Internal…Broadcast member below takes the same argument with
    /// no routing mark.
    /// </summary>
    List<BrowsingApplication> GetApplicationsForAllPublishingServers([ServiceRouting] string adminSessionId);
    List<BrowsingApplication> InternalGetApplicationsForAllPublishingServersBroadcast(string adminSessionId);
    /// <summary>
    /// Returns object, so callers cast the result according to operationType. sendMessageInfo
    /// defaults to null.
    /// </summary>
    object RemoteHostSessionOperation(
        [ServiceRouting] string adminSessionId,
        string remoteSessionId,
        RemoteSessionOperationType operationType,
        SendMessageInfo sendMessageInfo = null);
    /// <summary>
    /// Generates a key that can be used to shadow a session, along with the usr name and password
    /// </summary>
    /// <param name="adminSessionId"></param>
    /// <param name="remoteSessionId"></param>
    /// <param name="esgAddress"></param>
    /// <param name="adminUser"></param>
    /// <param name="adminPassword"></param>
    /// <param name="control"></param>
    /// <returns></returns>
    Tuple<string, string>
        ShadowSessionCreateConnectionSettings([ServiceRouting] string adminSessionId,
            string remoteSessionId, string esgAddress, string adminUser, string adminPassword, bool control);
    /// <summary>
    /// Takes only a settings id, with no admin session id and no routing mark.
    /// </summary>
    string ShadowSessionGetConnectionSettings(string connectionSettingsId);

    /// <summary>
    /// Search for tenants, using the given criteria, if any.
    /// </summary>
    /// <param name="adminSessionId">A session id</param>
    /// <param name="tenantNameLike">Optional wildcard based name</param>
    /// <param name="tenantUrlPrefixLike">Optional tenant URL prefix</param>
    /// <returns></returns>
    Tenant[] TenantSearch(
        [ServiceRouting] string adminSessionId,
        string tenantNameLike = null,
        string tenantUrlPrefixLike = null);
    /// <summary>
    /// Returns true if and only if there are two or more tenants
    /// If an exception occurs, they it is assumed there are tenants.
    /// Used for the enableMultipleTenants property in web.config
    /// </summary>
    /// <param name="adminSessionId"></param>
    /// <returns></returns>
    bool HasTenants([ServiceRouting] string adminSessionId);
    /// <summary>
    /// Create a tenant, without regard to tenant manager mode or configuration - creates and saves it
    /// Repeat: does not test the configuration.
    /// Used mainly to create a default tenant.
    /// </summary>
    /// <param name="adminSessionId"></param>
    /// <param name="tenantName"></param>
    /// <param name="hostBindingRuleType"></param>
    /// <param name="hostBindingRuleRegex"></param>
    /// <returns></returns>
    Tenant CreateTenant([ServiceRouting] string adminSessionId, string tenantName, HostBindingRuleType hostBindingRuleType,
        string hostBindingRuleRegex);
    /// <summary>
    /// Returns a bool for one tenant id. It takes no tenant object.
    /// </summary>
    bool IsSafeToDeleteTenant([ServiceRouting] string adminSessionId, string tenantId);
    /// <summary>
    /// Takes a full Tenant object. CreateTenant, by contrast, takes the name and binding rule and
    /// returns a Tenant.
    /// </summary>
    void AddTenant([ServiceRouting] string adminSessionId, Tenant tenant);

    /// <summary>
    /// isDefault defaults to false, so an entry is added as non-default unless the caller asks
    /// otherwise.
    /// </summary>
    void AddActiveDirectory([ServiceRouting] string adminSessionId,
        ActiveDirectoryInfo adi, bool isDefault = false);

    /// <summary>
    /// Takes a single request object instead of separate filters.
    /// </summary>
    ActiveDirectorySearchResult[] ActiveDirectorySearch(
        [ServiceRouting] string adminSessionId,
        ActiveDirectorySearchRequest request);

    /// <summary>
    /// Uses separate optional filters. GetResourceDefinitions below takes one constraints object
    /// and returns a List of info objects instead.
    /// </summary>
    ResourceDefinition[] ResourceDefinitionSearch(
        [ServiceRouting] string adminSessionId,
        string appNameLike = null, int? maxRows = null, string resourceDefinitionId = null,
        string[] projections = null);

    List<ResourceDefinitionInfo> GetResourceDefinitions(
           [ServiceRouting] string adminSessionId,
        ResourceDefinitionSearchConstraints constraints);

    /// <summary>
    /// Same split as resource definitions: optional filters here, a constraints object in
    /// GetResourceGroups.
    /// </summary>
    ResourceGroup[] ResourceGroupSearch(
        [ServiceRouting] string adminSessionId,
        string nameLike = null, ResourceGroupMemberComputationMode? computationMode = null, int? maxRows = null);

    List<ResourceGroupInfo> GetResourceGroups(
           [ServiceRouting] string adminSessionId,
        ResourceGroupSearchConstraints constraints);

    /// <summary>
    /// Answers with a single bool across all resource groups visible to the session.
    /// </summary>
    bool AnyResourceGroupHasLicensing([ServiceRouting] string adminSessionId);

    /// <summary>
    /// Returns a List of strings for the groups added. RemoveBindingGroups takes a List of strings
    /// for the same resource group.
    /// </summary>
    List<string> AddBindingGroups([ServiceRouting] string adminSessionId, string resourceGroupId, List<NewBindingGroupInfo> newGroups);

    void RemoveBindingGroups([ServiceRouting] string adminSessionId, string resourceGroupId,
        List<string> groupsToRemove);

    /// <summary>
    /// The Get members below each take one id and return one object, all routed on the session id.
    /// </summary>
    ResourceDefinition GetResourceDefinition([ServiceRouting] string adminSessionId, string resourceDefinitionId);
    /// <summary>
    /// elideBindingGroups defaults to false, so callers get the binding groups unless they pass
    /// true.
    /// </summary>
    ResourceGroup GetResourceGroup([ServiceRouting] string adminSessionId, string resourceGroupId, bool elideBindingGroups = false);
    Tenant GetTenantById([ServiceRouting] string adminSessionId, string tenantId);
    /// <summary>
    /// Takes no tenant id. The tenant comes from the admin session alone.
    /// </summary>
    Tenant GetTenantForAdminSession([ServiceRouting] string adminSessionId);
    void UpdateTenant([ServiceRouting] string adminSessionId, Tenant tenant);
    /// <summary>
    /// warnings defaults to CheckPropertySetWarnings.All when the caller leaves it out.
    /// </summary>
    ValidationResult CheckTenant([ServiceRouting] string adminSessionId, Tenant tenant,
        CheckPropertySetWarnings warnings = CheckPropertySetWarnings.All);
    /// <summary>
    /// Each Check member takes the object to test and returns a ValidationResult. None of them
    /// takes a save flag.
    /// </summary>
    ValidationResult CheckResourceDefinition([ServiceRouting] string adminSessionId, ResourceDefinition resourceDefinition);
    ValidationResult CheckResourceGroup([ServiceRouting] string adminSessionId, ResourceGroup resourceGroup);
    ValidationResult CheckRemoteHostGroup([ServiceRouting] string adminSessionId, RemoteHostGroup remoteHostGroup);
    
    /// <summary>
    /// Checks to see if the remote hosts are used by any other remote host groups.  Returns LorsaliaError.GroupCannotBeEmpty if so.
    /// </summary>
    /// <param name="adminSessionId"></param>
    /// <param name="remoteHostGroupId"></param>
    /// <param name="remoteHostIds"></param>
    /// <returns></returns>
    ValidationResult CheckRemoteHostGroupMembers([ServiceRouting] string adminSessionId, string remoteHostGroupId, List<string> remoteHostIds);
    /// <summary>
    /// membership, rowLimit and nameExpr are all optional. GetHostGroups below takes a constraints
    /// object instead.
    /// </summary>
    RemoteHostGroup[] RemoteHostGroupSearch(
        [ServiceRouting] string adminSessionId,
        RemoteHostMembershipComputation? membership = null, int? rowLimit = null,
        string nameExpr = null);

    List<HostGroup> GetHostGroups(
           [ServiceRouting] string adminSessionId,
        HostGroupSearchConstraints constraints);

    RemoteHostGroup GetRemoteHostGroup([ServiceRouting] string adminSessionId, string remoteHostGroupId);
    /// <summary>
    /// The parameter is named resourceGroupId although the method and return type concern a remote
    /// host group. Callers pass it as declared.
    /// </summary>
    RemoteHostGroupStatus GetRemoteHostGroupStatus([ServiceRouting] string adminSessionId, string resourceGroupId);
    /// <summary>
    /// Returns the members as a string array for one group id.
    /// </summary>
    string[] GetRemoteHostGroupMembers([ServiceRouting] string adminSessionId, string remoteHostGroupId);
    /// <summary>
    /// add, remove and set are separate optional lists and doNotUse defaults to false. Callers pass
    /// the lists they need by name.
    /// </summary>
    void UpdateRemoteHostGroupMembers([ServiceRouting] string adminSessionId, string remoteHostGroupId,
        bool doNotUse = false, IList<string> add = null, IList<string> remove = null,
        IList<string> set = null);
    /// <summary>
    /// The Create and Copy members below return a new object from a name (and a type or source id).
    /// The Add… members take a full object.
    /// </summary>
    ResourceDefinition CreateResourceDefinition([ServiceRouting] string adminSessionId, ResourceType type, string appName);
    ResourceDefinition CopyResourceDefinition([ServiceRouting] string adminSessionId, string fromId, string appName);
    ResourceGroup CreateResourceGroup([ServiceRouting] string adminSessionId, string groupName);
    ResourceGroup CopyResourceGroup([ServiceRouting] string adminSessionId, string resourceGroupId, string newName);
    /// <summary>
    /// vdiPlatformId defaults to null, so a group can be created without naming a VDI platform.
    /// </summary>
    RemoteHostGroup CreateRemoteHostGroup([ServiceRouting] string adminSessionId,
        string groupName, string vdiPlatformId = null);
    /// <summary>
    /// searchForApp is required and the host id is optional. The result comes back as a
    /// PrepareToPublishAppResult.
    /// </summary>
    PrepareToPublishAppResult PrepareToPublishApp(
        [ServiceRouting] string adminSessionId,
        string applicationPath, bool searchForApp, string remotHostId = null);

    /// <summary>
    /// waitForPropagation defaults to true, so callers that leave it out get true.
    /// </summary>
    void AddResourceDefinition([ServiceRouting] string adminSessionId, ResourceDefinition resourceDefinition,
        bool waitForPropagation = true);

    /// <summary>
    /// The list form takes no waitForPropagation argument.
    /// </summary>
    void AddResourceDefinitions([ServiceRouting] string adminSessionId, List<ResourceDefinition> resourceDefinitionsList);

    void AddResourceGroup([ServiceRouting] string adminSessionId, ResourceGroup resourceGroup);
    /// <summary>
    /// initialHosts defaults to null, so a group can be added with no hosts listed.
    /// </summary>
    void AddRemoteHostGroup([ServiceRouting] string adminSessionId, RemoteHostGroup remoteHostGroup,
        IList<string> initialHosts = null);
    /// <summary>
    /// The Update members below each take one whole object and return nothing.
    /// UpdateResourceDefinitions takes a List.
    /// </summary>
    void UpdateResourceDefinition([ServiceRouting] string adminSessionId, ResourceDefinition resourceDefinition);

    void UpdateResourceDefinitions([ServiceRouting] string adminSessionId, List<ResourceDefinition> resourceDefinitions);

    void UpdateResourceGroup([ServiceRouting] string adminSessionId, ResourceGroup resourceGroup);

    void UpdateRemoteHostGroup([ServiceRouting] string adminSessionId, RemoteHostGroup remoteHostGroup);

    void UpdateRemoteHostConfig([ServiceRouting] string adminSessionId, RemoteHostConfig remoteHostConfig);

    void UpdateAdminWebServiceConfig([ServiceRouting] string adminSessionId, AdminWebServiceConfig adminWebServiceConfig);

    void UpdateRemoteAgentConfig([ServiceRouting] string adminSessionId, RemoteAgentConfig remoteAgentConfig);

    void UpdateEndUserWebServiceConfig([ServiceRouting] string adminSessionId, EndUserWebServiceConfig endUserWebServiceConfig);

    void UpdateCloudConnectBLServiceConfig(
        [ServiceRouting] string adminSessionId,
        CloudConnectBLServiceConfig cloudConnectBLServiceConfig);

    /// <summary>
    /// Update takes the whole system configuration. CheckCloudConnectSystemConfiguration takes the
    /// same type and an optional warnings value.
    /// </summary>
    void UpdateCloudConnectSystemConfiguration([ServiceRouting] string adminSessionId,
        CloudConnectSystemConfiguration cloudConnectSystemConfiguration);

    void UpdateConnectSpecialConfiguration([ServiceRouting] string adminSessionId,
        ConnectSpecialConfiguration connectSpecialConfiguration);
    /// <summary>
    /// Sets a translation database object. GetTranslationDatabase below takes no session id.
    /// </summary>
    void SetTranslationDatabase([ServiceRouting] string adminSessionId,
        TranslationDatabase tdb);
    /// <summary>
    /// warnings defaults to CheckPropertySetWarnings.All, like CheckTenant.
    /// </summary>
    ValidationResult CheckCloudConnectSystemConfiguration([ServiceRouting] string adminSessionId,
        CloudConnectSystemConfiguration cloudConnectSystemConfiguration,
        CheckPropertySetWarnings warnings = CheckPropertySetWarnings.All);
    ValidationResult CheckConnectSpecialConfiguration([ServiceRouting] string adminSessionId, ConnectSpecialConfiguration connectSpecialConfiguration);

    /// <summary>
    /// The Check…Config members below pair with the Update…Config members above and take the same
    /// types.
    /// </summary>
    ValidationResult CheckRemoteHostConfig([ServiceRouting] string adminSessionId, RemoteHostConfig remoteHostConfig);

    ValidationResult CheckAdminWebServiceConfig([ServiceRouting] string adminSessionId, AdminWebServiceConfig adminWebServiceConfig);

    ValidationResult CheckEsgConfig([ServiceRouting] string adminSessionId, EsgConfig esgConfig);

    ValidationResult CheckRemoteAgentConfig([ServiceRouting] string adminSessionId, RemoteAgentConfig remoteAgentConfig);

    ValidationResult CheckRemoteAgentWebServiceConfig([ServiceRouting] string adminSessionId, RemoteAgentWebServiceConfig remoteAgentWebServiceConfig);

    ValidationResult CheckEndUserWebServiceConfig([ServiceRouting] string adminSessionId, EndUserWebServiceConfig endUserWebServiceConfig);

    ValidationResult CheckCloudConnectBLServiceConfig([ServiceRouting] string adminSessionId, CloudConnectBLServiceConfig cloudConnectBLServiceConfig);

    /// <summary>
    /// Routes on endUserId, not on the admin session id, so terminations for one end user go to the
    /// same partition.
    /// </summary>
    void TerminateEndUserSession(string adminSessionId, [ServiceRouting] string endUserId, string endUserSessionId);
    /// <summary>
    /// useCache defaults to true, so callers that leave it out get true.
    /// </summary>
    CloudConnectSystemConfiguration GetCloudConnectSystemConfiguration([ServiceRouting] string adminSessionId,
        bool useCache = true);
    ConnectSpecialConfiguration GetConnectSpecialConfiguration([ServiceRouting] string adminSessionId);
    /// <summary>
    /// The status and setup members below all route on the admin session id.
    /// </summary>
    AdminUiSetupInfo GetAdminUiSetupInfo([ServiceRouting] string adminSessionId);

    CloudConnectSystemStatus GetSystemStatus([ServiceRouting] string adminSessionId);
    /// <summary>
    /// Takes no arguments and marks nothing for routing.
    /// </summary>
    string GetServerVersion();
    /// <summary>
    /// Takes a CcSystemMode value and returns nothing.
    /// </summary>
    void SetSystemMode([ServiceRouting] string adminSessionId, CcSystemMode systemMode);
    
    /// <summary>
    /// nameValuePairs is an untyped object array, so the compiler checks neither its length nor its
    /// element types. Both flags default to false.
    /// </summary>
    DataTable RunReport([ServiceRouting] string adminSessionId, string reportName, object[] nameValuePairs,
        bool performTranslations = false, bool convertTimes = false);

    /// <summary>
    /// The same report name and pairs as RunReport, but the result is returned as a string.
    /// </summary>
    string RunReportXlsx([ServiceRouting] string adminSessionId, string reportName, object[] nameValuePairs);

    /// <summary>
    /// Takes a reportId string and returns a ReportResult.
    /// </summary>
    ReportResult GetReportResult([ServiceRouting] string adminSessionId, string reportId);
    UiQueryDefinitions GetReportDefinitions([ServiceRouting] string adminSessionId);
    /// <summary>
    /// Replaces or sets generators from a List. Passing an empty list is a valid call signature.
    /// </summary>
    void SetExceptionGeneration([ServiceRouting] string adminSessionId,
        List<ExceptionGenerator> generators);
    void RestartSystem([ServiceRouting] string adminSessionId);
    /// <summary>
    /// Takes a languageId. The three members after it take no session id at all.
    /// </summary>
    Dictionary<string, string> GetStringTable([ServiceRouting] string adminSessionId, string languageId);
    List<TranslationLanguageInfo> GetAvailableTranslationLanguages();
    TranslationDatabase GetTranslationDatabase();
    string GetDefaultLanguage();
    /// <summary>
    /// Routed on the session id. InternalGetUserListBroadcast below takes the same arguments with
    /// no routing mark.
    /// </summary>
    List<GetUserListResult> GetUserList([ServiceRouting] string adminSessionId, UserListSearchConstraints constraints);

    List<GetUserListResult> InternalGetUserListBroadcast(string adminSessionId, UserListSearchConstraints constraints);

    /// <summary>
    /// Each search below comes as a routed form and a …Broadcast form. The two take the same
    /// constraints type and differ only in the routing mark.
    /// </summary>
    List<RemoteHostSearchResult> GetRemoteHostList(
           [ServiceRouting] string adminSessionId,
        RemoteHostSearchConstraints constraints);
    List<RemoteHostSearchResult> GetRemoteHostListBroadcast(
           string adminSessionId,
        RemoteHostSearchConstraints constraints);
    List<StandAloneServerSearchResult> GetStandAloneServerList(
           [ServiceRouting] string adminSessionId,
        StandAloneServerSearchConstraints constraints);
    List<StandAloneServerSearchResult> GetStandAloneServerListBroadcast(
           string adminSessionId,
        StandAloneServerSearchConstraints constraints);
    List<RecentLaunchesSearchResult> GetRecentLaunches(
           [ServiceRouting] string adminSessionId,
        RecentLaunchesSearchConstraints constraints);
    List<RecentLaunchesSearchResult> GetRecentLaunchesBroadcast(
        string adminSessionId,
        RecentLaunchesSearchConstraints constraints);
    /// <summary>
    /// reset is required. The caller chooses it on each call.
    /// </summary>
    List<TimerData> GetTimerData([ServiceRouting] string adminSessionId, bool reset);

    /// <summary>
    /// synchronous defaults to false. GetStatusIndicatorsForMonitoring takes only the session id.
    /// </summary>
    List<StatusIndicatorItem> GetStatusIndicators([ServiceRouting] string adminSessionId, bool synchronous = false);
    List<StatusIndicatorItem> GetStatusIndicatorsForMonitoring(
        [ServiceRouting] string adminSessionId);

    /// <summary>
    /// The parameter is spelled adminSessionid here. Named-argument callers must use that spelling.
    /// </summary>
    string EncryptPasswordForSso([ServiceRouting] string adminSessionid, string password);
    /// <summary>
    /// Routes on userName, not on the session id, so attempts for the same user name go to the same
    /// partition.
    /// </summary>
    AuthenticationOperationResult AuthenticateUserForTesting(string adminSessionid, string tenantUrl, [ServiceRouting] string userName, string password);

    string GetAnalyticsUrl([ServiceRouting] string adminSessionId);

    /// <summary>
    /// initialValues defaults to null. AddVdiPlatform below takes the created object, with
    /// waitForPropagation defaulting to true.
    /// </summary>
    VdiPlatform CreateVdiPlatform(
        [ServiceRouting] string adminSessionId, VdiPlatformType type, string platformName,
        VdiPlatformConfigurationProperties initialValues = null);

    void AddVdiPlatform([ServiceRouting] string adminSessionId, VdiPlatform platform,
        bool waitForPropagation = true);

    void UpdateVdiPlatform([ServiceRouting] string adminSessionId, VdiPlatform platform);

    /// <summary>
    /// Check, Get and Search for VDI platforms follow the same shape as those for remote host
    /// groups.
    /// </summary>
    ValidationResult CheckVdiPlatform([ServiceRouting] string adminSessionId, VdiPlatform platform);
    VdiPlatform GetVdiPlatform([ServiceRouting] string adminSessionId, string vdiPlatformId);
    VdiPlatform[] VdiPlatformSearch([ServiceRouting] string adminSessionId,
        int? rowLimit = null, string nameExpr = null);
    /// <summary>
    /// Takes a constraints object and returns a List, unlike VdiPlatformSearch, which returns an
    /// array.
    /// </summary>
    List<VdiPlatfromSearchResult> GetVdiPlatforms(
           [ServiceRouting] string adminSessionId,
        VdiPlatformSearchConstraints searchConstraints);

    /// <summary>
    /// remoteHostGroupId defaults to null, so the call can be made with the session id alone.
    /// </summary>
    RemoteHostActionRequest[] RemoteActionRequestSearch([ServiceRouting] string adminSessionId, string remoteHostGroupId = null);
}
