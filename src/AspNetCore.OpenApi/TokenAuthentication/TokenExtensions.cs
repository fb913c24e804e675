/*
 * Reads the token that TokenHandler.SignInAsync leaves in HttpContext.Items during the same
 * request.
 */
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;

namespace Sellaro.AspNetCore.OpenApi.TokenAuthentication
{
    public static class TokenExtensions
    {
        public static string GetToken( this HttpContext context )
        {
            return context.Items["auth_token"] as string;
        }
    }
}
