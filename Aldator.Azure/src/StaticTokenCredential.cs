/*
 * Wraps one fixed access token and its expiry as an Azure.Core TokenCredential, so clients that
 * take a credential can use a token obtained elsewhere.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Azure.Core;

namespace Aldator.Azure
{
    public class StaticTokenCredential : TokenCredential
    {
        private readonly AccessToken _token;

        public StaticTokenCredential(string token, DateTimeOffset tokenExpiresOn)
        {
            _token = new AccessToken(token, tokenExpiresOn);
        }

        /// <summary>
        /// Returns the same token for any scopes in the request context. Nothing refreshes the
        /// token after it expires.
        /// </summary>
        public override ValueTask<AccessToken> GetTokenAsync(TokenRequestContext requestContext, CancellationToken cancellationToken)
        {
            return new ValueTask<AccessToken>(_token);
        }

        public override AccessToken GetToken(TokenRequestContext requestContext, CancellationToken cancellationToken)
        {
            return _token;
        }
    }
}
