/*
 * Registers the company localization resource in ABP's localization options while the module
 * configures its services.
 */
using QuaviNia.XTime.Company.Localization;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;

namespace QuaviNia.XTime.Company;

public class CompanyApplicationContractsModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<AbpLocalizationOptions>(options => options.Resources.Add<CompanyResource>());
    }
}
