/*
 * Source of users for token authentication: named lookup plus a fallback anonymous user.
 */
using System;

namespace Sellaro.AspNetCore.OpenApi.TokenAuthentication
{
    public interface IUserStore<T>
    {
        T GetUser( String userName );
        T GetAnonymous();
    }
}
