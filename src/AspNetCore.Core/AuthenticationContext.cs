/*
 * Carries a login URL, which HttpContextUtility stores per request.
 */
using System;

namespace Sellaro.AspNetCore.Core
{
    public class AuthenticationContext
    {
        public String LoginUrl { get; set; }
    }
}
