/*
 * Hosts a small web API that signs users in by token and checks their roles. Passwords come from
 * configuration, and users and roles come from UserStore. A client posts a name and password to
 * /login, gets back a token string, and sends it on later requests. /secret and /admin are guarded
 * by Authorize, /me returns the TokenUser resolved from services for the request, and /logout
 * signs out.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Sellaro.AspNetCore.OpenApi.TokenAuthentication;
using Sellaro.AspNetCore.OpenApi.Utilities;
using Sellaro.RedisClient;
using System.Security.Claims;

var builder = WebApplication.CreateBuilder( args );
builder.Services.AddSingleton<IRedisClient>( new RedisClient( builder.Configuration["Redis"] ?? "localhost:6379" ) );
builder.Services.AddControllers();
// The scheme name "token" has to match the default scheme given to AddAuthentication and the name
// the tests use to configure TokenAuthenticationSchemeOptions.
builder.Services.AddAuthentication( "token" ).AddToken<UserStore, TokenUser>( "token", o => o.LoginUrl = "/login" );

var app = builder.Build();
// Authentication must run before authorization, so that the Authorize attributes see the signed-in
// user.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

public class UserStore : IUserStore<TokenUser>
{
    /// <summary>
    /// Only these two names resolve to users, so any other name gives null from GetUser, even when
    /// it has a configured password.
    /// </summary>
    private static readonly Dictionary<String, String> Roles = new() { ["alice"] = "admin", ["bob"] = "user" };

    public TokenUser GetUser( String userName )
    {
        return Roles.TryGetValue( userName, out var role ) ? new TokenUser() { Name = userName, Role = role } : null;
    }

    public TokenUser GetAnonymous()
    {
        // No Role is set here; the tests show /me returns this user when a request has no token.
        return new TokenUser() { Name = "anonymous" };
    }
}

[ApiController]
public class AccountController : ControllerBase
{
    [HttpPost( "/login" )]
    public async Task<ActionResult<String>> Login( String name, String password, [FromServices] IConfiguration configuration )
    {
        // The null check is needed: for a name with no Passwords entry, both sides would be null
        // and the comparison alone would let the request through.
        if( password == null || password != configuration[$"Passwords:{name}"] )
        {
            return this.Unauthorized();
        }
        // Only a name claim is set; GetToken then reads the token from this same HttpContext, so
        // the two calls must stay in this order.
        await this.HttpContext.SignInAsync( new ClaimsPrincipal( new ClaimsIdentity( new[] { new Claim( ClaimTypes.Name, name ) }, "token" ) ) );
        return this.HttpContext.GetToken();
    }

    [HttpGet( "/me" )]
    public TokenUser Me( [FromServices] TokenUser user )
    {
        return user;
    }

    [Authorize]
    [HttpGet( "/secret" )]
    public String Secret()
    {
        return $"hello {this.User.Identity.Name}";
    }

    [Authorize( Roles = "admin" )]
    [HttpGet( "/admin" )]
    public String Admin()
    {
        return "hello admin";
    }

    [HttpPost( "/logout" )]
    public Task Logout()
    {
        return this.HttpContext.SignOutAsync();
    }

    [HttpGet( "/apis" )]
    public IEnumerable<String> Apis( [FromServices] IApiDescriptionGroupCollectionProvider provider )
    {
        // Each route known to the API explorer is listed with its action method name when the
        // description comes from a controller action, and as the bare path otherwise.
        return provider.ApiDescriptionGroups.Items.SelectMany( g => g.Items )
            .Select( d => d.TryGetMethodInfo( out var method ) ? $"{d.RelativePath} {method.Name}" : d.RelativePath );
    }
}
