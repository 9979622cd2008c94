/*
 * Registers the service with Windows when the assembly runs through an installer tool. A
 * ServiceProcessInstaller sets the account the service runs as, and a ServiceInstaller sets its
 * name and start mode.
 */
namespace MailAttachmentDownloaderService
{
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.ServiceProcess;
    using log4net;

    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ProjectInstaller));

        /// <summary>
        /// Read by the constructor, so a different account or start mode must be assigned before
        /// the installer is created. The defaults are LocalService and Manual.
        /// </summary>
        public static ServiceAccount account = ServiceAccount.LocalService;

        public static ServiceStartMode startMode = ServiceStartMode.Manual;

        private IContainer components;

        private ServiceProcessInstaller installer;

        private ServiceInstaller svcInstaller;


        public ProjectInstaller()
        {
            InitializeComponent();

            // Username and Password stay null, since a built-in account such as LocalService needs
            // no credentials.
            installer.Account = account;
            svcInstaller.StartType = startMode;

            log.Info("ProjectInstaller: account=" + account);
        }

        /// <summary>
        /// Event handlers wired in InitializeComponent that do nothing.
        /// </summary>
        void installer_BeforeInstall(object sender, InstallEventArgs e)
        {
        }

        private void serviceProcessInstaller1_Committing(object sender, InstallEventArgs e)
        {
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.installer = new ServiceProcessInstaller();
            this.svcInstaller = new ServiceInstaller();

            this.installer.Password = null;
            this.installer.Username = null;
            this.installer.Committed += delegate(object sender, InstallEventArgs e) { };
            this.installer.Committing += new InstallEventHandler(this.serviceProcessInstaller1_Committing);
            this.installer.BeforeInstall += new InstallEventHandler(installer_BeforeInstall);

            this.svcInstaller.ServiceName = "Auto Attachment Downloader";
            this.svcInstaller.BeforeInstall += delegate(object sender, InstallEventArgs e) {  };
            this.Installers.AddRange(new Installer[] {
            this.installer,
            this.svcInstaller});

        }

    }
}
