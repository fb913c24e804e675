/*
 * Runs the example app in memory through WebApplicationFactory and tests the token scheme end to
 * end over HTTP. Login reads a user's password from the app's own configuration, posts it to
 * /login, and puts the returned body into the Authorization header. AssertChallenged shows that a
 * rejected request to /secret comes back with status 200 and "err_code":401 in the body, not with
 * a 401 status. Tests that need other settings derive a separate factory with WithWebHostBuilder
 * and dispose it, which leaves the shared fixture unchanged.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Sellaro.AspNetCore.OpenApi.TokenAuthentication;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Sellaro.AspNetCore.OpenApi.Tests
{
    /// <summary>
    /// One factory, and so one app instance, is shared by every test in this class through the
    /// xunit class fixture.
    /// </summary>
    public class TokenAuthenticationTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly WebApplicationFactory<Program> factory;

        public TokenAuthenticationTests( WebApplicationFactory<Program> factory )
        {
            this.factory = factory;
        }

        private static async Task<HttpClient> Login( WebApplicationFactory<Program> factory, String name )
        {
            var client = factory.CreateClient();
            // The test reads the same configuration the app checks against, so it holds no
            // passwords of its own.
            var password = factory.Services.GetRequiredService<IConfiguration>()[$"Passwords:{name}"];
            var response = await client.PostAsync( $"/login?name={name}&password={password}", null );
            // The raw token goes in with no scheme prefix, which TryAddWithoutValidation allows.
            client.DefaultRequestHeaders.TryAddWithoutValidation( "Authorization", await response.Content.ReadAsStringAsync() );
            return client;
        }

        private static async Task AssertChallenged( HttpClient client )
        {
            var response = await client.GetAsync( "/secret" );
            Assert.Equal( HttpStatusCode.OK, response.StatusCode );
            Assert.Contains( "\"err_code\":401", await response.Content.ReadAsStringAsync() );
        }

        [Fact]
        public async Task SignedInTokenReachesSecretAndMe()
        {
            var client = await Login( this.factory, "alice" );
            Assert.Equal( "hello alice", await client.GetStringAsync( "/secret" ) );
            Assert.Contains( "\"name\":\"alice\"", await client.GetStringAsync( "/me" ) );
        }

        [Fact]
        public async Task MissingUnknownOrStorelessTokenGetsTheChallenge()
        {
            await AssertChallenged( this.factory.CreateClient() );
            var unknown = this.factory.CreateClient();
            unknown.DefaultRequestHeaders.TryAddWithoutValidation( "Authorization", Guid.NewGuid().ToString() );
            await AssertChallenged( unknown );
            // carol passes the password check in Login, but UserStore.GetUser returns null for
            // her, and her token is still challenged.
            using var storeless = this.factory.WithWebHostBuilder( b => b.UseSetting( "Passwords:carol", "carol" ) );
            await AssertChallenged( await Login( storeless, "carol" ) );
        }

        [Fact]
        public async Task LoginNeedsThePassword()
        {
            var client = this.factory.CreateClient();
            Assert.Equal( HttpStatusCode.Unauthorized, ( await client.PostAsync( "/login?name=alice", null ) ).StatusCode );
            // The first request sends no password, which the null check in Login rejects; the
            // second sends a wrong one.
            Assert.Equal( HttpStatusCode.Unauthorized, ( await client.PostAsync( "/login?name=alice&password=builder", null ) ).StatusCode );
        }

        [Fact]
        public async Task MeWithoutTokenIsTheAnonymousUser()
        {
            Assert.Contains( "\"name\":\"anonymous\"", await this.factory.CreateClient().GetStringAsync( "/me" ) );
        }

        [Fact]
        public async Task AdminNeedsTheAdminRole()
        {
            Assert.Equal( HttpStatusCode.OK, ( await ( await Login( this.factory, "alice" ) ).GetAsync( "/admin" ) ).StatusCode );
            // bob is signed in but has role user, so the role check gives 403 Forbidden instead of
            // the challenge.
            Assert.Equal( HttpStatusCode.Forbidden, ( await ( await Login( this.factory, "bob" ) ).GetAsync( "/admin" ) ).StatusCode );
        }

        [Fact]
        public async Task LogoutEndsTheToken()
        {
            var client = await Login( this.factory, "alice" );
            await client.PostAsync( "/logout", null );
            await Task.Delay( 100 ); // SignOutAsync leaves the token 10 ms to live
            await AssertChallenged( client );
        }

        [Fact]
        public async Task TokenLivesForExpireTimeSpan()
        {
            using var shortLived = this.factory.WithWebHostBuilder( b => b.ConfigureServices( s =>
                s.Configure<TokenAuthenticationSchemeOptions>( "token", o => o.ExpireTimeSpan = TimeSpan.FromSeconds( 2 ) ) ) );
            var client = await Login( shortLived, "alice" );
            Assert.Equal( "hello alice", await client.GetStringAsync( "/secret" ) );
            // Waiting 500 ms past the 2 second lifetime leaves a margin for timing.
            await Task.Delay( 2500 );
            await AssertChallenged( client );
        }
    }
}
