/*
 * Defines the string constants and the result enum that the precheck analyzer shares with the XML
 * test results. AnalysisName values become the names of the reported results, DataItem values are
 * child element names read under a TestData element, and TestDataSet values match the name
 * attribute of TestDataSet elements. A renamed constant changes what the analyzer reads or
 * reports.
 */
using System;

namespace Lorsalia.Connect.PreInstallationCheckUtilities
{
    /// <summary>
    /// These texts are the names shown for each result. ReplaceResult in Analyzer finds entries by
    /// this text, so names within one section's list must stay distinct.
    /// </summary>
    public static class AnalysisName
    {
        public const string Environment = "Environment";
        public const string DatabaseConnectivity = "Database connectivity";
        public const string UserIsSqlAdmin = "Database administrator";
        public const string SqlMixedMode = "Database mixed mode authentication";
        public const string GrantLogonAsService = "Can grant 'logon as service'";
        public const string ServiceCredentials = "Service account";
        public const string Use701Config = "Can use 7.0.1 configuration tool";
        public const string ServiceStart = "Start service";
        public const string RunningAsAdmin = "Service is administrator";
        public const string DetermineAdminActiveDirectoryDomain = "Domain name";
        public const string AdminUserFound = "Connect administrative user";
        public const string InitialAdmin = "Create initial administrator";
        public const string ActiveDirectoryPermission = "Sufficient active directory permissions";
        public const string WMIRunning = "WMI service";
    }

    /// <summary>
    /// Each value is looked up as the element name under a TestData node, so it must match the XML
    /// spelling exactly, including case.
    /// </summary>
    public static class DataItem
    {
        public const string HostIdentifyingInfoFound = "HostIdentifyingInfoFound";
        public const string CurrentUser = "CurrentUser";
        public const string CurrentUserIsElevated = "CurrentUserIsElevated";
        public const string ComputerDomain = "ComputerDomain";
        public const string ServiceDomain = "ServiceDomain";
        public const string ConnectAdminUser = "ConnectAdminUser";
        public const string DomainError = "DomainError";
        public const string LookupUserQualifiedUpn = "LookupUserQualifiedUpn";
        public const string LookupUserQualifiedSamAccountName = "LookupUserQualifiedSamAccountName";
        public const string LookupUserUnqualifiedUpn = "LookupUserUnqualifiedUpn";
        public const string LookupUserUnqualifiedSamAccountName = "LookupUserUnqualifiedSamAccountName";
        public const string AdminUserDomainName = "AdminUserDomainName";
        public const string UserIsElevated = "UserIsElevated";
        public const string ValidateCredentialsResult = "ValidateCredentialsResult";
        public const string AuthenticateUserResult = "AuthenticateUserResult";
        public const string Domain = "Domain";
        public const string Value = "Value";
        public const string IsIntegratedSecurityOnly = "IsIntegratedSecurityOnly";
        public const string SystemInformation = "SystemInformation";
        public const string DomainInfo = "DomainInfo";
        public const string Locked = "Locked";

    }

    /// <summary>
    /// Each value is matched against the name attribute of a /TestDataSets/TestDataSet element; a
    /// mismatch makes the whole set read as absent.
    /// </summary>
    public static class TestDataSet
    {
        public const  string ActiveDirectoryTests = "ActiveDirectoryTests";
        public const  string ServiceInstallation = "ServiceInstallation";
        public const  string DatabaseAccess = "DatabaseAccess";
        /// <summary>
        /// The value is "Environment", not "EnvironmentTests", so it matches a set whose name
        /// attribute is Environment.
        /// </summary>
        public const  string EnvironmentTests = "Environment";
        public const  string WMITests = "WMITests";
    }
    /// <summary>
    /// ComputePrecheckResult ranks these as Failed over NotRun over Warning over Passed.
    /// NotApplicable counts like Passed there.
    /// </summary>
    public enum TestResult
    {
        Passed,
        Failed,
        Warning,
        NotRun,
        NotApplicable
    }
}
