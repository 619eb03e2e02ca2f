/*
 * Holds the connection settings for one Active Directory domain and puts them to work through
 * ActiveDirectorySet. CreateInitialAdminUserInfo resolves a domain for an installing admin, builds
 * an instance and authenticates that admin against a temporary set before returning it.
 * AddToSetPlainText and AddToActiveDirectorySet register the settings with a caller's set. The
 * static Test runs the per-domain diagnostics for the requested domain and then checks every
 * configured domain for UPN suffixes claimed by more than one domain. DeepCompare reads
 * DefaultSuffix through its getter, so an unset suffix and an explicit "@" plus the domain name
 * compare equal.
 */
using Lorsalia.Utilities.Generic;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.IO;
using System.Linq;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility(false)]
    public class ActiveDirectoryInfo : IDeepComparable
    {
        /// <summary>
        /// Applied by CreateInitialAdminUserInfo when the caller passes no context options; the
        /// constructor assigns the same Negotiate value directly.
        /// </summary>
        public const ContextOptions DefaultValidationContextOptions = ContextOptions.Negotiate;

        /// <summary>
        /// Null means no explicit suffix, and the DefaultSuffix getter then derives one from
        /// DomainName.
        /// </summary>
        private string m_DefaultSuffix;

        public string DomainName { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// When true, AddToSetPlainText asserts, and so does the instance Test if a test user is
        /// given; only AddToActiveDirectorySet accepts a password that the caller has already
        /// decrypted.
        /// </summary>
        public bool PasswordIsEncrypted { get; set; }

        public ContextOptions ValidationContextOptions { get; set; }

        public AuthenticationOptions AuthenticationOptions { get; set; }

        public bool IsSecure { get; set; }

        public string[] NonStandardUpnSuffixes { get; set; }

        /// <summary>
        /// DeepCompare does not compare this property.
        /// </summary>
        [Obsolete]
        public bool PasswordElided { get; set; }

        /// <summary>
        /// Starts with an "@" or ends with a "\"
        /// </summary>
        public string DefaultSuffix
        {
            get
            {
                // The fallback is computed on every read, so it follows later changes to
                // DomainName: with DomainName "sales.local" and no suffix set, the result is
                // "@sales.local".
                return m_DefaultSuffix ?? "@" + DomainName;
            }
            set
            {
                // Null fails this assertion, so once a suffix has been set, the derived fallback
                // cannot be restored by assigning null.
                Debugging.AlwaysAssert(RuntimeClientServerInterfaceError.InvalidDefaultSuffix, value != null && (value.StartsWith("@") || value.EndsWith("\\")));
                m_DefaultSuffix = value;
            }
        }

        public ActiveDirectoryInfo()
        {
            // New instances are secure by default and use Negotiate; callers such as the XML
            // parser overwrite both values.
            IsSecure = true;
            ValidationContextOptions = ContextOptions.Negotiate;
        }

        public override String ToString()
        {
            // DON'T PRINT A PASSWORD!
            return "<ActiveDirectory " + DomainName + ">";
        }

        /// <summary>
        /// Create an admin user info instance for the service when it's installed.
        /// The domain is taken from the given domain, then from the user's domain,
        /// and last from the domain of the local machine.
        /// </summary>
        public static ActiveDirectoryInfo CreateInitialAdminUserInfo(String userName, String password, String domain = null, String adUser = null, String adPassword = null, ContextOptions? contextOptions = null)
        {
            // The user name must carry a domain part, because the third lookup below and the
            // DefaultSuffix choice both depend on it.
            Debugging.AlwaysAssert(RuntimeClientServerInterfaceError.UserNameMustContainDomain, !string.IsNullOrEmpty(ActiveDirectoryHelper.GetDomainName(userName)));
            ActiveDirectorySet.DOMAIN_CONTROLLER_INFO? info = null;
            if (!string.IsNullOrEmpty(domain))
            {
                // An explicit domain goes through the throwing lookup, so a bad domain passed by
                // the caller ends the method instead of falling through to the other sources.
                info = ActiveDirectorySet.GetDomainInfo(domain,
                    ActiveDirectorySet.DS_NAME_IS.DS_NT4_ACCOUNT_NAME,
                    ActiveDirectorySet.DS_RETURN_NAME.DS_RETURN_DNS_NAME);
            }

            if (!info.HasValue)
            {
                try
                {
                    // The second source asks LSA for the user's domain; any exception from that
                    // call, or from the lookup, is swallowed so that the next source is tried.
                    info = ActiveDirectorySet.GetDomainInfoNoThrow(
                        LsaWrapper.FindUserDomain(userName).Domain,
                        ActiveDirectorySet.DS_NAME_IS.DS_NT4_ACCOUNT_NAME,
                        ActiveDirectorySet.DS_RETURN_NAME.DS_RETURN_DNS_NAME
                        );
                }
                catch { }
            }

            if (!info.HasValue)
            {
                // The third source is the domain part of the user name itself, looked up without
                // throwing.
                domain = ActiveDirectoryHelper.GetDomainName(userName);
                info = ActiveDirectorySet.GetDomainInfoNoThrow(domain,
                    ActiveDirectorySet.DS_NAME_IS.DS_NT4_ACCOUNT_NAME,
                    ActiveDirectorySet.DS_RETURN_NAME.DS_RETURN_DNS_NAME);
            }

            if (!info.HasValue)
            {
                // The last source is the machine's own domain, and its lookup may throw.
                domain = Domain.GetComputerDomain().Name;
                info = ActiveDirectorySet.GetDomainInfo(domain, ActiveDirectorySet.DS_NAME_IS.DS_NT4_ACCOUNT_NAME, ActiveDirectorySet.DS_RETURN_NAME.DS_RETURN_DNS_NAME);
            }

            DebuggingNoTranslate.AlwaysAssert(info.HasValue);
            // DomainName takes the DNS name that the lookup returned, which can differ from the
            // domain text it was given.
            var ret = new ActiveDirectoryInfo()
            {
                DomainName = info.Value.DomainName,
                User = adUser,
                Password = adPassword,
                ValidationContextOptions = contextOptions ?? DefaultValidationContextOptions
            };

            var userDomain = ActiveDirectoryHelper.GetDomainName(userName);
            if (userDomain != null)
            {
                // The suffix keeps the style of the admin's name: if GetDomainName yields SALES
                // for a name containing a backslash, the suffix is "SALES\"; any other form gets
                // "@" plus the domain.
                if (userName.Contains(@"\"))
                {
                    ret.DefaultSuffix = userDomain + @"\";
                }
                else
                {
                    ret.DefaultSuffix = "@" + userDomain;
                }
            }

            // The instance is returned only if the admin's password authenticates against the
            // resolved domain, so invalid credentials surface at install time.
            using (var adset = new ActiveDirectorySet(1, 30, 10, 600, 60))
            {
                ret.AddToSetPlainText(adset);
                using (var helper = adset.GetHelper(userName))
                {
                    try
                    {
                        helper.AuthenticateUser(userName, password);
                    }
                    catch (Exception e)
                    {
                        DebuggingNoTranslate.OutputDebugString("CreateInitialAdminUserInfo {0} in domain {1} => {2}", userName, ret.DomainName, e.Message);
                        // The debug line records the user and domain, and the rethrow passes the
                        // original exception on unchanged.
                        throw;
                    }
                }
            }

            return ret;
        }

        /// <exception cref="Exception"></exception>
        public void AddToSetPlainText(ActiveDirectorySet adset)
        {
            // This path requires a plain-text Password. Unlike AddToActiveDirectorySet, it passes
            // the default AuthenticationOptions and no FullDomainInfo.
            DebuggingNoTranslate.AlwaysAssert(!PasswordIsEncrypted);
            adset.Add(DomainName, User, Password, IsSecure, true, NonStandardUpnSuffixes, ValidationContextOptions, default(AuthenticationOptions), null);
        }

        public SourceInfo SourceInfo
        {
            get
            {
                // A new SourceInfo is built on each read, typed by the runtime class name and
                // keyed by DomainName; the instance Test attaches it to each of its messages.
                return new SourceInfo(this.GetType().Name, DomainName, null);
            }
        }

        /// <summary>
        /// Run diagnostics and produce error messages.
        /// </summary>
        public static ValidationResult Test(List<ActiveDirectoryInfo> activeDirectoryList, String domainName, String user, String password)
        {
            // First throws if no entry matches domainName, with case ignored, so the caller must
            // pass a configured domain. Errors from that domain's test end the run before the
            // cross-domain suffix checks.
            ValidationResult vr = activeDirectoryList.First(ad => ad.DomainName.EqualsInvariantIgnoreCase(domainName)).Test(user, password);
            if (vr.HasErrors)
            {
                return vr;
            }
            // Messages added here carry no SourceInfo, unlike those from the instance Test.
            // Callers format the text in advance and pass a null argument.
            Action<ProblemMessageErrorType, String, Object> addErrorMessageValidationResult = (tp, fmt, arg) =>
                vr.Add(ValidationFlags.None, tp,
                    TranslatableMessage.Create(ValidationMessageDescriptors.ActiveDirectoryTestResult, String.Format(fmt, arg)), null);

            // An empty Info message serves as a visual separator between the groups of results.
            addErrorMessageValidationResult(ProblemMessageErrorType.Info, "", null);
            //Gather the names of the entities defining the UPN suffices.
            //this will help us detect users authenticating with the same package
            //from different domain if their domain's UPN suffices are overlapping
            var allSuffixes = new Dictionary<String, List<String>>();
            using (var adSet = new ActiveDirectorySet(1, 30, 10, 600, 60))
            {
                foreach (var ent in activeDirectoryList)
                {
                    try
                    {
                        // The stored Password is passed as the decrypted password. Each entry is
                        // added to one shared set, and its suffixes are then read back from that
                        // set.
                        ent.AddToActiveDirectorySet(adSet, ent.Password);
                        var suffixes = adSet.GetAllSuffixes(ent.DomainName);
                        foreach (var s in suffixes)
                        {
                            if (!allSuffixes.ContainsKey(s))
                            {
                                allSuffixes[s] = new List<String>();
                            }
                            allSuffixes[s].Add(ent.DomainName);
                        }
                        addErrorMessageValidationResult(ProblemMessageErrorType.Info,
                            String.Format("UPN Suffix(es) for {0}: @{1}",
                            ent.DomainName, suffixes.OrderBy(s => s).ConcatenateToString(", @", Int32.MaxValue)), null);
                    }
                    catch (Exception e)
                    {
                        // One failing domain only adds a warning; the remaining domains are still
                        // checked.
                        addErrorMessageValidationResult(ProblemMessageErrorType.Warning, String.Format(
                            "Unable to add {0}: {1}", ent.DomainName, e.Message), null);
                    }
                }
            }
            foreach (var suffix in allSuffixes)
            {
                // A suffix mapped to two or more domains is ambiguous. For example, if domains A
                // and B both report "corp", the warning reads "Ambiguous UPN @corp => " followed
                // by both names.
                if (suffix.Value.Count > 1)
                {
                    addErrorMessageValidationResult(ProblemMessageErrorType.Warning, String.Format(
                        "Ambiguous UPN @{0} => {1}", suffix.Key, suffix.Value.CslString()), null);
                }
            }
            return vr;
        }

        /// <exception cref="Exception"></exception>
        public void AddToActiveDirectorySet(ActiveDirectorySet adSet, String decryptedPassword, FullDomainInfo fdi = null, Action<String, Exception> errorHandler = null)
        {
            // The caller must pass the password already decrypted; the remaining settings come
            // from this instance, including AuthenticationOptions and the optional error handler.
            adSet.Add(DomainName, User, decryptedPassword, IsSecure, true, NonStandardUpnSuffixes, ValidationContextOptions, AuthenticationOptions, fdi, errorHandler);
        }

        /// <summary>
        /// Builds a diagnostic report for one domain in a fixed order: domain policy, access level,
        /// lookup of the test user, a captured trace of pre-authentication, and then a real sign-in
        /// with the given password. Any exception in the body becomes an Error entry instead of
        /// propagating.
        /// </summary>
        private ValidationResult Test(String user, String password)
        {
            var ent = this;
            ValidationResult vr = new ValidationResult();
            Action<ProblemMessageErrorType, String, Object> addErrorMessageValidationResult = (tp, fmt, arg) =>
                vr.Add(ValidationFlags.None, tp,
                    TranslatableMessage.Create(ValidationMessageDescriptors.ActiveDirectoryTestResult, String.Format(fmt, arg)), ent.SourceInfo);
            try
            {
                // An encrypted service password is rejected only when a test user is given; a run
                // that only reads domain information tolerates it.
                DebuggingNoTranslate.AlwaysAssertNoStack(String.IsNullOrEmpty(user) || !ent.PasswordIsEncrypted, "Encrypted password not supported");
                var fullDomainInfo = FullDomainInfo.GetFullDomainInfo(ent.DomainName, ent.User, ent.Password, true, null);
                addErrorMessageValidationResult(ProblemMessageErrorType.Info,
                    "Domain Information for {0}", fullDomainInfo.DnsName);
                addErrorMessageValidationResult(ProblemMessageErrorType.Info,
                    "MinPasswordLength = {0}", fullDomainInfo.MinPasswordLength);
                addErrorMessageValidationResult(ProblemMessageErrorType.Info,
                    "MaxPasswordAgeDays = {0}", fullDomainInfo.MaxPasswordAgeDays);
                addErrorMessageValidationResult(ProblemMessageErrorType.Info,
                    "LockoutThreshold = {0}", fullDomainInfo.LockoutThreshold);
                addErrorMessageValidationResult(ProblemMessageErrorType.Info,
                    "UpnSuffixes = {0}", fullDomainInfo.UpnSuffixes.OrderBy(c => c).CslString());
                // A failure while reading domain information ends the report after its message and
                // any inner message. The values printed above are still reported even in that
                // case.
                if (fullDomainInfo.Exception != null)
                {
                    addErrorMessageValidationResult(ProblemMessageErrorType.Error,
                        "Error occurred while retrieving domain information: {0}", fullDomainInfo.Exception.Message.Chomp());
                    if (fullDomainInfo.Exception.InnerException != null)
                    {
                        addErrorMessageValidationResult(ProblemMessageErrorType.Error,
                            "Inner message: {0}", fullDomainInfo.Exception.InnerException.Message.Chomp());
                    }
                    return vr;
                }
                // Without basic access the report stops here; missing advanced access only adds a
                // warning, and the checks go on.
                if (!fullDomainInfo.HaveBasicConfiguration)
                {
                    addErrorMessageValidationResult(ProblemMessageErrorType.Error, "Do not have even Basic access to the active directory", null);
                    return vr;
                }
                if (!fullDomainInfo.HaveAdvancedConfiguration)
                {
                    addErrorMessageValidationResult(ProblemMessageErrorType.Warning, "Do not have sufficient access to read UPN suffixes", null);
                }
                // Only null stops here; an empty string goes on to the user lookup.
                if (user == null)
                {
                    addErrorMessageValidationResult(ProblemMessageErrorType.Warning, "No test user provided.", null);
                    return vr;
                }
                addErrorMessageValidationResult(ProblemMessageErrorType.Info, "", null);
                // The comparison uses the account part of the test user, so "SALES\svc" and a
                // service user "svc" would trigger the warning.
                if (!String.IsNullOrEmpty(ent.User) && ActiveDirectoryHelper.GetUserName(user).EqualsInvariantIgnoreCase(ent.User))
                {
                    addErrorMessageValidationResult(ProblemMessageErrorType.Warning, "You should use different users for the " +
                        "active directory user and the test user.", null);
                }
                using (var adSet = new ActiveDirectorySet(1, 30, 10, 600, 60))
                {
                    // The FullDomainInfo already fetched is handed to the set, and the helper is
                    // then taken by domain name.
                    ent.AddToActiveDirectorySet(adSet, ent.Password, fullDomainInfo);
                    using (var adHelper = adSet.GetHelper(ent.DomainName))
                    {
                        var pp = adHelper.LookupUser(user);
                        if (pp == null)
                        {
                            addErrorMessageValidationResult(ProblemMessageErrorType.Error, "Unable to find information about {0}", user);
                            return vr;
                        }
                        addErrorMessageValidationResult(ProblemMessageErrorType.Info, "Information about {0}", user);
                        addErrorMessageValidationResult(ProblemMessageErrorType.Info, "GetStdLoginName: {0}", pp.GetStdLoginName());
                        addErrorMessageValidationResult(ProblemMessageErrorType.Info, "PrincipalName: {0}", pp.UserPrincipalName);
                        addErrorMessageValidationResult(ProblemMessageErrorType.Info, "SamAccountName: {0}", pp.SamAccountName);
                        addErrorMessageValidationResult(ProblemMessageErrorType.Info, "Name: {0}", pp.Name);
                        addErrorMessageValidationResult(ProblemMessageErrorType.Info, "AccountExpirationDate: {0}", pp.AccountExpirationDate);
                        addErrorMessageValidationResult(ProblemMessageErrorType.Info, "CannotChangePassword {0}", pp.UserCannotChangePassword);
                        addErrorMessageValidationResult(ProblemMessageErrorType.Info, "Last password set: {0}", pp.LastPasswordSet);
                        addErrorMessageValidationResult(ProblemMessageErrorType.Info, "Enabled: {0}", pp.Enabled);
                        addErrorMessageValidationResult(ProblemMessageErrorType.Info, "Is Locked out: {0}", pp.IsAccountLockedOut());
                        addErrorMessageValidationResult(ProblemMessageErrorType.Info, "Account Lockout Time: {0}", pp.AccountLockoutTime);
                        addErrorMessageValidationResult(ProblemMessageErrorType.Info, "Bad Logon Count: {0}", pp.BadLogonCount);
                        addErrorMessageValidationResult(ProblemMessageErrorType.Info, "", null);
                        using (var tw = new StringWriter())
                        {
                            // The trace is captured only while the dummy-password attempt runs.
                            // DebugStream is cleared before the real attempt, so that attempt is
                            // not mixed into the captured text.
                            adSet.DebugStream = tw;
                            addErrorMessageValidationResult(ProblemMessageErrorType.Info, "Pre-authentication analysis for {0}", user);
                            adHelper.AuthenticateUserAndGetGroups(user, ActiveDirectorySet.DUMMY_PASSWORD_FOR_AUTHENTICATION_TESTING);
                            addErrorMessageValidationResult(ProblemMessageErrorType.Info, "{0}", tw.ToString().Trim());
                            adSet.DebugStream = null;
                        }
                        // The real sign-in has its own catch, so a rejected password becomes an
                        // Error entry while all the user information above stays in the report.
                        try
                        {
                            addErrorMessageValidationResult(ProblemMessageErrorType.Info, "", null);
                            var groups = adHelper.AuthenticateUserAndGetGroups(user, password);
                            addErrorMessageValidationResult(ProblemMessageErrorType.Info, "Authentication succeeded", null);
                            // A successful sign-in that returns null groups yields a warning
                            // rather than an error.
                            if (groups == null)
                            {
                                addErrorMessageValidationResult(ProblemMessageErrorType.Warning, "Authentication succeeded but did not return any groups", null);
                            }
                            else
                            {
                                addErrorMessageValidationResult(ProblemMessageErrorType.Info, "Member of: {0}",
                                    groups.Select(g => g.Name).OrderBy(g => g).CslString().WordWrap(80, 4));
                            }
                        }
                        catch (Exception z)
                        {
                            addErrorMessageValidationResult(ProblemMessageErrorType.Error, "AuthenticateUser => {0}", z.Message.Trim());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                addErrorMessageValidationResult(ProblemMessageErrorType.Error, "Error occurred: {0}", e.Message.Trim());
            }
            return vr;
        }

        /// <summary>
        /// Doesn't compare UPNSuffix as this is a computed field
        /// </summary>
        public bool DeepCompare(Object compareTo)
        {
            // The count given to AssertPropertyCount is checked against this type, so adding or
            // removing a property means reviewing this comparison as well.
            DeepCompareUtils.AssertPropertyCount<ActiveDirectoryInfo>(this, 12);
            ActiveDirectoryInfo o = compareTo as ActiveDirectoryInfo;
            // Equal only if every listed setting matches. NonStandardUpnSuffixes is compared
            // through DeepCompareUtils rather than by array reference.
            return DeepCompareUtils.Result(this == compareTo ||
                (o != null &&
                User == o.User &&
                Password == o.Password &&
                PasswordIsEncrypted == o.PasswordIsEncrypted &&
                DomainName == o.DomainName &&
                IsSecure == o.IsSecure &&
                DefaultSuffix == o.DefaultSuffix &&
                ValidationContextOptions == o.ValidationContextOptions &&
                AuthenticationOptions == o.AuthenticationOptions &&
                DeepCompareUtils.DeepCompare(NonStandardUpnSuffixes, o.NonStandardUpnSuffixes)
                ));
        }
    }
}
