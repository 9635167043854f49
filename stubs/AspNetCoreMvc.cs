// Stand-in for Volo.Abp.AspNetCore.Mvc, not served here: only the members this module calls.
using System.ComponentModel;
using System.Reflection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.Modularity;

namespace Volo.Abp.AspNetCore.Mvc;

public abstract class AbpControllerBase : ControllerBase
{
    public Type LocalizationResource { get; set; }
}

public class AbpAspNetCoreMvcModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.ExecutePreConfiguredActions(context.Services.AddControllers(options =>
        {
            options.Conventions.Add(new AbpBodyBindingConvention());
            options.Filters.Add<AbpResultFilter>();
        }));
        context.Services.AddHttpContextAccessor();
        context.Services.AddSingleton<IAuthorizationPolicyProvider, AbpPermissionPolicyProvider>();
    }
}

public static class AbpMvcBuilderExtensions
{
    public static void AddApplicationPartIfNotExists(this IMvcBuilder mvcBuilder, Assembly assembly)
    {
        if (!mvcBuilder.PartManager.ApplicationParts.OfType<AssemblyPart>().Any(p => p.Assembly == assembly))
            mvcBuilder.AddApplicationPart(assembly);
    }
}

public class AbpBodyBindingConvention : IActionModelConvention
{
    public void Apply(ActionModel action)
    {
        if (!action.Attributes.OfType<IActionHttpMethodProvider>().SelectMany(a => a.HttpMethods).Any(m => m is "POST" or "PUT"))
            return;
        foreach (var parameter in action.Parameters.Where(p => !TypeDescriptor.GetConverter(p.ParameterType).CanConvertFrom(typeof(string))))
            parameter.BindingInfo = new BindingInfo { BindingSource = BindingSource.Body };
    }
}

public class AbpResultFilter : ActionFilterAttribute, IExceptionFilter
{
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        if (!context.ModelState.IsValid)
            context.Result = new BadRequestObjectResult(context.ModelState);
    }

    public void OnException(ExceptionContext context)
    {
        // Only KeyNotFoundException is handled, as 404, and other exceptions propagate; ABP's
        // filter answers exceptions with an error body and a status mapped from the exception.
        if (context.Exception is KeyNotFoundException)
            context.Result = new NotFoundResult();
    }
}

public class AbpPermissionPolicyProvider(IOptions<AuthorizationOptions> options) : DefaultAuthorizationPolicyProvider(options)
{
    /// <summary>
    /// An unknown policy name becomes a demand for a "permission" claim of that name; ABP checks
    /// permissions against stored grants through its permission checker.
    /// </summary>
    public override async Task<AuthorizationPolicy> GetPolicyAsync(string policyName) =>
        await base.GetPolicyAsync(policyName).ConfigureAwait(false) ?? new AuthorizationPolicyBuilder().RequireClaim("permission", policyName).Build();
}
