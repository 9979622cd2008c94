using MailAttachmentDownloader.OAuth;
using DotNetOpenAuth.OAuth2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace MailAttachmentDownloader.OAuth
{
    public class EmailOAuthHelper
    {
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(EmailOAuthHelper));
        public class NativeApplicationClient : UserAgentClient
        {
            /// <summary>
            /// The callback URL to use when redirecting for authorization.
            /// </summary>
            /// <remarks>
            /// 2.1. Client Identifier, 
            /// https://developers.google.com/accounts/docs/OAuth2InstalledApp#choosingredirecturi
            /// </remarks>
            public const string OutOfBandCallbackUrl = "urn:ietf:wg:oauth:2.0:oob";

            /// <summary>
            /// Initializes a new instance of the <see cref="NativeApplicationClient"/> class.
            /// </summary>
            /// <param name="authorizationServer">The token endpoint URL of the Authorization Server.</param>
            /// <remarks>
            /// When accessing an OAuth 2.0-protected endpoint for a limited-input device or installed application, you need to provide
            /// a ClientIdentifier and ClientSecret in order for Authorization Server's consent page to contain a meaningful
            /// identification of your application.
            /// </remarks>
            public NativeApplicationClient(AuthorizationServerDescription authorizationServer, string clientIdentifier, string clientSecret)
                : base(authorizationServer, clientIdentifier, clientSecret)
            {
            }
            public NativeApplicationClient(AuthorizationServerDescription authorizationServer)
                : this(authorizationServer, null, null)
            {

            }

            /// <summary>
            /// Requests the user's authorization.
            /// </summary>
            /// <param name="scope">The scope of authorizations to request.</param>
            /// <returns>The authorization URL to open in some user agent (e.g. web browser).</returns>
            public Uri RequestUserAuthorization(IEnumerable<string> scope)
            {
                IAuthorizationState authState = new AuthorizationState(scope);
                authState.Callback = new Uri(OutOfBandCallbackUrl);
                return base.RequestUserAuthorization(authState, false, null);
            }

            /// <summary>
            /// Obtains the access token to access the scoped data from the server.
            /// </summary>
            /// <param name="authCode">The authorization code provided by the server to the user.</param>
            /// <param name="authorizationState">The authorization state.  May be null for stateless clients.</param>
            /// <returns>The authorization state that includes the requested access token.</returns>
            public IAuthorizationState ProcessUserAuthorization(string authCode, IAuthorizationState authorizationState)
            {
                if (authorizationState == null)
                {
                    authorizationState = new AuthorizationState(null);
                    authorizationState.Callback = new Uri(OutOfBandCallbackUrl);
                }

                // Give the positional parameter a name for easier reading
                var authorizationCode = authCode;

                // Or extra data, just ignoring it
                var completeUri = "http://ignore.com/?code=" + authorizationCode;
                var callbackUri = new Uri(completeUri);

                return ProcessUserAuthorization(callbackUri, authorizationState);
            }
            /// <summary>
            /// Obtains the access token to access the scoped data from the server.
            /// </summary>
            /// <param name="authCode">The authorization code provided by the server to the user.</param>
            /// <returns>The authorization state that includes the requested access token.</returns>
            public IAuthorizationState ProcessUserAuthorization(string authCode)
            {
                return ProcessUserAuthorization(authCode, null);
            }
        }
        public static Uri getAuthorizationUri(OAuthClientSpecs clientSpecs, string email)
        {
            var client = getClient(clientSpecs);
            Uri emailUri = null;
            emailUri = client.RequestUserAuthorization(clientSpecs.getScope());
            return emailUri;
        }


        /// <summary>
        /// Gets valid tokens for the OAuth2 client. Includes refresh tokens where appropriate.
        /// </summary>
        public static IAuthorizationState getAuthState(OAuthClientSpecs clientSpecs, string authCode)
        {
            var client = getClient(clientSpecs);
            IAuthorizationState state = client.ProcessUserAuthorization(authCode);

            /* refresh the current state if the current AccessToken hasExpired */
            DateTime now = DateTime.UtcNow;
            now = now.Subtract(new TimeSpan(0, 20, 0));

            if (now > state.AccessTokenExpirationUtc)
            {
                if (!client.RefreshAuthorization(state))
                {
                    logger.Error("Cannot expire it!");
                }
            }
            return state;
        }
        public static IAuthorizationState refreshState(OAuthClientSpecs clientSpecs, string refreshToken)
        {
            var client = getClient(clientSpecs);
            var authorizationState = new AuthorizationState(clientSpecs.getScope());
            authorizationState.RefreshToken = refreshToken;
            if (!client.RefreshAuthorization(authorizationState))
            {
                logger.Error("Cannot expire it!");
            }
            return authorizationState;
        }

        private static NativeApplicationClient getClient(OAuthClientSpecs clientSpecs)
        {
            NativeApplicationClient client =
                            new NativeApplicationClient(clientSpecs.getServerDescription(), clientSpecs.getClientID(), clientSpecs.getClientSecret());
            client.ClientCredentialApplicator = ClientCredentialApplicator.PostParameter(clientSpecs.getClientSecret());
            return client;
        }
        public static void openBrowserForEmail(Uri userAuthorizationUri)
        {
            GetDefaultBrowserPath();
            Process.Start(userAuthorizationUri.AbsoluteUri);
        }
        internal static string GetDefaultBrowserPath()
        {
            string browser = string.Empty;
            RegistryKey key = null;
            try
            {
                key = Registry.ClassesRoot.OpenSubKey(@"HTTP\shell\open\command", false);

                //trim off quotes
                browser = key.GetValue(null).ToString().ToLower().Replace("\"", string.Empty);
                if (!browser.EndsWith(".exe"))
                {
                    //get rid of everything after the ".exe"
                    browser = browser.Substring(0, browser.LastIndexOf(".exe") + 4);
                }
            }
            catch (Exception ex)
            {
                browser = string.Format("ERROR: An exception of type: {0} occurred in method: {1} in the following module: {2}", ex.GetType(), ex.TargetSite, string.Empty);
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
            }
            return browser;
        }

    }
}
