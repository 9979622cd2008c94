/*
 * Supplies the Google OAuth 2.0 settings that the client needs: the authorization and token
 * endpoints, the client credentials and the requested scopes. Each instance keeps its own scope
 * list, and the constructor can append one extra scope to it before any caller reads it.
 */
using DotNetOpenAuth.OAuth2;
using System;
using System.Collections.Generic;

namespace MailAttachmentDownloader.OAuth
{
    public class GMailOAuthClientSpecs : OAuthClientSpecs
    {
        private AuthorizationServerDescription asd = new AuthorizationServerDescription()
        {
            AuthorizationEndpoint = new Uri("https://accounts.google.com/o/oauth2/auth"),
            TokenEndpoint = new Uri("https://accounts.google.com/o/oauth2/token"),
            ProtocolVersion = ProtocolVersion.V20
        };

        /// <summary>
        /// getScope returns this list itself, not a copy, so a caller that changes it also changes
        /// what later calls on this instance return.
        /// </summary>
        private List<string> scope = new List<string>() { "https://mail.google.com/", "https://www.googleapis.com/auth/userinfo.email", "https://www.googleapis.com/auth/userinfo.profile" };

        /// <summary>
        /// When smtpEnabled is true, one more scope is appended, giving four scopes instead of
        /// three.
        /// </summary>
        public GMailOAuthClientSpecs(bool smtpEnabled)
        {
            // smtp access scope https://developers.google.com/youtube/v3/guides/authentication
            if (smtpEnabled)
                scope.Add("https://www.googleapis.com/auth/youtube.upload");
        }

        public string getClientID()
        {
            return "857756175203-ccg03mlje1oa8pm7b23p729p8ss41ul3.apps.googleusercontent.com";
        }

        public string getClientSecret()
        {
            return "HpZZUFf9AmxVhuPiu0NYDdZT";
        }

        public AuthorizationServerDescription getServerDescription()
        {
            return asd;
        }


        public List<string> getScope()
        {
            return scope;
        }
    }
}
