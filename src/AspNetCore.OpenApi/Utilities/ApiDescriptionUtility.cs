/*
 * Gets the reflected controller method behind an API Explorer description.
 */
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.AspNetCore.Mvc.Controllers;
using System;
using System.Reflection;

namespace Sellaro.AspNetCore.OpenApi.Utilities
{
    public static class ApiDescriptionUtility
    {
        public static Boolean TryGetMethodInfo( this ApiDescription apiDescription, out MethodInfo methodInfo )
        {
            methodInfo = null;
            // Only controller actions carry a MethodInfo; other descriptors return false with a
            // null result.
            if( apiDescription.ActionDescriptor is ControllerActionDescriptor descriptor )
            {
                methodInfo = descriptor.MethodInfo;
                return true;
            }
            return false;
        }
    }
}
