/*
 * Serves admin operations on organization units: create, rename, move, delete, single reads, full
 * lists, pages, a tree, and attaching or detaching roles and members. Creation, moves, deletion
 * and role links go through OrganizationUnitManager, and member links go through
 * IdentityUserManager. A rename sets the name on the entity the repository returned. Page cuts
 * pages in memory from full lists, and BuildTree also shapes the unit lists of
 * UsersAdminAppService.
 */
using Mapster;
using QuaviNia.XTime.Company.Organization.Admin.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Identity;

namespace QuaviNia.XTime.Company.Organization;

public interface IOrganizationUnitAdminAppService : IApplicationService
{
    Task InsertAsync(OrganizationUnitCreateDto input);
    Task DeleteAsync(Guid id);
    Task<OrganizationUnitWithDetailsDto> UpdateAsync(Guid id, OrganizationUnitUpdateDto input);
    Task<OrganizationUnitWithDetailsDto> GetAsync(Guid id);
    Task<PagedResultDto<OrganizationUnitWithDetailsDto>> GetListAsync(OrganizationUnitPageRequest input);
    Task<List<OrganizationUnitWithDetailsDto>> GetListAllAsync();
    Task<List<OrganizationUnitTreeDto>> GetTreeListAllAsync();
    Task<PagedResultDto<IdentityRoleDto>> GetRolesAsync(OrganizationRolesPageRequestDto input);
    Task<PagedResultDto<IdentityUserDto>> GetMembersAsync(OrganizationUsersPageRequestDto input);
    Task AddRolesAsync(OrganizationUnitRoleCreateRequestDto input);
    Task AddMembersAsync(OrganizationUnitUsersCreateRequest input);
    Task UpdateParentIdAsync(Guid id, Guid? parentId);
    Task RemoveMemberAsync(Guid id, Guid userId);
    Task RemoveRoleAsync(Guid id, Guid roleId);
}

