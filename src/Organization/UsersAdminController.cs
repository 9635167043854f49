/*
 * Lists the identity users the caller can manage. These are members of organization units the
 * caller belongs to, or reaches through one of their roles, together with those units' child
 * units. GetCurrentManageMembersAsync collects the starting units, expands each one through the
 * repository's children query, gathers the members of every resulting unit and maps them to
 * IdentityUserDto. Duplicates are removed by id at each stage. The class-level AbpIdentity.Users
 * permission guards the endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Identity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Services;
using QuaviNia.XTime.Company.User;

namespace QuaviNia.XTime.Company.Organization;

[RemoteService(Name = "Company")]
[Area("company")]
[Authorize("AbpIdentity.Users")]
[Route("api/company/admin/users")]
public class UsersAdminController : ApplicationService
{
    protected OrganizationUnitManager _organizationUnitManager { get; }
    protected IdentityUserManager _userManager { get; }
    protected IOrganizationUnitRepository _organizationUnitRepository { get; }
    protected IIdentityUserRepository _identityUserRepository { get; }
    protected IIdentityRoleRepository _identityRoleRepository { get; }
    protected IUsersRepository _usersRepository { get; }

    public UsersAdminController(OrganizationUnitManager organizationUnitManager,
        IdentityUserManager userManager,
        IOrganizationUnitRepository organizationUnitRepository,
        IIdentityUserRepository identityUserRepository,
        IIdentityRoleRepository identityRoleRepository,
        IUsersRepository usersRepository)
    {
        _organizationUnitManager = organizationUnitManager;
        _userManager = userManager;
        _organizationUnitRepository = organizationUnitRepository;
        _identityUserRepository = identityUserRepository;
        _identityRoleRepository = identityRoleRepository;
        _usersRepository = usersRepository;
    }

    [Route("organization-users-list")]
    [HttpGet]
    public virtual async Task<List<IdentityUserDto>> GetCurrentManageMembersAsync()
    {
        var currentUser = await _usersRepository.FindAsync(x => x.Id == CurrentUser.Id).ConfigureAwait(false);
        var memberUnitList = await _userManager.GetOrganizationUnitsAsync(currentUser).ConfigureAwait(false);
        // CurrentUser.Id!.Value throws if the request has no authenticated user id.
        var roleIdList = (await _identityUserRepository.GetRolesAsync(CurrentUser.Id!.Value))
            .Select(x => x.Id).ToList();
        var unitListAll = await _organizationUnitRepository.GetListAsync();
        var roleUnitList = new List<OrganizationUnit>();
        // Scans all units and keeps those that are assigned any of the caller's roles. A unit
        // matching two of the caller's roles is added twice; for example, roles R1 and R2 both on
        // unit A give A, A, which the DistinctBy below collapses to one.
        foreach (var unit in unitListAll)
        {
            var unitRoleList = await _organizationUnitRepository.GetRolesAsync(unit);
            foreach (var roleId in roleIdList)
            {
                if (unitRoleList.Select(x => x.Id).Contains(roleId))
                    roleUnitList.Add(unit);
            }
        }

        memberUnitList.AddRange(roleUnitList);
        var currentUnitAll = memberUnitList.DistinctBy(x => x.Id).ToList();
        var currentSubUnitAll = new List<OrganizationUnit>();
        currentUnitAll.ForEach(unit =>
        {
            // The lambda is synchronous, so each repository call is waited on through Result; both
            // the unit's Code and Id are passed to the children query.
            var unitList = _organizationUnitRepository.GetAllChildrenWithParentCodeAsync(unit.Code, unit.Id).Result;
            currentSubUnitAll.AddRange(unitList);
        });
        // Units reached from more than one starting unit, such as a child of both A and its
        // parent, appear once per start, so they are deduplicated before their members are loaded.
        currentSubUnitAll = currentSubUnitAll.DistinctBy(x => x.Id).ToList();
        var currentSubUsersAll = new List<IdentityUserDto>();
        currentSubUnitAll.ForEach(unit =>
        {
            var members = _organizationUnitRepository.GetMembersAsync(unit).Result;
            var dtoes = ObjectMapper.Map<List<IdentityUser>, List<IdentityUserDto>>(members);
            currentSubUsersAll.AddRange(dtoes);
        });
        //去重 
        currentSubUsersAll = currentSubUsersAll.DistinctBy(x => x.Id).ToList();

        return currentSubUsersAll;
    }
}
