/*
 * Builds the variables that describe how a session is being created and evaluates rules against
 * them. These cover the portal type, the ESG route, client addresses and the user names. Both
 * public GetSessionCreationVariables overloads funnel into InternalGetSessionCreationVariables:
 * one passes creation info with authentication details, and the other passes an end-user
 * initiation request. The Satisfies overloads feed the result to a property set's boolean entry or
 * to a rule string.
 */
using System.Collections.Generic;
using System.Linq;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    public static class ConnectionInfoHelpers
    {
        public static readonly string PORTAL_TYPE = "PortalType";
        public static readonly string VIA_ESG = "ViaEsg";
        public static readonly string ESG_HOST_ADDRESS = "EsgAddress";
        public static readonly string ESG_ID = "EsgId";
        public static readonly string CLIENT_IP = "ClientIP";
        public static readonly string X_FORWARED_FOR = "XForwardedFor";
        public static readonly string USER_PRINCIPAL_NAME = "UserPrincipalName";
        public static readonly string LOGIN_AS_NAME = "LoginAsName";

        /// <summary>
        /// At most one of ai and eusir may be given. UserPrincipalName is therefore filled only on
        /// the authenticated path and LoginAsName only on the request path, and the other stays "".
        /// A null sci gives portal type Testing, ViaEsg false and empty strings elsewhere. A
        /// non-null sci must have PortalInfo set.
        /// </summary>
        static Dictionary<string, object> InternalGetSessionCreationVariables(this SessionCreationInfo sci, AuthenticationInfo ai, EndUserSessionInitiationRequest eusir)
        {
            DebuggingNoTranslate.AlwaysAssert(ai == null || eusir == null);
            string upn = "";
            string loginAsName = "";
            if (ai != null)
                upn = ai.UserPrincipalName ?? "";
            // A null notFoundValue lets the ?? turn a missing user name into "".
            if (eusir != null)
                loginAsName = GetUserNameFromRequest(eusir, null) ?? "";
            return new Dictionary<string, object>
            {
                {PORTAL_TYPE, sci == null ? PortalClientType.Testing.ToString() : sci.PortalInfo.PortalType.ToString()},
                {VIA_ESG, sci?.EsgInfo != null},
                {ESG_HOST_ADDRESS, sci?.EsgInfo?.EsgAddress ?? ""},
                {ESG_ID, sci?.EsgInfo?.StandaloneServerId ?? ""},
                {CLIENT_IP, sci?.ClientIp ?? ""},
                {X_FORWARED_FOR, sci?.XForwardedFor ?? ""},
                {USER_PRINCIPAL_NAME, upn},
                {LOGIN_AS_NAME, loginAsName},
            };
        }

        public static Dictionary<string, object> GetSessionCreationVariables(this SessionCreationInfo sci, AuthenticationInfo ai)
        {
            return sci.InternalGetSessionCreationVariables(ai, null);
        }

        public static Dictionary<string, object> GetSessionCreationVariables(this EndUserSessionInitiationRequest eusir)
        {
            // A null request produces the Testing defaults, with both user names empty.
            return InternalGetSessionCreationVariables(eusir?.CreationInfo, null, eusir);
        }

        public static bool Satisfies(this SessionCreationInfo sci, 
            AuthenticationOperationResult aor, 
            IPropertySet propertySet, 
            PropertySetKey<bool> property)
        {
            // A null aor means no authentication info, so UserPrincipalName is "". Exceptions from
            // the property set propagate.
            return propertySet.GetValue(property, sci.GetSessionCreationVariables(aor?.Info));
        }

        public static bool Satisfies(this SessionCreationInfo sci,
                                AuthenticationOperationResult aor,
            string rule)
        {
            // Unlike AuthenticationInfo.Satisfies, evaluation exceptions propagate here instead of
            // producing false.
            object result = ((IPropertySet)null).Evaluate(rule, sci.GetSessionCreationVariables(aor?.Info));
            Debugging.AlwaysAssert(RuntimeClientServerInterfaceError.ExpressionDidNotReturnABoolean,
                result is bool);
            return (bool) result;
        }

        /// <summary>
        /// An explicit UserAuthentication.UserName wins. Otherwise the name is read by form
        /// position: a null Mode or "GET_FIRST_FORM" selects the UserNameHtml slot, and any other
        /// mode selects UserNamePopup. An index past the end of Values yields null and so
        /// notFoundValue. The request itself must not be null.
        /// </summary>
        public static string GetUserNameFromRequest(EndUserSessionInitiationRequest request, string notFoundValue)
        {
            if (request.UserAuthentication?.UserName != null)
                return request.UserAuthentication.UserName;
            var index = request.Mode == null || request.Mode == "GET_FIRST_FORM" ? AuthenticationFormRequestEntries.UserNameHtml : AuthenticationFormRequestEntries.UserNamePopup;
            return request.Values.ElementAtOrDefault(((int)index)) ?? notFoundValue;
        }
    }
}
