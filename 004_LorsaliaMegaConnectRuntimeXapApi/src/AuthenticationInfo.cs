/*
 * Holds a serializable record of an authenticated user's identity, domain, groups and password
 * state, and evaluates rule expressions against it. GetAuthenticationVariables flattens the record
 * into a dictionary keyed by the name constants. The Satisfies and Evaluate extensions pass that
 * dictionary to Evaluate, called with a null IPropertySet receiver, or to a property set's boolean
 * lookup. A null record yields fixed sample values, so a rule can still be evaluated when no user
 * is present.
 */
using System;
using System.Collections.Generic;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [RequiresBackwardCompatibility(false)]
    [Serializable]
    public class AuthenticationInfo
    {
        public AuthenticationAlgorithm AuthenticationAlgorithm { get; set; }
        public AuthenticationLevel AuthenticationLevel { get; set; }
        public UserAuthenticationMethod UserAuthentication { get; set; }

        public string UserPrincipalName { get; set; }
        public string DownLevelLogonName { get; set; }
        public string AuthenticatedAs { get; set; }
        public string PersonName { get; set; }
        public string NetBiosDomainName { get; set; }
        public string DnsDomainName { get; set; }
        public string AccountName { get; set; }
        public string DistinguishedUserName { get; set; }
        public string EndUserId { get; set; }
        public List<string> DistinguishedGroupNames { get; set; }
        public List<string> Groups { get; set; }
        public string EncryptedPassword { get; set; }
        public bool? CanChangePassword { get; set; }
        public int? PasswordDaysLeft { get; set; }
        public DateTime? PasswordExpiration { get; set; }
        public string TenantId { get; set; }
        public string TenantName { get; set; }
        public string OrganizationName { get; set; }

        public Dictionary<string, string> AdAttributesOfInterest { get; set; }

        public override string ToString()
        {
            // Leaves out EncryptedPassword, Groups, PasswordExpiration, AdAttributesOfInterest and
            // the organisation fields. A null DistinguishedGroupNames is interpolated as empty
            // quotes, and a non-null one is joined by CslString.
            return $"<AuthenticationInfo DownLevelLogonName '{DownLevelLogonName}', UserPrincipalName '{UserPrincipalName}', NetBiosDomainName '{NetBiosDomainName}', DnsDomainName '{DnsDomainName}', AccountName '{AccountName}', PersonName '{PersonName}', DistinguishedUserName '{DistinguishedUserName}', EndUserId {EndUserId}, DistinguishedGroupNames '{(DistinguishedGroupNames == null ? null : ListUtilities.CslString(DistinguishedGroupNames))}', CanChangePassword {CanChangePassword}, PasswordDaysLeft {PasswordDaysLeft}, TenantId {TenantId}, TenantName '{TenantName}'>";
        }
    }

    public static class AuthenticationInfoHelpers
    {
        public static readonly string USER_DISTINGUISHED_NAME = "UserDn";
        public static readonly string GROUP_NAMES = "GroupNames";
        public static readonly string GROUP_DISTINGUISHED_NAMES = "GroupDns";
        public static readonly string COUNTRY = "Country";
        public static readonly string ACCOUNT_NAME = "UserAccount";
        public static readonly string NET_BIOS_DOMAIN_NAME = "NetBiosDomainName";
        public static readonly string DOMAIN_QUALIFIED_NAME = "DownLevelLogonName";
        public static readonly string DNS_DOMAIN_NAME = "DnsDomainName";
        public static readonly string USER_PRINCIPAL_NAME = "UPN";
        public static readonly string AD_ATTRIBUTES = "AdAttributes";

        /// <summary>
        /// Builds a fresh dictionary on each call, with one entry per key constant except COUNTRY,
        /// which is always "unknown". The keys are distinct, so Add never throws. A non-null auth
        /// can still put null values in when its properties are unset. A null auth gets
        /// placeholders, for example UserDn = "DistinguishedUserName" and GroupNames = ["group1",
        /// "group2"].
        /// </summary>
        public static Dictionary<string, object> GetAuthenticationVariables(this AuthenticationInfo auth)
        {
            Dictionary<string, object> vars = new Dictionary<string, object>();
            vars.Add(GROUP_DISTINGUISHED_NAMES, auth == null ? new List<string> { "groupDistinguishedName1", "groupDistinguishedName2" } :  auth.DistinguishedGroupNames);
            vars.Add(USER_DISTINGUISHED_NAME, auth == null ? "DistinguishedUserName" : auth.DistinguishedUserName);
            vars.Add(ACCOUNT_NAME, auth == null ? "AccountName" : auth.AccountName);
            vars.Add(NET_BIOS_DOMAIN_NAME, auth == null ? "NetBiosDomainName" : auth.NetBiosDomainName);
            vars.Add(DNS_DOMAIN_NAME, auth == null ? "DnsDomainName" : auth.DnsDomainName);
            vars.Add(DOMAIN_QUALIFIED_NAME, auth == null ? "DownLevelLogonName" : auth.DownLevelLogonName);
            vars.Add(USER_PRINCIPAL_NAME, auth == null ? "UserPrincipalName" : auth.UserPrincipalName);
            vars.Add(GROUP_NAMES, auth == null ? new List<string> { "group1", "group2" } : auth.Groups);
            vars.Add(COUNTRY, "unknown");
            vars.Add(AD_ATTRIBUTES, auth == null ? new Dictionary<string, string>{{ "a1", "a1v"},{"a2","a2v" } } : auth.AdAttributesOfInterest);
            return vars;
        }
        /// <summary>
        /// Any exception raised while evaluating turns into false. The boolean assertion sits
        /// outside the try, so a rule that evaluates to a non-bool, such as a string, is not caught
        /// by it. A null auth is accepted because GetAuthenticationVariables supplies placeholders.
        /// </summary>
        public static bool Satisfies(this AuthenticationInfo auth, string rule)
        {
            object result = null;
            try
            {
                result = ((IPropertySet)null).Evaluate(rule, auth.GetAuthenticationVariables());
            }
            catch
            {

                return false;
            }

            Debugging.AlwaysAssert(RuntimeClientServerInterfaceError.ExpressionDidNotReturnABoolean, result is bool);
            return (bool)result;
        }
        public static bool Satisfies(this AuthenticationInfo auth, IPropertySet propertySet, PropertySetKey<string> property)
        {
            // Reads the rule text stored under property and evaluates it through the string
            // overload, so evaluation errors also give false here.
            return auth.Satisfies(propertySet.GetValue(property));
        }
        public static bool Satisfies(this AuthenticationInfo auth, IPropertySet propertySet, PropertySetKey<bool> property)
        {
            // Lets the property set evaluate its boolean entry against the variables. Unlike the
            // string overload, nothing is caught here, so exceptions propagate.
            return propertySet.GetValue(property, auth.GetAuthenticationVariables());
        }

        public static object Evaluate(this AuthenticationInfo auth, string rule)
        {
            // Returns the raw result with no exception handling and no boolean check.
            return ((IPropertySet)null).Evaluate(rule, auth.GetAuthenticationVariables());
        }
    }

}
