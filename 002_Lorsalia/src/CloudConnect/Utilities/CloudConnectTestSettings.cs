/*
 * Supplies settings for test runs: service URLs built from the local machine's fully qualified
 * name and fixed ports, and paths to built executables found by searching upward from the running
 * assembly's directory. Each executable property resolves its path again on every read through
 * FindFileInDeployment, which puts the build configuration into a relative path.
 * GetTranslationDatabase caches one translation database in a static field shared by all callers.
 * VerifyTestSettings reads every public static field, which forces the type's static
 * initialization so that an exception from any field initializer is thrown at that call.
 */
namespace Lorsalia.CloudConnect.Utilities
{
    using Lorsalia.Utilities.Generic;
    using System;
    using System.IO;
    public static class CloudConnectTestSettings
    {
        /// <summary>
        /// Read once at type initialization through GetEnvDefault, with the variable
        /// EC_DATABASE_NAME and "ConnectionBroker" as the default argument.
        /// </summary>
        public static readonly string DEFAULT_DATABASE_NAME = EnvironmentVariableUtils.GetEnvDefault("EC_DATABASE_NAME", "ConnectionBroker");
        public static readonly string DEFAULT_URL_FOLDER = "LorsaliaXml";
        /// <summary>
        /// Each URL is fixed at type initialization: the client one joins the host name, port 8011
        /// and DEFAULT_URL_FOLDER, and the admin and remote agent ones use ports 8022 and 8044 with
        /// fixed folders.
        /// </summary>
        public static readonly string CLIENT_WEB_SERVICE_URL = string.Format("https://{0}:8011/{1}", NetworkUtilities.LocalhostDomainQualifiedName(true), DEFAULT_URL_FOLDER);
        public static readonly string ADMIN_WEB_SERVICE_URL = string.Format("https://{0}:8022/Admin", NetworkUtilities.LocalhostDomainQualifiedName(true));
        public static readonly string REMOTE_AGENT_WEB_SERVICE_URL = string.Format("https://{0}:8044/LorsaliaRAWS", NetworkUtilities.LocalhostDomainQualifiedName(true));
        public static readonly string AdComputerNameAttribute = "ccComputerName";
        /// <summary>
        /// Computed on every read: the folder that holds the deployment XML, joined with the
        /// hibernate config file name.
        /// </summary>
        public static string HibernateConfigDeploymentFileLocation => Path.Combine(Path.GetDirectoryName(CloudConnectDefaultSettings.RuntimeProcessingUnitDeploymentXml), CloudConnectDefaultSettings.HIBERNATE_CONFIG_FILENAME);

        /// <summary>
        /// Null until a load succeeds or a caller passes in a database, and shared by every call to
        /// GetTranslationDatabase.
        /// </summary>
        static TranslationDatabase s_Translations = null;

        public static void VerifyTestSettings()
        {
            foreach (var field in typeof(CloudConnectTestSettings).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public))
            {
                // The value is discarded, because only the read matters.
                var _ignore = field.GetValue(null);
            }
        }
        public static string FindFileInDeployment(string relPath)
        {
            // The configuration is always Release, so every "${Config}" in the path becomes
            // "Release", for example "...\bin\x64\${Config}\X.exe" becomes
            // "...\bin\x64\Release\X.exe".
            var cfg = "Release";
            relPath = relPath.Replace("${Config}", cfg);
            // The search starts from the directory of the current assembly, so results depend on
            // where the test binaries run.
            return FileUtilities.FindFileInParent(FileUtilities.CurrentAssemblyDirectory(), relPath, true);
        }
        /// <summary>
        /// Each property here calls FindFileInDeployment on every read, so nothing is cached and
        /// the file system is searched again each time.
        /// </summary>
        public static string EsgExe
        {
            get { return FindFileInDeployment(@"SecureGateway\Server\bin\x64\${Config}\LorsaliaSecureGateway.exe"); }
        }
        public static string EndUserWebServiceExe
        {
            get { return FindFileInDeployment(@"MegaConnectWebServiceComponent\ClientWebServiceWindowService\bin\x64\${Config}\ClientWebServiceWindowService.exe"); }
        }
        public static string BlServiceExe
        {
            get { return FindFileInDeployment(@"MegaConnectUtilityComponent\CloudConnectService\bin\x64\${Config}\CloudConnectBLService.exe"); }
        }

        /// <summary>
        /// Resolves a folder, not an executable, and its path has no x64 segment.
        /// GetTranslationDatabase uses it as the second place to load translations from.
        /// </summary>
        public static string ConfigToolDir
        {
            get { return FindFileInDeployment(@"InstallationSupport\LorsaliaConnectConfigurationTool\bin\${Config}"); }
        }

        public static string CcagentExe
        {
            get { return FindFileInDeployment(@"CCagent\RemoteAgentService_Net4_5\bin\x64\${Config}\RemoteAgentService.exe"); }
        }
        public static string CcagentExeNRA
        {
            get { return FindFileInDeployment(@"CCagentNRA\RemoteAgentService_Net4_5\bin\${Config}\RemoteAgentServiceNRA.exe"); }
        }
        public static string AdminWebServiceExe
        {
            get { return FindFileInDeployment(@"AdminUiComponent\AdminWebService\bin\x64\${Config}\AdminWebService.exe"); }
        }
        public static string RemoteAgentWebServiceExe
        {
            get { return FindFileInDeployment(@"CcAgentNRA\RemoteAgentWebService\bin\x64\${Config}\RemoteAgentWebService.exe"); }
        }
        public static string HostSimulator
        {
            get { return FindFileInDeployment(@"MegaConnectSimulationComponent\HostSimulator\bin\x64\${Config}\HostSimulator.exe"); }
        }
        public static string ClientSimulator
        {
            get { return FindFileInDeployment(@"MegaConnectSimulationComponent\ClientSimulator\bin\x64\${Config}\ClientSimulator.exe"); }
        }
        public static string ConnectCli
        {
            get { return FindFileInDeployment(@"MegaConnectUtilityComponent\ConnectCLI\bin\x64\${Config}\ConnectCli.exe"); }
        }

        public static string ConnectionBrokerTool
        {
            get { return FindFileInDeployment(@"MegaConnectUtilityComponent\ConnectionBrokerTool\bin\x64\${Config}\ConnectionBrokerTool.exe"); }
        }
        /// <summary>
        /// A non-null argument always replaces the cache. Otherwise the first load tries the
        /// assembly directory. Exceptions are swallowed, so the result can be null, and later calls
        /// try again while the cache is still null.
        /// </summary>
        public static TranslationDatabase GetTranslationDatabase(TranslationDatabase tdb = null)
        {
            if (tdb != null)
            {
                s_Translations = tdb;
            }
            else if (s_Translations == null)
            {
                try
                {
                    s_Translations = new TranslationDatabase(FileUtilities.CurrentAssemblyDirectory());
                }
                catch
                {
                }
            }
            // Reached with a null cache only when no database was passed and the first load
            // failed. ConfigToolDir is evaluated here only, so its file search runs only in that
            // case.
            if (s_Translations == null)
            {
                try
                {
                    s_Translations = new TranslationDatabase(ConfigToolDir);
                }
                catch
                {
                }
            }
            return s_Translations;
        }
    }

}
