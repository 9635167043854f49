using QuaviNia.XTime.Company.Organization;
using QuaviNia.XTime.Company.Organization.Admin.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Identity;

namespace QuaviNia.XTime.Company.User;

public interface IUsersAdminAppService : IApplicationService
{
    Task<List<OrganizationUnitTreeDto>> GetCurrentUserOrganizationAsync();
}

public class UsersAdminAppService(
    IUsersRepository usersRepository,
    IdentityUserManager userManager,
    IOrganizationUnitRepository organizationUnitRepository) : ApplicationService, IUsersAdminAppService
{
    /// <summary>The caller's units and all their descendants, as a tree.</summary>
    public async Task<List<OrganizationUnitTreeDto>> GetCurrentUserOrganizationAsync()
    {
        var user = await usersRepository.FindAsync(x => x.Id == CurrentUser.Id).ConfigureAwait(false);
        var codes = (await userManager.GetOrganizationUnitsAsync(user).ConfigureAwait(false)).Select(x => x.Code).ToList();
        var units = await organizationUnitRepository.GetListAsync().ConfigureAwait(false);
        return OrganizationUnitAdminAppService.BuildTree(units.Where(x => codes.Any(x.Code.StartsWith)).ToList());
    }
}
