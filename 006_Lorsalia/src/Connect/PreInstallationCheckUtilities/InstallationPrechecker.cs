/*
 * Runs a set of pre-installation checks and collects each one as a TestData element inside named
 * TestDataSet elements, then hands the combined XML to Analyzer and publishes a summary for a WPF
 * window. StartCheck starts a background thread running RunAllChecksAndAnalyze, which runs
 * environment and WMI tests, installs and starts a helper Windows service, and sends m_Data over a
 * named pipe to get Active Directory results back as XML. It then runs SQL Server checks and
 * always uninstalls the service at the end. RunTest wraps every check so that a failure is
 * recorded as data rather than thrown. Shared fields carry results between steps:
 * m_AdminUserDomainName must be set by FindConnectAdminUserDomain before the later directory
 * tests, and m_ServiceProperlyConfigured decides whether the pipe test runs. Property setters
 * raise PropertyChanged through the dispatcher, so the background thread can update bound
 * controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.ServiceProcess;
using System.IO.Pipes;
using System.ComponentModel;
using Lorsalia.Utilities.Generic;
using Lorsalia.MegaConnect.Runtime.XapApi;
using System.IO;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Diagnostics.Eventing.Reader;
using System.Threading;
using System.DirectoryServices.ActiveDirectory;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Dynamic;
using System.Data.SqlClient;

namespace Lorsalia.Connect.PreInstallationCheckUtilities
{
    /// <summary>
    /// View model and test runner in one: the UI binds to its properties and commands, and the same
    /// instance runs the checks on a background thread.
    /// </summary>
    public class InstallationPrechecker : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by FindConnectAdminUserDomain, and only when a domain lookup returns a result.
        /// While it is null, the AdminUser test is skipped, and ValidateCredentials and
        /// AuthenticateUser throw.
        /// </summary>
        private String m_AdminUserDomainName = null;

        /// <summary>
        /// Records an "Environment" test under parentTestSet and returns the domains it could
        /// resolve. Each Domain lookup has its own try, so a machine outside a domain still reports
        /// the current user and elevation. The returned EnvInfo keeps null for any domain that
        /// failed, and FindAllDomains relies on that null.
        /// </summary>
        private EnvInfo EnvironmentInfo(XElement parentTestSet)
        {
            
            EnvInfo env = new EnvInfo();
            RunTest(parentTestSet, "Environment", td =>
            {
                String domainError = "";
                try
                {
                    env.m_ComputerDomain = Domain.GetComputerDomain();
                }
                catch (Exception e)
                {
                    // Errors are not thrown. They are collected into the DomainError item so that
                    // the Environment test itself still counts as succeeded.
                    domainError += String.Format("Error in GetComputerDomain: {0}", e.Message);
                }
                try
                {
                    env.m_CurrentUserDomain = Domain.GetCurrentDomain();
                }
                catch (Exception e)
                {
                    domainError += String.Format("Error in GetCurrentDomain: {0}", e.Message);
                }

                AddItem(td, "CurrentUser", System.Security.Principal.WindowsIdentity.GetCurrent().Name);
                AddItem(td, "CurrentUserIsElevated", SecurityUtilities.UserIsElevated());
                // A null value produces an empty element, which is how an unresolved domain shows
                // up in the XML.
                AddItem(td, "ComputerDomain", env.m_ComputerDomain != null ? env.m_ComputerDomain.Name : null);
                AddItem(td, "ServiceDomain", env.m_CurrentUserDomain != null ? env.m_CurrentUserDomain.Name : null);
                AddItem(td, "ConnectAdminUser", m_Data.ConnectAdminUser);
                AddItem(td, "DomainError", domainError);
            }
            );
            return env;
        }

        public const string USER_FDQN_PATTERN = @"^[^\\@]+[\\@][^\\@]+$";

        /// <summary>
        /// Builds the "ActiveDirectoryTests" set. The order matters: AdminActiveDirectoryDomain
        /// fills m_AdminUserDomainName before AdminUser, ValidateCredentials and AuthenticateUser
        /// read it. Every check after the domain lookup runs only when the admin name has the
        /// required format, and the credential and per-domain checks run only when extended checks
        /// are requested.
        /// </summary>
        public XElement RunActiveDirectoryTests()
        {
            
            XElement result = CreateTestDataSet("ActiveDirectoryTests");
            var envInfo = EnvironmentInfo(result);

            // This runs outside RunTest, so ConnectAdminUser must not be null here; Regex.IsMatch
            // throws on null input, and that exception would leave this method.
            bool testAdUser = Regex.IsMatch(ConnectAdminUser, USER_FDQN_PATTERN);
            RunTest(result, "FullDomainInfo", parent =>
            {
                // Starts from the domain part parsed from the user name and replaces it with the
                // LSA answer when that lookup succeeds. If the LSA lookup throws, the parsed name
                // is kept silently.
                String domainName = ActiveDirectoryHelper.GetDomainName(ConnectAdminUser);
                try
                {
                    domainName = LsaWrapper.FindUserDomain(ConnectAdminUser).Domain;
                }
                catch { }
                // Empty directory credentials are turned into null before being passed on.
                parent.Add(
                    FullDomainInfo.GetFullDomainInfo(domainName, ActiveDirectoryUser.EmptyAsNull(),
                        ActiveDirectoryPassword.EmptyAsNull(), true, null, false, false, false).ToXml());
            }
            );

            // Must run before the tests below, because it is the only place that sets
            // m_AdminUserDomainName.
            RunTest(result, "AdminActiveDirectoryDomain", FindConnectAdminUserDomain);

            if (testAdUser)
            {
                if (m_AdminUserDomainName != null)
                {
                    RunTest(result, "AdminUser", FindAdminUser);
                }
                // Runs whenever the name format is valid, even if no admin domain was found,
                // because it builds its own domain information from the configured values.
                RunTest(result, "CreateInitialAdmin", InitialAdminUser);
                if (m_Data.RunExtendedChecks)
                {
                    RunTest(result, "CanImpersonate", CanImpersonate);
                    RunTest(result, "ValidateCredentials", ValidateCredentials);
                    RunTest(result, "AuthenticateUser", AuthenticateUser);
                    // Stays null if FindAllDomains throws, because the lambda assigns it only when
                    // the method returns; in that case the per-domain tests are skipped.
                    List<String> allDomains = null;
                    RunTest(result, "FindAllDomains", x => allDomains = FindAllDomains(x, envInfo)
                    );
                    if (allDomains != null)
                    {
                        // Each domain's results are built in a separate DomainTest element and
                        // attached to result in one step under lock (result). Concurrent callbacks
                        // therefore never modify the shared element at the same moment.
                        ThreadUtilities.RunSimultaneously(10, allDomains, (d, a, b) =>
                        {
                            var tset = new XElement("DomainTest");

                            RunTest(tset, d, p =>
                            {
                                AddDomainInfo(p, d);
                                using (var ah = new ActiveDirectoryHelper(d))
                                {
                                    // The fully qualified lookup and the bare-name lookup below
                                    // each swallow their own errors, so a failure in one does not
                                    // hide the other. Items are added only when a user is found.
                                    try
                                    {
                                        var upp = ah.LookupUser(ConnectAdminUser, false);
                                        if (upp != null)
                                        {
                                            AddItem(p, "LookupUserQualifiedUpn", upp.UserPrincipalName);
                                            AddItem(p, "LookupUserQualifiedSamAccountName", upp.SamAccountName);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    try
                                    {
                                        var up = ah.LookupUser(ActiveDirectoryHelper.GetUserName(ConnectAdminUser), false);
                                        if (up != null)
                                        {
                                            AddItem(p, "LookupUserUnqualifiedUpn", up.UserPrincipalName);
                                            AddItem(p, "LookupUserUnqualifiedSamAccountName", up.SamAccountName);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            );
                            lock (result) result.Add(tset);

                        }
                       );

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the admin user's domain by trying several sources in order. First the LSA account
        /// lookup, run as a nested FindUserDomain test. Then the domain part of the configured user
        /// name. Last, the computer's own domain. The last fallback uses the throwing
        /// GetDomainInfo, so if every source fails, the whole AdminActiveDirectoryDomain test is
        /// recorded as failed.
        /// </summary>
        private void FindConnectAdminUserDomain(XElement parent)
        {
            ActiveDirectorySet.DOMAIN_CONTROLLER_INFO? domainInfo = null;
            String configConnectAdminDomain = null;
                        
            String configAdminUser = m_Data.ConnectAdminUser;
            String foundName = null;
            // The format check comes first, so a badly formed name fails this test before any
            // directory lookup is attempted.
            if (!Regex.IsMatch(ConnectAdminUser, USER_FDQN_PATTERN))
            {
                throw new ApplicationException("Connect Administrator account must be of form 'user@domain' or 'domain\\user'");
            }
                

            domainInfo = null;
            if (!String.IsNullOrEmpty(configConnectAdminDomain))
            {
                domainInfo = ActiveDirectorySet.GetDomainInfo(configConnectAdminDomain, ActiveDirectorySet.DS_NAME_IS.DS_DOMAIN_NAME, ActiveDirectorySet.DS_RETURN_NAME.DOMAIN_DNS, false, null, false, true, false);
                foundName = configConnectAdminDomain;
            }
            // A failure inside this nested test, for example an unresolvable account, is recorded
            // under FindUserDomain but does not abort the outer test. domainInfo then stays null
            // and the fallbacks below take over.
            RunTest(parent, "FindUserDomain", testData =>
            {
                var ai = LsaWrapper.FindUserDomain(ConnectAdminUser);
                
                AddItem(testData, "AccountName", ai.AccountName);
                AddItem(testData, "Domain", ai.Domain);
                AddItem(testData, "SID", ai.SID);
                AddItem(testData, "AccountType", ai.AccountType);
                AddItem(testData, "AccountFormatOk", Regex.IsMatch(ConnectAdminUser, USER_FDQN_PATTERN));

                #region domain info
                domainInfo = ActiveDirectorySet.GetDomainInfoNoThrow(ai.Domain);
                foundName = ai.Domain;
                #endregion

                #region UserPrinciapl info
                // The SAM and UPN names are looked up only for accounts whose SID resolves to a
                // user, not for groups or other SID types.
                if (ai.AccountType == LsaWrapper.SidType.SidTypeUser)
                {
                    var p = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Domain, ai.Domain),
                        IdentityType.Sid, ai.SID);

                    AddItem(testData, "SamAccountName", p.SamAccountName);
                    AddItem(testData, "UserPrincipalName", p.UserPrincipalName);
                }

                #endregion

            }
            );
            // Fallback when the LSA route produced nothing: try the domain part of the configured
            // admin name.
            if (domainInfo == null)
            {
                String nameFromUpn = ActiveDirectoryHelper.GetDomainName(configAdminUser);
                domainInfo = ActiveDirectorySet.GetDomainInfoNoThrow(nameFromUpn);
                foundName = nameFromUpn;
            }
            // Last resort: the computer's domain. Both Domain.GetComputerDomain and the throwing
            // GetDomainInfo can end the test here with an exception.
            if (domainInfo == null)
            {
                String nameFromCurrent = Domain.GetComputerDomain().Name;
                domainInfo = ActiveDirectorySet.GetDomainInfo(nameFromCurrent);
                foundName = nameFromCurrent;
            }


            if (domainInfo != null)
            {
                // Stores the name returned by the lookup, while AddDomainInfo below is given
                // foundName, the name that was searched for; the two can differ in form.
                m_AdminUserDomainName = domainInfo.Value.DomainName;
                AddDomainInfo(parent, foundName);
            }
            // Added even when nothing was found, so an empty AdminUserDomainName element marks
            // that case.
            AddItem(parent, "AdminUserDomainName", m_AdminUserDomainName);
            
           
        }


        /// <summary>
        /// Adds a DomainInfo element with four entries: the name as given, its DNS form (the
        /// default GetDomainInfo call), its NetBIOS form (DOMAIN_FLAT), and the UPN suffixes as a
        /// comma-separated string. The element is attached only at the end. If any lookup throws,
        /// nothing partial is added and the exception goes to the caller's RunTest.
        /// </summary>
        private void AddDomainInfo(XElement result, String domainName)
        {
            var dr = new XElement("DomainInfo", new XElement("OriginalName", domainName));
           
            var d = ActiveDirectorySet.GetDomainInfo(domainName);
            dr.Add(new XElement("DnsName", d.DomainName));

            d = ActiveDirectorySet.GetDomainInfo(domainName, ActiveDirectorySet.DS_NAME_IS.DS_DOMAIN_NAME, ActiveDirectorySet.DS_RETURN_NAME.DOMAIN_FLAT);
            dr.Add(new XElement("NetBios", d.DomainName));

            using (ActiveDirectorySet ads = new ActiveDirectorySet(1U, 30U, 10U, 600 * 1U, 1U * 60))
            {
                // The set is opened with the optional directory credentials and the configured
                // context options, so the suffix query runs with the same binding settings as the
                // other directory tests.
                ads.Add(domainName, ActiveDirectoryUser.EmptyAsNull(), ActiveDirectoryPassword.EmptyAsNull(), true, false, null, m_Data.UseContextOptions);
                var upns = ads.GetUpnSuffixes(domainName);
                dr.Add(new XElement("UpnSuffixes", ListUtilities.CslString(upns)));
            }

            result.Add(dr);
        }



        /// <summary>
        /// Looks up the configured admin name through a helper for the domain found earlier and
        /// records the account's properties. A null lookup result becomes a UserNotFound exception,
        /// so RunTest records the AdminUser test as failed instead of succeeded with no data.
        /// </summary>
        private void FindAdminUser(XElement parent)
        {
            ActiveDirectorySet ads = new ActiveDirectorySet(1U, 30U, 10U, 600 * 1U, 1U * 60);
            ads.Add(m_AdminUserDomainName, m_Data.ActiveDirectoryUser.EmptyAsNull(), m_Data.ActiveDirectoryPassword.EmptyAsNull(), true, false, null, m_Data.UseContextOptions);
            using (ActiveDirectoryHelper h = ads.GetHelper(m_Data.ConnectAdminUser))
            {
                UserPrincipal up = h.LookupUser(m_Data.ConnectAdminUser, true);
                if (up != null)
                {
                    AddPrincipalInfo(parent, up);
                }
                else
                {
                    throw new TranslationException(TranslatableMessage.Create(PreInstallationCheckUtilitiesException.UserNotFound));
                }
            }
        }

        /// <summary>
        /// Copies account state into result, including enabled, locked-out and password-expiry
        /// flags, and derives a DNS-style domain from the distinguished name.
        /// </summary>
        private void AddPrincipalInfo(XElement result, UserPrincipal up)
        {

            result.Add(new XElement("UserPrincipalName", up.UserPrincipalName));
            result.Add(new XElement("SamAccountName", up.SamAccountName));
            result.Add(new XElement("DistinguishedName", up.DistinguishedName));
            result.Add(new XElement("Enabled", up.Enabled));
            result.Add(new XElement("Locked", up.IsAccountLockedOut()));
            result.Add(new XElement("PasswordNeverExpires", up.PasswordNeverExpires));
            // Keeps only the "DC=" parts of the DN and joins them with ".". For example,
            // "CN=Alice,OU=Staff,DC=corp,DC=example,DC=com" gives "corp.example.com". The prefix
            // match is case-sensitive.
            String domainFromDn = up.DistinguishedName.Split(',')
                            .Where(x => x.StartsWith("DC="))
                            .Select(x => x.Substring(3)).ConcatenateToString(".");
            result.Add(new XElement("DomainName", domainFromDn));

        }

        /// <summary>
        /// Builds the initial-admin directory settings from the configured user, domain and
        /// optional directory credentials, and records the domain and default suffix. It then
        /// checks authentication with Negotiate and with SimpleBind as two separate subtests. A
        /// failing subtest does not fail this test, but an exception from AddDomainInfo ends it
        /// before either subtest runs.
        /// </summary>
        private void InitialAdminUser(XElement parent)
        {
            DebuggingNoTranslate.OutputDebugString(String.Format("testing with {0}", m_Data.UseContextOptions));
            var info = ActiveDirectoryInfo.CreateInitialAdminUserInfo(m_Data.ConnectAdminUser, m_Data.ConnectAdminPassword, m_Data.ActiceDirectoryDomainName.EmptyAsNull(), m_Data.ActiveDirectoryUser.EmptyAsNull(), m_Data.ActiveDirectoryPassword.EmptyAsNull(), m_Data.UseContextOptions);

            parent.Add(new XElement("DomainName", info.DomainName));
            parent.Add(new XElement("DefaultSuffix", info.DefaultSuffix));
            AddDomainInfo(parent, info.DomainName);
            RunTest(parent, "CanMultiValidateWithNegotiate", td =>
            {
                TestMultipleAuthenticate(info, ContextOptions.Negotiate);
            }
            );
            RunTest(parent, "CanMultiValidateWithSimpleBind", td =>
            {
                TestMultipleAuthenticate(info, ContextOptions.SimpleBind);
            }
            );
        }

        /// <summary>
        /// Sets the validation options on the shared ActiveDirectoryInfo, which overwrites whatever
        /// the previous call set. It then authenticates the admin twice in a row through one
        /// helper, so a second authentication on the same helper is also exercised. Any exception
        /// fails the calling subtest.
        /// </summary>
        private void TestMultipleAuthenticate(ActiveDirectoryInfo adInfo, ContextOptions opts)
        {
            using (ActiveDirectorySet ads = new ActiveDirectorySet(1U, 30U, 10U, 600 * 1U, 1U * 60))
            {
                adInfo.ValidationContextOptions = opts;
                adInfo.AddToSetPlainText(ads);
                using (var h = ads.GetHelper(m_Data.ConnectAdminUser))
                {
                    h.AuthenticateUser(m_Data.ConnectAdminUser, m_Data.ConnectAdminPassword, false);
                    h.AuthenticateUser(m_Data.ConnectAdminUser, m_Data.ConnectAdminPassword, false);
                }
            }
        }



        /// <summary>
        /// Reports whether the admin account is elevated while it is being impersonated. If the
        /// Impersonator constructor throws, for example on bad credentials, the test fails.
        /// </summary>
        private void CanImpersonate(XElement parent)
        {
                        
            using (var imp = new Impersonator(m_Data.ConnectAdminUser, m_Data.ConnectAdminPassword))
            {
                AddItem(parent, "UserIsElevated", SecurityUtilities.UserIsElevated());
            }
        }

        /// <summary>
        /// Records the Boolean from ValidateCredentials. A false result is stored as data, so the
        /// test itself still counts as succeeded.
        /// </summary>
        private void ValidateCredentials(XElement parent)
        {
            if (m_AdminUserDomainName == null)
            {
                throw new TranslationException(TranslatableMessage.Create(PreInstallationCheckUtilitiesException.NoConnectAdminUserDomainWasFound));
            }

            using (ActiveDirectorySet ads = new ActiveDirectorySet(1U, 30U, 10U, 600 * 1U, 1U * 60))
            {
                ads.Add(m_AdminUserDomainName);                
                using (ActiveDirectoryHelper adh = ads.GetHelper(m_Data.ConnectAdminUser))
                {
                    Boolean result = adh.ValidateCredentials(m_Data.ConnectAdminUser, m_Data.ConnectAdminPassword);
                    AddItem(parent, "ValidateCredentialsResult", result);
                }
            }
        }

        /// <summary>
        /// Unlike ValidateCredentials, failure here shows only as an exception. The true item is
        /// written only after AuthenticateUser returns.
        /// </summary>
        private void AuthenticateUser(XElement parent)
        {
            if (m_AdminUserDomainName == null)
            {
                throw new TranslationException(TranslatableMessage.Create(PreInstallationCheckUtilitiesException.NoConnectAdminUserDomainWasFound));
            }

            using(ActiveDirectorySet ads = new ActiveDirectorySet(1U, 30U, 10U, 600 * 1U, 1U * 60))
            {
                ads.Add(m_AdminUserDomainName);
                using (ActiveDirectoryHelper adh = ads.GetHelper(m_Data.ConnectAdminUser))
                {
                    adh.AuthenticateUser(m_Data.ConnectAdminUser, m_Data.ConnectAdminPassword, true);
                    AddItem(parent, "AuthenticateUserResult", true);
                }
            }
        }

        /// <summary>
        /// Removes duplicates regardless of case by storing names in lower case, and returns
        /// whether the name was new. For example, adding "Corp.Example" and then "corp.example"
        /// stores one entry, and the second call returns false.
        /// </summary>
        private bool AddNew(List<String> existing, String v)
        {
            if (!existing.Contains(v.ToLower()))
            {
                existing.Add(v.ToLower());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the domain and both ends of each of its direct trusts. Trusts of the trusted
        /// domains are not followed. Trusts are enumerated only when the domain itself was new, so
        /// a computer domain that equals the user domain is expanded once. An exception from
        /// GetAllTrustRelationships propagates to the FindAllDomains test.
        /// </summary>
        private void AddDomainClosure(List<String> existing, Domain d)
        {
            if (AddNew(existing, d.Name))
            {
                foreach (TrustRelationshipInformation t in d.GetAllTrustRelationships())
                {
                    AddNew(existing, t.SourceName);
                    AddNew(existing, t.TargetName);
                }
            }
            
        }

        /// <summary>
        /// Collects candidate domains in a fixed order: the computer domain and its trusts, then
        /// the user domain and its trusts, then the admin domain name (not expanded). Each is
        /// recorded as a Domain item in lower case, the same strings that the per-domain tests then
        /// use.
        /// </summary>
        private List<String> FindAllDomains(XElement parent, EnvInfo info)
        {
            List<String> domains = new List<String>();
            if (info.m_ComputerDomain != null)
            {
                AddDomainClosure(domains, info.m_ComputerDomain);
            }
            if (info.m_CurrentUserDomain != null)
            {
                AddDomainClosure(domains, info.m_CurrentUserDomain);
            }
            if (m_AdminUserDomainName != null)
            {
                AddNew(domains, m_AdminUserDomainName);
            }

            foreach (String d in domains)
            {
                AddItem(parent, "Domain", d);
            }
            return domains;
        }

        /// <summary>
        /// Builds the "Environment" set: the shared environment test plus host name and IP
        /// resolution for "localhost". If no address is returned, hostAddress.ToString throws after
        /// HostName has been added, and the test is recorded as failed.
        /// </summary>
        private XElement EnvironmentTests()
        {
            
            XElement result = CreateTestDataSet("Environment");
            EnvironmentInfo(result);
            RunTest(result, "HostIdentifyingInfo", td =>
            {
                string hostName;
                System.Net.IPAddress hostAddress;
                Boolean found = NetworkUtilities.HostIdentifyingInfo("localhost", out hostName, out hostAddress, null);
                AddItem(td, "HostName", hostName);
                AddItem(td, "IP", hostAddress.ToString());
                AddItem(td, "HostIdentifyingInfoFound", found);
            }
            );
            return result;
        }

        /// <summary>
        /// Gathers system information with every item except Network; the mask is All with the
        /// Network bit cleared. The result is stored as an XML subtree under the test.
        /// </summary>
        private XElement WMITests()
        {
            
            XElement result = CreateTestDataSet("WMITests");
            EnvironmentInfo(result);
            RunTest(result, "WMIIsRunning", td =>
            {
                var si = SystemInformationClassFactory.GetSystemInformation(null, null, null, null, SystemInfoItem.All & ~SystemInfoItem.Network, 0, 0, true);
                // AddItem places an XElement value as a child element rather than as text, so the
                // system information stays structured.
                AddItem(td, "SystemInformation", si.ToXml().Root);

            }
            );
            return result;
        }

        /// <summary>
        /// The parameterless constructor runs first and already computes NotRun results using a
        /// default data object, which pc then replaces.
        /// </summary>
        public InstallationPrechecker(InstallationPrecheckerData pc):this()
        {
            m_Data = pc;
        }

        /// <summary>
        /// Writes the entered parameters, the summary result and the raw test XML to saveToFile as
        /// UTF-8. If TestResultData is not valid XML, for instance after an "Error:" text was
        /// appended, it is stored as text inside a Results element instead. The credential fields
        /// are written as entered.
        /// </summary>
        public void SaveResultsForConfigTool(String saveToFile)
        {
            XElement testResults = null;
            if (TestResultData != null)
            {
                try
                {
                    testResults = XDocument.Parse(TestResultData).Root;
                }
                catch
                {
                    testResults = new XElement("Results", TestResultData);
                }
            }
            String svcUser = ServiceUser;
            String svcPass = ServicePassword;
            // When the initial admin account also serves as the service account, its credentials
            // are written under ServiceUser, matching what InstallConfigureAndStartService uses.
            if (UseInitialAdminUser)
            {
                svcUser = (String)ConnectAdminUser;
                svcPass = (String)ConnectAdminPassword;
            }
            var output = new XDocument(
                   new XElement("ConfigurationChecker",
                       new XElement("Parameters",
                           new XElement("InitialAdminUser",
                               new XElement("User", ConnectAdminUser),
                               new XElement("Password", ConnectAdminPassword),
                               new XElement("AdUser", ActiveDirectoryUser),
                               new XElement("AdPassword", ActiveDirectoryPassword),
                               new XElement("AdUseSimpleBind", ActiveDirctoryUseSimpleBind)
                               ),
                           new XElement("ServiceUser",
                               new XElement("User", svcUser),
                               new XElement("Password", svcPass),
                               new XElement("UseSystemAcount", ServiceUseSystemAccount)
                               ),
                           new XElement("DatabaseAdminUser",
                              new XElement("Server", DatabaseServer),
                              new XElement("User", DbAdminUser),
                              new XElement("Password", DbAdminPassword),
                              new XElement("WindowsAuthentication", DbWindowsAuthentication)
                           )
                         ),
                       new XElement("Result", SummaryResult != null ? SummaryResult.Result : TestResult.NotRun),
                       testResults
                       )
                    );
            XDocumentUtilities.SaveUtf8(output, saveToFile);

        }


        private String m_CloseButtonLabel = "Close";
        public String CloseButtonLabel
        {
            get
            {
                return m_CloseButtonLabel;
            }
            set
            {
                m_CloseButtonLabel = value;
                OnPropertyChanged();
            }
        }

        public String ProductVersion
        {
            get
            {
                return "Version: " + ReflectionUtilities2.GetProductVersion(true);
            }
        }


        /// <summary>
        /// Backing value for RotateAngle.
        /// </summary>
        private double m_BindingAngle;

        /// <summary>
        /// The settings that are serialized and sent to the checker service over the pipe. Most
        /// credential properties read and write through it.
        /// </summary>
        private InstallationPrecheckerData m_Data;



        private String m_PrecheckStatus;

        


        private Boolean m_ShowActiveDirectoryAdvanced = false;

        private String m_Result = null;


        /// <summary>
        /// When true, InstallConfigureAndStartService runs the extra log-on-right grant and helper
        /// credential steps before setting the service credentials.
        /// </summary>
        private Boolean m_Check701 = false;



        private String m_ServiceUser;

        private String m_ServicePassword;


        private Boolean m_IsRunning;


        /// <summary>
        /// Limit for connecting to the checker service's pipe, passed to Connect in milliseconds
        /// (5000).
        /// </summary>
        private TimeSpan m_ConnectTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Three service-account choices whose setters keep at most one of them true; running as
        /// the system account is the default.
        /// </summary>
        private Boolean m_UseSystemAccount = true;
        private Boolean m_UseInitialAdminUser = false;
        private Boolean m_UseSpecifiedAccount = false;

        private String m_DbAdminUser;
        private String m_DbAdminPassword;
                

        private Boolean m_SqlCheck = true;
        private Boolean m_ServiceCheck = true;
        private Boolean m_ActiveDirectoryCheck = true;

        private Boolean m_DbWindowsAuthentication = true;
        private Boolean m_DbSqlAuthentication = false;

        private String m_DatabaseServer;

        /// <summary>
        /// Created on first use in RunTest and kept for later failures. Rendering a message depends
        /// on it.
        /// </summary>
        private TranslationDatabase m_tdb;

        /// <summary>
        /// Replaced at each service start and filled by MyOnEntryWritten while the start is being
        /// watched.
        /// </summary>
        private List<String> m_ScmMessages = new List<String>();



        /// <summary>
        /// Starts with default settings and a full list of NotRun results, so the UI can list every
        /// check before the first run.
        /// </summary>
        public InstallationPrechecker()
        {
            m_Data = new InstallationPrecheckerData();
            ResetTestResults();
        }

        /// <summary>
        /// Runs the analyzer on an empty document only to get the list of result entries, then
        /// forces each one to NotRun. ComputePrecheckResult then produces the matching summary
        /// text.
        /// </summary>
        public void ResetTestResults()
        {
            var evaler = new Analyzer(this);
            var res = evaler.AnalyzeResult(new XDocument());
            foreach (AnalysisResult r in res)
            {
                r.Result = TestResult.NotRun;
            }
            AnalysisResults = res;
            ComputePrecheckResult();
        }


        public double RotateAngle
        {
            get
            {
                return m_BindingAngle;
            }
            set
            {
                m_BindingAngle = value;
                OnPropertyChanged();
            }


        }


        public string Status
        {
            get
            {
                return m_PrecheckStatus;
            }
            set
            {
                m_PrecheckStatus = value;
                OnPropertyChanged();
            }
        }


        public Boolean ShowActiveDirectoryAdvanced
        {
            get
            {
                return m_ShowActiveDirectoryAdvanced;
            }
            set
            {
                m_ShowActiveDirectoryAdvanced = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CanCopyToClipboard is derived from this value, so its change is raised here too.
        /// </summary>
        public String TestResultData
        {
            get
            {
                return m_Result;
            }
            set
            {
                m_Result = value;
                OnPropertyChanged();
                OnPropertyChanged("CanCopyToClipboard");
            }
        }


        public Boolean Check701
        {
            get
            {
                return m_Check701;
            }
            set
            {
                m_Check701 = value;
                OnPropertyChanged();
            }
        }



        /// <summary>
        /// This property and the ones up to ExtendedChecks store their values in m_Data, which is
        /// the object serialized to the checker service. Changes therefore reach the service side
        /// on the next run.
        /// </summary>
        public String ConnectAdminUser
        {
            get
            {
                return m_Data.ConnectAdminUser;
            }
            set
            {
                m_Data.ConnectAdminUser = value;
                OnPropertyChanged();
            }
        }

        public String ConnectAdminPassword
        {
            get
            {
                return m_Data.ConnectAdminPassword;
            }
            set
            {
                m_Data.ConnectAdminPassword = value;
                OnPropertyChanged();
            }
        }





        public String ActiveDirectoryUser
        {
            get
            {
                return m_Data.ActiveDirectoryUser;
            }
            set
            {
                m_Data.ActiveDirectoryUser = value;
                OnPropertyChanged();
            }
        }

        public String ActiveDirectoryPassword
        {
            get
            {
                return m_Data.ActiveDirectoryPassword;
            }
            set
            {
                m_Data.ActiveDirectoryPassword = value;
                OnPropertyChanged();
            }
        }

        public Boolean ActiveDirctoryUseSimpleBind
        {
            get
            {
                return m_Data.ActiveDirectoryUseSimpleBind;
            }
            set
            {
                m_Data.ActiveDirectoryUseSimpleBind = value;
                OnPropertyChanged();
            }
        }

        public String ActiceDirectoryDomainName
        {
            get
            {
                return m_Data.ActiceDirectoryDomainName;
            }
            set
            {
                m_Data.ActiceDirectoryDomainName = value;
                OnPropertyChanged();
            }
        }

        public Boolean ExtendedChecks
        {
            get
            {
                return m_Data.RunExtendedChecks;
            }
            set
            {
                m_Data.RunExtendedChecks = value;
                OnPropertyChanged();
            }
        }




        public String ServiceUser
        {
            get
            {
                return m_ServiceUser;
            }
            set
            {
                m_ServiceUser = value;
                OnPropertyChanged();
            }
        }

        public String ServicePassword
        {
            get
            {
                return m_ServicePassword;
            }
            set
            {
                m_ServicePassword = value;
                OnPropertyChanged();
            }
        }




        /// <summary>
        /// This setter and the next two keep the account choices mutually exclusive. Setting one to
        /// true sets the other two to false through their setters, and each raises its own change
        /// event. Setting a choice to false changes nothing else, so all three can end up false;
        /// CanExecute then requires a ServiceUser and ServicePassword.
        /// </summary>
        public Boolean ServiceUseSystemAccount
        {
            get
            {
                return m_UseSystemAccount;
            }
            set
            {
                m_UseSystemAccount = value;
                if (value)
                {
                    UseSpecifiedAccount = UseInitialAdminUser = false;
                }
                OnPropertyChanged();
            }
        }

        public Boolean UseInitialAdminUser
        {
            get
            {
                return m_UseInitialAdminUser;
            }
            set
            {
                m_UseInitialAdminUser = value;
                if (value)
                {
                    UseSpecifiedAccount = ServiceUseSystemAccount = false;
                }
                OnPropertyChanged();
            }
        }


        public Boolean UseSpecifiedAccount
        {
            get
            {
                return m_UseSpecifiedAccount;
            }
            set
            {
                m_UseSpecifiedAccount = value;
                if (value)
                {
                    UseInitialAdminUser = ServiceUseSystemAccount = false;
                }
                OnPropertyChanged();
            }
        }




        public String DbAdminUser
        {
            get
            {
                return m_DbAdminUser;
            }
            set
            {
                m_DbAdminUser = value;
                OnPropertyChanged();
            }
        }

        public String DbAdminPassword
        {
            get
            {
                return m_DbAdminPassword;
            }
            set
            {
                m_DbAdminPassword = value;
                OnPropertyChanged();
            }
        }




        /// <summary>
        /// NeedDbCredentials depends on this flag, so its change is raised as well.
        /// </summary>
        public Boolean DbPerformCheck
        {
            get
            {
                return m_SqlCheck;
            }
            set
            {
                m_SqlCheck = value;
                OnPropertyChanged();
                OnPropertyChanged("NeedDbCredentials");
            }
        }

        public Boolean ServiceCheck
        {
            get
            {
                return m_ServiceCheck;
            }
            set
            {
                m_ServiceCheck = value;
                OnPropertyChanged();
            }
        }


        public Boolean ActiveDirectoryCheck
        {
            get
            {
                return m_ActiveDirectoryCheck;
            }
            set
            {
                m_ActiveDirectoryCheck = value;
                OnPropertyChanged();
            }
        }




        /// <summary>
        /// True only when the database is checked with SQL authentication, which is when user and
        /// password fields are needed.
        /// </summary>
        public Boolean NeedDbCredentials
        {
            get
            {
                return DbPerformCheck && DbSqlAuthentication;
            }
        }

        public String DbWindowsUserName
        {
            get
            {
                return System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            }
        }

        /// <summary>
        /// Choosing Windows authentication clears SQL authentication, and the reverse happens
        /// below. Clearing one does not set the other, so both can be false. CanExecute and
        /// MakeConnectionString look only at DbWindowsAuthentication, so that state is treated as
        /// SQL authentication.
        /// </summary>
        public Boolean DbWindowsAuthentication
        {
            get
            {
                return m_DbWindowsAuthentication;
            }
            set
            {
                m_DbWindowsAuthentication = value;
                if (m_DbWindowsAuthentication)
                {
                    DbSqlAuthentication = false;
                }
                OnPropertyChanged();
                OnPropertyChanged("NeedDbCredentials");
            }
        }

        public Boolean DbSqlAuthentication
        {
            get
            {
                return m_DbSqlAuthentication;
            }
            set
            {
                m_DbSqlAuthentication = value;
                if (m_DbSqlAuthentication)
                {
                    DbWindowsAuthentication = false;
                }
                OnPropertyChanged();
                OnPropertyChanged("NeedDbCredentials");
            }
        }

        public Boolean IsRunning
        {
            get
            {
                return m_IsRunning;
            }
            set
            {
                m_IsRunning = value;
                OnPropertyChanged();
            }
        }

        private Thread m_BackgroundThread = null;

        /// <summary>
        /// The check and the setup happen under lock (this), so two quick calls cannot both start a
        /// thread. IsRunning is set before Start, so RunAllChecksAndAnalyze's finally block is what
        /// clears it. If Start throws, IsRunning is reset here instead. As a background thread, it
        /// does not keep the process alive on exit.
        /// </summary>
        public void StartCheck()
        {
            lock (this)
            {
                DebuggingNoTranslate.AlwaysAssert(!IsRunning, "Already running");
                m_BackgroundThread = new Thread(RunAllChecksAndAnalyze);
                m_BackgroundThread.IsBackground = true;
                m_BackgroundThread.Name = "PrecheckThread";

                Status = "Starting";
                IsRunning = true;
                try
                {
                    m_BackgroundThread.Start();
                }
                catch
                {
                    IsRunning = false;
                }
            }
        }


        public const string SERVICE_NAME = "BraraRia";
        public const string SERVICE_EXECUTABLE = "LorsaliaConnectConfigurationAnalyzerService.exe";
        public const string UI_EXECUTABLE = "LorsaliaConnectConfigurationAnalyzer.exe";
        /// <summary>
        /// The service executable is looked up in the directory of the current assembly.
        /// </summary>
        internal static string ServiceExePath
        {
            get
            {
                return FileUtilities.FindInCurrentAssemblyDirectory(SERVICE_EXECUTABLE, true);
            }
        }

        /// <summary>
        /// Name of the pipe that RunActiveDirectorytestViaPipe connects to on the local machine.
        /// </summary>
        public const String PIPE_NAME = "LorsaliaConnectConfigurationAnalyzerPipe";

        public string DatabaseServer
        {
            get
            {
                return m_DatabaseServer;
            }
            set
            {
                m_DatabaseServer = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A null value produces an empty element, and an XElement value becomes a child element.
        /// </summary>
        private void AddItem(XElement result, String name, Object value)
        {
            result.Add(new XElement(name, value));
        }

        /// <summary>
        /// Runs one check and always appends a named TestData element with Succeeded and ElapsedMs.
        /// It returns whether the check succeeded, so callers can stop a sequence early. On failure
        /// it adds a message, the full exception text, and the SQL error number for SqlException.
        /// Exceptions never leave this method, which is why failed checks become data instead of
        /// aborting a run.
        /// </summary>
        private bool RunTest(XElement result, String name, Action<XElement> act)
        {
            
            bool success = false;
            XElement testData = new XElement("TestData", new XAttribute("name", name));
            var sw = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                act(testData);
                testData.Add(new XElement("Succeeded", true));
                success = true;
            }
            catch (Exception e)
            {
                
                String m = e.Message;
                ISupportsTranslatableMessage st = e as ISupportsTranslatableMessage;
                // For translatable exceptions, the descriptor name is the fallback text. It is
                // replaced by the en-us rendering if the translation database loads and renders. A
                // failed rendering keeps the descriptor name.
                if (st != null && st.TranslatableMessage != null)
                {
                    m = st.TranslatableMessage.LogMessageDescriptorName;
                    try
                    {
                        if (m_tdb == null)
                        {
                            m_tdb = new TranslationDatabase(FileUtilities.CurrentAssemblyDirectory());
                        }
                        m = m_tdb.Render("en-us", st);
                    }
                    catch { }
                }
                testData.Add(new XElement("Succeeded", false));
                testData.Add(new XElement("Message", m));
                testData.Add(new XElement("StackTrace", e.ToString()));
                if (e is System.Data.SqlClient.SqlException)
                {
                    testData.Add(new XElement("Number", ((System.Data.SqlClient.SqlException)e).Number));
                }

            }
            testData.Add(new XElement("ElapsedMs", sw.ElapsedMilliseconds));
            result.Add(testData);
            return success;
        }

        private XElement CreateTestDataSet(string v)
        {
            
            return new XElement("TestDataSet", new XAttribute("name", v));
        }

        public Boolean ExcludeNotApplicable { get; set; }

        /// <summary>
        /// With ExcludeNotApplicable set, NotApplicable entries are dropped on assignment, so the
        /// stored list can be shorter than what the analyzer returned.
        /// </summary>
        public List<AnalysisResult> AnalysisResults
        {
            get
            {
                return m_AnalysisResults;
            }
            set
            {
                if (ExcludeNotApplicable)
                {
                    m_AnalysisResults = value.Where(v => v.Result != TestResult.NotApplicable).ToList();
                }
                else
                {
                    m_AnalysisResults = value;
                }
                OnPropertyChanged();
            }
        }

        private List<AnalysisResult> m_AnalysisResults;


        /// <summary>
        /// The whole run, executed on the background thread. Order: reset the results, run
        /// environment and WMI tests, then install and start the helper service (if ServiceCheck).
        /// Next, the directory checks over the pipe, but only if the service reached Running. Then
        /// the database checks. The inner finally uninstalls the service even if a test set throws.
        /// Analysis runs only when nothing escaped; otherwise the error text is appended and the
        /// NotRun results stay. Status and IsRunning are always reset at the end.
        /// </summary>
        public void RunAllChecksAndAnalyze()
        {
            try
            {
                TestResultData = "";
                ResetTestResults();
                XDocument res = new XDocument(new XElement("TestDataSets"));

                try
                {
                    res.Root.Add(EnvironmentTests());
                    res.Root.Add(WMITests());

                    if (ServiceCheck)
                    {
                        res.Root.Add(InstallConfigureAndStartService());
                    }

                    if (ServiceCheck && ActiveDirectoryCheck && m_ServiceProperlyConfigured)
                    {
                        XElement adResults = null;
                        XElement pipeSet = CreateTestDataSet("ActiveDirectoryPipe");
                        // On success the service's own result set is stored and the pipe wrapper
                        // set is discarded. On failure the wrapper, which holds the connection
                        // error, is stored in its place.
                        if (RunTest(pipeSet, "ContactCheckerService", td => adResults = this.RunActiveDirectorytestViaPipe()))
                        {
                            res.Root.Add(adResults);
                        }
                        else
                        {
                            res.Root.Add(pipeSet);
                        }
                    }
                    if (DbPerformCheck)
                    {
                        res.Root.Add(RunDbCheck());
                    }
                }
                finally
                {
                    if (ServiceCheck)
                    {
                        Status = "Uninstalling service";
                        StopAndUninstallService();
                    }



                }


                var evaler = new Analyzer(this);
                AnalysisResults = evaler.AnalyzeResult(res);
                ComputePrecheckResult();

                // A trailing line break after the XML still lets SaveResultsForConfigTool parse
                // it, because whitespace after the root element is allowed.
                TestResultData += res.ToString() + "\r\n";
            }
            catch (Exception e)
            {
                TestResultData += "Error: " + e.Message;
            }
            finally
            {
                Status = "Done";
                IsRunning = false;
            }
        }


        /// <summary>
        /// Connects to the local pipe, sends the serialized settings and blocks until the service
        /// sends back its XML result. Connect throws TimeoutException after m_ConnectTimeout, which
        /// RunTest records as a failed ContactCheckerService.
        /// </summary>
        private XElement RunActiveDirectorytestViaPipe()
        {
            Status = "Contacting checker service ...";
            using (NamedPipeClientStream pipeClient =
            new NamedPipeClientStream(PIPE_NAME))
            {
                pipeClient.Connect((int)m_ConnectTimeout.TotalMilliseconds);
                Status = "Checking (may take several minutes) ...";

                SerializationUtilities.SendObject(pipeClient, m_Data);
                return SerializationUtilities.ReadXml(pipeClient);
            }
        }



        /// <summary>
        /// True only when idle, both admin fields are filled, the service account is covered, and
        /// the database settings are complete if the database is checked. For example, with SQL
        /// authentication, a server name and an empty DbAdminPassword, the value is false until the
        /// password is entered.
        /// </summary>
        public Boolean CanExecute
        {
            get
            {
                return (!IsRunning) &&
                    !String.IsNullOrEmpty(ConnectAdminUser) &&
                    (!String.IsNullOrEmpty(ConnectAdminPassword)) &&
                    (ServiceUseSystemAccount || UseInitialAdminUser || (!String.IsNullOrEmpty(ServiceUser) && !String.IsNullOrEmpty(ServicePassword))) &&
                    ((!DbPerformCheck) ||
                    
                    ((!String.IsNullOrEmpty(DatabaseServer)) &&
                    
                    
                      (DbWindowsAuthentication || ((!String.IsNullOrEmpty(DbAdminUser)) && (!String.IsNullOrEmpty(DbAdminPassword))))
                    )
                    )
                    ;
            }
        }
        public Boolean CanClose
        {
            get
            {
                return !IsRunning;
            }
        }

        /// <summary>
        /// Runs the action synchronously. It runs inline when no dispatcher is set or when already
        /// on the dispatcher thread; otherwise it blocks until the dispatcher thread has run it.
        /// </summary>
        private void InvokeWithDispatcher(Action a)
        {
            if (m_Dispatcher == null)
            {
                a();
            }
            else if (m_Dispatcher.CheckAccess())
            {
                a();
            }
            else
            {
                m_Dispatcher.Invoke(a);
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// NonSerialized keeps the dispatcher out of any serialization of this object.
        /// </summary>
        [field: NonSerialized]
        internal System.Windows.Threading.Dispatcher m_Dispatcher;
        public System.Windows.Threading.Dispatcher Dispatcher
        {
            get
            {
                return m_Dispatcher;
            }
            set
            {
                m_Dispatcher = value;
            }
        }

        /// <summary>
        /// Asynchronous counterpart to InvokeWithDispatcher. Calls from other threads are queued
        /// and return immediately, so the background check thread never waits for the UI.
        /// </summary>
        void BeginInvokeWithDispatcher(Action a)
        {
            if (m_Dispatcher == null)
            {
                a();
            }
            else if (m_Dispatcher.CheckAccess())
            {
                a();
            }
            else
            {
                m_Dispatcher.BeginInvoke(a);
            }
        }


        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// queued call cannot cause a null dereference. CallerMemberName supplies the calling
        /// property's name when no name is given.
        /// </summary>
        void OnPropertyChanged([CallerMemberName]string name = null)
        {
            var eh = PropertyChanged;
            if (eh != null)
            {
                BeginInvokeWithDispatcher(()=>eh(this, new PropertyChangedEventArgs(name))
                    );
            }
            
        }
        public Boolean CanCopyToClipboard
        {
            get
            {
                return !String.IsNullOrEmpty(TestResultData);
            }
        }


        /// <summary>
        /// Puts one line per analysis result, followed by the summary, then the raw test data on
        /// the clipboard. Union drops duplicate entries. Clipboard.SetText must be called on an STA
        /// thread, which is normally the UI thread.
        /// </summary>
        public void CopyToClipboard()
        {
            using (var s = new StringWriter())
            {
                if (AnalysisResults != null)
                {
                    foreach (var r in AnalysisResults.Union(new []{ SummaryResult }))
                    {
                        s.WriteLine("{0} {1}: {2}", r.Name, r.Result, r.Analysis);
                    }
                }
                s.WriteLine();
                s.WriteLine(TestResultData);
                System.Windows.Clipboard.SetText(s.ToString());
            }
        }

        /// <summary>
        /// Turns the overall result into the Summary entry's text. For a NotRun result with
        /// database checks switched off, an extra note says they are needed. Any other result value
        /// leaves Analysis unset.
        /// </summary>
        private void ComputePrecheckResult()
        {
            TestResult testResult = Analyzer.ComputePrecheckResult(AnalysisResults);

            var sr = new AnalysisResult("Summary");
            sr.Result = testResult;
            if (testResult == TestResult.Failed)
            {
                sr.Analysis = "Lorsalia Connect is unable to run on this system.  Please verify the entered settings and hardware configuration. If necessary, run the test again with \"Extended Checks\" enabled and send the \"details\" to customer support.";
            }
            else if (testResult == TestResult.Passed)
            {
                sr.Analysis = "Analysis Succeeded";
            }
            else if (testResult == TestResult.NotRun)
            {
                sr.Analysis = "All of the tests have not been run.";
                if (!DbPerformCheck)
                {
                    sr.Analysis += "  The database checks must be included for a complete analysis.";
                }
            }
            else if (testResult == TestResult.Warning)
            {
                sr.Analysis = "Please see the test details for an explanation of the warnings.  The system can be configured, but it might not operate properly.";
            }
            SummaryResult = sr;
        }

        public AnalysisResult SummaryResult
        {
            get
            {
                return m_SummaryResult;
            }
            set
            {
                m_SummaryResult = value;
                OnPropertyChanged();
            }
        }



        private AnalysisResult m_SummaryResult;

        /// <summary>
        /// Set to true only after the helper service has reached Running. RunAllChecksAndAnalyze
        /// uses it to decide whether to contact the service over the pipe.
        /// </summary>
        private Boolean m_ServiceProperlyConfigured = false;
        /// <summary>
        /// Builds the "ServiceInstallation" set. It removes any old copy, installs the service, and
        /// requires that the new service is Stopped, returning early if any of these fail. It
        /// clears the credentials, sets the chosen account's credentials unless the system account
        /// is used, and starts the service only if that setup reported no failure. Failures in
        /// UnsetCredentials and HelperSetCredentialsAdmin are recorded but do not block the start.
        /// </summary>
        private XElement InstallConfigureAndStartService()
        {
            Status = "Installing test service ...";
            m_ServiceProperlyConfigured = false;
            XElement results = CreateTestDataSet("ServiceInstallation");
            if (!RunTest(results, "StopAndUninstallService", testData =>
            {
                StopAndUninstallService();
            }
            )) return results;



            if (!RunTest(results, "InstallService", testData =>
            {
                ProcessManager.Run(ServiceExePath, "/install", null, null);
            })) return results;

            

            ServiceController sc = null;

            if (!RunTest(results, "InitialServiceState", testData =>
            {
                sc = new ServiceController(SERVICE_NAME);
                if (sc.Status != ServiceControllerStatus.Stopped)
                {
                    throw new TranslationException(TranslatableMessage.Create(PreInstallationCheckUtilitiesException.ServiceIsNotInTheExpectedState));
                }
            }
            )) return results;

            
            RunTest(results, "UnsetCredentials", testData =>
            {
                ServiceControllerHelper.UnsetCredentials(sc);
            }
            );

            Boolean successSetCredentials = true;
            if (!m_UseSystemAccount)
            {
                bool badPassword = false;
                // Chooses the initial admin credentials or the separately entered service account.
                // If neither choice is true, the entered ServiceUser is used.
                String svcUser = UseInitialAdminUser ? (String)ConnectAdminUser : (String)ServiceUser;
                String svcPass = UseInitialAdminUser ? (String)ConnectAdminPassword : (String)ServicePassword;
                if (Check701)
                {
                    if (!RunTest(results, "GrantUserLogOnAsAService", testData =>
                    {

                        LsaWrapper.GrantUserLogOnAsAService(svcUser);
                    }
                    ))
                    {
                        successSetCredentials = false;
                    }

                    // Any failure here is recorded. Only an invalid-password failure is
                    // remembered, through badPassword, and that skips the admin variant and blocks
                    // the start.
                    RunTest(results, "HelperSetCredentials", testData =>
                  {
                      try
                      {
                          ServiceControllerHelper.SetCredentialsWithValidation(sc, svcUser, svcPass, false);
                      }
                      catch (Lorsalia.Utilities.Generic.AuthenticationException e)
                      {
                          if (e.ErrorId == AuthenticationErrorId.InvalidPassword)
                          {
                              badPassword = true;
                          }
                          throw;
                      }
                  }
                  );


                    if (!badPassword)
                    {
                        RunTest(results, "HelperSetCredentialsAdmin", testData =>
                        {
                            ServiceControllerHelper.SetCredentialsWithValidation(sc, svcUser, svcPass, true);
                        }
                        );
                    }
                    else
                    {
                        successSetCredentials = false;
                    }

                }

                // Runs whenever a non-system account is used, even if earlier credential steps
                // failed. The name must match USER_FDQN_PATTERN before the service credentials are
                // written.
                if (!RunTest(results, "SetWindowsServiceCreds", testData =>
                {
                    if (!System.Text.RegularExpressions.Regex.IsMatch(svcUser, USER_FDQN_PATTERN))
                    {
                        throw new ApplicationException("Service user must be of form 'user@domain' or 'domain\\user'");
                    }

                    ServiceControllerHelper.SetWindowsServiceCredsWithoutValidation(SERVICE_NAME, svcUser, svcPass);
                }
                ))
                {
                    successSetCredentials = false;
                }
            }

            if (successSetCredentials)
            {
                RunTest(results, "ServiceStart", testData =>
                {
                    Status = "Starting service...";


                    // Subscribes to Service Control Manager entries in the System log during the
                    // start attempt, so that start errors can be added to the failure message. The
                    // handler is removed in finally.
                    using (EventLog log = new EventLog("System", ".", "Service Control Manager"))
                    {
                        m_ScmMessages = new List<string>();
                        log.EntryWritten += MyOnEntryWritten;
                        log.EnableRaisingEvents = true;



                        Stopwatch sw = Stopwatch.StartNew();
                        int timoutSec = 30;
                        try
                        {
                            

                            sc.Start();
                            sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(timoutSec));
                            Status = "Service Started";
                            m_ServiceProperlyConfigured = true;
                        }
                        catch (Exception e)
                        {
                            // If the start failed early, it waits 5 seconds so that log entries
                            // can arrive before the message is built. For example, a failure after
                            // 2 s (less than 29 s) waits; a 30 s WaitForStatus timeout does not.
                            if (sw.Elapsed < TimeSpan.FromSeconds(timoutSec - 1))
                            {
                                ThreadUtilities.GuaranteedSleep(TimeSpan.FromSeconds(5));
                            }
                            m_ScmMessages.Add("More information may be available in the event log (System => Service Control Manager)");
                            throw new Exception(e.Message + "\r\n" + m_ScmMessages.ConcatenateToString("\r\n"));
                        }
                        finally
                        {
                            log.EnableRaisingEvents = false;
                            log.EntryWritten -= MyOnEntryWritten;
                        }
                    }



                }
               );
            }


            return results;
        }

        /// <summary>
        /// Collects only entries with event ID 7000. An entry whose replacement strings contain
        /// "1069" is recorded as a logon failure; any other such entry is recorded with its log
        /// message.
        /// </summary>
        private void MyOnEntryWritten(object sender, EntryWrittenEventArgs e)
        {
            if (e.Entry.EventID == 7000)
            {
                if (e.Entry.ReplacementStrings.Any(s => s.Contains("1069")))
                {
                    m_ScmMessages.Add("The service did not start due to a logon failure");
                }
                else
                {
                    m_ScmMessages.Add(e.Entry.Message);
                }
            }
        }

        /// <summary>
        /// Does nothing if no service with SERVICE_NAME exists. A failed or timed-out stop only
        /// updates Status, and the uninstall command runs anyway.
        /// </summary>
        private void StopAndUninstallService()
        {
            var sc = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == SERVICE_NAME);
            if (sc != null)
            {
                try
                {
                    if (sc.Status != ServiceControllerStatus.Stopped)
                    {

                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    }
                }
                catch
                {
                    Status = "Stop service failed";
                }

                ProcessManager.Run(ServiceExePath, "/uninstall", null, null);
            }
        }

        /// <summary>
        /// A value of zero or less leaves Connection Timeout out of the connection string, so the
        /// client default applies.
        /// </summary>
        public int SqlTimeoutSec
        {
            get
            {
                return m_SqlTimeoutSec;
            }
            set
            {
                m_SqlTimeoutSec = value;
            }
        }

        private int m_SqlTimeoutSec = 0;

        /// <summary>
        /// Builds a SqlClient connection string. For example, Windows authentication, server
        /// "HOST\SQLEXPRESS", database "master" and SqlTimeoutSec 15 give
        /// "Trusted_Connection=Yes;Database=master;Server=HOST\SQLEXPRESS;Connection Timeout=15".
        /// Only user and password go through QuoteItemForConnectionString; database and server are
        /// inserted as given.
        /// </summary>
        private string MakeConnectionString(string server, string database, bool windowsAuthentication, string user, string password)
        {
            String connString = "";
            if (windowsAuthentication)
            {
                connString = "Trusted_Connection=Yes";
            }
            else
            {
                connString = String.Format("User={0};Password={1}", DatabaseAccess.QuoteItemForConnectionString(user), DatabaseAccess.QuoteItemForConnectionString(password));
            }
            connString += String.Format(";Database={0};Server={1}", database, server);
            if (SqlTimeoutSec > 0) connString += String.Format(";Connection Timeout={0}", SqlTimeoutSec);
            return connString;
        }
        /// <summary>
        /// Returns an already opened connection; the caller owns it and must dispose it.
        /// </summary>
        System.Data.Common.DbConnection GetOpenConnection(string server, string database, bool windowsAuthentication, string user, string password)
        {
            System.Data.Common.DbConnection con = System.Data.SqlClient.SqlClientFactory.Instance.CreateConnection();
            con.ConnectionString = MakeConnectionString(server, database, windowsAuthentication, user, password);
            con.Open();
            return con;
        }

        /// <summary>
        /// Builds the "DatabaseAccess" set against the master database. If the connection test
        /// fails, con stays null and the IsAdmin and AuthenticationMode tests are not recorded at
        /// all. The connection is disposed in finally whatever happens.
        /// </summary>
        private XElement RunDbCheck()
        {
            XElement results = CreateTestDataSet("DatabaseAccess");
            System.Data.Common.DbConnection con = null;
            try
            {
                Status = "Connecting to SQL Server ...";
                RunTest(results, "ConnectToServer", testData =>
                  {
                      

                      con = GetOpenConnection(DatabaseServer, "master",
                          DbWindowsAuthentication, DbAdminUser, DbAdminPassword);
                  }
                );

                if (con != null)
                {
                    RunTest(results, "IsAdmin", testData =>
                      {
                          using (System.Data.Common.DbCommand cmd = System.Data.SqlClient.SqlClientFactory.Instance.CreateCommand())
                          {
                              cmd.Connection = con;
                              cmd.CommandText = @"select is_srvrolemember('sysadmin')";
                              // The scalar comes back as a boxed int, and only 1 counts as
                              // membership in sysadmin.
                              bool v = (int)cmd.ExecuteScalar() == 1;
                              AddItem(testData, "Value", v);
                          }
                      }
                    );
                    RunTest(results, "AuthenticationMode", testData =>
                      {
                          using (System.Data.Common.DbCommand cmd = System.Data.SqlClient.SqlClientFactory.Instance.CreateCommand())
                          {
                              cmd.Connection = con;
                              cmd.CommandText = @"select SERVERPROPERTY('IsIntegratedSecurityOnly') ";
                              object v = cmd.ExecuteScalar();
                              // The raw server property value is stored unconverted for the
                              // analyzer.
                              AddItem(testData, "IsIntegratedSecurityOnly", v);
                          }
                      }
                    );

                }
            }
            finally
            {
                if (con != null) con.Dispose();
            }

            return results;

        }


        /// <summary>
        /// ComboBoxItem objects are WPF elements tied to the thread that creates them, which is why
        /// FindSqlInstances creates its items through the dispatcher.
        /// </summary>
        public List<System.Windows.Controls.ComboBoxItem> DatabaseInstances
        {
            get
            {
                return m_DatabaseInstances;
            }
            set
            {
                m_DatabaseInstances = value;
                OnPropertyChanged();
            }
        }

        private List<System.Windows.Controls.ComboBoxItem> m_DatabaseInstances = new List<System.Windows.Controls.ComboBoxItem>();
        /// <summary>
        /// Upper-cased local instance names. They are used to choose the default server and to
        /// leave local instances out of the network search results.
        /// </summary>
        private List<String> m_LocalInstances = new List<String>();


        /// <summary>
        /// Lists local SQL Server instances from the 64-bit registry view, sorted by value name,
        /// between two disabled header items. A default instance ("MSSQLSERVER" or an empty name)
        /// shows as the machine name, and a named one shows as MACHINE\NAME. For example, on
        /// machine "host1", "MSSQLSERVER" and "SQLEXPRESS" give "HOST1" and "HOST1\SQLEXPRESS". It
        /// then starts the network search.
        /// </summary>
        public void SetupDbInstances()
        {
            var items = new List<System.Windows.Controls.ComboBoxItem>();
            items.Add(new System.Windows.Controls.ComboBoxItem
            {
                Content = "--- Local Instances ---",
                IsEnabled = false,
            }
             );
            String goodTest = null;

            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {

                using (RegistryKey instanceKey = key.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
                {
                    if (instanceKey != null)
                    {
                        foreach (var n in instanceKey.GetValueNames().OrderBy(x => x))
                        {
                            var temp = System.Environment.MachineName.ToUpper();
                            if (!String.IsNullOrEmpty(n) && !n.EqualsInvariantIgnoreCase("MSSQLSERVER"))
                            {
                                temp += "\\" + n.ToUpper();
                            }
                            else
                            {
                                goodTest = temp;
                            }
                            items.Add(new System.Windows.Controls.ComboBoxItem
                            {
                                Content = temp,
                            }
                            );
                            m_LocalInstances.Add(temp);
                        }
                    }
                }
            }
            // This "searching" header must stay the last item, because FindSqlInstances removes
            // the last item before adding the final header.
            items.Add(new System.Windows.Controls.ComboBoxItem
            {
                Content = "--- Remote Instances (searching ...) ---",
                IsEnabled = false,
            }
            );
            DatabaseInstances = items;



            var exp = m_LocalInstances.FirstOrDefault(x => x.Contains("EXPRESS"));
            var nonExp = m_LocalInstances.FirstOrDefault(x => !x.Contains("EXPRESS"));
            // Preference order: the default instance, then the first non-EXPRESS name, then the
            // first EXPRESS name, otherwise null. In the example above, "HOST1" is selected.
            DatabaseServer = goodTest ?? nonExp ?? exp;


            Task.Factory.StartNew(FindSqlInstances);
        }

        /// <summary>
        /// Browses the network for SQL Server instances on a worker task and builds upper-case
        /// SERVER\INSTANCE names. Names already in m_LocalInstances are skipped, and the rest are
        /// sorted. A copy of the current list loses its last item, the "searching" header, and the
        /// new header and server items are then added on the dispatcher thread.
        /// </summary>
        private void FindSqlInstances()
        {
            System.Data.DataTable instances = System.Data.Sql.SqlDataSourceEnumerator.Instance.GetDataSources();
            var items = new List<System.Windows.Controls.ComboBoxItem>(DatabaseInstances);
            items.RemoveAt(items.Count - 1);
            var serversToAdd = new List<String>();
            foreach (System.Data.DataRow row in instances.Rows)
            {
                var server = (String)row["ServerName"];
                String inst = row["InstanceName"] != System.DBNull.Value ? (String)row["InstanceName"] : null;
                if (!String.IsNullOrEmpty(inst))
                {
                    server += "\\" + inst;
                }
                server = server.ToUpper();
                // Both sides are upper-case at this point, so exact equality works as a
                // case-insensitive match against the local names.
                if (!m_LocalInstances.Any(c => c.Equals(server)))
                {
                    serversToAdd.Add(server);
                }
            }
            serversToAdd.Sort();
            InvokeWithDispatcher(() =>
                {
                    items.Add(new System.Windows.Controls.ComboBoxItem
                    {
                        Content = "--- Remote Instances ---",
                        IsEnabled = false,
                    }
                    );
                    foreach (var server in serversToAdd)
                    {
                        items.Add(new System.Windows.Controls.ComboBoxItem
                        {
                            Content = server,
                        }
                        );
                    }
                }
                );
            // Assigns a new list rather than changing the bound one, so the setter's change
            // notification refreshes the combo box.
            DatabaseInstances = items;
        }
    }
}
