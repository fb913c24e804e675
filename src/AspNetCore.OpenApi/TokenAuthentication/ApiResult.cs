/*
 * Shape of the JSON body the token handler writes for a challenge, serialized with fixed
 * snake-case keys.
 */
using Newtonsoft.Json;

namespace Sellaro.AspNetCore.OpenApi.TokenAuthentication
{
    public class ApiResult
    {
        [JsonProperty( "data" )]
        public object Data { get; set; }

        [JsonProperty( "err_code" )]
        public int ErrorCode { get; set; }

        [JsonProperty( "msg" )]
        public string Message { get; set; }
    }
}
