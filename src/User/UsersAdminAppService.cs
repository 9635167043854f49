/*
 * Looks up the signed-in user by id and collects the unit subtree of every unit they belong to. It
 * then removes repeated units, orders the rest by code and shapes them with the admin service's
 * BuildTree.
 */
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
        var units = new List<OrganizationUnit>();
        foreach (var unit in await userManager.GetOrganizationUnitsAsync(user).ConfigureAwait(false))
            units.AddRange(await organizationUnitRepository.GetAllChildrenWithParentCodeAsync(unit.Code, unit.Id).ConfigureAwait(false));
        // Removing repeats by id matters when the user belongs to a unit and to one below it,
        // because their subtrees overlap; a unit whose parent was not collected becomes a root.
        return OrganizationUnitAdminAppService.BuildTree(units.DistinctBy(x => x.Id).OrderBy(x => x.Code).ToList());
    }
}
