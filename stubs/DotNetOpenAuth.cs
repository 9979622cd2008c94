// Stand-in for DotNetOpenAuth.OAuth2 (a sign-in service's client): it builds the authorization URL
// but reaches no sign-in server, so no code is exchanged for a token and no token is refreshed.
using System;
using System.Collections.Generic;

namespace DotNetOpenAuth.OAuth2
{
    public enum ProtocolVersion { V10, V20 }

    public class AuthorizationServerDescription
    {
        public Uri AuthorizationEndpoint { get; set; }
        public Uri TokenEndpoint { get; set; }
        public ProtocolVersion ProtocolVersion { get; set; }
    }

    public interface IAuthorizationState
    {
        Uri Callback { get; set; }
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
        DateTime? AccessTokenExpirationUtc { get; set; }
    }

    public class AuthorizationState : IAuthorizationState
    {
        public AuthorizationState(IEnumerable<string> scope)
        {
            Scope = new HashSet<string>(scope ?? new string[0]);
        }

        public HashSet<string> Scope { get; }
        public Uri Callback { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? AccessTokenExpirationUtc { get; set; }
    }

    public class ClientCredentialApplicator
    {
        public static ClientCredentialApplicator PostParameter(string secret)
        {
            // The secret is dropped here, as clientSecret is in the UserAgentClient constructor,
            // while the library's applicator sends client_id and client_secret as form parameters
            // of each token request.
            return new ClientCredentialApplicator();
        }
    }

    public class UserAgentClient
    {
        private readonly AuthorizationServerDescription authorizationServer;
        private readonly string clientIdentifier;

        public UserAgentClient(AuthorizationServerDescription authorizationServer, string clientIdentifier, string clientSecret)
        {
            this.authorizationServer = authorizationServer;
            this.clientIdentifier = clientIdentifier;
        }

        public ClientCredentialApplicator ClientCredentialApplicator { get; set; }

        public Uri RequestUserAuthorization(IAuthorizationState authorization, bool implicitResponseType, string state)
        {
            // Scope is read only from the concrete AuthorizationState because this stub's
            // IAuthorizationState has no Scope property, which the library's interface does have.
            var scope = authorization is AuthorizationState full ? string.Join(" ", full.Scope) : string.Empty;
            var query = "response_type=" + (implicitResponseType ? "token" : "code")
                + "&client_id=" + Uri.EscapeDataString(clientIdentifier ?? string.Empty)
                + "&redirect_uri=" + Uri.EscapeDataString(authorization.Callback == null ? string.Empty : authorization.Callback.AbsoluteUri)
                + "&scope=" + Uri.EscapeDataString(scope)
                + (state == null ? string.Empty : "&state=" + Uri.EscapeDataString(state));
            return new UriBuilder(authorizationServer.AuthorizationEndpoint) { Query = query }.Uri;
        }

        public IAuthorizationState ProcessUserAuthorization(Uri callback, IAuthorizationState authorization)
        {
            return authorization;
        }

        public bool RefreshAuthorization(IAuthorizationState authorization)
        {
            return false;
        }
    }
}
