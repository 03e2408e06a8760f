/*
 * Checks a Basic authentication user name and password against the BasicAuthentication
 * configuration section. The password is compared by its SHA-256 hex digest, not as plain text. On
 * a match it builds a ticket whose principal carries only a name claim under the caller's scheme.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;

namespace App.Authentication;

public class BasicAuthenticator : IBasicAuthenticator
{
    public Task<AuthenticateResult> AuthenticateCredentialsAsync(string username, string password, string schemeName)
    {
        if (username != _configuration["BasicAuthentication:UserName"]
            || HashHelper.ComputeSha256Hex(password) != _configuration["BasicAuthentication:PasswordHash"])
        {
            return Task.FromResult(AuthenticateResult.Fail("Invalid user name or password."));
        }

        // Giving the identity the scheme name as its authentication type makes it count as
        // authenticated, which is what the RequireAuthenticatedUser policy checks.
        var identity = new ClaimsIdentity([new Claim(ClaimTypes.Name, username)], schemeName);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), schemeName)));
    }

    public BasicAuthenticator(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    private readonly IConfiguration _configuration;
}
