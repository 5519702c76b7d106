/*
 * Gates a controller or action on a licensing feature. As an async authorization filter it
 * resolves IFeatureService from the request's services, asks whether the feature given at
 * construction is enabled, and stops the request with a 403 when it is not.
 */
using System;
using System.Threading.Tasks;
using TelviDor.Shared.Licensing;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace TelviDor.WebApi.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class RequireFeatureAttribute : Attribute, IAsyncAuthorizationFilter
    {
        private readonly Feature _feature;

        public RequireFeatureAttribute(Feature feature)
        {
            _feature = feature;
        }

        public async Task OnAuthorizationAsync(AuthorizationFilterContext ctx)
        {
            var featureService = ctx.HttpContext.RequestServices.GetRequiredService<IFeatureService>();
            var enabled = await featureService.IsEnabled(_feature);
            if (!enabled)
            {
                // Setting Result short-circuits the pipeline so the action never runs; leaving it
                // null lets the request through.
                ctx.Result = new ObjectResult("Forbidden") { StatusCode = StatusCodes.Status403Forbidden };
            }
        }
    }
}
