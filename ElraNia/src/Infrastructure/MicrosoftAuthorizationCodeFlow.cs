using System.Net.Http;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Http;
using Google.Apis.Util.Store;

using Google.Apis.Requests;
using Google.Apis.Services;

namespace ElraNia.Infrastructure
{
    public class MicrosoftAuthorizationCodeFlow : AuthorizationCodeFlow
    {
        public MicrosoftAuthorizationCodeFlow(Initializer initializer) : base(initializer)
        {
        }

        public new class Initializer : AuthorizationCodeFlow.Initializer
        {
            private const string OutlookRevokeTokenUrl = "";
            private const string TokenUrl = "https://login.microsoftonline.com/common/oauth2/v2.0/token";
            private const string AuthorizationUrl = "https://login.microsoftonline.com/common/oauth2/v2.0/authorize";
                
            public Initializer() : this(AuthorizationUrl, TokenUrl, OutlookRevokeTokenUrl)
            {
            }

            /// <summary>
            /// Constructs a new initializer.
            /// </summary>
            /// <param name="authorizationServerUrl">Authorization server url.</param>
            /// <param name="tokenServerUrl">Token server url.</param>
            public Initializer(string authorizationServerUrl, string tokenServerUrl)
                : base(authorizationServerUrl, tokenServerUrl)
            {
            }

     
            /// <summary>
            /// Constructs a new initializer.
            /// </summary>
            /// <param name="authorizationServerUrl">Authorization server URL</param>
            /// <param name="tokenServerUrl">Token server URL</param>
            /// <param name="revokeTokenUrl">Revoke token URL</param>
            protected Initializer(string authorizationServerUrl, string tokenServerUrl, string revokeTokenUrl)
                : base(authorizationServerUrl, tokenServerUrl)
            {
                RevokeTokenUrl = revokeTokenUrl;    
            }

            /// <summary>Gets or sets the revoke token URL.</summary>
            public string RevokeTokenUrl { get; set; }
        }
    }
}
