/*
 * Stores the authenticated user in HttpContext.Items for the request and returns it to later
 * callers, or the store's anonymous user when the request is not authenticated.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;
using Sellaro.AspNetCore.OpenApi.TokenAuthentication;


namespace Sellaro.AspNetCore.OpenApi.Utilities
{
    internal static class HttpContextUtility
    {
        private const String UserKey = "__sellaro_user";

        public static void SetCurrentUser<T>( this HttpContext httpContext, T user )
        {
            httpContext.Items[UserKey] = user;
        }

        public static T GetCurrentUser<T>( this HttpContext httpContext )
        {
            // Authenticated requests read the user stored by TokenHandler; all others ask
            // IUserStore<T> for the anonymous user.
            if( httpContext.User.Identity.IsAuthenticated )
            {
                return (T)httpContext.Items[UserKey];
            }
            else
            {
                var store = httpContext.RequestServices.GetRequiredService<IUserStore<T>>();
                return store.GetAnonymous();
            }
        }
    }
}
