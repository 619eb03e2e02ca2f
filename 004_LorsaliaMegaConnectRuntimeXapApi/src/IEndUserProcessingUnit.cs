/*
 * Remote service contract for end-user sessions, resource bindings, single sign-on sessions,
 * connection settings and usage counts. In most calls one parameter carries the ServiceRouting
 * attribute, and its value picks the partition that handles the call. Calls that share an end user
 * id therefore reach the same partition. The count and broadcast members carry no routing
 * parameter.
 */
using System;
using System.Collections.Generic;
using GigaSpaces.XAP.Remoting.Routing;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    public interface IEndUserProcessingUnit
    {
        /// <summary>
        /// The end user, session and web service ids together name the session, but only the end
        /// user id is used for routing.
        /// </summary>
        EndUserSession GetEndUserSession([ServiceRouting] string endUserId, string endUserSessionId, string endUserWebServiceId, string[] projections = null);
        EndUserProperties GetEndUserProperties([ServiceRouting] string endUserId, string endUserSessionId, string endUserWebServiceId);
        void SetEndUserProperties([ServiceRouting] string endUserId, string endUserSessionId, string endUserWebServiceId, EndUserProperties properties);
        void ClientKeepAlive([ServiceRouting] string endUserId, string endUserSessionId,string endUserWebServiceId);
        /// <summary>
        /// Every argument after bindingGroupId is optional, with None, null or false as the
        /// default. To set a later one without the earlier ones, callers must use named arguments.
        /// </summary>
        EstablishConnectionInfo ClientGetResourceBinding([ServiceRouting] string endUserId, string endUserSessionId,
            string resourceGroupId, string bindingGroupId, string resourceDefinitionId, string endUserWebServiceId = null,
            ResourceBindingFlags flags = ResourceBindingFlags.None, AuthenticationInfo authInfo = null,
            List<ResourceApp> resourceApp = null, SessionCreationInfo info = null, List<string> parameters = null, List<string> hostRestriction = null,
            UserAuthenticationMethod authenticationMethod = null, bool requireConnectionSettingsId = false);

        /// <summary>
        /// Takes the resource selection as one blob string instead of separate group, binding group
        /// and definition ids. Routing still uses the end user id.
        /// </summary>
        EstablishConnectionInfo ClientGetEncodedResourceBinding([ServiceRouting] string endUserId, string endUserSessionId, string blob,
                                 string endUserWebServiceId, ResourceBindingFlags flags = ResourceBindingFlags.None,
                                 UserAuthenticationMethod authenticationMethod = null);

        void ClientSessionEnd([ServiceRouting] string endUserId, string endUserSessionId, string endUserWebServiceId);

        EndUserSessionInitiationResult ClientSessionGetAndUpdateConnectionList([ServiceRouting] string endUserId, string endUserSessionId,
            string endUserWebServiceId);

        /// <summary>
        /// Returns object, so callers must cast the result to the type they stored through
        /// CreateSsoSession's sessionState.
        /// </summary>
        object GetSsoSession([ServiceRouting]string ssoSessionId, string endUserWebServiceId);
        /// <summary>
        /// Routes on ssoSessionId just as GetSsoSession does, so a later get with the same id
        /// reaches the partition where the state was created.
        /// </summary>
        void CreateSsoSession([ServiceRouting]string ssoSessionId,
            string endUserWebServiceId, object sessionState, TimeSpan lease, int maxReads);

        /// <summary>
        /// Routed by the initiation request id rather than by any end user id.
        /// </summary>
        string GetLoginSPN([ServiceRouting] string initiationRequestId);

        // For testing
        ResourceBindingResult FindBindingForTesting([ServiceRouting] string resourceDefinitionId, string resourceGroupId,
            string bindingGroupId, bool optimized, bool returnAll, string endUserWebServiceId, bool numberSessionCheckEnabled,
            bool allowInDrainMode, ResourceBindingFlags flags, string tenantId, string userPrincipalName);

        /// <summary>
        /// Routing is an int that the caller chooses, so the target partition is picked directly
        /// instead of being derived from an id.
        /// </summary>
        ResourceBindingResult FindBindingLocal([ServiceRouting] int routing,
            string resourceDefinitionId, string resourceGroupId, string bindingGroupId, bool returnAll,
            bool numberSessionCheckEnabled, bool allowInDrainMode, string endUserId, string endUserSessionId,
            PortalClientType portalClientType, ResourceBindingFlags flags, string tenantId, string userPrincipalName);

        /// <summary>
        /// Routed by remote host id. The end user ids here are ordinary arguments.
        /// </summary>
        ResourceBindingResult FindBindingLocalRestrictedRemoteHostId([ServiceRouting] string remoteHostId, string tenantId,
            string resourceDefinitionId, string resourceGroupId, string bindingGroupId, string endUserId, string endUserSessionId, PortalClientType portalClientType,
                string userPrincipalName, ResourceBindingFlags flags, bool numberSessionCheckEnabled, bool allowInDrainMode);

        /// <summary>
        /// None of these five members takes a ServiceRouting argument, so no parameter decides
        /// which partition serves them. The tenant id in the two host counts is an ordinary
        /// argument.
        /// </summary>
        int GetActiveNumberEndUsers();
        LicenseUsage GetLicenseUsageBroadcast();
        void UpdateRemoteSessionActivityBroadcast();
        int GetActiveNumberWorkstations(string tenantId);
        int GetActiveNumberTerminalServers(string tenantId);

        AccessNowSsoCreateConnectionSettingsReply AccessNowSsoCreateConnectionSettings([ServiceRouting] string endUserId, string endUserSessionId, 
             string groupNameOrId, string appNameOrId, string endUserWebServiceId, bool secured, 
            List<string> parameters, List<string> hostRestriction, UserAuthenticationMethod authenticationMethod);

        void SetConnectionSettingsKerberosTicket([ServiceRouting] string endUserId, string endUserSessionId, string connectionSettingsId, 
            string tgt, string serviceTicket);

        string SetBlazeFileKerberosTicket([ServiceRouting] string endUserId, string endUserSessionId, string blazeFile,
            string tgt, string serviceTicket);


        /// <summary>
        /// Routing uses the end user id, not the connection settings id, so callers need both
        /// values.
        /// </summary>
        string AccessNowSsoGetConnectionSettings([ServiceRouting] string endUserId, string connectionSettingsId,
            string endUserWebServiceId);

        bool UriSchemeClientHasBeenLaunched([ServiceRouting] string endUserId, string connectionSettingsId, string endUserWebServiceId);


        /// <summary>
        /// Routed by winAuthSettingsId alone, with no end user id. The two strings come back as an
        /// unnamed pair, Item1 and Item2.
        /// </summary>
        Tuple<string, string> AccessPortalWindowsAuthenticationSsoGetSettings([ServiceRouting] string winAuthSettingsId);

        // AccessPad
        ClientDefaultSettings ClientDefaultSettings([ServiceRouting] string sessionInitiationRequestGuid, string tenantUrlPrefix,
            string endUserWebServiceId);

    }
}
