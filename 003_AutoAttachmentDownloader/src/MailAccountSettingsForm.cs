/*
 * Edits one mail account's incoming server settings (IMAP, POP3 or Exchange EWS) and its optional
 * SMTP relay, loads them from ProcessMail's OtherSettings, and turns the form fields back into a
 * MailServerSettings through BuildMailServerSettings. Control handlers mark the form as changed,
 * recompute which controls are enabled and visible through UpdateControlState and GetPortOK, and
 * post hints through HandleProcessMailEvent, which also marshals calls onto the UI thread. While
 * fields are filled from code, the suppressEvents flag is set so handlers don't treat the change
 * as a user edit; each Set is followed by a LoggingOff event, which resets it. The test button
 * runs the logon on a thread-pool work item, and the button is re-enabled when that worker posts
 * its "Logon thread finished" message. A completed OAuth flow stores the refresh token as the
 * password and starts a test without prompting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using log4net;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloader.Exchange;
using MailAttachmentDownloader.OAuth;
using MailAttachmentDownloader.ProcessMessages;

using System.Security;
using System.Threading;

using MailAttachmentDownloaderApi;
using AutoAttachmentDownloader;
using Alredor.Utils.Imap;
using OpenPOP;
using MailAttachmentDownloader.Smtp;

public sealed class MailAccountSettingsForm : System.Windows.Forms.Form
{
    /// <summary>
    /// Set by SetChanged and cleared after a successful test logon or an OAuth completion. OnClose
    /// asks for confirmation when the dialog closes with OK while this is true, and
    /// testPassword_Click picks its prompt text by it.
    /// </summary>
    private bool hasChanges = false; // will prompt user to save
    /// <summary>
    /// Records the email address as it stood once SetSettings finished filling the form.
    /// </summary>
    private string loadedUsername = null;
    /// <summary>
    /// While set, handlers skip SetChanged and most of their side effects, and
    /// HandleProcessMailEvent skips the second-factor check. It is set around code that fills
    /// fields programmatically and is reset by a LoggingOff event.
    /// </summary>
    private ThreadsafeBool suppressEvents = new ThreadsafeBool();
    /// <summary>
    /// Compared by reference with lastSecondFactorToken. ResetPassword swaps in a new object, which
    /// makes the two differ again so that second-factor auth can be triggered once more.
    /// </summary>
    private object secondFactorToken = new object();

    /// <summary>
    /// Current password for the account. BuildMailServerSettings prefers it over the text box's
    /// SecureText, and it is replaced whenever the password boxes are filled from code or the user
    /// types.
    /// </summary>
    private SecureString password = null;

    /// <summary>
    /// Source of the settings being edited: GetNewSettings, OtherSettings, getSettings,
    /// InvalidateCredentials and ResetState are all called on it.
    /// </summary>
    private readonly ProcessMail processMail;
    /// <summary>
    /// Passed to the credential lookup, to OAuth discovery (as its negation) and to the
    /// settings-folder lookup, and it also gates the OAuth-flag reset in
    /// passwordTextBox_TextChanged.
    /// </summary>
    private readonly bool serviceMode;
    private readonly AutoAttachmentDownloader.Options options;
    private readonly SettingsManager settingsManager;
    private bool settingsReadFromFile = false;

    /// <summary>
    /// Holds secondFactorToken after TriggerSecondFactorAuth has returned true, so the trigger runs
    /// at most once per token value.
    /// </summary>
    private object lastSecondFactorToken;

    public MailAccountSettingsForm(string s, AutoAttachmentDownloader.Options t, ProcessMail @as, bool by, SettingsManager @do)
    {
        // Must run first so that every control field exists before the lines below touch them.
        InitializeControls();

        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;

        try
        {
            // Suppresses handler side effects while the combo, email box and stored settings are
            // written into the controls.
            suppressEvents.Set();
            options = t;
            processMail = @as;
            serviceMode = by;
            settingsManager = @do;
            // The combo is sorted (set in InitializeControls), so after one resource-named version
            // is removed, the last index selects the entry that sorts last.
            this.serverTypecomboBox.Items.AddRange(RetryableExchangeService.GetExchangeServerVersions());
            this.serverTypecomboBox.Items.Remove(ResourceStringLoader.GetString(2050166513));
            this.serverTypecomboBox.SelectedIndex = this.serverTypecomboBox.Items.Count - 1;
            // A blank or whitespace argument leaves the email box empty. The TextChanged handler
            // this assignment fires returns at once because suppression is on.
            if (!string.IsNullOrWhiteSpace(s))
            {
                this.emailAddress.Text = s;
            }
            // SetSettings sets and resets suppression on its own, so suppression ends inside that
            // call when settings exist.
            if (processMail.OtherSettings != null)
            {
                SetSettings(processMail.OtherSettings);
            }
        }
        finally
        {
            // The LoggingOff event is the signal that resets suppressEvents. Because it is handled
            // like any other event, the second-factor check further down also runs for it once
            // suppression is off.
            HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.LoggingOff, string.Empty, true));
        }
    }

    private static readonly ILog log = LogManager.GetLogger(typeof(MailAccountSettingsForm));

    /// <summary>
    /// Entry point for all status and auth events, from UI handlers, from LogonLogoffHelper's
    /// status delegate and from the test worker thread.
    /// </summary>
    public void HandleProcessMailEvent(IProcessMailEvent s)
    {
        // Calls from a background thread are re-posted with Control.Invoke, which blocks the
        // caller until the UI thread has handled the event.
        if (this.lblStatus.InvokeRequired)
        {
            BaseEventHandler d = new BaseEventHandler(this.HandleProcessMailEvent);
            // Invoke passes the argument as object, so at run time it must be assignable to
            // BaseEvent, the delegate's parameter type.
            this.lblStatus.Invoke(d, new object[] { s });

            return;
        }

        switch (s.EventType)
        {
            case ProcessMailEventType.PopUpEvent:
                // This exact string is the sentinel posted by the test worker's finally block.
                // Returning early re-enables the test button while keeping the last real result in
                // the status label.
                if (s.StatusString == "Logon thread finished")
                {
                    testButton.Enabled = true;
                    return;
                }
                break;

            case ProcessMailEventType.LoggingOff:
                // Ends a suppressed section, then falls through to the second-factor check and the
                // label update, which does nothing because the status string is empty.
                this.suppressEvents.Reset();
                break;

            case ProcessMailEventType.OAuthComplete:
                // The cast throws InvalidCastException if an event of this type is not an
                // OAuthCompleteEvent. A null refresh token means the user cancelled.
                string t = ((OAuthCompleteEvent)(object)s).RefreshToken;
                if (t != null)
                {
                    try
                    {
                        // The settings built here are only used to log the username; the token is
                        // stored in them as well as in the password field.
                        MailServerSettings u = this.BuildMailServerSettings();
                        // Suppression keeps passwordTextBox_TextChanged from clearing
                        // usesOAuthPassword when the password boxes are rewritten on the next
                        // lines.
                        this.suppressEvents.Set();
                        u.Password = this.password = Base.StringToSecureString(t);
                        this.SetPasswordTextBoxesToSecureString(this.password);

                        log.Info("Got OAuth refresh token for " + u.Username + " " + this.emailAddress.Text);
                        // Marked only after the boxes are filled, so the text change above cannot
                        // undo the flag.
                        this.GetNewSettings().usesOAuthPassword = true;
                    }
                    finally
                    {
                        // Resets suppression even if building settings or converting the token
                        // throws.
                        this.HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.LoggingOff, string.Empty, true));
                    }
                    this.lblStatus.Text = "Test username/password";
                    this.UpdateControlState();
                    // The token has just been applied, so it does not count as an unsaved edit.
                    // The test below runs with NoPromptEventArgs, so no reset question is asked.
                    this.hasChanges = false;
                    this.testPassword_Click(this, new NoPromptEventArgs());
                    // Returns so the OAuth event itself never reaches the second-factor check or
                    // the status label.
                    return;
                }
                log.Info("OAuth cancelled");
                break;
        }

        // Runs only outside suppressed sections and only while the current token has not been used
        // by a successful trigger.
        if (!suppressEvents.IsSet() && this.lastSecondFactorToken != this.secondFactorToken)
        {
            MailServerSettings u = this.BuildMailServerSettings();

            // When the helper reports that it handled second-factor auth, the token is marked as
            // used and the status label is left unchanged.
            if (AutoAttachmentDownloader.SecondFactorAuthTools.TriggerSecondFactorAuth(this, new AutoAttachmentDownloader.SecondFactorAuthTools.StatusUpdateHandler(this.HandleProcessMailEvent), s, emailAddress.Text, this.GetNewSettings().usesOAuthPassword, u, true, this.Handle))
            {
                this.lastSecondFactorToken = this.secondFactorToken;
                return;
            }
        }

        // Blank status strings leave the previous message in place. The tooltip repeats the text
        // so a long message can still be read when the label is clipped.
        if (!string.IsNullOrWhiteSpace(s.StatusString))
        {
            this.lblStatus.Text = s.StatusString;
            this.toolTip1.SetToolTip(this.lblStatus, s.StatusString);
        }
    }

    /// <summary>
    /// Looks up a stored password for the current email address and service mode. A non-empty
    /// result fills the password boxes and ticks the save box; a null or empty one unticks it. The
    /// value is returned as found, possibly null.
    /// </summary>
    private SecureString GetPasswordFromCredentialManager()
    {
        SecureString password = LogonLogoffHelper.GetPassword(emailAddress.Text, serviceMode);
        if (password != null &&
            password.Length > 0)
        {
            // Not suppressed here, so the resulting text change runs passwordTextBox_TextChanged
            // unless a caller has suppression on.
            SetPasswordTextBoxesToSecureString(password);
            this.cbusePasswordFromCredentialManager.Checked = true;
            this.passwordTextBox.Refresh();
        }
        else
        {
            this.cbusePasswordFromCredentialManager.Checked = false;
        }
        return password;
    }

    /// <summary>
    /// Fills the visible box with one asterisk per character so that length checks in
    /// UpdateControlState see a non-empty password, while the real secret lives only in SecureText.
    /// Throws if secureString is null.
    /// </summary>
    private void SetPasswordTextBoxesToSecureString(SecureString secureString)
    {
        passwordTextBox.Text = new string('*', secureString.Length);
        // Round-trips through a plain string to make an independent copy, so later changes to the
        // caller's SecureString don't affect the box.
        SecureString secureString2 = Base.StringToSecureString(Base.SecureStringToString(secureString));
        // Assigned after Text, so whatever the TextChanged handler stored from the old SecureText
        // is overwritten, and the field and the box end up sharing this copy.
        this.passwordTextBox.SecureText = secureString2;
        password = secureString2;
    }

    /// <summary>
    /// Fills every control from saved settings. Three cases are handled: full MailServerSettings,
    /// the custom host, port, TLS and IMAP fields, or nothing, in which case the provider is
    /// guessed from the email address.
    /// </summary>
    private void SetSettings(OtherSettings particularSettings)
    {
        try
        {
            suppressEvents.Set();
            // Mirrors the global log-all flag; with suppression on, the diagnostic handler tells
            // options the change is not from the user.
            showDiagnosticLog.Checked = Base.s_logAll;

            if (particularSettings.m_mailServerSettings != null)
            {
                MailServerSettings particularSettings2 = particularSettings.m_mailServerSettings;

                SecureString password = particularSettings2.Password;

                // A stored password wins; otherwise the credential manager is asked for one.
                if (password != null)
                {
                    SetPasswordTextBoxesToSecureString(password);
                }
                else
                {
                    GetPasswordFromCredentialManager();
                }

                // The saved flag overrides the tick that GetPasswordFromCredentialManager may just
                // have set.
                this.cbusePasswordFromCredentialManager.Checked = particularSettings2.SaveCreds;

                this.serverTextBox.Text = particularSettings.m_mailServerSettings.Host;
                // Port 0 is shown as an empty box, the same encoding BuildMailServerSettings reads
                // back (empty gives 0).
                this.portTextBox.Text = particularSettings.m_mailServerSettings.Port == 0 ? string.Empty : particularSettings.m_mailServerSettings.Port.ToString();

                this.cbUseTLS.Checked = particularSettings.m_mailServerSettings.UseTLS;
                // Enum values not listed leave the radios as they were. The Yahoo, GMail and
                // iCloud handlers don't check suppressEvents, so checking one of them here runs
                // SetupKnown, which overwrites the host, port and TLS just loaded with that
                // provider's defaults; the Outlook handler returns while suppressed.
                switch (particularSettings.m_mailServerSettings.KnownMailServer)
                {
                    case KnownMailServer.GMAIL:
                        this.gmailRadio.Checked = true;
                        break;
                    case KnownMailServer.HOTMAIL:
                        this.outlookRadio.Checked = true;
                        break;
                    case KnownMailServer.YAHOO:
                        this.yahooRadio.Checked = true;
                        break;
                    case KnownMailServer.ICLOUD:
                        this.icloudRadio.Checked = true;
                        break;
                    case KnownMailServer.OTHER:
                        this.otherRadio.Checked = true;
                        break;
                }
                // An unrecognised server type is shown as POP3, the same fallback
                // BuildMailServerSettings uses when no type radio is checked.
                switch (particularSettings.m_mailServerSettings.MailServerType)
                {
                    case MailServerType.IMAP:
                        this.imapRadio.Checked = true;
                        break;
                    case MailServerType.POP3:
                        this.popRadio.Checked = true;
                        break;
                    case MailServerType.EXCHANGE:
                        this.exchangeRadio.Checked = true;
                        break;
                    default:
                        this.popRadio.Checked = true;
                        break;
                }
                exchangeImpersonate.Checked = particularSettings.m_mailServerSettings.useExchangeImpersonation;

                checkBoxExchangeUserDomain.Checked = particularSettings.m_mailServerSettings.ExchangeUseDomainCreds;

                exchangeOnPremOnly.Checked = particularSettings.m_mailServerSettings.exchangeOnPremOnly;

                // The version string removed from the combo in the constructor is replaced in the
                // stored settings by another resource value, so the drop-down list can select an
                // entry that exists.
                if (particularSettings.m_mailServerSettings.ExchangeServerVersion != null && particularSettings.m_mailServerSettings.ExchangeServerVersion == ResourceStringLoader.GetString(2050166513))
                {
                    particularSettings.m_mailServerSettings.ExchangeServerVersion = ResourceStringLoader.GetString(2050167191);
                }
                serverTypecomboBox.Text = particularSettings.m_mailServerSettings.ExchangeServerVersion;
                // Nulls are normalised to empty strings on the stored settings object itself, not
                // only in the text box.
                if (particularSettings.m_mailServerSettings.ExchangeCustomDomain == null)
                {
                    particularSettings.m_mailServerSettings.ExchangeCustomDomain = string.Empty;
                }
                this.domainTextBox.Text = particularSettings.m_mailServerSettings.ExchangeCustomDomain;
                if (particularSettings.m_mailServerSettings.ExchangeCustomServiceUrl == null)
                {
                    particularSettings.m_mailServerSettings.ExchangeCustomServiceUrl = string.Empty;
                }
                if (!string.IsNullOrWhiteSpace(particularSettings.m_mailServerSettings.ExchangeCustomServiceUrl))
                {
                    // A saved URL without "autodiscover" (an ordinal, case-sensitive match)
                    // selects the custom-URL radio and unlocks its box; an autodiscover URL keeps
                    // the mailbox radio but is still shown.
                    if (!particularSettings.m_mailServerSettings.ExchangeCustomServiceUrl.Contains("autodiscover"))
                    {
                        exchangeCustomRadio.Checked = true;
                        exchangeServerUrlTextBox.Enabled = true;
                    }

                    this.exchangeServerUrlTextBox.Text = particularSettings.m_mailServerSettings.ExchangeCustomServiceUrl;
                }

                MailServerSettings mailServerSettings = particularSettings2;
                this.smtpEnabled.Checked = particularSettings2.SmtpEnabled;
                // With no saved SMTP host, the known provider's SMTP defaults are tried. Any
                // exception from that lookup is swallowed, leaving the SMTP fields at their
                // current values.
                if (string.IsNullOrWhiteSpace(mailServerSettings.SmtpHost))
                {
                    try
                    {
                        KnownMailServerSettings s =
                            KnownMailServerSettings.getSettings(particularSettings.m_mailServerSettings.KnownMailServer);
                        host.Text = s.smtpHost;
                        portSmtp.Value = s.smtpPort;
                        smtpUseTls.Checked = s.smtpTls;
                    }
                    catch (Exception)
                    {
                        // we don't know the smtp server. Oh well
                    }
                }
                else
                {
                    host.Text = particularSettings2.SmtpHost == null ? string.Empty : particularSettings2.SmtpHost;
                    // A missing or non-positive port becomes 587. The NumericUpDown accepts 1 to
                    // 100000 and throws ArgumentOutOfRangeException for anything outside that
                    // range.
                    portSmtp.Value = particularSettings2.SmtpPort <= 0 ? 587 : particularSettings2.SmtpPort;
                    smtpUseTls.Checked = particularSettings2.SmtpUseTls;
                }
            }
            else if (particularSettings.m_customHost != null)
            {
                this.serverTextBox.Text = particularSettings.m_customHost;

                // The port arrives as a string and is copied as is, without validation.
                this.portTextBox.Text = particularSettings.m_customPort;

                this.cbUseTLS.Checked = particularSettings.m_useTLS;

                otherRadio.Checked = true;

                // Setting both radios explicitly picks IMAP when the imap flag is true and POP3
                // otherwise.
                imapRadio.Checked = particularSettings.m_imap;
                popRadio.Checked = !(particularSettings.m_imap);

                this.smtpEnabled.Checked = false;
                host.Text = string.Empty;
                portSmtp.Value = 587;
                smtpUseTls.Checked = true;
            }
            else
            {
                // With nothing saved, the provider is inferred from the email address;
                // DetermineServerType checks the "other" radio itself when no provider matches.
                otherRadio.Checked = false;

                DetermineServerType();
            }

            this.ConfigureServerRadioButtons();

            // Runs while still suppressed: hints it posts update the label, but no second-factor
            // check happens.
            this.UpdateControlState();

            loadedUsername = emailAddress.Text;
        }
        finally
        {
            // The LoggingOff event resets suppression, and the explicit Reset below does the same
            // even if that handler throws first.
            HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.LoggingOff, string.Empty, true));
            suppressEvents.Reset();
        }
    }

    /// <summary>
    /// Maps the email address to a known provider and checks its radio, which in turn runs that
    /// radio's handler and loads the provider defaults. Returns true for a known provider;
    /// otherwise it checks "other" and returns false.
    /// </summary>
    private bool DetermineServerType()
    {
        switch (KnownMailServerSettings.getMailServer(emailAddress.Text))
        {
            case KnownMailServer.YAHOO:
                yahooRadio.Checked = true;
                // Refresh repaints at once so the change is visible before later work in the same
                // handler.
                yahooRadio.Refresh();
                return true;

            case KnownMailServer.HOTMAIL:
                outlookRadio.Checked = true;
                outlookRadio.Refresh();
                return true;

            case KnownMailServer.GMAIL:
                gmailRadio.Checked = true;
                gmailRadio.Refresh();
                return true;

            case KnownMailServer.ICLOUD:
                icloudRadio.Checked = true;
                icloudRadio.Refresh();
                return true;

            default:
                otherRadio.Checked = true;
                break;
        }

        return false;
    }

    /// <summary>
    /// Get form fields...
    /// </summary>
    /// <returns></returns>
    public MailServerSettings BuildMailServerSettings()
    {
        // The field set by OAuth, the credential manager or typing wins over the text box's
        // SecureText.
        SecureString password = null;
        if (this.password != null)
        {
            password = this.password;
        }
        else
        {
            password = passwordTextBox.SecureText;
        }

        MailServerType mailServerType;
        if (imapRadio.Checked)
        {
            mailServerType = MailServerType.IMAP;
        }
        else if (popRadio.Checked)
        {
            mailServerType = MailServerType.POP3;
        }
        else if (exchangeRadio.Checked)
        {
            mailServerType = MailServerType.EXCHANGE;
        }
        else
        {
            // With no type radio checked the type falls back to POP3.
            mailServerType = MailServerType.POP3;
        }

        KnownMailServer knownMailServer;
        if (outlookRadio.Checked)
        {
            knownMailServer = KnownMailServer.HOTMAIL;
        }
        else if (gmailRadio.Checked)
        {
            knownMailServer = KnownMailServer.GMAIL;
        }
        else if (yahooRadio.Checked)
        {
            knownMailServer = KnownMailServer.YAHOO;
        }
        else if (icloudRadio.Checked)
        {
            knownMailServer = KnownMailServer.ICLOUD;
        }
        else
        {
            // Any state not matching a named provider radio counts as OTHER.
            knownMailServer = KnownMailServer.OTHER;
        }

        // A null result from ProcessMail means no OAuth client specs are discovered below.
        AdvancedSearchSettings newSettings = GetNewSettings();

        return new MailServerSettings(
            serverTextBox.Text,
            portTextBox.Text == string.Empty ? (UInt16) 0 : Convert.ToUInt16(portTextBox.Text),
            emailAddress.Text,
            password,
            cbUseTLS.Checked,
            mailServerType,
            knownMailServer,
            cbusePasswordFromCredentialManager.Checked,
            newSettings == null ? null : OAuthClientSpecFactory.discoverOAuthClientSpecs(exchangeOnPremOnly.Checked, serverTextBox.Text, smtpEnabled.Checked, mailServerType, knownMailServer, !serviceMode, true),
            AssemblyHelper.GetAssemblyTitle(),
            domainTextBox.Text,
            exchangeServerUrlTextBox.Text,
            checkBoxExchangeUserDomain.Checked,
            serverTypecomboBox.Text,
            smtpEnabled.Checked,
            host.Text,
            (int) portSmtp.Value,
            smtpUseTls.Checked,
            settingsManager,
            exchangeImpersonate.Checked,
            exchangeOnPremOnly.Checked
            );
    }

    /// <summary>
    /// Locks (false) or unlocks (true) the manual host, port, TLS and protocol controls. Known
    /// providers pass false so their defaults can't be edited. The call ends with
    /// UpdateControlState so the OK button follows the new state.
    /// </summary>
    private void ConfigureServers(bool val)
    {
        this.serverLabel.Enabled = val;
        this.portLabel.Enabled = val;
        this.serverTextBox.Enabled = val;
        this.portTextBox.Enabled = val;
        this.cbUseTLS.Enabled = val;
        this.serverTextBox.Refresh();
        this.portTextBox.Refresh();
        this.imapRadio.Enabled = this.popRadio.Enabled = val;
        this.serverGroup.Refresh();
        this.cbUseTLS.Refresh();
        this.UpdateControlState();
    }

    /// <summary>
    /// Copies a provider's incoming and SMTP defaults into the fields. The host and port
    /// assignments fire their TextChanged handlers, which create a base state if none exists and
    /// recompute the control state.
    /// </summary>
    private void SetupKnown(KnownMailServer s)
    {
        KnownMailServerSettings t = KnownMailServerSettings.getSettings(s);
        this.serverTextBox.Text = t.host;
        this.portTextBox.Text = t.port;
        // POP3 and IMAP are set as a pair so exactly one ends up checked whatever the previous
        // state.
        this.popRadio.Checked = !t.imap;
        this.imapRadio.Checked = t.imap;
        this.SetUseTls(t.tls);
        this.host.Text = t.smtpHost;
        // The provider's SMTP port must lie within the NumericUpDown range of 1 to 100000, or this
        // assignment throws.
        this.portSmtp.Value = t.smtpPort;
        smtpUseTls.Checked = t.smtpTls;
    }

    /// <summary>
    /// True whenever Exchange is not selected. UpdateControlState and usernameTextBox_Leave use it
    /// to require a typed password.
    /// </summary>
    private bool UsingYCE()
    {
        return this.exchangeRadio.Checked == false;
    }

    /// <summary>
    /// True whenever Exchange is not selected. UpdateControlState uses it to require a host and
    /// port before OK is enabled.
    /// </summary>
    private bool NeedsTLSSMTP()
    {
        return this.exchangeRadio.Checked == false;
    }

    /// <summary>
    /// Recomputes visibility, the OK button, password and SMTP controls, and the status hint. Each
    /// hint overwrites the previous label text, so the last one posted is what the user sees.
    /// </summary>
    private void UpdateControlState()
    {
        bool s = false;
        this.exchangeGroup.Visible = this.exchangeRadio.Checked;
        this.serverGroup.Visible = !this.exchangeRadio.Checked;
        // Trace: IMAP, email "a@b", password "x", empty host. s becomes true, the host check then
        // disables OK and posts the host hint, GetPortOK returns true for non-Exchange accounts,
        // and the closing "Test Email address..." hint replaces it.
        if (this.emailAddress.Text.Length == 0 || (UsingYCE() && this.passwordTextBox.Text.Length == 0))
        {
            s = false;
            this.HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent,
                                  "Enter Email and Password to enable test button!", true));
        }
        else if (this.emailAddress.Text.Length > 0)
        {
            // For Exchange an email address alone is enough; other types also need password text.
            if (!UsingYCE() || this.passwordTextBox.Text.Length > 0)
            {
                s = true;
            }
        }

        if (s && NeedsTLSSMTP())
        {
            // Non-Exchange accounts also need host and port text before OK is enabled.
            if (this.serverTextBox.Text != null && this.serverTextBox.Text.Length > 0 && this.portTextBox.Text != null &&
                this.portTextBox.Text.Length > 0)
            {
                this.okButton.Enabled = s;
            }
            else
            {
                this.okButton.Enabled = false;
                this.HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent,
                                 "Enter IMAP or POP3 Host and Port to sync email!", true));
            }
        }
        else
        {
            this.okButton.Enabled = s;
        }

        // Without an email address, or for Exchange with domain credentials, the password is
        // disabled and cleared. ClearPassword's Text assignment raises no further TextChanged when
        // the box is already empty, so this does not recurse.
        if (this.emailAddress.Text.Length == 0 || (this.exchangeRadio.Checked && this.checkBoxExchangeUserDomain.Checked))
        {
            this.passwordTextBox.Enabled = false;
            this.cbusePasswordFromCredentialManager.Enabled = false;
            this.ClearPassword();
        }
        else
        {
            this.cbusePasswordFromCredentialManager.Enabled = true;
            this.passwordTextBox.Enabled = true;
        }

        // Exchange has no SMTP relay here: the relay is disabled, unticked and reset to port 587
        // with TLS.
        if (this.exchangeRadio.Checked)
        {
            this.groupBox2.Enabled = this.smtpEnabled.Enabled = this.smtpEnabled.Checked = false;
            this.host.Text = string.Empty;
            this.portSmtp.Value = 587;
            this.smtpUseTls.Checked = true;
        }
        else
        {
            this.smtpEnabled.Enabled = true;
            // The SMTP field group follows the Enable tick for IMAP and POP3.
            this.groupBox2.Enabled = this.smtpEnabled.Checked;
        }

        // okButton.Enabled has already been assigned above, so this result only decides whether
        // the closing hint is posted. It also refreshes the Exchange URL label and box.
        var u = this.GetPortOK();
        if (!u)
        {
            s = u;
        }

        if (s)
        {
            this.HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent,
                 "Test Email address, password, Server and Ports or Select different profile. If testing fails then edit profile details! ", true));
        }

        // Impersonation can only be ticked while domain credentials are in use.
        exchangeImpersonate.Enabled = checkBoxExchangeUserDomain.Checked;
    }

    /// <summary>
    /// Marks a change for user edits only, then refreshes the Exchange URL controls through
    /// GetPortOK.
    /// </summary>
    private void userTextBox_TextChanged(object sender, System.EventArgs e)
    {
        if (!this.suppressEvents.IsSet())
        {
            this.SetChanged();
        }
        this.GetPortOK();
    }

    private void SetChanged()
    {
        this.hasChanges = true;
    }

    /// <summary>
    /// Always tells ProcessMail its credentials are invalid. For user-driven resets it also clears
    /// the OAuth flag, swaps the second-factor token so a new trigger can run, and deletes the
    /// cached OAuth state.
    /// </summary>
    private void ResetPassword()
    {
        processMail.InvalidateCredentials();

        if (!suppressEvents.IsSet())
        {
            this.GetNewSettings().usesOAuthPassword = false;
            this.secondFactorToken = new object();
            this.ClearOAuthCache();
        }
    }

    private void diagnosticLogCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
        // options.eay receives the tick state and whether the change came from the user (true when
        // not suppressed).
        options.eay(showDiagnosticLog.Checked, !suppressEvents.IsSet());
    }

    /// <summary>
    /// Fires both for the radio gaining and losing its tick. Only user changes mark the form dirty,
    /// ensure a base state exists and refresh the default port and control state.
    /// </summary>
    private void popRadio_CheckedChanged(object sender, System.EventArgs e)
    {
        if (!suppressEvents.IsSet())
        {
            this.SetChanged();
            this.SavePassword();
            this.ConfigureServerRadioButtons();
            this.UpdateControlState();
        }
    }

    /// <summary>
    /// Finds the OAuth client specs for the current fields, directly or through SettingsManager
    /// discovery, and deletes the provider's cached state for the username. Every exception is
    /// logged and swallowed.
    /// </summary>
    private void ClearOAuthCache()
    {
        try
        {
            this.BuildMailServerSettings();
            // Settings are captured before the placeholder below is written, so they still carry
            // the previous password.
            MailServerSettings settings = this.BuildMailServerSettings();
            OAuthClientSpecs specs = settings.OAuthClientSpecs;
            if (specs == null)
            {
                specs = SettingsManager.discoverOAuthClientSpecsForSettings(settings, false, true);
            }

            if (specs != null)
            {
                // The password boxes and field are set to a fixed placeholder before the cache is
                // deleted, so the form no longer holds the old token.
                SetPasswordTextBoxesToSecureString(Base.StringToSecureString("resetoauth"));
                specs.getOAuthProvider().deleteCachedState(settings.Username);
                log.Info("Got OAuth specs and deleted cached OAuth state for " + settings.Username);
            }
        }
        catch (Exception ex)
        {
            log.Error("Problem trying to remove OAuth state for " + emailAddress.Text, ex);
        }
    }

    /// <summary>
    /// TLS changes the default port for custom servers, e.g. POP3 goes from 995 to 110 when TLS is
    /// unticked.
    /// </summary>
    private void cbUseTLS_CheckedChanged(object sender, System.EventArgs e)
    {
        if (!suppressEvents.IsSet())
        {
            SetChanged();
        }
        this.ConfigureServerRadioButtons();
    }

    /// <summary>
    /// Marks a user change and recomputes the control state.
    /// </summary>
    private void exchangeImpersonate_CheckedChanged(object sender, System.EventArgs e)
    {
        if (!suppressEvents.IsSet())
        {
            SetChanged();
        }
        this.UpdateControlState();
    }

    private void userCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
        if (!suppressEvents.IsSet())
        {
            SetChanged();
        }
        this.UpdateControlState();
    }

    /// <summary>
    /// A user change also checks "other", whose handler unlocks the manual server fields, and then
    /// ensures a base state and refreshes the port and control state. Fires on both check and
    /// uncheck.
    /// </summary>
    private void exchangeRadio_CheckedChanged(object sender, System.EventArgs e)
    {
        if (!suppressEvents.IsSet())
        {
            SetChanged();
            otherRadio.Checked = true;
            SavePassword();
            ConfigureServerRadioButtons();
            UpdateControlState();
        }
    }

    /// <summary>
    /// Acts only when the radio becomes checked and does not consult suppressEvents, so it also
    /// runs when SetSettings or DetermineServerType checks it.
    /// </summary>
    private void yahooRadio_CheckedChanged(object sender, System.EventArgs e)
    {
        if (!this.yahooRadio.Checked)
        {
            return;
        }
        this.SetupKnown(KnownMailServer.YAHOO);
        // Locks the manual fields after SetupKnown, so the provider defaults stay as loaded.
        this.ConfigureServers(false);
        HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent,
             "Got Yahoo server info Select Yahoo mail by default.", true));
        // With "other" unchecked this only refreshes the Exchange-related controls; the port is
        // left as SetupKnown set it.
        this.ConfigureServerRadioButtons();
    }

    /// <summary>
    /// Same sequence as the Yahoo handler: acts only on becoming checked, runs even while
    /// suppressed, loads the GMail defaults and locks the manual fields.
    /// </summary>
    private void gmailRadio_CheckedChanged(object sender, System.EventArgs e)
    {
        if (!this.gmailRadio.Checked)
        {
            return;
        }
        this.SetupKnown(KnownMailServer.GMAIL);
        this.ConfigureServers(false);
        this.HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent,
                              "Got GMail server info. Select GMail mail by default.", true));
        this.ConfigureServerRadioButtons();
    }

    private void outlookRadio_CheckedChanged(object sender, System.EventArgs e)
    {
        // Unlike the Yahoo, GMail and iCloud handlers, this one returns while suppressed, so saved
        // settings are not overwritten when SetSettings checks it.
        if (this.suppressEvents.IsSet() || !outlookRadio.Checked)
        {
            return;
        }
        this.SetupKnown(KnownMailServer.HOTMAIL);
        this.ConfigureServers(false);
        this.HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent,
                              "Got Microsoft/Hotmail/Outlook server info. Select Exchange OWA polling by default.", true));
        this.ConfigureServerRadioButtons();
    }

    /// <summary>
    /// Same sequence as the Yahoo handler, with the hint text taken from a resource string.
    /// </summary>
    private void icloudRadio_CheckedChanged(object sender, System.EventArgs e)
    {
        if (!this.icloudRadio.Checked)
        {
            return;
        }
        this.SetupKnown(KnownMailServer.ICLOUD);
        this.ConfigureServers(false);
        this.HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent,
                              ResourceStringLoader.GetString(2050167764), true));
        this.ConfigureServerRadioButtons();
    }

    /// <summary>
    /// Unlocks the manual fields only if they were locked, so switching from one custom
    /// configuration to another does not repost the hint.
    /// </summary>
    private void otherRadio_CheckedChanged(object sender, System.EventArgs e)
    {
        if (!this.otherRadio.Checked)
        {
            return;
        }
        if (!this.serverTextBox.Enabled)
        {
            this.ConfigureServers(true);
            this.HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent,
                                  ResourceStringLoader.GetString(2050166815), true));
        }
        // With "other" checked this writes the default port for the current protocol and TLS
        // choice.
        this.ConfigureServerRadioButtons();
    }

    /// <summary>
    /// Drops the stored password and empties both box representations. The save box is ticked
    /// again, so the next password entered defaults to being saved.
    /// </summary>
    private void ClearPassword()
    {
        this.password = null;
        this.passwordTextBox.Text = "";
        // A fresh empty SecureString, so BuildMailServerSettings reads an empty secret rather than
        // the previous one.
        this.passwordTextBox.SecureText = new SecureString();
        this.cbusePasswordFromCredentialManager.Checked = true;
    }

    private void passwordTextBox_TextChanged(object sender, System.EventArgs e)
    {
        // Programmatic fills are ignored entirely, including the OAuth flag reset below.
        if (this.suppressEvents.IsSet())
            return;

        // Typing a password outside service mode means the saved OAuth token no longer applies, so
        // the flag is cleared on the new settings.
        if (!this.serviceMode && processMail.getSettings() != null && processMail.getSettings().usesOAuthPassword)
        {
            GetNewSettings().usesOAuthPassword = false;
        }
        // Keeps the field in step with the typed secret, which BuildMailServerSettings prefers
        // over the box.
        password = passwordTextBox.SecureText;
        this.UpdateControlState();
        if (!suppressEvents.IsSet())
        {
            SetChanged();
        }
        if (!suppressEvents.IsSet() && otherRadio.Checked)
        {
            this.HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent, "Set Test POP3 or IMAP server and port for incoming mail if needed.", true));
        }
    }

    /// <summary>
    /// Setting Checked fires cbUseTLS_CheckedChanged, which may rewrite the port for custom
    /// servers.
    /// </summary>
    private void SetUseTls(bool useTls)
    {
        cbUseTLS.Checked = useTls;
        cbUseTLS.Refresh();
    }

    private void usernameTextBox_KeyPress(object sender, KeyPressEventArgs e)
    {
        // Enter in the email box moves focus to the password box.
        if (e.KeyChar == (char)Keys.Enter)
        {
            passwordTextBox.Select();
        }
    }

    /// <summary>
    /// Does nothing while suppressed. Otherwise it enables the version combo and on-prem box only
    /// for Exchange and, for custom servers, rewrites the port to the protocol default.
    /// </summary>
    private void ConfigureServerRadioButtons()
    {
        if (suppressEvents.IsSet())
        {
            return;
        }
        serverTypecomboBox.Enabled = exchangeOnPremOnly.Enabled = exchangeRadio.Checked;
        if (!exchangeOnPremOnly.Enabled)
        {
            // A disabled on-prem option is also unticked, so non-Exchange settings never carry it.
            exchangeOnPremOnly.Checked = false;
        }
        if (otherRadio.Checked)
        {
            // Defaults: POP3 with TLS gives 995, anything else with TLS gives 993, POP3 without
            // TLS gives 110, and anything else gives 143. Any port the user typed is replaced.
            if (cbUseTLS.Checked)
            {
                if (popRadio.Checked)
                {
                    portTextBox.Text = "995";
                }
                else
                {
                    portTextBox.Text = "993";
                }
            }
            else if (popRadio.Checked)
            {
                portTextBox.Text = "110";
            }
            else
            {
                portTextBox.Text = "143";
            }
            // Counts as a change even when the port text ends up the same.
            SetChanged();
        }
    }

    /// <summary>
    /// For user-driven calls, replaces the new settings' base state with a fresh one for the
    /// selected type (IMAP, Exchange, otherwise POP3) and marks a change. While suppressed, nothing
    /// is created and the existing state, possibly null, is returned.
    /// </summary>
    public BaseState CreateBaseState()
    {
        if (!suppressEvents.IsSet())
        {
            if (imapRadio.Checked)
            {
                GetNewSettings().m_baseState = new ImapBaseState();
            }
            else if (exchangeRadio.Checked)
            {
                GetNewSettings().m_baseState = new ExchangeState();
            }
            else
            {
                GetNewSettings().m_baseState = new Pop3BaseState();
            }
            SetChanged();
        }
        return GetNewSettings().m_baseState;
    }

    /// <summary>
    /// Validates and relabels the Exchange URL box. Non-Exchange accounts always pass. Exchange
    /// passes when the URL or mailbox box has text, or when the mailbox box is disabled.
    /// </summary>
    private bool GetPortOK()
    {
        if (!exchangeRadio.Checked)
        {
            return true;
        }

        bool ok = false;
        if (exchangeCustomRadio.Checked)
        {
            exchangeServerUrlLabel.Text = "Exchange Server Url";
            exchangeServerUrlTextBox.Enabled = true;
            if (exchangeServerUrlTextBox.Text.Length > 0)
            {
                ok = true;
            }
            else if (!exchangeOnPremOnly.Checked && !this.suppressEvents.IsSet())
            {
                // The hint is written into the URL box itself. That makes the box non-empty, so
                // the nested UpdateControlState fired by TextChanged, and later calls, treat the
                // URL as present.
                this.exchangeServerUrlTextBox.Text = "Click Discover Server details, then check these details are correct";
                HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent,
                 ResourceStringLoader.GetString(2050168238), true));
            }
            else
            {
                HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent,
         "Click button To find/edit exchange server details if using exchange. Leave it blank if already auto-discovered and you wish to auto-discover on every sync.", true));
            }
        }
        else
        {
            exchangeServerUrlLabel.Text = "Mailbox Email Address";
            // The box is disabled when the account's email address contains "autodiscover"; in
            // that case it is cleared and the check passes.
            exchangeServerUrlTextBox.Enabled = !emailAddress.Text.Contains("autodiscover");
            if (!exchangeServerUrlTextBox.Enabled)
            {
                exchangeServerUrlTextBox.Text = string.Empty;
                ok = true;
            }
            else if (exchangeServerUrlTextBox.Text.Length > 0)
            {
                ok = true;
            }
            else if (emailAddress.Text.Length > 0)
            {
                HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent,
                 "Enter Mailbox Email Address if not same as your main email Address!", true));
            }
        }

        return ok;
    }

    /// <summary>
    /// Only makes sure the new settings have a base state, by calling CreateBaseState when none
    /// exists. While suppressed, that call creates nothing.
    /// </summary>
    private void SavePassword()
    {
        log.Debug("SavePassword start");

        if (GetNewSettings().m_baseState == null)
        {
            CreateBaseState();
        }
        log.Debug("SavePassword end");
    }

    /// <summary>
    /// Every flag and state change made by this form is written into the object ProcessMail returns
    /// here.
    /// </summary>
    private AdvancedSearchSettings GetNewSettings()
    {
        return this.processMail.GetNewSettings();
    }

    private void testPassword_Click(object sender, System.EventArgs e)
    {
        // A null argument or NoPromptEventArgs (used by the OAuth path) skips the question; the
        // exact type is compared, so subclasses still prompt.
        if (e != null && e.GetType() != typeof(NoPromptEventArgs))
        {
            bool reset;
            if (this.hasChanges)
            {
                // The question text depends on whether there are unsaved changes; Yes runs
                // ResetPassword before the test.
                reset = MessageBox.Show(ResourceStringLoader.GetString(2050167953), ResourceStringLoader.GetString(2050168593), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            }
            else
            {
                reset = MessageBox.Show(ResourceStringLoader.GetString(2050168698), ResourceStringLoader.GetString(2050168593), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            }
            if (reset)
            {
                log.Info("Resetting password on configuration form close while username still " + this.emailAddress.Text);
                this.ResetPassword();
            }
        }

        // Built after any reset, so if ClearOAuthCache found specs, the password here is its
        // placeholder.
        MailServerSettings settings = this.BuildMailServerSettings();
        // A new helper for each test, with its status updates routed back through
        // HandleProcessMailEvent.
        LogonLogoffHelper logonHelper = new LogonLogoffHelper();
        logonHelper.m_statsUpdater += new LogonLogoffHelper.StatusUpdate(this.HandleProcessMailEvent);
        this.HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent, ResourceStringLoader.GetString(2050168434)));
        // Registers an SMTP factory keyed by username. Any exception is swallowed, which leaves
        // SmtpFactory null, and the worker then reports that.
        if (smtpEnabled.Checked)
        {
            try
            {
                SmtpFactory smtpFactory = new SmtpFactory();
                smtpFactory.MailServerSettings.Add(settings.Username, settings);
                settings.SmtpFactory = smtpFactory;
            }
            catch (Exception)
            {
            }
        }
        // Disabled until the worker's closing sentinel arrives, so only one test runs at a time
        // from this form.
        testButton.Enabled = false;
        ThreadPool.QueueUserWorkItem(state =>
        {
            try
            {
                bool loggedOn = false;
                try
                {
                    // A logon failure is reported with its message and skips the SMTP check;
                    // success clears hasChanges.
                    logonHelper.Logon(settings, false);
                    loggedOn = true;
                    this.hasChanges = false;
                }
                catch (Exception ex)
                {
                    this.HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent, ResourceStringLoader.GetString(2050166625) + ex.Message));
                }
                if (loggedOn && smtpEnabled.Checked)
                {
                    try
                    {
                        // Each SMTP failure, a missing factory or no client returned, is turned
                        // into an exception so the single handler below reports it.
                        if (settings.SmtpFactory == null)
                        {
                            throw new Exception(ResourceStringLoader.GetString(2050166608));
                        }
                        if (settings.SmtpFactory.GetSmtpClient(settings.Username, (Base.StatusUpdate)null, false) == null)
                        {
                            throw new Exception(ResourceStringLoader.GetString(2050166604));
                        }
                    }
                    catch (Exception ex)
                    {
                        this.HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent, ResourceStringLoader.GetString(2050166441) + ex.Message));
                    }
                }
            }
            finally
            {
                // Posted on every exit path of the worker; HandleProcessMailEvent matches this
                // exact text to re-enable the test button.
                this.HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent, "Logon thread finished"));
            }
        });
    }

    private void cbusePasswordFromCredentialManager_CheckedChanged(object sender, System.EventArgs e)
    {
    }

    private void helps_Click(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Runs even while suppressed, so a base state is only ensured for user edits, but the control
    /// state is always recomputed on each edit.
    /// </summary>
    private void portTextBox_TextChanged(object sender, System.EventArgs e)
    {
        SavePassword();
        if (!suppressEvents.IsSet())
        {
            SetChanged();
        }
        UpdateControlState();
    }

    /// <summary>
    /// Same sequence as the port box: ensure a base state, mark user edits and recompute the
    /// control state.
    /// </summary>
    private void serverTextBox_TextChanged(object sender, System.EventArgs e)
    {
        SavePassword();
        if (!suppressEvents.IsSet())
        {
            SetChanged();
        }
        UpdateControlState();
    }

    private void downloadInstallLink_Click(object sender, System.EventArgs e)
    {
        // The help URL is HelpLinks.nd() followed by a resource string.
        OpenUrl(HelpLinks.nd() + ResourceStringLoader.GetString(2050169182));
    }

    private void helpSettings_Known_Click(object sender, System.EventArgs e)
    {
        OpenUrl(HelpLinks.nd() + ResourceStringLoader.GetString(2050169182));
    }

    /// <summary>
    /// Opens the URL through Process.Start. Failures are logged and shown in the status label with
    /// the URL, and are never rethrown.
    /// </summary>
    public void OpenUrl(string url)
    {
        try
        {
            Process.Start(url);
        }
        catch (Exception ex)
        {
            log.Warn(ResourceStringLoader.GetString(2050169166) + url, ex);
            HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent, ResourceStringLoader.GetString(2050168997) + url, false));
        }
    }

    private void panel3_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
    }

    /// <summary>
    /// Wired to the on-prem checkbox; it only marks user changes.
    /// </summary>
    private void exchangeCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
        if (!suppressEvents.IsSet())
        {
            SetChanged();
        }
    }

    /// <summary>
    /// A user toggle of the mailbox radio clears the URL box, and the resulting TextChanged
    /// recomputes the control state.
    /// </summary>
    private void exchangeUserRadio_CheckedChanged(object sender, System.EventArgs e)
    {
        if (!suppressEvents.IsSet())
        {
            SetChanged();

            this.exchangeServerUrlTextBox.Text = "";
        }
    }

    private void exchangeHelpButton_Click(object sender, System.EventArgs e)
    {
        // Passes a resource string to Options.eai.
        AutoAttachmentDownloader.Options.eai(ResourceStringLoader.GetString(2050169081));
    }

    /// <summary>
    /// Always replaces the base state for user changes, so SavePassword then finds one. Ports are
    /// refreshed only when IMAP becomes checked, and UpdateControlState is not called here.
    /// </summary>
    private void imapRadio_CheckedChanged(object sender, System.EventArgs e)
    {
        if (!suppressEvents.IsSet())
        {
            SetChanged();
            CreateBaseState();
            SavePassword();
            if (imapRadio.Checked)
            {
                ConfigureServerRadioButtons();
            }
        }
    }

    /// <summary>
    /// Not gated by suppression: the password is reloaded from the credential manager first, then
    /// UpdateControlState clears it again if Exchange with domain credentials is selected.
    /// </summary>
    private void checkBoxExchangeUserDomain_CheckedChanged(object sender, System.EventArgs e)
    {
        GetPasswordFromCredentialManager();
        ConfigureServerRadioButtons();
        UpdateControlState();
    }

    /// <summary>
    /// Recomputes state without marking a change, because GetPortOK itself writes into this box.
    /// </summary>
    private void exchangeServerUrlTextBox_TextChanged(object sender, System.EventArgs e)
    {
        UpdateControlState();
    }

    private void exchangeCustomRadio_CheckedChanged(object sender, System.EventArgs e)
    {
        if (!suppressEvents.IsSet())
        {
            SetChanged();
        }
        // Updates the URL label and box for the newly chosen mode.
        GetPortOK();
    }

    private void smtpEnabled_CheckedChanged(object sender, System.EventArgs e)
    {
        if (!suppressEvents.IsSet())
        {
            // Builds settings on every user toggle, so an unparsable port makes this handler
            // throw.
            MailServerSettings settings = BuildMailServerSettings();
            // Enabling SMTP on a Hotmail account that has OAuth specs asks a question. OK blanks
            // the password and clears the OAuth flag; Cancel keeps the token.
            if (smtpEnabled.Checked && settings.OAuthClientSpecs != null && settings.KnownMailServer == KnownMailServer.HOTMAIL && MessageBox.Show(ResourceStringLoader.GetString(2050169271), ResourceStringLoader.GetString(2050169208), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
            {
                SetPasswordTextBoxesToSecureString(Base.StringToSecureString(string.Empty));
                GetNewSettings().usesOAuthPassword = false;
            }
        }
        // Runs even while suppressed, so the SMTP group's enabled state always follows the tick.
        UpdateControlState();
    }

    private void clearOAuthCacheFile_Click(object sender, System.EventArgs e)
    {
        try
        {
            // Starts the resource-named program with the settings folder for the current mode as
            // its argument. Failures are logged and shown in a message box.
            Process.Start(ResourceStringLoader.GetString(2050167162), SettingsManager.GetSettingsFolder(serviceMode));
        }
        catch (Exception ex)
        {
            log.Error(ResourceStringLoader.GetString(2050167145), ex);
            MessageBox.Show(ResourceStringLoader.GetString(2050166970) + ex.Message);
        }
    }

    private void logButton_Click(object sender, System.EventArgs e)
    {
        try
        {
            string folder;
            // Holding Ctrl opens the executable's folder; otherwise a resource-named subfolder of
            // the temp path is used. Every failure is ignored.
            if (Control.ModifierKeys == Keys.Control)
            {
                folder = Path.GetDirectoryName(Application.ExecutablePath);
            }
            else
            {
                folder = Path.GetTempPath();
                folder = Path.Combine(folder, ResourceStringLoader.GetString(2050166940));
            }
            Process.Start(ResourceStringLoader.GetString(2050167162), folder);
        }
        catch (Exception)
        {
        }
    }

    private void emailAddress_TextChanged(object sender, System.EventArgs e)
    {
        // Programmatic changes are ignored, so loading settings does not wipe the password below.
        if (suppressEvents.IsSet())
        {
            return;
        }
        // Each keystroke re-detects the provider, which may reload its defaults through the radio
        // handlers.
        DetermineServerType();
        serverGroup.Refresh();
        // The password controls are unlocked as soon as there is an address.
        if (emailAddress.Text.Length > 0 && !passwordTextBox.Enabled)
        {
            passwordTextBox.Enabled = true;
            cbusePasswordFromCredentialManager.Enabled = true;
        }
        // A stored password belongs to the previous address, so it is dropped on every edit.
        ClearPassword();
        ConfigureServerRadioButtons();
        UpdateControlState();
    }

    private void usernameTextBox_Leave(object sender, System.EventArgs e)
    {
        if (processMail != null)
        {
            // Clears ProcessMail's state whenever focus leaves the email box.
            processMail.ResetState();
        }
        // For an unrecognised, non-empty address outside suppression, custom server mode is
        // chosen, focus moves to the password and host and port are emptied for the user to fill
        // in.
        if (!DetermineServerType() && emailAddress.Text.Length > 0 && !suppressEvents.IsSet())
        {
            otherRadio.Checked = true;
            otherRadio.Refresh();
            passwordTextBox.Focus();
            serverTextBox.Text = null;
            portTextBox.Text = null;
        }
        // IMAP and POP3 accounts with no password get a prompt in the status label.
        if (UsingYCE())
        {
            if (passwordTextBox.Text == null || passwordTextBox.Text.Length == 0)
            {
                HandleProcessMailEvent(new BaseEvent(ProcessMailEventType.PopUpEvent, ResourceStringLoader.GetString(2050167331), true));
            }
        }
    }

    private void clipboardButton_Click(object sender, System.EventArgs e)
    {
        // Shows the full status text in a message box, which helps when the label is clipped.
        MessageBox.Show(lblStatus.Text, ResourceStringLoader.GetString(2050168961), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    private void OnClose(object sender, FormClosingEventArgs e)
    {
        // Only an OK close with unsaved changes asks; answering No cancels the close. Cancel
        // closes without asking.
        if (this.DialogResult == DialogResult.OK && this.hasChanges && MessageBox.Show(ResourceStringLoader.GetString(2050168860), ResourceStringLoader.GetString(2050169685), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.No)
        {
            e.Cancel = true;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Disposes the designer container, which owns the tooltip, before the base form.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeControls()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MailAccountSettingsForm));
        // Empty secret assigned to the password box as its initial SecureText.
        System.Security.SecureString secureString2 = new System.Security.SecureString();
        this.tabControl1 = new System.Windows.Forms.TabControl();
        this.tabPage1 = new System.Windows.Forms.TabPage();
        this.emailServerGroup = new System.Windows.Forms.GroupBox();
        this.exchangeHelpButton = new System.Windows.Forms.Button();
        this.exchangeOnPremOnly = new System.Windows.Forms.CheckBox();
        this.serverTypecomboBox = new System.Windows.Forms.ComboBox();
        this.exchangeRadio = new System.Windows.Forms.RadioButton();
        this.popRadio = new System.Windows.Forms.RadioButton();
        this.imapRadio = new System.Windows.Forms.RadioButton();
        this.exchangeGroup = new System.Windows.Forms.GroupBox();
        this.exchangeImpersonate = new System.Windows.Forms.CheckBox();
        this.exchangeServerUrlLabel = new System.Windows.Forms.Label();
        this.exchangeDomainLabel = new System.Windows.Forms.Label();
        this.domainTextBox = new System.Windows.Forms.TextBox();
        this.checkBoxExchangeUserDomain = new System.Windows.Forms.CheckBox();
        this.exchangeServerUrlTextBox = new System.Windows.Forms.TextBox();
        this.exchangeCustomRadio = new System.Windows.Forms.RadioButton();
        this.exchangeUserRadio = new System.Windows.Forms.RadioButton();
        this.serverGroup = new System.Windows.Forms.GroupBox();
        this.helpSettings_Known = new System.Windows.Forms.Button();
        this.otherRadio = new System.Windows.Forms.RadioButton();
        this.yahooRadio = new System.Windows.Forms.RadioButton();
        this.cbUseTLS = new System.Windows.Forms.CheckBox();
        this.portLabel = new System.Windows.Forms.Label();
        this.serverLabel = new System.Windows.Forms.Label();
        this.portTextBox = new System.Windows.Forms.TextBox();
        this.serverTextBox = new System.Windows.Forms.TextBox();
        this.icloudRadio = new System.Windows.Forms.RadioButton();
        this.gmailRadio = new System.Windows.Forms.RadioButton();
        this.outlookRadio = new System.Windows.Forms.RadioButton();
        this.tabPage2 = new System.Windows.Forms.TabPage();
        this.smtpEnabled = new System.Windows.Forms.CheckBox();
        this.groupBox2 = new System.Windows.Forms.GroupBox();
        this.smtpUseTls = new System.Windows.Forms.CheckBox();
        this.label8 = new System.Windows.Forms.Label();
        this.label9 = new System.Windows.Forms.Label();
        this.portSmtp = new System.Windows.Forms.NumericUpDown();
        this.host = new System.Windows.Forms.TextBox();
        this.clearOAuthCacheFile = new System.Windows.Forms.Button();
        this.logButton = new System.Windows.Forms.Button();
        this.showDiagnosticLog = new System.Windows.Forms.CheckBox();
        this.cbusePasswordFromCredentialManager = new System.Windows.Forms.CheckBox();
        this.statusLabel = new System.Windows.Forms.Label();
        this.PasswordLabel = new System.Windows.Forms.Label();
        this.passwordGroup = new System.Windows.Forms.GroupBox();
        this.downloadInstallLink = new System.Windows.Forms.Button();
        this.emailAddress = new System.Windows.Forms.TextBox();
        this.cancelButton = new System.Windows.Forms.Button();
        this.okButton = new System.Windows.Forms.Button();
        this.panel3 = new System.Windows.Forms.Panel();
        this.clipboardButton = new System.Windows.Forms.Button();
        this.lblStatus = new System.Windows.Forms.Label();
        this.label11 = new System.Windows.Forms.Label();
        this.testButton = new System.Windows.Forms.Button();
        this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
        this.passwordTextBox = new SecurePasswordTextBox.SecureTextBox();
        // Layout is suspended while controls are added and positioned, then resumed once at the
        // end.
        this.tabControl1.SuspendLayout();
        this.tabPage1.SuspendLayout();
        this.emailServerGroup.SuspendLayout();
        this.exchangeGroup.SuspendLayout();
        this.serverGroup.SuspendLayout();
        this.tabPage2.SuspendLayout();
        this.groupBox2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.portSmtp)).BeginInit();
        this.passwordGroup.SuspendLayout();
        this.panel3.SuspendLayout();
        this.SuspendLayout();
        // 
        // tabControl1
        // 
        this.tabControl1.Controls.Add(this.tabPage1);
        this.tabControl1.Controls.Add(this.tabPage2);
        this.tabControl1.Location = new System.Drawing.Point(6, 106);
        this.tabControl1.Name = "tabControl1";
        this.tabControl1.SelectedIndex = 0;
        this.tabControl1.Size = new System.Drawing.Size(588, 228);
        this.tabControl1.TabIndex = 0;
        // 
        // tabPage1
        // 
        this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
        this.tabPage1.Controls.Add(this.emailServerGroup);
        this.tabPage1.Controls.Add(this.exchangeGroup);
        this.tabPage1.Controls.Add(this.serverGroup);
        this.tabPage1.Location = new System.Drawing.Point(4, 22);
        this.tabPage1.Name = "tabPage1";
        this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
        this.tabPage1.Size = new System.Drawing.Size(580, 202);
        this.tabPage1.TabIndex = 5;
        this.tabPage1.Text = "Email Server";
        // 
        // emailServerGroup
        // 
        this.emailServerGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.emailServerGroup.Controls.Add(this.exchangeHelpButton);
        this.emailServerGroup.Controls.Add(this.exchangeOnPremOnly);
        this.emailServerGroup.Controls.Add(this.serverTypecomboBox);
        this.emailServerGroup.Controls.Add(this.exchangeRadio);
        this.emailServerGroup.Controls.Add(this.popRadio);
        this.emailServerGroup.Controls.Add(this.imapRadio);
        this.emailServerGroup.Location = new System.Drawing.Point(3, 29);
        this.emailServerGroup.Name = "emailServerGroup";
        this.emailServerGroup.Size = new System.Drawing.Size(243, 141);
        this.emailServerGroup.TabIndex = 33;
        this.emailServerGroup.TabStop = false;
        this.emailServerGroup.Text = "Incoming Email Server Type";
        // 
        // exchangeHelpButton
        // 
        this.exchangeHelpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.exchangeHelpButton.Location = new System.Drawing.Point(134, 108);
        this.exchangeHelpButton.Name = "clearExchangeCache";
        this.exchangeHelpButton.Size = new System.Drawing.Size(19, 21);
        this.exchangeHelpButton.TabIndex = 14;
        this.exchangeHelpButton.Text = "?";
        this.exchangeHelpButton.UseVisualStyleBackColor = true;
        this.exchangeHelpButton.Click += new System.EventHandler(this.exchangeHelpButton_Click);
        // 
        // exchangeOnPremOnly
        // 
        this.exchangeOnPremOnly.AutoSize = true;
        this.exchangeOnPremOnly.Location = new System.Drawing.Point(30, 112);
        this.exchangeOnPremOnly.Name = "exchangeForceDomain";
        this.exchangeOnPremOnly.Size = new System.Drawing.Size(98, 17);
        this.exchangeOnPremOnly.TabIndex = 9;
        this.exchangeOnPremOnly.Text = "Server > 2007?";
        this.toolTip1.SetToolTip(this.exchangeOnPremOnly, "recommended for Exchange Server versions > 2007");
        this.exchangeOnPremOnly.UseVisualStyleBackColor = true;
        // The on-prem checkbox is wired to exchangeCheckBox_CheckedChanged, which only marks
        // changes.
        this.exchangeOnPremOnly.CheckedChanged += new System.EventHandler(this.exchangeCheckBox_CheckedChanged);
        // 
        // serverTypecomboBox
        // 
        this.serverTypecomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.serverTypecomboBox.FormattingEnabled = true;
        this.serverTypecomboBox.Location = new System.Drawing.Point(30, 84);
        this.serverTypecomboBox.Name = "serverTypecomboBox";
        this.serverTypecomboBox.Size = new System.Drawing.Size(195, 21);
        // Sorting is what makes the constructor's "last index" selection pick the entry that sorts
        // last.
        this.serverTypecomboBox.Sorted = true;
        this.serverTypecomboBox.TabIndex = 3;
        // 
        // exchangeRadio
        // 
        this.exchangeRadio.AutoSize = true;
        this.exchangeRadio.Location = new System.Drawing.Point(10, 62);
        this.exchangeRadio.Name = "exchangeRadio";
        this.exchangeRadio.Size = new System.Drawing.Size(152, 17);
        this.exchangeRadio.TabIndex = 2;
        this.exchangeRadio.Text = "Microsoft Exchange (EWS)";
        this.exchangeRadio.UseVisualStyleBackColor = true;
        this.exchangeRadio.CheckedChanged += new System.EventHandler(this.exchangeRadio_CheckedChanged);
        // 
        // popRadio
        // 
        this.popRadio.AutoSize = true;
        this.popRadio.Location = new System.Drawing.Point(10, 39);
        this.popRadio.Name = ResourceStringLoader.GetString(2050170233);
        this.popRadio.Size = new System.Drawing.Size(227, 17);
        this.popRadio.TabIndex = 1;
        this.popRadio.Text = ResourceStringLoader.GetString(2050170195);
        this.popRadio.UseVisualStyleBackColor = true;
        this.popRadio.CheckedChanged += new System.EventHandler(this.popRadio_CheckedChanged);
        // 
        // imapRadio
        // 
        this.imapRadio.AutoSize = true;
        // IMAP is the starting protocol until settings or the user choose another.
        this.imapRadio.Checked = true;
        this.imapRadio.Location = new System.Drawing.Point(10, 16);
        this.imapRadio.Name = ResourceStringLoader.GetString(2050170017);
        this.imapRadio.Size = new System.Drawing.Size(51, 17);
        this.imapRadio.TabIndex = 0;
        this.imapRadio.TabStop = true;
        this.imapRadio.Text = ResourceStringLoader.GetString(2050170011);
        this.imapRadio.UseVisualStyleBackColor = true;
        this.imapRadio.CheckedChanged += new System.EventHandler(this.imapRadio_CheckedChanged);
        // 
        // exchangeGroup
        // 
        this.exchangeGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.exchangeGroup.Controls.Add(this.exchangeImpersonate);
        this.exchangeGroup.Controls.Add(this.exchangeServerUrlLabel);
        this.exchangeGroup.Controls.Add(this.exchangeDomainLabel);
        this.exchangeGroup.Controls.Add(this.domainTextBox);
        this.exchangeGroup.Controls.Add(this.checkBoxExchangeUserDomain);
        this.exchangeGroup.Controls.Add(this.exchangeServerUrlTextBox);
        this.exchangeGroup.Controls.Add(this.exchangeCustomRadio);
        this.exchangeGroup.Controls.Add(this.exchangeUserRadio);
        this.exchangeGroup.Location = new System.Drawing.Point(248, 29);
        this.exchangeGroup.Name = "exchangeGroup";
        this.exchangeGroup.Size = new System.Drawing.Size(325, 141);
        this.exchangeGroup.TabIndex = 24;
        this.exchangeGroup.TabStop = false;
        this.exchangeGroup.Text = "Microsoft Exchange EWS";
        // 
        // exchangeImpersonate
        // 
        this.exchangeImpersonate.AutoSize = true;
        this.exchangeImpersonate.Location = new System.Drawing.Point(235, 20);
        this.exchangeImpersonate.Name = "exchangeImpersonate";
        this.exchangeImpersonate.Size = new System.Drawing.Size(84, 17);
        this.exchangeImpersonate.TabIndex = 8;
        this.exchangeImpersonate.Text = ResourceStringLoader.GetString(2050169897);
        this.toolTip1.SetToolTip(this.exchangeImpersonate, ResourceStringLoader.GetString(2050169887));
        this.exchangeImpersonate.UseVisualStyleBackColor = true;
        // 
        // exchangeServerUrlLabel
        // 
        this.exchangeServerUrlLabel.AutoSize = true;
        this.exchangeServerUrlLabel.Location = new System.Drawing.Point(7, 120);
        this.exchangeServerUrlLabel.Name = ResourceStringLoader.GetString(2050170785);
        this.exchangeServerUrlLabel.Size = new System.Drawing.Size(72, 13);
        this.exchangeServerUrlLabel.TabIndex = 7;
        this.exchangeServerUrlLabel.Text = "Mailbox Email Address";
        // 
        // exchangeDomainLabel
        // 
        this.exchangeDomainLabel.AutoSize = true;
        this.exchangeDomainLabel.Location = new System.Drawing.Point(6, 46);
        this.exchangeDomainLabel.Name = ResourceStringLoader.GetString(2050170776);
        this.exchangeDomainLabel.Size = new System.Drawing.Size(89, 13);
        this.exchangeDomainLabel.TabIndex = 6;
        this.exchangeDomainLabel.Text = ResourceStringLoader.GetString(2050170872);
        // 
        // domainTextBox
        // 
        this.domainTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.domainTextBox.Location = new System.Drawing.Point(97, 44);
        this.domainTextBox.MaximumSize = new System.Drawing.Size(400, 20);
        this.domainTextBox.Name = ResourceStringLoader.GetString(2050170832);
        this.domainTextBox.Size = new System.Drawing.Size(222, 20);
        this.domainTextBox.TabIndex = 5;
        this.toolTip1.SetToolTip(this.domainTextBox, ResourceStringLoader.GetString(2050170678));
        // 
        // checkBoxExchangeUserDomain
        // 
        this.checkBoxExchangeUserDomain.AutoSize = true;
        this.checkBoxExchangeUserDomain.Location = new System.Drawing.Point(9, 20);
        this.checkBoxExchangeUserDomain.Name = ResourceStringLoader.GetString(2050170556);
        this.checkBoxExchangeUserDomain.Size = new System.Drawing.Size(219, 17);
        this.checkBoxExchangeUserDomain.TabIndex = 4;
        this.checkBoxExchangeUserDomain.Text = ResourceStringLoader.GetString(2050170496);
        this.toolTip1.SetToolTip(this.checkBoxExchangeUserDomain, ResourceStringLoader.GetString(2050170604));
        this.checkBoxExchangeUserDomain.UseVisualStyleBackColor = true;
        this.checkBoxExchangeUserDomain.CheckedChanged += new System.EventHandler(this.checkBoxExchangeUserDomain_CheckedChanged);
        // 
        // exchangeServerUrlTextBox
        // 
        this.exchangeServerUrlTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.exchangeServerUrlTextBox.Location = new System.Drawing.Point(97, 117);
        this.exchangeServerUrlTextBox.MaximumSize = new System.Drawing.Size(500, 20);
        this.exchangeServerUrlTextBox.Name = ResourceStringLoader.GetString(2050170486);
        this.exchangeServerUrlTextBox.Size = new System.Drawing.Size(222, 20);
        this.exchangeServerUrlTextBox.TabIndex = 3;
        this.exchangeServerUrlTextBox.TextChanged += new System.EventHandler(this.exchangeServerUrlTextBox_TextChanged);
        // 
        // exchangeCustomRadio
        // 
        this.exchangeCustomRadio.AutoSize = true;
        this.exchangeCustomRadio.Location = new System.Drawing.Point(10, 96);
        this.exchangeCustomRadio.Name = ResourceStringLoader.GetString(2050170456);
        this.exchangeCustomRadio.Size = new System.Drawing.Size(182, 17);
        this.exchangeCustomRadio.TabIndex = 2;
        this.exchangeCustomRadio.Text = ResourceStringLoader.GetString(2050170445);
        this.toolTip1.SetToolTip(this.exchangeCustomRadio, resources.GetString(ResourceStringLoader.GetString(2050187668)));
        this.exchangeCustomRadio.UseVisualStyleBackColor = true;
        this.exchangeCustomRadio.CheckedChanged += new System.EventHandler(this.exchangeCustomRadio_CheckedChanged);
        // 
        // exchangeUserRadio
        // 
        this.exchangeUserRadio.AutoSize = true;
        // The mailbox-address mode is the starting Exchange mode; SetSettings switches to the
        // custom URL mode only for non-autodiscover URLs.
        this.exchangeUserRadio.Checked = true;
        this.exchangeUserRadio.Location = new System.Drawing.Point(9, 73);
        this.exchangeUserRadio.Name = ResourceStringLoader.GetString(2050187761);
        this.exchangeUserRadio.Size = new System.Drawing.Size(272, 17);
        this.exchangeUserRadio.TabIndex = 1;
        this.exchangeUserRadio.TabStop = true;
        this.exchangeUserRadio.Text = ResourceStringLoader.GetString(2050187756);
        this.toolTip1.SetToolTip(this.exchangeUserRadio, resources.GetString(ResourceStringLoader.GetString(2050187557)));
        this.exchangeUserRadio.UseVisualStyleBackColor = true;
        this.exchangeUserRadio.CheckedChanged += new System.EventHandler(this.exchangeUserRadio_CheckedChanged);
        // 
        // serverGroup
        // 
        this.serverGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.serverGroup.Controls.Add(this.helpSettings_Known);
        this.serverGroup.Controls.Add(this.otherRadio);
        this.serverGroup.Controls.Add(this.yahooRadio);
        this.serverGroup.Controls.Add(this.cbUseTLS);
        this.serverGroup.Controls.Add(this.portLabel);
        this.serverGroup.Controls.Add(this.serverLabel);
        this.serverGroup.Controls.Add(this.portTextBox);
        this.serverGroup.Controls.Add(this.serverTextBox);
        this.serverGroup.Controls.Add(this.icloudRadio);
        this.serverGroup.Controls.Add(this.gmailRadio);
        this.serverGroup.Controls.Add(this.outlookRadio);
        this.serverGroup.Location = new System.Drawing.Point(248, 29);
        this.serverGroup.Name = "serverGroup";
        this.serverGroup.Size = new System.Drawing.Size(325, 141);
        this.serverGroup.TabIndex = 17;
        this.serverGroup.TabStop = false;
        this.serverGroup.Text = "Known Mail Server";
        // 
        // helpSettings_Known
        // 
        this.helpSettings_Known.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.helpSettings_Known.Location = new System.Drawing.Point(294, 19);
        this.helpSettings_Known.Name = "helpSettings_Known";
        this.helpSettings_Known.Size = new System.Drawing.Size(19, 21);
        this.helpSettings_Known.TabIndex = 24;
        this.helpSettings_Known.Text = "?";
        this.helpSettings_Known.UseVisualStyleBackColor = true;
        this.helpSettings_Known.Click += new System.EventHandler(this.helpSettings_Known_Click);
        // 
        // otherRadio
        // 
        this.otherRadio.AutoSize = true;
        this.otherRadio.Location = new System.Drawing.Point(10, 67);
        this.otherRadio.Name = "otherRadio";
        this.otherRadio.Size = new System.Drawing.Size(203, 17);
        this.otherRadio.TabIndex = 23;
        this.otherRadio.Text = "Other server e.g. mailbox.gov.au MessageOne";
        this.otherRadio.UseVisualStyleBackColor = true;
        this.otherRadio.CheckedChanged += new System.EventHandler(this.otherRadio_CheckedChanged);
        // 
        // yahooRadio
        // 
        this.yahooRadio.AutoSize = true;
        this.yahooRadio.Location = new System.Drawing.Point(9, 21);
        this.yahooRadio.Name = ResourceStringLoader.GetString(2050187519);
        this.yahooRadio.Size = new System.Drawing.Size(87, 17);
        this.yahooRadio.TabIndex = 22;
        this.yahooRadio.Text = ResourceStringLoader.GetString(2050187476);
        this.yahooRadio.UseVisualStyleBackColor = true;
        this.yahooRadio.CheckedChanged += new System.EventHandler(this.yahooRadio_CheckedChanged);
        // 
        // cbUseTLS
        // 
        this.cbUseTLS.AutoSize = true;
        // TLS starts ticked and disabled; ConfigureServers enables it only for custom servers.
        this.cbUseTLS.Checked = true;
        this.cbUseTLS.CheckState = System.Windows.Forms.CheckState.Checked;
        this.cbUseTLS.Enabled = false;
        this.cbUseTLS.Location = new System.Drawing.Point(131, 116);
        this.cbUseTLS.Name = "cbUseTLS";
        this.cbUseTLS.Size = new System.Drawing.Size(134, 17);
        this.cbUseTLS.TabIndex = 9;
        this.cbUseTLS.TabStop = false;
        this.cbUseTLS.Text = "Use TLS/SSL encryption";
        this.cbUseTLS.UseVisualStyleBackColor = true;
        this.cbUseTLS.CheckedChanged += new System.EventHandler(this.cbUseTLS_CheckedChanged);
        // 
        // portLabel
        // 
        this.portLabel.AutoSize = true;
        this.portLabel.Enabled = false;
        this.portLabel.Location = new System.Drawing.Point(26, 116);
        this.portLabel.Name = "portLabel";
        this.portLabel.Size = new System.Drawing.Size(26, 13);
        this.portLabel.TabIndex = 21;
        this.portLabel.Text = "Post";
        // 
        // serverLabel
        // 
        this.serverLabel.AutoSize = true;
        this.serverLabel.Enabled = false;
        this.serverLabel.Location = new System.Drawing.Point(26, 94);
        this.serverLabel.Name = "serverLabel";
        this.serverLabel.Size = new System.Drawing.Size(29, 13);
        this.serverLabel.TabIndex = 20;
        this.serverLabel.Text = "Host";
        // 
        // portTextBox
        // 
        this.portTextBox.Enabled = false;
        this.portTextBox.Location = new System.Drawing.Point(65, 114);
        this.portTextBox.Name = "portTextBox";
        this.portTextBox.Size = new System.Drawing.Size(60, 20);
        this.portTextBox.TabIndex = 8;
        this.portTextBox.Text = "993";
        this.portTextBox.TextChanged += new System.EventHandler(this.portTextBox_TextChanged);
        // 
        // serverTextBox
        // 
        this.serverTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.serverTextBox.Enabled = false;
        this.serverTextBox.Location = new System.Drawing.Point(65, 91);
        this.serverTextBox.MaximumSize = new System.Drawing.Size(400, 20);
        this.serverTextBox.MinimumSize = new System.Drawing.Size(115, 20);
        this.serverTextBox.Name = "serverTextBox";
        this.serverTextBox.Size = new System.Drawing.Size(187, 20);
        this.serverTextBox.TabIndex = 7;
        this.serverTextBox.TextChanged += new System.EventHandler(this.serverTextBox_TextChanged);
        // 
        // icloudRadio
        // 
        this.icloudRadio.AutoSize = true;
        this.icloudRadio.Location = new System.Drawing.Point(115, 21);
        this.icloudRadio.Name = ResourceStringLoader.GetString(2050188204);
        this.icloudRadio.Size = new System.Drawing.Size(170, 17);
        this.icloudRadio.TabIndex = 6;
        this.icloudRadio.Text = ResourceStringLoader.GetString(2050188167);
        this.icloudRadio.UseVisualStyleBackColor = true;
        this.icloudRadio.CheckedChanged += new System.EventHandler(this.icloudRadio_CheckedChanged);
        // 
        // gmailRadio
        // 
        this.gmailRadio.AutoSize = true;
        this.gmailRadio.Location = new System.Drawing.Point(115, 41);
        this.gmailRadio.Name = ResourceStringLoader.GetString(2050188264);
        this.gmailRadio.Size = new System.Drawing.Size(46, 17);
        this.gmailRadio.TabIndex = 5;
        this.gmailRadio.Text = ResourceStringLoader.GetString(2050188253);
        this.gmailRadio.UseVisualStyleBackColor = true;
        this.gmailRadio.CheckedChanged += new System.EventHandler(this.gmailRadio_CheckedChanged);
        // 
        // outlookRadio
        // 
        this.outlookRadio.AutoSize = true;
        this.outlookRadio.Location = new System.Drawing.Point(9, 42);
        this.outlookRadio.Name = ResourceStringLoader.GetString(2050188235);
        this.outlookRadio.Size = new System.Drawing.Size(51, 17);
        this.outlookRadio.TabIndex = 4;
        this.outlookRadio.Text = ResourceStringLoader.GetString(2050188066);
        this.outlookRadio.UseVisualStyleBackColor = true;
        this.outlookRadio.CheckedChanged += new System.EventHandler(this.outlookRadio_CheckedChanged);
        // 
        // tabPage2
        // 
        this.tabPage2.BackColor = System.Drawing.SystemColors.Control;
        this.tabPage2.Controls.Add(this.smtpEnabled);
        this.tabPage2.Controls.Add(this.groupBox2);
        this.tabPage2.Location = new System.Drawing.Point(4, 22);
        this.tabPage2.Name = "tabPage2";
        this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
        this.tabPage2.Size = new System.Drawing.Size(580, 202);
        this.tabPage2.TabIndex = 6;
        this.tabPage2.Text = "Mail Relay (SMTP)";
        // 
        // smtpEnabled
        // 
        this.smtpEnabled.AutoSize = true;
        this.smtpEnabled.Location = new System.Drawing.Point(41, 36);
        this.smtpEnabled.Name = "smtpEnabled";
        this.smtpEnabled.Size = new System.Drawing.Size(59, 17);
        this.smtpEnabled.TabIndex = 5;
        this.smtpEnabled.Text = "Enable";
        this.smtpEnabled.UseVisualStyleBackColor = true;
        this.smtpEnabled.CheckedChanged += new System.EventHandler(this.smtpEnabled_CheckedChanged);
        // 
        // groupBox2
        // 
        this.groupBox2.Controls.Add(this.smtpUseTls);
        this.groupBox2.Controls.Add(this.label8);
        this.groupBox2.Controls.Add(this.label9);
        this.groupBox2.Controls.Add(this.portSmtp);
        this.groupBox2.Controls.Add(this.host);
        this.groupBox2.Location = new System.Drawing.Point(41, 59);
        this.groupBox2.Name = "groupBox2";
        this.groupBox2.Size = new System.Drawing.Size(493, 73);
        this.groupBox2.TabIndex = 0;
        this.groupBox2.TabStop = false;
        this.groupBox2.Text = "Custom Outgoing Email Server (SMTP)";
        // 
        // smtpUseTls
        // 
        this.smtpUseTls.AutoSize = true;
        this.smtpUseTls.Checked = true;
        this.smtpUseTls.CheckState = System.Windows.Forms.CheckState.Checked;
        this.smtpUseTls.Location = new System.Drawing.Point(91, 45);
        this.smtpUseTls.Name = "cbUseTls";
        this.smtpUseTls.Size = new System.Drawing.Size(68, 17);
        this.smtpUseTls.TabIndex = 4;
        this.smtpUseTls.Text = ResourceStringLoader.GetString(2050188022);
        this.smtpUseTls.UseVisualStyleBackColor = true;
        // 
        // label8
        // 
        this.label8.AutoSize = true;
        this.label8.Location = new System.Drawing.Point(293, 22);
        this.label8.Name = "label8";
        this.label8.Size = new System.Drawing.Size(26, 13);
        this.label8.TabIndex = 3;
        this.label8.Text = "Post";
        // 
        // label9
        // 
        this.label9.AutoSize = true;
        this.label9.Location = new System.Drawing.Point(56, 22);
        this.label9.Name = "label9";
        this.label9.Size = new System.Drawing.Size(29, 13);
        this.label9.TabIndex = 2;
        this.label9.Text = "Host";
        // 
        // portSmtp
        // 
        this.portSmtp.Location = new System.Drawing.Point(328, 20);
        // The decimal(int[]) form takes low, middle and high 32-bit parts plus flags, so this is a
        // range of 1 to 100000 with a default of 587.
        this.portSmtp.Maximum = new decimal(new int[] {
        100000,
        0,
        0,
        0});
        this.portSmtp.Minimum = new decimal(new int[] {
        1,
        0,
        0,
        0});
        this.portSmtp.Name = "portSmtp";
        this.portSmtp.Size = new System.Drawing.Size(64, 20);
        this.portSmtp.TabIndex = 1;
        this.portSmtp.Value = new decimal(new int[] {
        587,
        0,
        0,
        0});
        // 
        // host
        // 
        this.host.Location = new System.Drawing.Point(91, 19);
        this.host.Name = "host";
        this.host.Size = new System.Drawing.Size(196, 20);
        this.host.TabIndex = 0;
        // 
        // clearOAuthCacheFile
        // 
        this.clearOAuthCacheFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.clearOAuthCacheFile.Location = new System.Drawing.Point(482, 24);
        this.clearOAuthCacheFile.Name = "clearOAuthCacheFile";
        this.clearOAuthCacheFile.Size = new System.Drawing.Size(102, 22);
        this.clearOAuthCacheFile.TabIndex = 37;
        this.clearOAuthCacheFile.Text = "AuthToken Folder";
        this.clearOAuthCacheFile.UseVisualStyleBackColor = true;
        this.clearOAuthCacheFile.Click += new System.EventHandler(this.clearOAuthCacheFile_Click);
        // 
        // logButton
        // 
        this.logButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.logButton.Location = new System.Drawing.Point(482, 51);
        this.logButton.Name = "logButton";
        this.logButton.Size = new System.Drawing.Size(102, 22);
        this.logButton.TabIndex = 35;
        this.logButton.Text = "Open Log";
        this.logButton.UseVisualStyleBackColor = true;
        this.logButton.Click += new System.EventHandler(this.logButton_Click);
        // 
        // showDiagnosticLog
        // 
        this.showDiagnosticLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.showDiagnosticLog.AutoSize = true;
        this.showDiagnosticLog.Location = new System.Drawing.Point(484, 83);
        this.showDiagnosticLog.Name = "showDiagnosticLog";
        this.showDiagnosticLog.Size = new System.Drawing.Size(102, 17);
        this.showDiagnosticLog.TabIndex = 34;
        this.showDiagnosticLog.Text = "Diagnostic Log";
        this.showDiagnosticLog.UseVisualStyleBackColor = true;
        this.showDiagnosticLog.CheckedChanged += new System.EventHandler(this.diagnosticLogCheckBox_CheckedChanged);
        // 
        // cbusePasswordFromCredentialManager
        // 
        this.cbusePasswordFromCredentialManager.AutoSize = true;
        // The save-password box starts ticked and disabled until an email address is entered.
        this.cbusePasswordFromCredentialManager.Checked = true;
        this.cbusePasswordFromCredentialManager.CheckState = System.Windows.Forms.CheckState.Checked;
        this.cbusePasswordFromCredentialManager.Enabled = false;
        this.cbusePasswordFromCredentialManager.Location = new System.Drawing.Point(83, 84);
        this.cbusePasswordFromCredentialManager.Name = "cbusePasswordFromCredentialManager";
        this.cbusePasswordFromCredentialManager.Size = new System.Drawing.Size(100, 17);
        this.cbusePasswordFromCredentialManager.TabIndex = 2;
        this.cbusePasswordFromCredentialManager.Text = "Save Password";
        this.cbusePasswordFromCredentialManager.UseVisualStyleBackColor = true;
        this.cbusePasswordFromCredentialManager.CheckedChanged += new System.EventHandler(this.cbusePasswordFromCredentialManager_CheckedChanged);
        // 
        // statusLabel
        // 
        this.statusLabel.AutoSize = true;
        this.statusLabel.Location = new System.Drawing.Point(20, 57);
        this.statusLabel.Name = "statusLabel";
        this.statusLabel.Size = new System.Drawing.Size(53, 13);
        this.statusLabel.TabIndex = 14;
        this.statusLabel.Text = "Password";
        // 
        // PasswordLabel
        // 
        this.PasswordLabel.AutoSize = true;
        this.PasswordLabel.Location = new System.Drawing.Point(26, 30);
        this.PasswordLabel.Name = "PasswordLabel";
        this.PasswordLabel.Size = new System.Drawing.Size(47, 13);
        this.PasswordLabel.TabIndex = 38;
        this.PasswordLabel.Text = "Username";
        // 
        // passwordGroup
        // 
        this.passwordGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.passwordGroup.Controls.Add(this.downloadInstallLink);
        this.passwordGroup.Controls.Add(this.logButton);
        this.passwordGroup.Controls.Add(this.clearOAuthCacheFile);
        this.passwordGroup.Controls.Add(this.emailAddress);
        this.passwordGroup.Controls.Add(this.cancelButton);
        this.passwordGroup.Controls.Add(this.showDiagnosticLog);
        this.passwordGroup.Controls.Add(this.okButton);
        this.passwordGroup.Controls.Add(this.panel3);
        this.passwordGroup.Controls.Add(this.testButton);
        this.passwordGroup.Controls.Add(this.tabControl1);
        this.passwordGroup.Location = new System.Drawing.Point(5, 1);
        this.passwordGroup.Name = "passwordGroup";
        this.passwordGroup.Size = new System.Drawing.Size(596, 406);
        this.passwordGroup.TabIndex = 40;
        this.passwordGroup.TabStop = false;
        this.passwordGroup.Text = "Username & Password";
        // 
        // downloadInstallLink
        // 
        this.downloadInstallLink.Location = new System.Drawing.Point(148, 366);
        this.downloadInstallLink.Name = "downloadInstallLink";
        this.downloadInstallLink.Size = new System.Drawing.Size(136, 34);
        this.downloadInstallLink.TabIndex = 38;
        this.downloadInstallLink.Text = "Install Fabrikam OAuth";
        this.toolTip1.SetToolTip(this.downloadInstallLink, "Fabrikam factors");
        this.downloadInstallLink.UseVisualStyleBackColor = true;
        this.downloadInstallLink.Click += new System.EventHandler(this.downloadInstallLink_Click);
        // 
        // emailAddress
        // 
        this.emailAddress.Location = new System.Drawing.Point(78, 26);
        this.emailAddress.Name = "emailAddress";
        this.emailAddress.Size = new System.Drawing.Size(303, 20);
        this.emailAddress.TabIndex = 35;
        this.toolTip1.SetToolTip(this.emailAddress, "Job or home email address");
        this.emailAddress.TextChanged += new System.EventHandler(this.emailAddress_TextChanged);
        this.emailAddress.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.usernameTextBox_KeyPress);
        this.emailAddress.Leave += new System.EventHandler(this.usernameTextBox_Leave);
        // 
        // cancelButton
        // 
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Location = new System.Drawing.Point(434, 366);
        this.cancelButton.Name = "btnTestUsernamePassword";
        this.cancelButton.Size = new System.Drawing.Size(75, 34);
        this.cancelButton.TabIndex = 34;
        this.cancelButton.Text = "Cancel";
        this.cancelButton.UseVisualStyleBackColor = true;
        // 
        // okButton
        // 
        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.okButton.Location = new System.Drawing.Point(515, 366);
        this.okButton.Name = "helps";
        this.okButton.Size = new System.Drawing.Size(75, 34);
        this.okButton.TabIndex = 33;
        this.okButton.Text = "OK";
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.helps_Click);
        // 
        // panel3
        // 
        this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.panel3.BackColor = System.Drawing.Color.Black;
        this.panel3.Controls.Add(this.clipboardButton);
        this.panel3.Controls.Add(this.lblStatus);
        this.panel3.Controls.Add(this.label11);
        this.panel3.Location = new System.Drawing.Point(7, 340);
        this.panel3.Name = "panel3";
        this.panel3.Size = new System.Drawing.Size(579, 20);
        this.panel3.TabIndex = 32;
        this.panel3.Paint += new System.Windows.Forms.PaintEventHandler(this.panel3_Paint);
        // 
        // clipboardButton
        // 
        this.clipboardButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.clipboardButton.Location = new System.Drawing.Point(557, -1);
        this.clipboardButton.Name = "clipboardButton";
        this.clipboardButton.Size = new System.Drawing.Size(19, 21);
        this.clipboardButton.TabIndex = 13;
        this.clipboardButton.Text = "?";
        this.clipboardButton.UseVisualStyleBackColor = true;
        this.clipboardButton.Click += new System.EventHandler(this.clipboardButton_Click);
        // 
        // lblStatus
        // 
        this.lblStatus.AutoSize = true;
        this.lblStatus.BackColor = System.Drawing.Color.Transparent;
        this.lblStatus.ForeColor = System.Drawing.Color.White;
        this.lblStatus.Location = new System.Drawing.Point(41, 4);
        this.lblStatus.Name = "lblStatus";
        this.lblStatus.Size = new System.Drawing.Size(81, 13);
        this.lblStatus.TabIndex = 5;
        this.lblStatus.Text = ResourceStringLoader.GetString(2050189212);
        // 
        // label11
        // 
        this.label11.AutoSize = true;
        this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.label11.ForeColor = System.Drawing.Color.White;
        this.label11.Location = new System.Drawing.Point(-2, 4);
        this.label11.Name = "label11";
        this.label11.Size = new System.Drawing.Size(51, 13);
        this.label11.TabIndex = 12;
        this.label11.Text = "Status:";
        // 
        // testButton
        // 
        this.testButton.Location = new System.Drawing.Point(6, 366);
        this.testButton.Name = "Ok";
        this.testButton.Size = new System.Drawing.Size(136, 34);
        this.testButton.TabIndex = 1;
        this.testButton.Text = "Reset password";
        this.testButton.UseVisualStyleBackColor = true;
        this.testButton.Click += new System.EventHandler(this.testPassword_Click);
        // 
        // passwordTextBox
        // 
        this.passwordTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        // Disabled until an email address exists; UseSystemPasswordChar takes precedence over
        // PasswordChar.
        this.passwordTextBox.Enabled = false;
        this.passwordTextBox.Location = new System.Drawing.Point(83, 54);
        this.passwordTextBox.MaximumSize = new System.Drawing.Size(400, 20);
        this.passwordTextBox.MinimumSize = new System.Drawing.Size(303, 20);
        this.passwordTextBox.Name = "passwordTextBox";
        this.passwordTextBox.PasswordChar = '*';
        this.passwordTextBox.SecureText = secureString2;
        this.passwordTextBox.Size = new System.Drawing.Size(303, 20);
        this.passwordTextBox.TabIndex = 1;
        this.passwordTextBox.UseSystemPasswordChar = true;
        this.passwordTextBox.TextChanged += new System.EventHandler(this.passwordTextBox_TextChanged);
        // 
        // ConfigurationForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(613, 419);
        // The password box, its label and the save box sit directly on the form, outside
        // passwordGroup, and are layered over it.
        this.Controls.Add(this.PasswordLabel);
        this.Controls.Add(this.passwordTextBox);
        this.Controls.Add(this.cbusePasswordFromCredentialManager);
        this.Controls.Add(this.statusLabel);
        this.Controls.Add(this.passwordGroup);
        this.Name = "ConfigurationForm";
        this.Text = "Server & Account Settings";
        // Routes every close attempt through OnClose's unsaved-changes check.
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClose);
        this.tabControl1.ResumeLayout(false);
        this.tabPage1.ResumeLayout(false);
        this.emailServerGroup.ResumeLayout(false);
        this.emailServerGroup.PerformLayout();
        this.exchangeGroup.ResumeLayout(false);
        this.exchangeGroup.PerformLayout();
        this.serverGroup.ResumeLayout(false);
        this.serverGroup.PerformLayout();
        this.tabPage2.ResumeLayout(false);
        this.tabPage2.PerformLayout();
        this.groupBox2.ResumeLayout(false);
        this.groupBox2.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.portSmtp)).EndInit();
        this.passwordGroup.ResumeLayout(false);
        this.passwordGroup.PerformLayout();
        this.panel3.ResumeLayout(false);
        this.panel3.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private System.ComponentModel.IContainer components;
    private TabControl tabControl1;
    private TabPage tabPage1;
    private GroupBox exchangeGroup;
    private Label exchangeServerUrlLabel;
    private Label exchangeDomainLabel;
    private TextBox domainTextBox;
    private CheckBox checkBoxExchangeUserDomain;
    private TextBox exchangeServerUrlTextBox;
    private RadioButton exchangeCustomRadio;
    private RadioButton exchangeUserRadio;
    private Button clearOAuthCacheFile;
    private Button logButton;
    private CheckBox showDiagnosticLog;
    private GroupBox emailServerGroup;
    private ComboBox serverTypecomboBox;
    private RadioButton exchangeRadio;
    private RadioButton popRadio;
    private RadioButton imapRadio;
    private GroupBox serverGroup;
    private RadioButton otherRadio;
    private RadioButton yahooRadio;
    private CheckBox cbUseTLS;
    private Label portLabel;
    private Label serverLabel;
    private TextBox portTextBox;
    private TextBox serverTextBox;
    private RadioButton icloudRadio;
    private RadioButton gmailRadio;
    private RadioButton outlookRadio;
    /// <summary>
    /// Exposes SecureText alongside Text; the code keeps the secret in SecureText and shows only
    /// asterisks in Text.
    /// </summary>
    private SecurePasswordTextBox.SecureTextBox passwordTextBox;
    private CheckBox cbusePasswordFromCredentialManager;
    private Label statusLabel;
    private Label PasswordLabel;
    private GroupBox passwordGroup;
    private Button testButton;
    private Button cancelButton;
    private Button okButton;
    private Panel panel3;
    private Label lblStatus;
    private Label label11;
    private TextBox emailAddress;
    private TabPage tabPage2;
    private GroupBox groupBox2;
    private Label label8;
    private Label label9;
    private NumericUpDown portSmtp;
    private TextBox host;
    private CheckBox smtpUseTls;
    private CheckBox smtpEnabled;
    private ToolTip toolTip1;
    private CheckBox exchangeImpersonate;
    private Button downloadInstallLink;
    private Button clipboardButton;
    private CheckBox exchangeOnPremOnly;
    private Button exchangeHelpButton;
    private Button helpSettings_Known;

    /// <summary>
    /// Marker argument: testPassword_Click compares the exact type to skip its reset question when
    /// a test is started from code.
    /// </summary>
    private sealed class NoPromptEventArgs : EventArgs
    {
        public NoPromptEventArgs()
        {
        }
    }

    /// <summary>
    /// Delegate used by Control.Invoke to re-enter HandleProcessMailEvent on the UI thread.
    /// </summary>
    private delegate void BaseEventHandler(BaseEvent statusEvent);
}
