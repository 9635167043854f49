/*
 * Declares the HTTP API module, which depends on the contracts, MVC, account and identity modules.
 * It registers its own assembly so its controllers are discovered, and lets the company
 * localization resource inherit the shared UI texts.
 */
using Localization.Resources.AbpUi;
using QuaviNia.XTime.Company.Localization;
using Volo.Abp.Account;
using Volo.Abp.Identity;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.AspNetCore.Mvc;

namespace QuaviNia.XTime.Company;

[DependsOn(
    typeof(CompanyApplicationContractsModule),
    typeof(AbpAspNetCoreMvcModule),
    typeof(AbpAccountHttpApiModule),
    typeof(AbpIdentityHttpApiModule),
    typeof(AbpIdentityDomainModule),
    typeof(AbpIdentityApplicationContractsModule)
    )]
public class CompanyHttpApiModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        PreConfigure<IMvcBuilder>(mvcBuilder =>
        {
            // Runs in the pre-configure phase, before MVC is built, so the controllers in this
            // assembly are found; the IfNotExists form keeps a repeated registration from adding
            // the part twice.
            mvcBuilder.AddApplicationPartIfNotExists(typeof(CompanyHttpApiModule).Assembly);
        });
    }

    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<AbpLocalizationOptions>(options =>
        {
            // Texts missing from CompanyResource fall back to the entries of AbpUiResource.
            options.Resources
                .Get<CompanyResource>()
                .AddBaseTypes(
                    typeof(AbpUiResource));
        });
    }
}
