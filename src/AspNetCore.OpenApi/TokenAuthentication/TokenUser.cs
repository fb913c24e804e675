/*
 * Base user type carrying the name and role put into claims.
 */
namespace Sellaro.AspNetCore.OpenApi.TokenAuthentication
{
    public class TokenUser
    {
        public string Name { get; set; }
        public string Role { get; set; }
    }
}
