/*
 * Supplies the Microsoft OAuth 2.0 settings: the common-tenant v2.0 authorization and token
 * endpoints, the client credentials and a fixed two-entry scope list. The constructor takes no
 * options, and nothing in this class changes the scopes after construction.
 */
using MailAttachmentDownloader.OAuth;
using DotNetOpenAuth.OAuth2;
using System;
using System.Collections.Generic;

namespace MailAttachmentDownloader.OAuth
{
    public class OutlookOAuthClientSpecs : OAuthClientSpecs
    {
        private AuthorizationServerDescription asd = new AuthorizationServerDescription()
        {
            AuthorizationEndpoint = new Uri("https://login.microsoftonline.com/common/oauth2/v2.0/authorize"),
            TokenEndpoint = new Uri("https://login.microsoftonline.com/common/oauth2/v2.0/token"),
            ProtocolVersion = ProtocolVersion.V20
        };

        /// <summary>
        /// getScope hands out this same list, not a copy, so changes made by a caller persist on
        /// this instance.
        /// </summary>
        private List<string> scope = new List<string>() { "wl.offline_access", "wl.emails" };


        public OutlookOAuthClientSpecs()
        {            
        }

        public string getClientID()
        {
            return "0000000040158349";
        }

        public string getClientSecret()
        {
            return "YtEUsvPoeIYSb91hCx0zGvcwuOKEJC2h";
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
