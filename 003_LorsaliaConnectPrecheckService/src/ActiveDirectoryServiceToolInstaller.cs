/*
 * Registers the service when AssemblyInstaller runs. InitializeComponent adds a process installer
 * that runs the service under the LocalService account and a service installer that registers
 * BraraRia with automatic start and a display name and description. Before uninstalling, a running
 * service is stopped, with a wait of up to 20 seconds.
 */
namespace Lorsalia.Connect.PrecheckService
{
    using System;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.ServiceProcess;

    /// <summary>
    /// Lets the AssemblyInstaller used by InstallService and UninstallService find and run this
    /// class.
    /// </summary>
    [RunInstaller(true)]
    public class ActiveDirectoryServiceToolInstaller : System.Configuration.Install.Installer
    {
        private System.ComponentModel.IContainer components;

        // Name of the service
        public const string SERVICE_NAME = "BraraRia";

        public ActiveDirectoryServiceToolInstaller()
        {
            // This call is required by the Designer.
            InitializeComponent();
        }

        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
            using (System.ServiceProcess.ServiceController sc =
                new System.ServiceProcess.ServiceController(SERVICE_NAME))
            {
            }
        }

        private void serviceInstaller1_BeforeUninstall(object sender, InstallEventArgs e)
        {
            using (System.ServiceProcess.ServiceController sc =
                new System.ServiceProcess.ServiceController(SERVICE_NAME))
            {
                // Only a Running service is stopped; a stopped, pending or paused one is left for
                // the uninstall as it is.
                if (sc.Status != System.ServiceProcess.ServiceControllerStatus.Running)
                    return;

                // Any error, including the timeout thrown by WaitForStatus, is swallowed so that
                // the uninstall continues.
                try
                {
                    // Try a maximum of 20 seconds
                    TimeSpan timeout = TimeSpan.FromSeconds(20);

                    sc.Stop();
                    sc.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, timeout);
                }
                catch (Exception)
                {
                }
            }
        }

        private void serviceProcessInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalService;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            this.serviceProcessInstaller1.AfterInstall += serviceProcessInstaller1_AfterInstall;

            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.Description = "Tests Active Directory for Lorsalia Connect";
            this.serviceInstaller1.DisplayName = "Lorsalia Connect Pre-Install";
            this.serviceInstaller1.ServiceName = "BraraRia";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            this.serviceInstaller1.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_AfterInstall);
            this.serviceInstaller1.BeforeUninstall += new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_BeforeUninstall);
            // 
            // ServiceToolInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
                this.serviceProcessInstaller1,
                this.serviceInstaller1});
        }

        #endregion

        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;
    }
}
