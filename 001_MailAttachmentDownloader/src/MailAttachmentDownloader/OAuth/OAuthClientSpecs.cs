/*
 * Supplies an OAuth 2 client's ID, secret, DotNetOpenAuth authorization-server description and
 * scope list.
 */
using System.Collections.Generic;
using DotNetOpenAuth.OAuth2;

namespace MailAttachmentDownloader.OAuth
{
    public interface OAuthClientSpecs
    {
        string getClientID();
        string getClientSecret();
        AuthorizationServerDescription getServerDescription();
        List<string> getScope();
    }
}
