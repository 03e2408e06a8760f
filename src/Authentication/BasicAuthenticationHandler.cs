/*
 * Reads HTTP Basic credentials from the Authorization header and passes them to an injected
 * IBasicAuthenticator, whose result becomes this scheme's authentication outcome. The handler only
 * parses: it checks that the header is present and has the Basic prefix, decodes the base64 into
 * UTF-8 text and splits it at the first colon. Checking the credentials is left to the
 * authenticator.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using System.Text.Encodings.Web;
using System.Text;

namespace App.Authentication
{
    public interface IBasicAuthenticator
    {
        Task<AuthenticateResult> AuthenticateCredentialsAsync(string username, string password, string schemeName);
    }

    public class BasicAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        private readonly IBasicAuthenticator _authenticator;

        public BasicAuthenticationHandler(
            IOptionsMonitor<AuthenticationSchemeOptions> options,
            ILoggerFactory logger,
            UrlEncoder encoder,
            ISystemClock clock,
            IBasicAuthenticator authenticator) : base(options, logger, encoder, clock)
        {
            _authenticator = authenticator;
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            // The challenge header is added before any check, so it goes out on success and
            // failure alike.
            Response.Headers.Add("WWW-Authenticate", "Basic");

            if (!Request.Headers.ContainsKey("Authorization"))
                return AuthenticateResult.Fail("Authorization header missing.");

            string authorizationHeader = Request.Headers["Authorization"].ToString();
            string username = "";
            string password = "";

            if (!authorizationHeader.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return AuthenticateResult.Fail("Authorization scheme is not Basic.");

            // Decoded base64 is shorter than its text, which is shorter than the whole header, so
            // this buffer always fits.
            byte[] bytes = new byte[authorizationHeader.Length];
            if (!Convert.TryFromBase64String(authorizationHeader.Substring("Basic ".Length), bytes, out int length))
                return AuthenticateResult.Fail("Authorization header is not valid base64.");

            // A split limit of 2 keeps later colons in the password: "u:p:q" gives username "u"
            // and password "p:q".
            string[] data = Encoding.UTF8.GetString(bytes, 0, length).Split(':', 2);

            // With no colon, both values stay empty strings and are still passed to the
            // authenticator.
            if (data.Length == 2)
            {
                username = data[0];
                password = data[1];
            }

            return await _authenticator.AuthenticateCredentialsAsync(username, password, Scheme.Name);
        }
    }
}
