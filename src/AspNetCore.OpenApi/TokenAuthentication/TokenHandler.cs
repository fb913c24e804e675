/*
 * Token authentication backed by Redis. SignInAsync issues a GUID token and stores token to user
 * name for ExpireTimeSpan. HandleAuthenticateAsync maps the Authorization header back to a user
 * through IUserStore<T> and builds a principal. Challenges answer with a JSON ApiResult instead of
 * a redirect.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Sellaro.AspNetCore.Core;
using Sellaro.AspNetCore.Core.Utilities;
using Sellaro.AspNetCore.OpenApi.Utilities;
using Sellaro.RedisClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;

namespace Sellaro.AspNetCore.OpenApi.TokenAuthentication
{
    public class TokenHandler<T> : AuthenticationHandler<TokenAuthenticationSchemeOptions>, IAuthenticationSignInHandler, IAuthenticationSignOutHandler
        where T : TokenUser
    {

        public TokenHandler( IOptionsMonitor<TokenAuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, ISystemClock clock )
            : base( options, logger, encoder, clock )
        {
        }

        protected override async Task HandleChallengeAsync( AuthenticationProperties properties )
        {
            // The HTTP status stays 200 and 401 appears only as err_code in the body, so clients
            // must read the body, not the status.
            this.Context.Response.StatusCode = StatusCodes.Status200OK;
            await this.Context.Response.WriteAsync( JsonConvert.SerializeObject( new ApiResult() { ErrorCode = StatusCodes.Status401Unauthorized, Message = "please login first please" } ) );
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            //添加登录url
            Sellaro.AspNetCore.Core.Utilities.HttpContextUtility.SetAuthencationContext( this.Request.HttpContext, new AuthenticationContext() 
            { 
                LoginUrl = this.Options.LoginUrl 
            } );

            // Failing here still leaves the login URL set above on the context.
            if( !this.Request.Headers.TryGetValue( Microsoft.Net.Http.Headers.HeaderNames.Authorization, out var authorizationValue ) )
            {
                return AuthenticateResult.Fail( "Cannot read authorization header." );
            }

            var redis = this.Context.RequestServices.GetRequiredService<IRedisClient>();
            // The whole header value is the Redis key with no scheme prefix stripped, so it must
            // equal the bare token from SignInAsync; a missing or expired key gives null.
            var userName = await redis.GetAsync( authorizationValue );
            if( userName == null )
            {
                return AuthenticateResult.Fail("登录失败，标据已失效." );
            }

            var store = this.Context.RequestServices.GetRequiredService<IUserStore<T>>();
            var user = store.GetUser( userName );
            if( user == null )
            {
                return AuthenticateResult.Fail( "登录失败，用户名不存在." );
            }

            // Later code in the same request reads this user through GetCurrentUser or an injected
            // scoped T.
            this.Context.SetCurrentUser( user );

            // Create authenticated user
            var identity = new ClaimsIdentity( "custom auth type", "uname", "urole" );
            // The name and role claim types passed above are uname and urole, so Identity.Name and
            // IsInRole read these claims.
            identity.AddClaim( new Claim( "uname", user.Name ) );
            identity.AddClaim( new Claim( "urole", user.Role ) );

            var claimsPrincipal = new ClaimsPrincipal( new List<ClaimsIdentity>() { identity } );
            return AuthenticateResult.Success( new AuthenticationTicket( claimsPrincipal, "token" ) );
        }

        public async Task SignOutAsync( AuthenticationProperties properties )
        {
            if( !this.Request.Headers.TryGetValue( Microsoft.Net.Http.Headers.HeaderNames.Authorization, out var authorizationValue ) )
            {
                return;
            }
            var redis = this.Context.RequestServices.GetRequiredService<IRedisClient>();
            // The key is given a 10 ms lifetime rather than deleted, so the token stops resolving
            // almost at once.
            redis.Expire( authorizationValue, TimeSpan.FromMilliseconds( 10 ) );
        }

        public async Task SignInAsync( ClaimsPrincipal user, AuthenticationProperties properties )
        {
            var token = Guid.NewGuid().ToString().ToLowerInvariant();
            Context.Items["auth_token"] = token;
            var redis = this.Context.RequestServices.GetRequiredService<IRedisClient>();
            // The stored value is the principal's name, which authentication later passes to
            // IUserStore<T>.GetUser, so it must be a name the store knows.
            await redis.SetAsync( token, user.Identity.Name, this.Options.ExpireTimeSpan );
        }
    }
}
