/*
 * Checks that TryGetMethodInfo gives true and the very same MethodInfo for a controller action
 * descriptor, and gives false with a null out value for a plain ActionDescriptor.
 */
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.AspNetCore.Mvc.Controllers;
using Sellaro.AspNetCore.OpenApi.Utilities;
using Xunit;

namespace Sellaro.AspNetCore.OpenApi.Tests
{
    public class ApiDescriptionUtilityTests
    {
        [Fact]
        public void TryGetMethodInfoFindsOnlyControllerActions()
        {
            // Any real MethodInfo would do; the test's own method is used so that Assert.Same can
            // compare references.
            var method = typeof( ApiDescriptionUtilityTests ).GetMethod( nameof( TryGetMethodInfoFindsOnlyControllerActions ) );
            var action = new ApiDescription() { ActionDescriptor = new ControllerActionDescriptor() { MethodInfo = method } };
            Assert.True( action.TryGetMethodInfo( out var found ) );
            Assert.Same( method, found );

            var other = new ApiDescription() { ActionDescriptor = new ActionDescriptor() };
            Assert.False( other.TryGetMethodInfo( out found ) );
            Assert.Null( found );
        }
    }
}
