// Stand-in for Volo.Abp.Account.HttpApi and its sign-in, not served here: signs in the user named by the X-User header.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Volo.Abp.Identity;
using Volo.Abp.Modularity;

namespace Volo.Abp.Account;

public class AbpAccountHttpApiModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // ABP's account HTTP API module adds no authentication scheme; this one makes X-User the
        // default, so naming a user in that header signs in with no password.
        context.Services.AddAuthentication("X-User").AddScheme<AuthenticationSchemeOptions, XUserAuthenticationHandler>("X-User", null);
    }
}

public class XUserAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger,
    UrlEncoder encoder, IdentityStore store) : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        string userName = Request.Headers["X-User"];
        if (userName == null)
            return Task.FromResult(AuthenticateResult.NoResult());
        var user = store.Users.FirstOrDefault(u => u.UserName == userName);
        if (user == null)
            return Task.FromResult(AuthenticateResult.Fail("Unknown user"));
        var claims = store.RolesOf(user).SelectMany(r => r.Permissions).Select(p => new Claim("permission", p))
            .Append(new Claim(ClaimTypes.NameIdentifier, user.Id.ToString()))
            .Append(new Claim(ClaimTypes.Name, user.UserName));
        return Task.FromResult(AuthenticateResult.Success(
            new AuthenticationTicket(new ClaimsPrincipal(new ClaimsIdentity(claims, Scheme.Name)), Scheme.Name)));
    }
}
