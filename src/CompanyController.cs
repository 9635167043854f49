/*
 * Base controller that makes CompanyResource the localization resource for every derived
 * controller.
 */
using QuaviNia.XTime.Company.Localization;
using Volo.Abp.AspNetCore.Mvc;

namespace QuaviNia.XTime.Company;

public abstract class CompanyController : AbpControllerBase
{
    protected CompanyController()
    {
        LocalizationResource = typeof(CompanyResource);
    }
}
