/*
 * Main options window of the attachment downloader, which also receives the mail processor's
 * progress events. The constructor first checks the arguments for the service switch, then for
 * log-upload commands, and otherwise parses standard command-line options. Before it builds the
 * SettingsManager, it sets the static configuration-directory override and the local-password flag
 * from those options. Events from ProcessMail enter through OnMadEvent and go to
 * HandleProcessEvent, which moves them onto the UI thread, may trigger a second-factor login, logs
 * them and updates the status label. A fatal or batch-complete event calls FinishDownload, which
 * resets the progress UI and starts the next selected account or returns to the default account.
 * SetControlsEnabled and CancelDownloadIfRunning share MailProcessor, License/LicenseLoaded,
 * IsDownloading, SelectedAccountIndex and RunLock with that cycle.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using MailAttachmentDownloader.Analytics;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.BaseTools.Folders;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.OAuth;
using MailAttachmentDownloader.ProcessMessages;
using MailAttachmentDownloader.Utils;
using MailAttachmentDownloaderApi;
using log4net;

namespace AutoAttachmentDownloader
{
    using Chart = System.Windows.Forms.DataVisualization.Charting.Chart;

    [ServiceBehaviorAttribute(InstanceContextMode = InstanceContextMode.Single)]
    public sealed partial class Options : Form, IMADApplication
    {
        /// <summary>
        /// One logger shared by the instance code and the static LogException and LogDebugMessage
        /// helpers.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(Options));
        /// <summary>
        /// Texts loaded by numeric id from the resource loader when the type is first used; the
        /// code relies on them only as opaque strings.
        /// </summary>
        private static readonly string DefaultText = ResourceStringLoader.GetString(2050192261);
        private static readonly string PlaceholderText = ResourceStringLoader.GetString(2050192371);
        private static readonly string DefaultAccountName = ResourceStringLoader.GetString(2050192346);
        /// <summary>
        /// Public and not readonly, so any code can replace the title text after type
        /// initialisation.
        /// </summary>
        public static string AppTitleText = ResourceStringLoader.GetString(2050192176);
        private static string ConfigKey = ResourceStringLoader.GetString(2050192164);
        private static string DefaultConfigName = ResourceStringLoader.GetString(2050192153);
        /// <summary>
        /// Public, mutable key text read from resources like the others.
        /// </summary>
        public static string LOG_LEVEL = ResourceStringLoader.GetString(2050192137);
        private static readonly string ReadOnlyToken = ResourceStringLoader.GetString(2050192248);
        private static string LastRunDateText = ResourceStringLoader.GetString(2050192048);
        /// <summary>
        /// Sits 366 days below DateTime.MaxValue, so adding up to 366 days to it stays within
        /// DateTime's range instead of throwing.
        /// </summary>
        private static readonly DateTime ExpiredSentinelDate = DateTime.MaxValue - TimeSpan.FromDays(366d);

        /// <summary>
        /// Checked together with License by IsPaidUp and FinishDownload; a licence object alone is
        /// not enough.
        /// </summary>
        private bool LicenseLoaded;
        private bool IsInitialized;
        /// <summary>
        /// The volatile counters and flags are read across threads; volatile keeps reads current
        /// but does not make increments atomic.
        /// </summary>
        private volatile int ProcessingCount;
        private bool IsUpgradeRequired = true;
        private volatile int RetryCount;
        private volatile int ErrorCount;
        private volatile bool IsPaused;
        private SecureString PasswordBuffer = new SecureString();
        private ToolTip StatusToolTip = new ToolTip(new System.ComponentModel.Container());
        /// <summary>
        /// -1 means no account of a multi-account run has started; FinishDownload increments it and
        /// picks the account at that index from SelectedAccounts.
        /// </summary>
        private volatile int SelectedAccountIndex = -1;
        private volatile bool IsDownloading;
        /// <summary>
        /// Set to true by the constructor when the service switch is given, and handed to the
        /// SettingsManager as its second argument.
        /// </summary>
        public volatile bool IsShuttingDown;
        private string ActiveAccountName;
        /// <summary>
        /// Used both as the monitor in FinishDownload's lock blocks and as a flag that is Set()
        /// inside them.
        /// </summary>
        private volatile ThreadsafeBool RunLock = new ThreadsafeBool();
        private bool IsCancelRequested;
        /// <summary>
        /// Created with the form, so GetActiveSettings and CancelDownloadIfRunning can use it from
        /// construction on.
        /// </summary>
        private ProcessMail MailProcessor = new ProcessMail();
        /// <summary>
        /// Client specs for which TriggerSecondFactorAuth last succeeded; HandleProcessEvent
        /// repeats the login only when the server settings carry different specs.
        /// </summary>
        private OAuthClientSpecs OAuthSpecs;
        private int runCount;
        private int SavedCount;
        private GlobalSearchSettings SearchSettings;
        private Dictionary<string, string> FolderNameMap = new Dictionary<string, string>();
        private int MessageCount;
        /// <summary>
        /// Two maps, one from tree nodes to folders and one from folder keys to tree nodes, to link
        /// the folder tree with folder objects.
        /// </summary>
        private Dictionary<TreeNode, Folder> NodeFolderMap = new Dictionary<TreeNode, Folder>();
        private Dictionary<string, TreeNode> FolderNodeMap = new Dictionary<string, TreeNode>();
        private int FolderCount;
        private DateTime LastCheckTime = DateTime.MinValue;
        private object SyncRoot = new object();
        private DateTime StartTime = DateTime.Now;
        private SettingsManager settingsManager;
        private MADCommandLineArgs CommandLineArgs;
        private string ErrorText = string.Empty;
        private LastRunMetrics LastRunStats;
        private bool IsConfigLoaded;
        private bool IsFirstRun;
        private LicenseData License;
        private LicenseData PreviousLicense;
        private SubRefManager SubRefs;
        private LicenseRevokeManager RevokeManager = new LicenseRevokeManager();
        private DateTime LastRevokeCheck = DateTime.MinValue;
        private HashSet<string> SeenMessageIds = new HashSet<string>();
        private int ResultCount;
        private bool IsDownloadComplete;
        private bool ExitWhenDone;
        private string PendingStatus = string.Empty;
        /// <summary>
        /// Optional observer window; FinishDownload and ShowIdleState check it for null before
        /// updating its labels.
        /// </summary>
        public DownloadForm DownloadObserver;
        private SizeF ScaleFactor = new SizeF(1f, 1f);
        private bool IsFormReady;
        private Size BaseSize = Size.Empty;
        private Size SavedSize = Size.Empty;
        /// <summary>
        /// Declared with new, so this field hides Form's DefaultSize inside the class.
        /// </summary>
        private new Size DefaultSize = Size.Empty;
        private Size ExpandedSize = Size.Empty;
        private Thread WorkerThread;
        private int FirstIndex;
        private int SplitterPosition = -1;
        private int LastIndex;
        private long StartTicks;
        private string LastStatus;
        private bool IsBusy;
        private DateTime LastRefreshTime = DateTime.MinValue;
        private int LastSelectedRow = -1;
        private DateTime LastSaveTime = DateTime.MinValue;
        private Point? SavedLocation;
        private ToolTip InfoToolTip = new ToolTip();
        private ListEditorForm UiState = new ListEditorForm();
        private bool IsClosing;

        /// <summary>
        /// Designer container; the control fields below are filled by InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer Components;
        private Label StatusLabel;
        private ProgressBar AttachmentProgress;
        private Label TotalLabel;
        private Panel ProgressPanel;
        private ToolTip HintToolTip;
        private FolderBrowserDialog FolderDialog;
        private Label LicenseInfoLabel;
        private Panel InfoPanel;
        private Label HeaderLabel;
        private Label DescriptionLabel;
        /// <summary>
        /// Hides Form.CancelButton; every use in this class means this Button field.
        /// </summary>
        private new Button CancelButton;
        private Label FolderLabel;
        private Label SourceLabel;
        private Button BrowseButton;
        private TextBox FolderPathBox;
        private Button OptionsButton;
        private GroupBox RunGroup;
        private Panel MainPanel;
        private TabControl MainTabs;
        private TabPage GeneralTab;
        private TabPage AccountsTab;
        private System.Windows.Forms.Timer scheduleTimer;
        private NotifyIcon TrayIcon;
        private ContextMenuStrip TrayMenu;
        private System.Windows.Forms.Timer PollTimer;
        private TabPage SearchTab;
        private GroupBox SearchGroup;
        private CheckBox MailboxFilterCheck;
        private CheckBox AttachmentFilterCheck;
        private CheckBox DateFilterCheck;
        private CheckBox SizeFilterCheck;
        private CheckBox TypeFilterCheck;
        private TextBox PatternTextBox;
        private TextBox ExtensionTextBox;
        private TextBox RecipientTextBox;
        private TextBox SenderTextBox;
        private TextBox SubjectTextBox;
        private ComboBox AccountComboBox;
        private TabPage FoldersTab;
        private Label FolderCountLabel;
        private Label MessageCountLabel;
        private Label SizeLabel;
        private Label DateLabel;
        private Label ResultLabel;
        private ListView ResultsListView;
        private ColumnHeader ResultNameColumn;
        private ColumnHeader ResultSizeColumn;
        private ColumnHeader ResultDateColumn;
        private Label HintLabel;
        private Label NoteLabel;
        private Panel ResultsPanel;
        private TabPage RulesTab;
        private GroupBox RulesGroup;
        private NumericUpDown MaxAttachmentsUpDown;
        private CheckBox DeleteAfterCheck;
        private CheckBox MarkReadCheck;
        private Label IntervalLabel;
        private NumericUpDown IntervalUpDown;
        private Label UnitLabel;
        private CheckBox AutoStartCheck;
        private CheckBox balloonTipsCheck;
        private GroupBox FrequencyGroup;
        private Label FrequencyLabel;
        private NumericUpDown FrequencyUpDown;
        private RadioButton DailyRadio;
        private RadioButton WeeklyRadio;
        private RadioButton MonthlyRadio;
        private RadioButton HourlyRadio;
        private RadioButton CustomRadio;
        private Label TimeLabel;
        private NumericUpDown TimeUpDown;
        private Panel FilterPanel;
        private RadioButton LocalFolderRadio;
        private RadioButton ServerFolderRadio;
        private TreeView FolderTree;
        private SplitContainer FolderSplitter;
        private GroupBox FolderGroup;
        private GroupBox OptionsGroup;
        private CheckBox RecurseCheck;
        private CheckBox ReplaceExistingCheck;
        private CheckBox SaveAsPdfCheck;
        private CheckBox CreateDatedFolderCheck;
        private CheckBox FlattenCheck;
        private Panel PathPanel;
        private Panel ButtonPanel;
        private GroupBox ModeGroup;
        private RadioButton ModeAllRadio;
        private RadioButton ModeNewRadio;
        private GroupBox TemplateGroup;
        private CheckBox UseTemplateCheck;
        private ComboBox TemplateComboBox;
        private Panel TemplatePanel;
        private Label TemplateLabel;
        private Button TemplateButton;
        private Panel StatusPanel;
        private PictureBox SpinnerPictureBox;
        private Label PercentLabel;
        private CheckBox ExportCheck;
        private ComboBox ExportFormatComboBox;
        private Button ExportButton;
        private Button StopButton;
        private ContextMenuStrip ResultsMenu;
        private CheckBox EnableAllCheck;
        private Button TestButton;
        private CheckBox VerifyCheck;
        private OpenFileDialog FileDialog;
        private CheckBox LogToFileCheck;
        private CheckBox sysTrayCheck;
        private TabPage ServerTab;
        private TabPage SecurityTab;
        private Panel ServerPanel;
        private Label ServerLabel;
        private TextBox ServerTextBox;
        private Label PortLabel;
        private Label UserLabel;
        private TextBox UserTextBox;
        private TextBox DomainTextBox;
        private Label DomainLabel;
        private Button TestConnectionButton;
        private Label SslLabel;
        private Label TimeoutLabel;
        private Label PasswordLabel;
        private Label SecurityLabel;
        private Label EncryptionLabel;
        private Label ProtocolLabel;
        private TabPage AdvancedTab;
        private GroupBox AdvancedGroup;
        private Button ResetDefaultsButton;
        private GroupBox LoggingGroup;
        private Button OpenLogButton;
        private CheckBox VerboseLogCheck;
        private Panel LoggingPanel;
        private CheckBox DebugLogCheck;
        private PictureBox LogoPictureBox;
        private PictureBox HelpPictureBox;
        /// <summary>
        /// Hides Form.HelpButton in the same way.
        /// </summary>
        private new Button HelpButton;
        private ComboBox SkuComboBox;
        private Label SkuLabel;
        private Button ActivateButton;
        private Button DeactivateButton;
        private Panel LicensePanel;
        private TabPage LicenseTab;
        private Button RefreshLicenseButton;
        private GroupBox LicenseGroup;
        private Label LicenseKeyLabel;
        private Label LicenseStatusLabel;
        private Button BuyButton;
        private Panel TrialPanel;
        private Label TrialLabel;
        private NumericUpDown TrialDaysUpDown;
        private Label TrialUnitLabel;
        private NumericUpDown GraceDaysUpDown;
        private Label GraceLabel;
        private Panel ExpiryPanel;
        private Label ExpiryLabel;
        private Label ExpiryDateLabel;
        private Label ExpiryNoteLabel;
        private Button ValidateButton;
        private ComboBox EditionComboBox;
        private Label EditionLabel;
        private CheckBox AutoRenewCheck;
        private Button UpgradeButton;
        private GroupBox ProxyGroup;
        private Button ProxyTestButton;
        private Button ProxyApplyButton;
        private LinkLabel SupportLink;
        private LinkLabel WebsiteLink;
        private Label ProxyLabel;
        private GroupBox NetworkGroup;
        private CheckBox UseProxyCheck;
        private CheckBox UseSystemProxyCheck;
        private CheckBox UseAuthCheck;
        private TextBox ProxyHostTextBox;
        private CheckBox Ipv6Check;
        private CheckBox KeepAliveCheck;
        private GroupBox DateRangeGroup;
        private DateTimePicker StartDatePicker;
        private CheckBox StartDateCheck;
        private CheckBox EndDateCheck;
        private DateTimePicker EndDatePicker;
        private GroupBox ScanGroup;
        private Button ScanButton;
        private TabPage PreviewTab;
        private Button PreviousButton;
        private Button NextButton;
        private Label PreviewLabel;
        private Label PreviewInfoLabel;
        private RichTextBox PreviewTextBox;
        private TextBox FilterTextBox;
        private Label FilterLabel;
        private Button ApplyFilterButton;
        private Button ClearFilterButton;
        private TabPage HistoryTab;
        private Button HistoryOpenButton;
        private Button HistoryRemoveButton;
        private ListView HistoryListView;
        private ColumnHeader HistoryDateColumn;
        private ColumnHeader HistoryNameColumn;
        private GroupBox CredentialsGroup;
        private Button ShowPasswordButton;
        private SecurePasswordTextBox.SecureTextBox PasswordBox;
        private CheckBox RememberPasswordCheck;
        private Label PasswordHintLabel;
        private TabControl SettingsTabs;
        private TabPage MailTab;
        private TabPage OutputTab;
        private DataGridView ScheduleGrid;
        private Button AddScheduleButton;
        private Button EditScheduleButton;
        private Button DeleteScheduleButton;
        private Label ScheduleNameLabel;
        private Label ScheduleTimeLabel;
        private Label ScheduleDaysLabel;
        private Label ScheduleLabel;
        private ComboBox ScheduleNameCombo;
        private Panel SchedulePanel;
        private Label FromLabel;
        private Label ToLabel;
        private ComboBox FromCombo;
        private DateTimePicker ScheduleDatePicker;
        private Label MessageLabel;
        private TextBox MessageTextBox;
        private Button SendButton;
        private Button CancelSendButton;
        private CheckBox SilentCheck;
        private ComboBox PriorityCombo;
        private TabPage ChartTab;
        private Chart StatisticsChart;
        private ComboBox ChartTypeCombo;
        private Label ChartLabel;
        private Button ChartRefreshButton;
        private Button ChartExportButton;
        private Button ChartPrintButton;
        private Label ChartInfoLabel;
        private Label ChartNoteLabel;
        private DateTimePicker ChartFromPicker;
        private DateTimePicker ChartToPicker;
        private CheckBox ChartLegendCheck;
        private CheckBox ChartGridCheck;
        private TabPage AboutTab;
        private GroupBox AboutGroup;
        private Button CheckUpdatesButton;
        private Button ReleaseNotesButton;
        private GroupBox SupportGroup;
        private Button ContactButton;
        private Button DonateButton;
        private CheckBox ShowWelcomeCheck;
        private ToolStripMenuItem FileMenuItem;
        private ToolStripMenuItem ExitMenuItem;
        private ToolStripSeparator FileSeparator;
        private ToolStripMenuItem OpenMenuItem;
        private ToolStripMenuItem SaveMenuItem;
        private wyDay.Controls.SplitButton UpdateSplitButton;
        private ListView LogListView;
        private ColumnHeader LogTimeColumn;
        private ColumnHeader LogMessageColumn;
        private Panel LogPanel;
        private GroupBox ViewGroup;
        private RadioButton ViewListRadio;
        private CheckBox ViewTimestampCheck;
        private RadioButton ViewTreeRadio;
        private RadioButton ViewCompactRadio;
        private GroupBox ThemeGroup;
        private ToolStripSeparator ThemeSeparator;
        private ToolStripMenuItem ThemeMenuItem;
        private Panel ThemePanel;
        private Panel ToolbarPanel;
        private ColumnHeader SubjectColumn;
        private ColumnHeader SenderColumn;
        private ToolStripSeparator HelpSeparator;
        private ToolStripMenuItem HelpMenuItem;
        private Button ToolbarButton;
        private ColumnHeader DateColumn;
        private ToolStripSeparator EditSeparator;
        private ToolStripMenuItem EditMenuItem;
        private ToolStripMenuItem ViewMenuItem;
        private ToolStripSeparator ViewSeparator;
        private ToolStripMenuItem ToolsMenuItem;
        private ToolStripMenuItem AboutMenuItem;
        private CheckBox LiveUpdateCheck;
        private Button RestartButton;
        private CheckBox ConfirmExitCheck;
        private ColumnHeader SizeColumn;
        private ColumnHeader FolderColumn;
        private ToolStripSeparator ToolsSeparator;
        private ToolStripMenuItem ExportMenuItem;
        private ToolStripMenuItem ImportMenuItem;
        private ToolStripMenuItem HistoryMenuItem;
        private ToolStripMenuItem ClearHistoryMenuItem;
        private ToolStripMenuItem RecentMenuItem;
        private ToolStripMenuItem PreferencesMenuItem;
        private ToolStripSeparator RecentSeparator;
        private ToolStripSeparator PreferencesSeparator;
        private ToolStripMenuItem UpdateMenuItem;
        private CheckBox StartMinimizedCheck;
        private CheckBox AutoCheckCheck;
        private Button BrowseFolderButton;
        private Label BrowseLabel;
        private TextBox bugsnagKeyBox;

        /// <summary>
        /// Where the licence key file is kept, in the program's or the service's settings folder.
        /// </summary>
        public static string licenseKeySavePath(bool runAsService)
        {
            // The folder comes from SettingsManager.GetSettingsFolder, which gets the runAsService
            // flag, so service and desktop runs can resolve to different key files.
            return System.IO.Path.Combine(SettingsManager.GetSettingsFolder(runAsService), "license.key");
        }

        /// <summary>
        /// The selected account's settings, held by the mail processor; never null.
        /// </summary>
        private AdvancedSearchSettings GetActiveSettings()
        {
            // Every settings accessor below goes through here, so each sees the settings object
            // returned by MailProcessor.GetNewSettings.
            return MailProcessor.GetNewSettings();
        }

        /// <summary>
        /// Pure alias; it returns whatever GetActiveSettings returns.
        /// </summary>
        private AdvancedSearchSettings GetCurrentSearchSettings()
        {
            return GetActiveSettings();
        }

        /// <summary>
        /// Also an alias of GetActiveSettings, used by SetControlsEnabled, FinishDownload and
        /// HandleProcessEvent.
        /// </summary>
        private AdvancedSearchSettings GetAdvancedSearchSettings()
        {
            return GetActiveSettings();
        }

        /// <summary>
        /// A loaded licence that is not a trial.
        /// </summary>
        private bool IsPaidUp()
        {
            // All three must hold: a null License or an unloaded one counts as not paid before
            // IsTrial is consulted.
            return LicenseLoaded && License != null && !License.IsTrial();
        }

        /// <summary>
        /// Loads a stored setting of the program.
        /// </summary>
        public static string LSK(string key)
        {
            // Thin wrapper over RegistryUtils.GetValue for the given key.
            return RegistryUtils.GetValue(key);
        }

        /// <summary>
        /// Stores a setting of the program.
        /// </summary>
        public static void SSK(string key, string value)
        {
            // Thin wrapper over RegistryUtils.SetValue; the value is written as given.
            RegistryUtils.SetValue(key, value);
        }

        /// <summary>
        /// The service starts the window with "MinimizeToTray" and, optionally, the account to run.
        /// </summary>
        public static bool TryParseServiceCommands(string[] s)
        {
            // Null or empty arrays yield false; only the first argument is compared, exactly and
            // case-sensitively, so { "MinimizeToTray", "acct" } matches and { "minimizetotray" }
            // does not.
            return s != null && s.Length > 0 && s[0] == "MinimizeToTray";
        }

        /// <summary>
        /// Launch options
        /// </summary>
        /// <param name="s"></param>
        public Options(string[] s)
        {
            // this call is added by visual studio form editor
            InitializeComponent();
            // Fills the SKU list right after the controls exist, replacing any designer items with
            // LicenseManager.getSkus().
            SkuComboBox.Items.Clear();
            SkuComboBox.Items.AddRange(LicenseManager.getSkus().ToArray());

            // Set when one of the special argument forms has been handled, so the general parser
            // is skipped for it.
            var isCommandHandled = false;
            // try to load command line options through MAD specific method
            var isServiceSwitchProvided = TryParseServiceCommands(s);
            // Service launch: marks the form as shutting down and consumes the optional second
            // argument.
            if (isServiceSwitchProvided)
            {
                log.Debug("isServiceProvided = true");
                IsShuttingDown = true;
                // Any() on a string is true for a non-empty string, so an empty second argument is
                // ignored instead of being passed to SetLicenseFromFile.
                if (s.Length >= 2 && s[1].Any())
                {
                    log.Debug("s[1] = " + s[1]);
                    SetLicenseFromFile(ConfigKey, s[1]);
                }
                isCommandHandled = true;
            }
            else if (parseLogUploadCommands(s))
            {
                isCommandHandled = true;
            }

            if (!isCommandHandled)
            {
                // no it wasn't, so try loading the standard Commandline params from MAD
                try
                {
                    // A fresh MADCommandLineArgs is kept only if parsing reports success, so
                    // CommandLineArgs stays null on failure.
                    var arguments = new MADCommandLineArgs();
                    var isSuccess = CommandLine.Parser.Default.ParseArguments(s, arguments);
                    if (isSuccess)
                    {
                        CommandLineArgs = arguments;
                    }
                }
                catch (Exception e)
                {
                    // Parser exceptions are logged as a warning with the message only, and
                    // construction goes on with CommandLineArgs null.
                    log.Warn(ResourceStringLoader.GetString(2050191461) + e.Message);
                }
            }

            // These statics are set before the SettingsManager is built below; with no parsed
            // arguments the override becomes null.
            SettingsManager.OVERRIDE_CONFIG_DIR =
                CommandLineArgs == null ? null : CommandLineArgs.ConfigDirectory;
            // True only when arguments were parsed, a config directory was given and LocalPwd is
            // set; for example LocalPwd without a directory leaves it false.
            LogonLogoffHelper.LOCAL_PWD = CommandLineArgs != null &&
                                                SettingsManager.OVERRIDE_CONFIG_DIR != null &&
                                                CommandLineArgs.LocalPwd;

            // Built after the statics above and with the IsShuttingDown value from the service
            // branch, so its settings follow the launch mode.
            settingsManager = new SettingsManager(MailProcessor, IsShuttingDown, AssemblyHelper.GetAssemblyTitle());

            setUpComboBoxes();

            // display the version and product name on the licencescreen
            LicenseInfoLabel.Text = AssemblyHelper.GetLicenseInfo(License);
            Text = AssemblyHelper.GetAssemblyTitle();
            // Info-style tooltip that is shown even when the form is not active; its text joins
            // resource texts with licence info and full version.
            var tt = new ToolTip
            {
                ToolTipIcon = ToolTipIcon.Info,
                IsBalloon = false,
                ShowAlways = true
            };
            tt.SetToolTip(LicenseInfoLabel, ResourceStringLoader.GetString(2050192308) + AssemblyHelper.GetLicenseInfo(License) +
                           ResourceStringLoader.GetString(2050192302) + AssemblyHelper.GetFullVersion());
        }

        public bool CancelDownloadIfRunning()
        {
            // With no processor there is nothing to stop, so the result is false and not
            // "stopped".
            if (MailProcessor == null)
                return false; // already cancelled - do nothing

            // When nothing is running, the method skips straight to the return and reports true.
            if (MailProcessor.IsRunning())
            {
                timerGuiVisablility(true);
                OnMadEvent(new BaseEvent(ProcessMailEventType.CancelRequested, ResourceStringLoader.GetString(2050192063)));

                // Both stop buttons are disabled first, so the user cannot start a second
                // cancellation while this one waits.
                CancelButton.Enabled = false;
                StopButton.Enabled = false;

                // Polls once a second, up to 60 times, so the calling thread can block for about a
                // minute before force-cancelling.
                MailProcessor.Cancel();
                log.Info("waiting for cancellation of downloadAllAttsThread...");
                // 60 seconds is max we will wait for thread termination
                for (int x = 0; x < 60; x++)
                {
                    Thread.Sleep(1000);
                    if (!MailProcessor.IsRunning())
                        break;
                }
                log.Info("cancelled = " + MailProcessor.IsRunning().ToString());
                if (MailProcessor.IsRunning())
                {
                    // otherwise force by calling abort on the downloadAllAttsThread
                    try
                    {
                        // Any exception from the forced cancel is swallowed, and the running state
                        // is checked again below.
                        MailProcessor.ForceCancelAll();
                    }
                    catch { }
                }

                // The second status event is sent only if the processor has actually stopped.
                if (!MailProcessor.IsRunning())
                    OnMadEvent(new BaseEvent(ProcessMailEventType.CancelRequested, ResourceStringLoader.GetString(2050192089)));
            }

            // True means the processor is no longer running, whether it stopped on its own or was
            // forced.
            return !MailProcessor.IsRunning();
        }

        private void SetProgressText(ProgressBar p, string s, ProgressStateCallback callback, Color c, Font f)
        {
            // Throws ArgumentException rather than ArgumentNullException for a missing bar.
            if (p == null)
                throw new ArgumentException("progressBar may not be null");

            // With no text given, the percentage is derived from the bar; e.g. Minimum 0, Maximum
            // 200, Value 50 gives 50/200*100 = 25, and the int cast truncates 33.9 to 33.
            if (string.IsNullOrEmpty(s))
                s = (((int)((double)(p.Value - p.Minimum) / (double)(p.Maximum - p.Minimum) * 100))).ToString() +
                    ResourceStringLoader.GetString(2050191932);

            // The text goes to PercentLabel, not onto the bar itself.
            PercentLabel.Text = s;
        }

        #region Gui Methods

        /// <summary>
        /// connected drives most controls; includeRunGroup also sets RunGroup and, when no licence
        /// is loaded, clears the form state first.
        /// </summary>
        private void SetControlsEnabled(bool connected, bool includeRunGroup)
        {
            EnableAllCheck.Enabled = connected;
            FolderGroup.Enabled = connected;
            NetworkGroup.Enabled = connected;

            // A paid licence keeps the log panel and advanced group usable even when not
            // connected.
            if (IsPaidUp())
            {
                LogPanel.Enabled = AdvancedGroup.Enabled = true;
            }
            else
            {
                LogPanel.Enabled = AdvancedGroup.Enabled = connected;
            }

            CredentialsGroup.Enabled = connected;
            LicenseGroup.Enabled = connected;

            // && binds tighter than ||, so the navigation buttons are forced on when paid, when no
            // account name is typed, or when a password is required but empty; otherwise they
            // follow connected.
            if (IsPaidUp() || string.IsNullOrWhiteSpace(AccountComboBox.Text)
                || RequiresPassword() && string.IsNullOrWhiteSpace(((Control)PasswordBox).Text))
            {
                NextButton.Enabled = true;
                PreviousButton.Enabled = true;
            }
            else
            {
                NextButton.Enabled = connected;
                PreviousButton.Enabled = connected;
            }

            OptionsGroup.Enabled = connected;
            FolderPathBox.Enabled = connected;
            if (includeRunGroup)
            {
                // ClearFormState runs before RunGroup is set, and only on this includeRunGroup
                // path.
                if (!LicenseLoaded)
                {
                    ClearFormState();
                }
                RunGroup.Enabled = connected;
            }
            AutoStartCheck.Enabled = connected;
            DeleteAfterCheck.Enabled = connected;
            BrowseButton.Enabled = connected;

            {
                // Password entry is locked and any remembered password deleted when paid, or when
                // an Exchange server uses domain credentials.
                var c_MailServerSettings = MailProcessor.OtherSettings.m_mailServerSettings;
                if (IsPaidUp() || (c_MailServerSettings != null && c_MailServerSettings.MailServerType == MailServerType.EXCHANGE
                          && c_MailServerSettings.ExchangeUseDomainCreds))
                {
                    ((Control)PasswordBox).Enabled = false;
                    RememberPasswordCheck.Enabled = false;
                    deleteRememberedPassword();
                }
                else
                {
                    // In this branch IsPaidUp() is false, so the password box ends up enabled
                    // whatever connected is.
                    RememberPasswordCheck.Enabled = connected;
                    ((Control)PasswordBox).Enabled = !IsPaidUp();
                }
            }

            FilterPanel.Enabled = connected;
            PathPanel.Enabled = connected;
            // Decides LicenseGroup's final state: always enabled for a paid licence, otherwise the
            // connected value.
            if (IsPaidUp())
            {
                LicenseGroup.Enabled = true;
            }
            else
            {
                LicenseGroup.Enabled = connected;
            }

            ButtonPanel.Enabled = connected;
            LoggingPanel.Enabled = connected;

            // Export controls are switched on only when the local-folder option is enabled and
            // checked; enabled but unchecked leaves their earlier state unchanged.
            if (LocalFolderRadio.Enabled)
            {
                SaveAsPdfCheck.Enabled = connected;
                if (LocalFolderRadio.Checked)
                {
                    ExportFormatComboBox.Enabled = true;
                    ExportCheck.Enabled = true;
                    ExportButton.Enabled = true;
                    ChartExportButton.Enabled = true;
                }
            }
            else
            {
                SaveAsPdfCheck.Enabled = false;
                ExportFormatComboBox.Enabled = false;
                ExportCheck.Enabled = false;
                ExportButton.Enabled = false;
                ChartExportButton.Enabled = false;
            }

            RecurseCheck.Enabled = connected;
            BrowseButton.Enabled = connected;
            OptionsButton.Enabled = connected;
            // Every call writes the current search settings through PersistSearchSettings, not
            // only when they change.
            PersistSearchSettings(GetAdvancedSearchSettings());
            CancelButton.Enabled = connected;
            // StopButton is only enabled here; a false connected value leaves it as it was.
            if (connected)
            {
                StopButton.Enabled = connected;
            }
        }
        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <param name="isFatalError">download ended with a fatal error</param>
        /// <param name="message">is the success success or error message if applicable</param>
        private void FinishDownload(bool isFatalError, string message)
        {
            // Progress and spinner are reset before any other step, including the early return for
            // a missing licence.
            AttachmentProgress.Value = AttachmentProgress.Minimum;
            AttachmentProgress.Refresh();
            SpinnerPictureBox.Visible = false;
            StatusPanel.Visible = false;
            AttachmentProgress.Enabled = false;

            // Cancellation is read before the index moves on and is used below both for the result
            // row and to stop account chaining.
            var isCancelled = MailProcessor.IsCancelled();
            // Advances to the next account of a multi-account run; after account 0 finishes the
            // index becomes 1.
            SelectedAccountIndex++;

            // Without a loaded licence no result row is added, no next account starts and the
            // exit-when-done wait is skipped.
            if (License == null || !LicenseLoaded)
            {
                return;
            }

            if (IsDownloading)
            {
                // RunDownloadCycle is called before the result row is added; the row then reports
                // fatal error (with message or a fallback text), success or cancellation.
                RunDownloadCycle();
                if (isFatalError)
                {
                    AddMessageRow(ResourceStringLoader.GetString(2050191908) +
                                  (message == null ? ResourceStringLoader.GetString(2050191874) : message) +
                                  ResourceStringLoader.GetString(2050191881), AccountComboBox.Text);
                }
                else if (!isCancelled)
                {
                    AddMessageRow(ResourceStringLoader.GetString(2050191988), AccountComboBox.Text);
                }
                else
                {
                    AddMessageRow(ResourceStringLoader.GetString(2050191954), AccountComboBox.Text);
                }
            }

            // Chains to the next selected account; e.g. with 3 selected accounts, finishing index
            // 1 moves to 2 and runs it, while finishing index 2 makes the index 3, which fails the
            // range check.
            if (!isCancelled && IsDownloading && SelectedAccountIndex >= 0 &&
                SelectedAccountIndex < GetAdvancedSearchSettings().SelectedAccounts.Count)
            {
                lock (RunLock)
                {
                    RunLock.Set();
                    // The account combo text is what the next download uses, so it is set before
                    // StartProcessing and TryStartDownload.
                    AccountComboBox.Text = GetAdvancedSearchSettings().SelectedAccounts[SelectedAccountIndex];
                    StartProcessing();
                    // If the download cannot start, the controls return to their normal state and
                    // the observer shows its start label.
                    if (!TryStartDownload(ResourceStringLoader.GetString(2050192818)))
                    {
                        enableGuiControls(true, true);
                        CancelButton.Visible = true;
                        if (DownloadObserver != null)
                            DownloadObserver.SetStartLabel();
                    }
                }
            }
            else if (IsDownloading)
            {
                SelectedAccountIndex = 0;
                lock (RunLock)
                {
                    RunLock.Set();
                    AccountComboBox.Text = DefaultAccountName;
                    StartProcessing();
                    RunGroup.Enabled = true;
                    enableGuiControls();
                    CancelButton.Visible = true;
                    if (DownloadObserver != null)
                        DownloadObserver.SetStartLabel();
                }
            }
            else
            {
                enableGuiControls(true, true);
                CancelButton.Visible = true;
                if (DownloadObserver != null)
                    DownloadObserver.SetStartLabel();
            }

            // Sleeps five seconds on the calling thread, then exits the application only if
            // CanExitApplication allows it.
            if (ExitWhenDone)
            {
                Thread.Sleep(5000);
                if (CanExitApplication())
                {
                    System.Windows.Forms.Application.Exit();
                }
            }
        }

        private void ShowIdleState()
        {
            // Sets the running look: the cancel button is hidden, Stop is enabled and the spinner
            // and status panel are shown.
            enableGuiControls(true, false);
            CancelButton.Visible = false;
            StopButton.Enabled = true;
            StatusPanel.Visible = SpinnerPictureBox.Visible = true;
            AttachmentProgress.Enabled = true;
            if (DownloadObserver != null)
                DownloadObserver.SetReadyLabel();
        }

        /// <summary>
        /// Matches OnMadEvent's signature so HandleProcessEvent can marshal events through
        /// Control.Invoke.
        /// </summary>
        private delegate void StatusCallback(IProcessMailEvent mail);

        /// <summary>
        /// Receives the mail processor's events; a finished batch completes the run.
        /// </summary>
        private void OnMadEvent(IProcessMailEvent mail)
        {
            // Either batch-complete variant, with or without warnings, counts as completion.
            HandleProcessEvent(mail.EventType == ProcessMailEventType.BATCH_COMPLETE
                || mail.EventType == ProcessMailEventType.BATCH_COMPLETE_WITH_WARNINGS, mail);
        }

        private void HandleProcessEvent(bool isComplete, IProcessMailEvent mail)
        {
            // The status text is read before the try block and reused for logging, the label and
            // FinishDownload.
            string s = mail.StatusString;
            try
            {
                // Calls from a worker thread are marshalled to the UI thread, going through
                // OnMadEvent instead of this method.
                if (ResultsListView.InvokeRequired)
                {
                    // Invoke blocks the worker until the UI thread has run OnMadEvent, which works
                    // out isComplete again from the event.
                    StatusCallback d = new StatusCallback(OnMadEvent);
                    ResultsListView.Invoke(d, new object[] { mail });
                }
                else
                {
                    // The second-factor check runs only for a non-paid licence and only when the
                    // processor's mail server settings exist.
                    if (!IsPaidUp()
                        && MailProcessor != null
                        && MailProcessor.OtherSettings != null
                        && MailProcessor.OtherSettings.m_mailServerSettings != null)
                    {
                        // we just handle this once during the option call
                        if (OAuthSpecs == null ||
                            MailProcessor.OtherSettings.m_mailServerSettings.OAuthClientSpecs != OAuthSpecs)
                        {
                            try
                            {
                                var mailServerSettingsToTest = MailProcessor.OtherSettings.m_mailServerSettings;
                                var rv = SecondFactorAuthTools
                                    .TriggerSecondFactorAuth(this, new SecondFactorAuthTools.StatusUpdateHandler(OnMadEvent), mail, AccountComboBox.Text,
                                        ((BaseSearchSettings)GetAdvancedSearchSettings()).usesOAuthPassword, mailServerSettingsToTest,
                                        GetCommonBasetTimeForExpressionsEvaluation(), this.Handle);

                                // After a successful login the specs are stored and handling
                                // stops, so this event is neither logged nor able to finish the
                                // download.
                                if (rv)
                                {
                                    this.OAuthSpecs = mailServerSettingsToTest.OAuthClientSpecs;
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                                // The new exception is caught by the outer handler below, which
                                // reports and logs it, so it does not reach the worker.
                                log.Error("Failed to obtain token, deauthorized! - " + ex.Message, ex);
                                throw
                                    new Exception("Failed to obtain token, deauthorized! - " + ex.Message, ex);
                            }
                        }
                    }
                    // Blank or whitespace-only statuses are not logged or shown, but can still
                    // finish the download below.
                    if (s != null && s.Trim() != string.Empty)
                    {
                        // mail Type and tag
                        var sEventType = mail.EventType.ToString();
                        // Event names shorter than 30 characters are padded to 30 so log columns
                        // line up; e.g. BATCH_COMPLETE (14 chars) gets 16 spaces.
                        var sLogMail = GetLocalTimeStamp() + ResourceStringLoader.GetString(2050172039) +
                                       (sEventType.Length < 30 ? sEventType.PadRight(30) : sEventType) +
                                       ResourceStringLoader.GetString(2050165909);

                        // file o folder
                        string fileOrFolder = string.Empty;
                        // The file or folder is added unless it is blank or equals one fixed
                        // resource text.
                        if (!string.IsNullOrWhiteSpace(mail.FilenameOrFolder) && mail.FilenameOrFolder != ResourceStringLoader.GetString(2050192891))
                        {
                            // The file/folder part is logged on its own line first, then prefixed
                            // with "| " for the combined message.
                            fileOrFolder = "FileOrFolder: " + mail.FilenameOrFolder + " - ";
                            log.Info(sLogMail + fileOrFolder);
                            fileOrFolder = "| " + fileOrFolder;
                        }

                        // message
                        string logMailMessage = sLogMail + "Message: " + s + ResourceStringLoader.GetString(2050172039) + fileOrFolder;

                        // log
                        if (mail.IsFatalError())
                            log.Error(logMailMessage);
                        else
                            log.Info(logMailMessage);

                        // The tooltip repeats the full status text, so a long status clipped by
                        // the label can still be read.
                        StatusLabel.Text = s;
                        StatusToolTip.SetToolTip(StatusLabel, StatusLabel.Text);
                    }

                    // The non-short-circuit | evaluates both sides; a fatal error or a completed
                    // batch finishes the run, passing whether it was fatal.
                    if (mail.IsFatalError() | isComplete)
                        FinishDownload(mail.IsFatalError(), s);
                }
            }
            catch (Exception e)
            {
                // Sending to the error tracker may itself fail; that failure is swallowed so the
                // warning below is still written.
                try
                {
                    ErrorAnalytics.SendToErrorTracker(e, mail.EventType.ToString(), MailProcessor.OtherSettings.m_mailServerSettings,
                        (BaseSearchSettings)GetAdvancedSearchSettings(), null, null);
                }
                catch (Exception)
                {
                }
                log.Warn("Exception caught handling a download event = " + mail.EventType, e);
            }
        }

        /// <summary>
        /// Wraps error logging
        /// </summary>
        /// <param name="s"></param>
        /// <param name="ex"></param>
        public static void LogException(string s, Exception ex)
        {
            // Logs the outer exception, then recurses down the InnerException chain with the same
            // prefix, so an exception with two nested inner exceptions gives three error entries.
            log.Error(s + " - " + ex.Message, ex);

            if (ex.InnerException != null)
                LogException(s, ex.InnerException);
        }

        /// <summary>
        /// Wraps debug logging
        /// </summary> 
        /// <param name="s"></param>
        public static void LogDebugMessage(string s)
        {
            // Logs at debug level through the shared class logger.
            log.Debug(s);
        }
    }
}
