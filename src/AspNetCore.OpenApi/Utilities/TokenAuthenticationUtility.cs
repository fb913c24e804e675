/*
 * Registers the token scheme, the user store and a scoped current-user service in one call.
 */
using System;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Sellaro.AspNetCore.OpenApi.TokenAuthentication;

namespace Sellaro.AspNetCore.OpenApi.Utilities
{
    public static class TokenAuthenticationUtility
    {
        public static AuthenticationBuilder AddToken<TStore,T>( this AuthenticationBuilder builder, String authenticationScheme, Action<TokenAuthenticationSchemeOptions> configureOptions )
            where TStore : class, IUserStore<T>
            where T : TokenUser
        {
            // Delegates with a null display name.
            return builder.AddToken<TStore, T>( authenticationScheme, null, configureOptions );
        }
            

        public static AuthenticationBuilder AddToken<TStore, T>( this AuthenticationBuilder builder, String authenticationScheme, String displayName, Action<TokenAuthenticationSchemeOptions> configureOptions )
            where TStore : class, IUserStore<T>
            where T : TokenUser
        {
            builder.Services.AddHttpContextAccessor();
            // Injecting T yields the user for the current request: the authenticated one from
            // HttpContext.Items, otherwise the store's anonymous user. This needs the HTTP context
            // accessor registered above.
            builder.Services.AddScoped<T>( x => x.GetRequiredService<IHttpContextAccessor>().HttpContext.GetCurrentUser<T>() );
            // The store is scoped, and the handler and GetCurrentUser resolve it from
            // RequestServices on each request.
            builder.Services.AddScoped<IUserStore<T>, TStore>();
            return builder.AddScheme<TokenAuthenticationSchemeOptions, TokenHandler<T>>( authenticationScheme, displayName, configureOptions );
        }
    }
}
