/*
 * Holds the outcome of one token request as plain settable properties, filled in by the
 * BuildAuthResult methods of the auth classes.
 */
using System;

namespace Aldator.Azure
{ 
    public class AuthResult
    {
        public bool IsAuthenticated { get; set; }
        public string TenantId { get; set; }
        public string UserId { get; set; }
        public string AccessToken { get; set; }
        public string IdToken { get; set; }
        public string TokenType { get; set; }
        public DateTimeOffset AccessTokenExpiresOn { get; set; }
    }
}
