/*
 * Turns an XML document of precheck test outcomes into a list of named pass, fail, warning or
 * not-run results, each with advice text. AnalyzeResult runs five section analyzers in a fixed
 * order and concatenates their lists, and ComputePrecheckResult folds that list into one overall
 * verdict. Each section finds its TestDataSet element by name, builds results through
 * InitAnalysisResult from a TestData element's Succeeded and Message children, and then adjusts
 * them with extra values or with settings read from the InstallationPrechecker passed to the
 * constructor. InstallationPrecheckerData holds the user and directory settings for a run and
 * picks a default admin user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.Connect.PreInstallationCheckUtilities
{
    /// <summary>
    /// These are the name attributes of TestData elements in the result XML. Some also act as
    /// nested element names, such as FullDomainInfo, which is read as FullDomainInfo under a
    /// TestData of the same name.
    /// </summary>
    public class PrecheckTestName
    {
        public const string HostIdentifyingInfo = "HostIdentifyingInfo";
        public const string Environment = "Environment";
        public const string AdminActiveDirectoryDomain = "AdminActiveDirectoryDomain";
        public const string AdminUser = "AdminUser";
        public const string CreateInitialAdmin = "CreateInitialAdmin";
        public const string CanImpersonate = "CanImpersonate";
        public const string CanMultiValidateWithNegotiate = "CanMultiValidateWithNegotiate";
        public const string CanMultiValidateWithSimpleBind = "CanMultiValidateWithSimpleBind";
        public const string FullDomainInfo = "FullDomainInfo";
        public const string ValidateCredentials = "ValidateCredentials";
        public const string AuthenticateUser = "AuthenticateUser";
        public const string FindAllDomains = "FindAllDomains";
        public const string StopAndUninstallService = "StopAndUninstallService";
        public const string InstallService = "InstallService";
        public const string InitialServiceState = "InitialServiceState";
        public const string UnsetCredentials = "UnsetCredentials";
        public const string GrantUserLogOnAsAService = "GrantUserLogOnAsAService";
        public const string HelperSetCredentials = "HelperSetCredentials";
        public const string HelperSetCredentialsAdmin = "HelperSetCredentialsAdmin";
        public const string SetWindowsServiceCreds = "SetWindowsServiceCreds";
        public const string ServiceStart = "ServiceStart";
        public const string ConnectToServer = "ConnectToServer";
        public const string IsAdmin = "IsAdmin";
        public const string AuthenticationMode = "AuthenticationMode";
        public const string WMIIsRunning = "WMIIsRunning";
    }

    [Serializable]
    [RequiresBackwardCompatibility]
    public class InstallationPrecheckerData
    {
        public InstallationPrecheckerData()
        {
            string userPrincipleName = null;
            try
            {
                userPrincipleName = System.DirectoryServices.AccountManagement.UserPrincipal.Current.UserPrincipalName;
            }
            catch { }
            ConnectAdminUser = !string.IsNullOrEmpty(userPrincipleName) ?
                userPrincipleName : System.Security.Principal.WindowsIdentity.GetCurrent().Name;
        }

        public string ConnectAdminUser { get; set; }
        public string ConnectAdminPassword { get; set; }
        public bool RunExtendedChecks { get; set; }
        public string ActiceDirectoryDomainName { get; set; }
        public string ActiveDirectoryUser { get; set; }
        public string ActiveDirectoryPassword { get; set; }
        public bool ActiveDirectoryUseSimpleBind { get; set; }
        /// <summary>
        /// This maps the flag onto the two bind options: true gives SimpleBind, false gives
        /// Negotiate.
        /// </summary>
        public System.DirectoryServices.AccountManagement.ContextOptions UseContextOptions
        {
            get
            {
                return ActiveDirectoryUseSimpleBind ? System.DirectoryServices.AccountManagement.ContextOptions.SimpleBind : System.DirectoryServices.AccountManagement.ContextOptions.Negotiate;
            }
        }
    }

    public class AnalysisResult
    {
        /// <summary>
        /// A new result starts as NotRun, so an unfound test stays NotRun unless a caller sets it
        /// otherwise.
        /// </summary>
        public AnalysisResult(string name)
        {
            Name = name;
            Result = TestResult.NotRun;
        }

        public TestResult Result { get; set; }
        public string Analysis { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            // This produces text such as "<Domain name: Passed>".
            return string.Format("<{0}: {1}>", Name, Result);
        }
    }
    internal class Analyzer
    {
        InstallationPrechecker m_Prechecker;

        internal Analyzer(InstallationPrechecker pc)
        {
            m_Prechecker = pc;
        }

        /// <summary>
        /// A null or empty list yields NotRun. Otherwise any Failed wins, then any NotRun, then any
        /// Warning. For example, Passed, Warning and NotRun give NotRun, while a Failed anywhere
        /// gives Failed. NotApplicable entries never change the outcome.
        /// </summary>
        internal static TestResult ComputePrecheckResult(List<AnalysisResult> analysisResults)
        {
            if (analysisResults == null || !analysisResults.Any()) return TestResult.NotRun;
            if (analysisResults.Any(a => a.Result == TestResult.Failed)) return TestResult.Failed;
            if (analysisResults.Any(a => a.Result == TestResult.NotRun)) return TestResult.NotRun;
            if (analysisResults.Any(a => a.Result == TestResult.Warning)) return TestResult.Warning;
            return TestResult.Passed;
        }
        /// <summary>
        /// The order here sets the order of the returned list: environment, database, service,
        /// Active Directory, then WMI.
        /// </summary>
        internal List<AnalysisResult> AnalyzeResult(XDocument result)
        {
            List<AnalysisResult> analysis = new List<AnalysisResult>();
            analysis.AddRange(AnalyzeEnvironment(result));
            analysis.AddRange(AnalyzeDbConnectivity(result));
            analysis.AddRange(AnalyzeServiceStart(result));
            analysis.AddRange(AnalyzeActiveDirectory(result));
            analysis.AddRange(AnalyzeWMI(result));
            return analysis;
        }

        private XElement FindTestSet(XDocument doc, string name)
        {
            // The name is placed inside a quoted XPath literal. A missing set gives null, and
            // callers treat null as "not run".
            string xpath = string.Format("/TestDataSets/TestDataSet[@name='{0}']", name);
            return doc.XPathSelectElement(xpath);
        }

        private bool TestDataSucceeded(XElement doc, string name)
        {
            string xpath = string.Format("TestData[@name='{0}']/Succeeded", name);
            // A missing Succeeded element reads as false.
            return doc.XPathValueBool(xpath, false);
        }

        private string TestDataMessage(XElement doc, string name)
        {
            string xpath = string.Format("TestData[@name='{0}']/Message", name);
            return doc.XPathValue(xpath, "");
        }

        private string TestDataValue(XElement doc, string name, string value, string dflt)
        {
            // The value argument is an XPath relative to the TestData node, so it may name a
            // nested path.
            string xpath = string.Format("TestData[@name='{0}']/{1}", name, value);
            return doc.XPathValue(xpath, dflt);
        }

        private XElement TestDataXml(XElement doc, string name, string value)
        {
            string xpath = string.Format("TestData[@name='{0}']/{1}", name, value);
            return doc.XPathSelectElement(xpath);
        }


        private string NestedTestDataValue(XElement doc, string name1, string name2, string value, string dflt)
        {
            string xpath = string.Format("TestData[@name='{0}']/TestData[@name='{1}']/{2}", name1, name2, value);
            return doc.XPathValue(xpath, dflt);
        }

        /// <summary>
        /// A null data set counts as not run. That is how InitAnalysisResult builds NotRun
        /// placeholders from a null set and a null test name.
        /// </summary>
        private bool TestWasRun(XElement doc, string name)
        {
            if (doc == null) return false;
            string xpath = string.Format("TestData[@name='{0}']", name);
            return doc.XPathSelectElement(xpath) != null;
        }

        /// <summary>
        /// Three outcomes are possible. If the TestData node exists, Succeeded decides between
        /// Passed and Failed, and Failed copies the test's Message. If the node is absent, the
        /// result stays NotRun, or becomes NotApplicable when the flag is set. The result is added
        /// only when a list is given, so callers pass null to build a result they will replace or
        /// only inspect.
        /// </summary>
        private AnalysisResult InitAnalysisResult(List<AnalysisResult> analysisResults, XElement dataSet, string resultName, string testDataName, bool notApplicationIfNotRun = false)
        {
            AnalysisResult analysisResult = new AnalysisResult(resultName);
            if (TestWasRun(dataSet, testDataName))
            {
                if (TestDataSucceeded(dataSet, testDataName))
                {
                    analysisResult.Result = TestResult.Passed;
                }
                else
                {
                    analysisResult.Result = TestResult.Failed;
                    analysisResult.Analysis = TestDataMessage(dataSet, testDataName);
                }
            }
            else if (notApplicationIfNotRun)
            {
                analysisResult.Result = TestResult.NotApplicable;
            }

            if (analysisResults != null) analysisResults.Add(analysisResult);
            return analysisResult;
        }
        /// <summary>
        /// This merges the current result a with an extra finding b. Passed takes b. Warning
        /// becomes Failed only if b is Failed and otherwise stays Warning. Failed stays Failed.
        /// NotRun or NotApplicable take b. For example, Passed with Warning gives Warning, and
        /// Failed with Warning stays Failed.
        /// </summary>
        private TestResult CombineResults(TestResult a, TestResult b)
        {
            if (a == TestResult.Passed) return b;
            if (a == TestResult.Warning) return b == TestResult.Failed ? b : a;
            if (a == TestResult.Failed) return a;
            return b;

        }

        private List<AnalysisResult> AnalyzeEnvironment(XDocument results)
        {
            List<AnalysisResult> analysisResults = new List<AnalysisResult>();
            var environmentTest = FindTestSet(results, TestDataSet.EnvironmentTests);
            var testEnv = InitAnalysisResult(analysisResults, environmentTest, AnalysisName.Environment, PrecheckTestName.HostIdentifyingInfo);
            // Passing is not enough here: the HostIdentifyingInfoFound value must be exactly
            // "true", and a missing value defaults to "false". On a failed test, the sentence is
            // added straight after the test's own message with no separator.
            if (testEnv.Result == TestResult.Failed ||
               (testEnv.Result == TestResult.Passed &&
               TestDataValue(environmentTest, PrecheckTestName.HostIdentifyingInfo, DataItem.HostIdentifyingInfoFound, "false") != "true"))
            {
                testEnv.Analysis += "Unable to get this host's identifying information. Perhaps it is not available in DNS.";
                testEnv.Result = TestResult.Failed;
            }

            var testWmi = FindTestSet(results, TestDataSet.WMITests);
            // The hardware checks run only if a WMI set exists and the environment result was
            // decided. A NotRun environment result, from a missing set, is left as it is.
            if (testWmi != null && (testEnv.Result == TestResult.Failed || testEnv.Result == TestResult.Passed))
            {
                var wmiSysInfo = TestDataXml(testWmi, PrecheckTestName.WMIIsRunning, "SystemInformation/SystemInformation");
                if (wmiSysInfo != null && wmiSysInfo.XPathValueInt("TotalPhysicalMemory", 0) != 0)
                {
                    TestResult mem = TestResult.Passed;
                    // The raw total is divided by 1024 twice. For example, 4194304 gives m = 4.0.
                    double m = wmiSysInfo.XPathValueInt("TotalPhysicalMemory", default(int?)) / (1024.0 * 1024.0);
                    double recommendedMemory = 7.0;
                    // Both limits leave m below 3.8 as Failed, since half of 7.0 is 3.5. A value
                    // of m from 3.8 up to but not including 6.5 is a Warning. For example, m = 4.0
                    // gives a Warning, and m = 3.6 fails.
                    if (m < recommendedMemory / 2.0 || m < 3.8)
                    {
                        mem = TestResult.Failed;
                    }
                    else if (m < recommendedMemory - .5)
                    {
                        mem = TestResult.Warning;
                    }
                    if (mem != TestResult.Passed)
                    {
                        testEnv.Result = CombineResults(testEnv.Result, mem);
                        if (!string.IsNullOrEmpty(testEnv.Analysis)) testEnv.Analysis += "\r\n";
                        // Each finding goes on a new line after any earlier text. {1:N0} rounds
                        // the actual memory to a whole number, so 4.0 shows as 4.
                        testEnv.Analysis += string.Format("{0}GB of memory is recommended for Connect.  The machine actually has {1:N0}GB", recommendedMemory, m);
                    }
                }
                // A missing or zero processor count skips this check. A count of 1 to 3 downgrades
                // the environment result through CombineResults with a Warning.
                if (wmiSysInfo != null && wmiSysInfo.XPathValueInt("NumberOfLogicalProcessors", 0) != 0)
                {
                    var cpu = wmiSysInfo.XPathValueInt("NumberOfLogicalProcessors", default(int?));
                    int recommendedCpu = 4;
                    if (cpu < recommendedCpu)
                    {
                        testEnv.Result = CombineResults(testEnv.Result, TestResult.Warning);
                        if (!string.IsNullOrEmpty(testEnv.Analysis)) testEnv.Analysis += "\r\n";
                        testEnv.Analysis += string.Format("It is recommended to have at least {0} processors.  This system has {1}.", recommendedCpu, cpu);
                    }
                }
            }

            return analysisResults;
        }

        private List<AnalysisResult> AnalyzeWMI(XDocument results)
        {
            List<AnalysisResult> analysisResults = new List<AnalysisResult>();
            var wmiTest = FindTestSet(results, TestDataSet.WMITests);
            var testWMI = InitAnalysisResult(analysisResults, wmiTest, AnalysisName.WMIRunning, PrecheckTestName.WMIIsRunning);
            // The result is already Failed here; the step only adds the fixed sentence after the
            // test's own message.
            if (testWMI.Result == TestResult.Failed)
            {
                testWMI.Analysis += "Unable to use WMI service";
                testWMI.Result = TestResult.Failed;
            }
            return analysisResults;
        }
        private List<AnalysisResult> AnalyzeDbConnectivity(XDocument results)
        {
            List<AnalysisResult> analysisResults = new List<AnalysisResult>();
            var dbTest = FindTestSet(results, TestDataSet.DatabaseAccess);
            var testDb = InitAnalysisResult(analysisResults, dbTest, AnalysisName.DatabaseConnectivity, PrecheckTestName.ConnectToServer);
            if (testDb.Result == TestResult.Failed)
            {
                // The Number value is read as the SQL error code, and a missing value becomes -2.
                // Text that is not an integer makes int.Parse throw.
                int sqlErrorCodePlusOne = int.Parse(TestDataValue(dbTest, PrecheckTestName.ConnectToServer, "Number", "-2"));
                SqlErrorCodes sqlErrorCode = (SqlErrorCodes)sqlErrorCodePlusOne;
                // Codes in the message table get their text and the numeric code. An integer that
                // is not a declared enum member still casts, and then it reaches the fallbacks
                // below it.
                if (s_SqlErrorMessages.ContainsKey(sqlErrorCode))
                {
                    testDb.Analysis = sqlErrorCode.ToString() + ": " + s_SqlErrorMessages[sqlErrorCode] + " (Error Code " + ((int)sqlErrorCode).ToString() + ")";
                    // The authentication-mode hint is added only for a login failure when Windows
                    // authentication is not in use.
                    if (sqlErrorCode == SqlErrorCodes.LoginFailed && !m_Prechecker.DbWindowsAuthentication)
                        testDb.Analysis += "\r\nPerhaps SQL Server authentication mode is not enabled";
                }
                else if (sqlErrorCodePlusOne == -1)
                    testDb.Analysis = "Unable to connect to the server.  Perhaps the 'TCP protocol' is not enabled, the 'Browser service' is not running, SQL Server is not installed or the Instance is not installed.";
                else if ((int)sqlErrorCode > 0)
                    testDb.Analysis = "Unable to connect to the server for undetermined reason. SQL Server error code " + sqlErrorCode.ToString();
                else
                    testDb.Analysis = "Unable to connect to the server for undetermined reason.";
            }


            // The query can run but report a non-admin user, so a Passed test still fails unless
            // Value is exactly "true".
            testDb = InitAnalysisResult(analysisResults, dbTest, AnalysisName.UserIsSqlAdmin, PrecheckTestName.IsAdmin);
            if (testDb.Result == TestResult.Passed && TestDataValue(dbTest, PrecheckTestName.IsAdmin, DataItem.Value, "false") != "true")
            {
                testDb.Result = TestResult.Failed;
                testDb.Analysis = "User is not a database administrator";
            }

            testDb = InitAnalysisResult(analysisResults, dbTest, AnalysisName.SqlMixedMode, PrecheckTestName.AuthenticationMode);
            // Any IsIntegratedSecurityOnly value other than "0" downgrades a passed test to a
            // Warning. A missing value reads as "0" and leaves the result Passed.
            if (testDb.Result == TestResult.Passed && TestDataValue(dbTest, PrecheckTestName.AuthenticationMode, DataItem.IsIntegratedSecurityOnly, "0") != "0")
            {
                testDb.Result = TestResult.Warning;
                testDb.Analysis = "SQL authentication is not enabled. Windows authentication must be used for the Database Server User";
            }

            return analysisResults;
        }

        /// <summary>
        /// Keys not listed here fall through to the generic messages in AnalyzeDbConnectivity.
        /// </summary>
        private static Dictionary<SqlErrorCodes, string> s_SqlErrorMessages = new Dictionary<SqlErrorCodes, string>
        {
             {SqlErrorCodes.CannnotConnectToServer, "Unable to connect to the server.  Please check the server name and that SQL is running on that machine."},
             {SqlErrorCodes.InstanceSpecificError, "Unable to connect to the server.  Please check the server name"},
             {SqlErrorCodes.SqlServicePaused, "Unable to connect to the server. The SQL Service is paused"},
             {SqlErrorCodes.LoginFailed, "Unable to connect to the server. Login failure.  Please check the database credentials"},
             {SqlErrorCodes.LoginFailedInSingleUserMode, "Unable to connect to the server. The server is in single user mode."},
             {SqlErrorCodes.LoginFailedAccountDisabled, "Unable to connect to the server. The account is disabled"},
             {SqlErrorCodes.LoginFailedAccountLockedOut, "Unable to connect to the server. The account is locked out"},
             {SqlErrorCodes.LoginFailedPasswordExpired, "Unable to connect to the server. The password has expired"},
             {SqlErrorCodes.LoginFailedPasswordMustBeChanged, "Unable to connect to the server. The password must be changed"},
        };

        private List<AnalysisResult> AnalyzeServiceStart(XDocument results)
        {
            List<AnalysisResult> analysisResults = new List<AnalysisResult>();
            var svcInstallationTest = FindTestSet(results, TestDataSet.ServiceInstallation);
            var activeDirTest = FindTestSet(results, TestDataSet.ActiveDirectoryTests);
            AnalysisResult analysis;
            // This flag is negated again when passed to InitAnalysisResult. As a result, the
            // credential steps that did not run read as NotApplicable only when the service uses
            // the system account; for any other account they stay NotRun.
            var serviceUsesNonSystemAccount = !m_Prechecker.ServiceUseSystemAccount;
            // With Check701 set, three credential results are recorded. Otherwise only the Windows
            // service credential result is recorded. The service start and elevation results are
            // added in both cases.
            if (m_Prechecker.Check701)
            {

                analysis = InitAnalysisResult(analysisResults, svcInstallationTest, AnalysisName.GrantLogonAsService, PrecheckTestName.GrantUserLogOnAsAService, !serviceUsesNonSystemAccount);
                analysis = InitAnalysisResult(analysisResults, svcInstallationTest, AnalysisName.ServiceCredentials, PrecheckTestName.HelperSetCredentials, !serviceUsesNonSystemAccount);
                analysis = InitAnalysisResult(analysisResults, svcInstallationTest, AnalysisName.Use701Config, PrecheckTestName.HelperSetCredentialsAdmin, !serviceUsesNonSystemAccount);
                // Only the last of the three results, for the configuration tool, is checked here.
                if (analysis.Result == TestResult.Failed)
                {
                    // Service start is read without recording it, because it is added once below
                    // in both branches. The extra advice is given only when the service did start,
                    // which narrows the failure to the configuration tool itself.
                    var testStart = InitAnalysisResult(null, svcInstallationTest, AnalysisName.ServiceStart, PrecheckTestName.ServiceStart);
                    if (testStart.Result == TestResult.Passed)
                    {
                        analysis.Analysis = "The Connect 7.0.1 configuration tool cannot be used.";
                        if (!(m_Prechecker.UseInitialAdminUser ? m_Prechecker.ConnectAdminUser : m_Prechecker.ServiceUser).Contains('\\'))
                            analysis.Analysis += "\r\nTry using a service user account of the form domain\\user";
                    }

                }
            }
            else
            {
                analysis = InitAnalysisResult(analysisResults, svcInstallationTest, AnalysisName.ServiceCredentials, PrecheckTestName.SetWindowsServiceCreds, !serviceUsesNonSystemAccount);
            }
            analysis = InitAnalysisResult(analysisResults, svcInstallationTest, AnalysisName.ServiceStart, PrecheckTestName.ServiceStart);

            // Elevation comes from the Environment test in the Active Directory set, not from the
            // service installation set. A passed test still fails unless CurrentUserIsElevated is
            // exactly "true".
            analysis = InitAnalysisResult(analysisResults, activeDirTest, AnalysisName.RunningAsAdmin, PrecheckTestName.Environment);
            if (analysis.Result == TestResult.Passed && TestDataValue(activeDirTest, PrecheckTestName.Environment, DataItem.CurrentUserIsElevated, "") != "true")
            {
                analysis.Result = TestResult.Failed;
                analysis.Analysis = "Service credentials are not a local administrator";
            }

            return analysisResults;
        }

        private AnalysisResult ReplaceResult(List<AnalysisResult> results, AnalysisResult result)        
        {
            // An entry with the same name is replaced in place, so the list keeps the order set by
            // the placeholders.
            int index = results.FindIndex(r => r.Name == result.Name);
            results[index] = result;
            return result;
        }

        private List<AnalysisResult> AnalyzeActiveDirectory(XDocument results)
        {
            List<AnalysisResult> analysisResults = new List<AnalysisResult>();

            // Four NotRun placeholders fix the order of this section's list. Each early return
            // below leaves the later entries NotRun, so ComputePrecheckResult reports NotRun for
            // an incomplete run unless something else Failed.
            AnalysisResult adDomainResult = InitAnalysisResult(analysisResults, null, AnalysisName.DetermineAdminActiveDirectoryDomain, null);
            AnalysisResult adSufficientPermission = InitAnalysisResult(analysisResults, null, AnalysisName.ActiveDirectoryPermission, null);
            AnalysisResult adUserFound = InitAnalysisResult(analysisResults, null, AnalysisName.AdminUserFound, null);
            AnalysisResult adInitialAdmin = InitAnalysisResult(analysisResults, null, AnalysisName.InitialAdmin, null);
            
            var adTest = FindTestSet(results, TestDataSet.ActiveDirectoryTests);
            if (adTest == null) return analysisResults;
            var data = TestDataXml(adTest, PrecheckTestName.FullDomainInfo, PrecheckTestName.FullDomainInfo);
            if (data == null) return analysisResults;
            string exception = data.XPathValue("Exception", "");
            bool hadException = !string.IsNullOrEmpty(exception);
            // The exception text is lowercased and searched for two specific codes. Any other
            // non-empty exception fails the domain step with the raw text. The first code lets the
            // domain pass but fails permissions, and the second is reported as a missing domain.
            bool isInvalidActiveDirectoryCreds = exception.ToLower().Contains("0x8007052e");
            bool isInvalidCreds = exception.ToLower().Contains("0x80004005");
            if (hadException && !isInvalidActiveDirectoryCreds && !isInvalidCreds)
            {
                adDomainResult.Result = TestResult.Failed;
                adDomainResult.Analysis = exception;
                return analysisResults;
            }

            // Without a true DomainFound value, the domain is also treated as not found. The
            // message names the Connect admin user, not the directory user.
            if (isInvalidCreds || !data.XPathValueBool("DomainFound", false))
            {
                adDomainResult.Result = TestResult.Failed;
                adDomainResult.Analysis = string.Format("Domain not found for {0}", m_Prechecker.ConnectAdminUser);
                return analysisResults;
            }
            
            //
            // Phase 1 was successful so proceed to perform the other tests
            //
            adDomainResult.Result = TestResult.Passed;

            if (isInvalidActiveDirectoryCreds)
            {
                adSufficientPermission.Result = TestResult.Failed;
                adSufficientPermission.Analysis = string.Format("Invalid active directory credentials for {0}", m_Prechecker.ActiveDirectoryUser);
                return analysisResults;
            }

            // Missing basic configuration access is a failure and stops the checks. Missing
            // advanced access is only a Warning, and the checks go on.
            if (!data.XPathValueBool("HaveBasicConfiguration", false))
            {
                adSufficientPermission.Result = TestResult.Failed;
                adSufficientPermission.Analysis = "Unable to access basic active directory configuration information. Use active directory credentials with sufficient permisions.";
                return analysisResults;
            }

            if (!data.XPathValueBool("HaveAdvancedConfiguration", false))
            {
                adSufficientPermission.Result = TestResult.Warning;
                adSufficientPermission.Analysis = "Unable to access the active directory configuration partition. UPN suffixes will not be available unless active directory credentials with sufficient permissions are used.";
            }
            else
            {
                adSufficientPermission.Result = TestResult.Passed;
            }
            
            //
            // Phase 2 was successful so proceed to perform the other tests
            //
            var testUserFound= ReplaceResult(analysisResults, InitAnalysisResult(null, adTest, AnalysisName.AdminUserFound, PrecheckTestName.AdminUser));
            // The placeholder is replaced by the real AdminUser result. Anything but Passed stops
            // here, which leaves the initial-admin entry NotRun.
            if (testUserFound.Result != TestResult.Passed) return analysisResults;

            // Any value other than exactly "false", including a missing value, is treated as
            // locked. That forces the permission result to Warning, even over a Passed.
            if (TestDataValue(adTest, PrecheckTestName.AdminUser, DataItem.Locked, "") != "false")
            {
                adSufficientPermission.Result = TestResult.Warning;
                // An existing message, such as the advanced-configuration warning, gets a line
                // break before the lock note is added.
                if (string.IsNullOrEmpty(adSufficientPermission.Analysis)) adSufficientPermission.Analysis = ""; else adSufficientPermission.Analysis += "\r\n";
                adSufficientPermission.Analysis += string.Format("Active directory reports that '{0}' locked. If this is incorrect, we do not sufficient active directory permissions and will incorrectly diagnose login failures some situations.", m_Prechecker.ConnectAdminUser);
            }

            //
            // Phase 3 was successful so proceed to perform the other tests
            //
            adInitialAdmin = ReplaceResult(analysisResults, InitAnalysisResult(null, adTest, AnalysisName.InitialAdmin, PrecheckTestName.CreateInitialAdmin));
            // A passed initial-admin test is checked further through nested TestData nodes. If
            // neither the Negotiate nor the SimpleBind multi-validation succeeded, the result is
            // Failed. If only SimpleBind works and the prechecker is not already using SimpleBind,
            // the result is a Warning. If Negotiate succeeded, the result stays Passed.
            if (adInitialAdmin.Result == TestResult.Passed && NestedTestDataValue(adTest, PrecheckTestName.CreateInitialAdmin, PrecheckTestName.CanMultiValidateWithNegotiate, "Succeeded", "") != "true")
            {
                if (NestedTestDataValue(adTest, PrecheckTestName.CreateInitialAdmin, PrecheckTestName.CanMultiValidateWithSimpleBind, "Succeeded", "") != "true")
                {
                    adInitialAdmin.Result = TestResult.Failed;
                    adInitialAdmin.Analysis = "Unable to reuse active directory connections at all.  Please contact technical support.";
                }
                else if (!m_Prechecker.ActiveDirctoryUseSimpleBind)
                {
                    adInitialAdmin.Result = TestResult.Warning;
                    adInitialAdmin.Analysis = "Unable to reuse active directory connections with the default settings.  You will have to manually set the ValidationContextOptions to be SimpleBind. See the documentation for instructions.";
                }
            }
            return analysisResults;
        }

    }
}
