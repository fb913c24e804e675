/*
 * Puts an AuthenticationContext into HttpContext.Items under one fixed key, replacing any earlier
 * one, so later code in the same request can read it.
 */
using Microsoft.AspNetCore.Http;
using System;

namespace Sellaro.AspNetCore.Core.Utilities
{
    public static class HttpContextUtility
    {
        private const String AuthenticationContextKey = "__sellaro_authentication_context";

        public static void SetAuthencationContext( HttpContext httpContext, AuthenticationContext authenticationContext )
        {
            httpContext.Items[AuthenticationContextKey] = authenticationContext;
        }
    }
}