public class OrganizationUnitAdminAppService(
    OrganizationUnitManager organizationUnitManager,
    IdentityUserManager userManager,
    IOrganizationUnitRepository organizationUnitRepository) : ApplicationService, IOrganizationUnitAdminAppService
{
    /// <summary>
    /// The new unit gets a fresh Guid and no id is returned; the manager sets its Code from the
    /// parent's.
    /// </summary>
    public Task InsertAsync(OrganizationUnitCreateDto input) =>
        organizationUnitManager.CreateAsync(new OrganizationUnit(Guid.NewGuid(), input.DisplayName, input.ParentId));

    public Task DeleteAsync(Guid id) => organizationUnitManager.DeleteAsync(id);

    public async Task<OrganizationUnitWithDetailsDto> UpdateAsync(Guid id, OrganizationUnitUpdateDto input)
    {
        var unit = await organizationUnitRepository.GetAsync(id).ConfigureAwait(false);
        // An unknown id throws from GetAsync before the name changes; the returned view is mapped
        // from the renamed entity.
        unit.DisplayName = input.DisplayName;
        return ObjectMapper.Map<OrganizationUnit, OrganizationUnitWithDetailsDto>(unit);
    }

    public async Task<OrganizationUnitWithDetailsDto> GetAsync(Guid id) =>
        ObjectMapper.Map<OrganizationUnit, OrganizationUnitWithDetailsDto>(await organizationUnitRepository.GetAsync(id).ConfigureAwait(false));

    /// <summary>
    /// Pages the full code-ordered list: for units A, B under A and C, SkipCount 1 with
    /// MaxResultCount 1 gives TotalCount 3 and the single item B.
    /// </summary>
    public async Task<PagedResultDto<OrganizationUnitWithDetailsDto>> GetListAsync(OrganizationUnitPageRequest input) =>
        Page<OrganizationUnit, OrganizationUnitWithDetailsDto>(await organizationUnitRepository.GetListAsync().ConfigureAwait(false), input);

    public async Task<List<OrganizationUnitWithDetailsDto>> GetListAllAsync() =>
        ObjectMapper.Map<List<OrganizationUnit>, List<OrganizationUnitWithDetailsDto>>(await organizationUnitRepository.GetListAsync().ConfigureAwait(false));

    public async Task<List<OrganizationUnitTreeDto>> GetTreeListAllAsync() =>
        BuildTree(await organizationUnitRepository.GetListAsync().ConfigureAwait(false));

    public async Task<PagedResultDto<IdentityRoleDto>> GetRolesAsync(OrganizationRolesPageRequestDto input)
    {
        var unit = await organizationUnitRepository.GetAsync(input.Id).ConfigureAwait(false);
        return Page<IdentityRole, IdentityRoleDto>(await organizationUnitRepository.GetRolesAsync(unit).ConfigureAwait(false), input);
    }

    public async Task<PagedResultDto<IdentityUserDto>> GetMembersAsync(OrganizationUsersPageRequestDto input)
    {
        var unit = await organizationUnitRepository.GetAsync(input.Id).ConfigureAwait(false);
        return Page<IdentityUser, IdentityUserDto>(await organizationUnitRepository.GetMembersAsync(unit).ConfigureAwait(false), input);
    }

    public async Task AddRolesAsync(OrganizationUnitRoleCreateRequestDto input)
    {
        // One awaited call per id, in list order; a null RoleIds throws before anything is added.
        foreach (var roleId in input.RoleIds)
            await organizationUnitManager.AddRoleToOrganizationUnitAsync(roleId, input.OrganizationUnitId).ConfigureAwait(false);
    }

    public async Task AddMembersAsync(OrganizationUnitUsersCreateRequest input)
    {
        foreach (var userId in input.UserIds)
            await userManager.AddToOrganizationUnitAsync(userId, input.OrganizationUnitId).ConfigureAwait(false);
    }

    /// <summary>
    /// A null parentId moves the unit to the root; the manager rewrites the codes of the whole
    /// moved subtree.
    /// </summary>
    public Task UpdateParentIdAsync(Guid id, Guid? parentId) => organizationUnitManager.MoveAsync(id, parentId);

    /// <summary>
    /// The route gives the unit id first, but the user manager takes the user id first, so the
    /// arguments swap here and in RemoveRoleAsync.
    /// </summary>
    public Task RemoveMemberAsync(Guid id, Guid userId) => userManager.RemoveFromOrganizationUnitAsync(userId, id);

    public Task RemoveRoleAsync(Guid id, Guid roleId) => organizationUnitManager.RemoveRoleFromOrganizationUnitAsync(roleId, id);

    /// <summary>The units as a tree: the roots are the units whose parent is not among them.</summary>
    internal static List<OrganizationUnitTreeDto> BuildTree(List<OrganizationUnit> units)
    {
        // Mapping is flat: each unit becomes one node with Children still unset.
        var nodes = units.Adapt<List<OrganizationUnitTreeDto>>();
        // Children are found by scanning every node for a matching ParentId, so they keep the
        // input order, and each node sits in its parent's Children as the same object.
        nodes.ForEach(node => node.Children = nodes.Where(child => child.ParentId == node.Id).ToList());
        // A node is a root when no node's Id equals its ParentId, which holds for a null ParentId;
        // for units X, X1 under X, and Z1 whose parent Z is not listed, the roots are X and Z1.
        return nodes.Where(node => nodes.All(parent => parent.Id != node.ParentId)).ToList();
    }

    /// <summary>
    /// TotalCount is the full list's count and only the page is mapped: 25 items with SkipCount 20
    /// and MaxResultCount 10 give TotalCount 25 and 5 items.
    /// </summary>
    private PagedResultDto<TDto> Page<TEntity, TDto>(List<TEntity> items, PagedResultRequestDto input) =>
        new(items.Count, ObjectMapper.Map<List<TEntity>, List<TDto>>(items.Skip(input.SkipCount).Take(input.MaxResultCount).ToList()));
}
