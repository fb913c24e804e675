/*
 * Settings for the token scheme: a login URL and the token lifetime, one day unless configured.
 */
using Microsoft.AspNetCore.Authentication;
using System;

namespace Sellaro.AspNetCore.OpenApi.TokenAuthentication
{
    public class TokenAuthenticationSchemeOptions : AuthenticationSchemeOptions
    {
        public string LoginUrl { get; set; }
        public TimeSpan ExpireTimeSpan { get; set; } = TimeSpan.FromDays(1);
    }
}
