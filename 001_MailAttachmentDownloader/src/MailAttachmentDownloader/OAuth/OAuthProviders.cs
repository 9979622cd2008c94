using System;
using System.Threading.Tasks;
using MailAttachmentDownloader.BaseTools;
using MailAttachmentDownloaderApi;

namespace MailAttachmentDownloader.OAuth
{
    public enum AuthenticationType { OAUTH_2_0 }

    /// <summary>
    /// The account and refresh token an authorization ended with.
    /// </summary>
    public class OAuthState
    {
        public string Account;
        public string RefreshToken;
    }

    public interface IOAuthProvider { }

    public abstract class OAuthProvider : IOAuthProvider
    {
        public abstract OAuthState refreshState(string refreshToken);

        /// <summary>
        /// The providers keep nothing between sign-ins; the refresh token lives in the password slot.
        /// </summary>
        public virtual void deleteCachedState(string account)
        {
        }
    }

    public static class OAuthClientSpecFactory
    {
        public static bool useEmbeddedBrowser;

        /// <summary>
        /// Gmail accounts sign in with Google's client, Outlook accounts and online Exchange with
        /// Microsoft's; other servers, and any account without the OAuth flag, take a password.
        /// </summary>
        public static OAuthClientSpecs discoverOAuthClientSpecs(bool exchangeOnPremOnly, string host, bool smtpEnabled,
            MailServerType serverType, KnownMailServer knownMailServer, bool canUserInteract, bool usesOAuthPassword)
        {
            if (!usesOAuthPassword)
                return null;
            if (knownMailServer == KnownMailServer.GMAIL || AutoAttachmentDownloader.SettingsManager.isHostGmail(host))
                return new GMailOAuthClientSpecs(smtpEnabled);
            if (knownMailServer == KnownMailServer.HOTMAIL || (serverType == MailServerType.EXCHANGE && !exchangeOnPremOnly))
                return new OutlookOAuthClientSpecs();
            return null;
        }
    }

    /// <summary>
    /// Opens the browser for the client's authorization and turns the code the user copies back
    /// into an OAuthState through EmailOAuthHelper.
    /// </summary>
    public class NonInteractiveOAuthProvider : OAuthProvider
    {
        private readonly OAuthClientSpecs specs;
        private string account;

        public NonInteractiveOAuthProvider(OAuthClientSpecs specs)
        {
            this.specs = specs;
        }

        public Uri getAuthorizationUri(string email)
        {
            return EmailOAuthHelper.getAuthorizationUri(specs, email);
        }

        public bool isLoopbackAddress()
        {
            return false;
        }

        public Task<string> getAuthorizationCodeFromLoopbackAddress()
        {
            return Task.FromResult<string>(null);
        }

        public OAuthState getAuthState(string authCode, string email)
        {
            account = email;
            return new OAuthState { Account = email, RefreshToken = EmailOAuthHelper.getAuthState(specs, authCode).RefreshToken };
        }

        public override OAuthState refreshState(string refreshToken)
        {
            return new OAuthState { Account = account, RefreshToken = EmailOAuthHelper.refreshState(specs, refreshToken).RefreshToken };
        }
    }

    public abstract class InteractiveOAuthProvider : OAuthProvider
    {
        public abstract Task<OAuthState> getAuthStateInteractively(string email, IntPtr windowHandle, bool forceNew);
    }

    public static class OAuthClientSpecsExtensions
    {
        public static OAuthProvider getOAuthProvider(this OAuthClientSpecs specs)
        {
            return new NonInteractiveOAuthProvider(specs);
        }

        public static string getEmailFromState(this OAuthClientSpecs specs, OAuthState state)
        {
            return state == null ? null : state.Account;
        }
    }

    /// <summary>
    /// Tells the settings that a sign-in ended with the refresh token.
    /// </summary>
    public class OAuthCompleteEvent : BaseEvent
    {
        public string RefreshToken;

        public OAuthCompleteEvent(AuthenticationType type, string refreshToken)
            : base(ProcessMailEventType.OAuthComplete, type.ToString())
        {
            RefreshToken = refreshToken;
        }
    }
}
