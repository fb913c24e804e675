// Stands in for Sellaro.RedisClient, the maker's own package: only the members that Sellaro.AspNetCore.OpenApi calls.
using System;
using System.Threading.Tasks;

namespace Sellaro.RedisClient
{
    public interface IRedisClient
    {
        Task<String> GetAsync( String key );
        Task SetAsync( String key, String value, TimeSpan expire );
        void Expire( String key, TimeSpan expire );
    }
}
