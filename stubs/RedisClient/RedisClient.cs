// Stands in for Sellaro.RedisClient, the maker's own package: hands each call on to StackExchange.Redis.
using StackExchange.Redis;
using System;
using System.Threading.Tasks;

namespace Sellaro.RedisClient
{
    public class RedisClient : IRedisClient
    {
        private readonly IDatabase database;

        public RedisClient( String configuration )
        {
            this.database = ConnectionMultiplexer.Connect( configuration ).GetDatabase();
        }

        public async Task<String> GetAsync( String key )
        {
            return await this.database.StringGetAsync( key );
        }

        public Task SetAsync( String key, String value, TimeSpan expire )
        {
            return this.database.StringSetAsync( key, value, expire );
        }

        public void Expire( String key, TimeSpan expire )
        {
            this.database.KeyExpire( key, expire );
        }
    }
}
