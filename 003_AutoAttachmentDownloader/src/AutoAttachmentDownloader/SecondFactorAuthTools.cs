/*
 * Decides, after a failed IMAP login, whether to offer a browser sign-in, and runs it.
 * TriggerSecondFactorAuth first filters the failure event by its status text. It then asks
 * SettingsManager for OAuth client specs and, unless the token has expired, asks the user to
 * confirm. Next it shows an OAuthLoginForm modally over the parent form. It reports the outcome
 * back through the StatusUpdateHandler callback as one or two events. The boolean result tells the
 * caller whether the browser flow was run.
 */
namespace AutoAttachmentDownloader
{
    using log4net;
    using MailAttachmentDownloader;
    using MailAttachmentDownloader.BaseTools;
    using MailAttachmentDownloader.OAuth;
    using MailAttachmentDownloaderApi;
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Triggers a browser based second factor authentication (OAuth) after an
    /// IMAP authentication failure, when the user is able to interact.
    /// </summary>
    public static class SecondFactorAuthTools
    {
        public static readonly ILog logger = LogManager.GetLogger(typeof(SecondFactorAuthTools));

        /// <summary>
        /// BAD_CREDENTIALS and OAUTH_MESSAGE are both matched against incoming status text and
        /// written into the events emitted below; BLOCKED_IPACCESS is only written out, since the
        /// filter repeats its text as a literal.
        /// </summary>
        private static string BAD_CREDENTIALS = "bad credentials";

        private static string OAUTH_MESSAGE = "oauth required";
        
        private static string BLOCKED_IPACCESS = "login blocked";

        /// <summary>
        /// Receives the events produced by the OAuth flow; it is called synchronously on the thread
        /// that called TriggerSecondFactorAuth, after the dialog has closed.
        /// </summary>
        public delegate void StatusUpdateHandler(IProcessMailEvent eventInfo);
        
        /// <summary>
        /// Returns true only when the OAuth dialog was shown, whatever its result. It returns false
        /// when the user cannot interact, the event is not AUTHENTICATION_FAILED, the status text
        /// is filtered out, no OAuth specs are found, the user answers No, or an exception is
        /// thrown.
        /// </summary>
        public static bool TriggerSecondFactorAuth(
            Form parentForm
            , SecondFactorAuthTools.StatusUpdateHandler statUpdate
            , IProcessMailEvent imapEvent
            , string username
            , bool usesOAuthPassword
            , MailServerSettings mailServerSettings
            , bool canUserInteract
            , IntPtr windowHandle
            )
        {
            string host = null;
            if (mailServerSettings != null)
                host = mailServerSettings.Host;
            if (canUserInteract && imapEvent.EventType == ProcessMailEventType.AUTHENTICATION_FAILED)
            {
                // Proceeds on a null status, or on a status that lacks "login blocked" and does
                // not hold both "bad credentials" and "oauth required". The cancel message emitted
                // below holds both phrases, so feeding that status back in returns false without
                // prompting again.
                if (imapEvent.StatusString == null ||
                    ((!imapEvent.StatusString.Contains(BAD_CREDENTIALS) || !imapEvent.StatusString.Contains(OAUTH_MESSAGE))
                    && !imapEvent.StatusString.Contains("login blocked")
                    ))
                {
                    try 
                    {
                        OAuthClientSpecs oauthClientSpecs = SettingsManager.discoverOAuthClientSpecsForSettings(mailServerSettings, canUserInteract, usesOAuthPassword);
                        if(oauthClientSpecs != null)
                        {
                            string message = imapEvent.StatusString == null ? "" : imapEvent.StatusString;
                            DialogResult res;
                            // An expired token skips the question and goes straight to the browser
                            // dialog.
                            if (message.Contains("token has expired"))
                            {
                                res = DialogResult.Yes;
                            } 
                            else
                            {
                                res = MessageBox.Show("IMAP error:" + message + ". This error may be caused by account security fraud detection, try to authenticate via your browser? A dialog will open momentarily.", "Advice", MessageBoxButtons.YesNo, icon: MessageBoxIcon.Question);
                            }
                            if (res == DialogResult.Yes)
                            {
                                IOAuthProvider oauth = oauthClientSpecs.getOAuthProvider();
                                OAuthLoginForm dialog = new OAuthLoginForm(oauthClientSpecs, username, windowHandle);
                                DialogResult diagRes = dialog.ShowDialog(parentForm);
                                // Success needs both an OK result and a non-null refresh token; OK
                                // without a token falls through to the final else branch.
                                if (diagRes == DialogResult.OK && dialog.GetRefreshToken() != null)
                                {
                                    // The token event is sent before the retry event, so the
                                    // receiver has the new credentials stored by the time it
                                    // schedules the retry.
                                    statUpdate(new OAuthCompleteEvent(AuthenticationType.OAUTH_2_0, dialog.GetRefreshToken())); // inform the setting processor the authentication now complete
                                    statUpdate(new BaseEvent(ProcessMailEventType.RETRY_AFTER_POTENTIALLY_REMEDIABLE_FAILURE, "Retry scheduled after OAuth activation.")); //inform the statistics processor that the OAuth process has completed so it can switch strategy, in this case, to go into auto-mode
                                }
                                else if(diagRes == DialogResult.Cancel) 
                                {
                                    statUpdate(new BaseEvent(ProcessMailEventType.AUTHENTICATION_FAILED, OAUTH_MESSAGE + "; " + BAD_CREDENTIALS + ", user cancelled second factor authentication workflow"));
                                }
                                else
                                {
                                    // Any other dialog result ends here; the message also contains
                                    // "login blocked", which makes the filter above reject it on a
                                    // later call.
                                    statUpdate(new BaseEvent(ProcessMailEventType.AUTHENTICATION_FAILED, OAUTH_MESSAGE + "; " + BAD_CREDENTIALS + ", internal error in OAuth fallback (" + BLOCKED_IPACCESS + ")"));
                                }
                                return true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is logged and swallowed, so the method returns false and
                        // the caller handles the failure as if no OAuth were available.
                        logger.Error("error in UI code for user " + username, e);
                    }
                        
                }
            }
            return false;
        }
    }
}
