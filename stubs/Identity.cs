// Stand-in for Volo.Abp.Identity, not served here: roles, users and organization units kept in memory.
using Microsoft.Extensions.Configuration;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Identity;

public class AbpIdentityDomainModule : AbpModule;

public class AbpIdentityApplicationContractsModule : AbpModule;

public class AbpIdentityHttpApiModule : AbpModule;

public class IdentityStore : ISingletonDependency
{
    public List<IdentityRole> Roles { get; set; } = [];
    public List<IdentityUser> Users { get; set; } = [];
    public Dictionary<Guid, OrganizationUnit> Units { get; } = [];

    public IdentityStore(IConfiguration configuration) => configuration.GetSection("Identity").Bind(this);

    public List<IdentityRole> RolesOf(IdentityUser user) => Roles.Where(r => user.Roles.Contains(r.Name)).ToList();

    /// <summary>The unit with this code and all its descendants.</summary>
    public List<OrganizationUnit> Subtree(string code) => Units.Values.Where(u => u.Code.StartsWith(code)).ToList();
}

public class IdentityRole
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; }
    public List<string> Permissions { get; set; } = [];
}

public class IdentityUser
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string UserName { get; set; }
    public List<string> Roles { get; set; } = [];
}

public class OrganizationUnit(Guid id, string displayName, Guid? parentId = null)
{
    public Guid Id { get; } = id;
    public Guid? ParentId { get; set; } = parentId;
    public string Code { get; set; }
    public string DisplayName { get; set; } = displayName;
    public HashSet<Guid> RoleIds { get; } = [];
    public HashSet<Guid> UserIds { get; } = [];
}

public record IdentityRoleDto(Guid Id, string Name);

public record IdentityUserDto(Guid Id, string UserName);

public interface IOrganizationUnitRepository
{
    Task<List<OrganizationUnit>> GetListAsync();
    Task<OrganizationUnit> GetAsync(Guid id);
    Task<List<IdentityRole>> GetRolesAsync(OrganizationUnit organizationUnit);
    Task<List<IdentityUser>> GetMembersAsync(OrganizationUnit organizationUnit);
    Task<List<OrganizationUnit>> GetAllChildrenWithParentCodeAsync(string code, Guid? parentId);
}

public class OrganizationUnitRepository(IdentityStore store) : IOrganizationUnitRepository, ITransientDependency
{
    public Task<List<OrganizationUnit>> GetListAsync() => Task.FromResult(store.Units.Values.OrderBy(u => u.Code).ToList());

    /// <summary>
    /// An unknown id throws KeyNotFoundException here, where ABP's repository throws
    /// EntityNotFoundException.
    /// </summary>
    public Task<OrganizationUnit> GetAsync(Guid id) => Task.FromResult(store.Units[id]);

    public Task<List<IdentityRole>> GetRolesAsync(OrganizationUnit organizationUnit) =>
        Task.FromResult(store.Roles.Where(r => organizationUnit.RoleIds.Contains(r.Id)).ToList());

    public Task<List<IdentityUser>> GetMembersAsync(OrganizationUnit organizationUnit) =>
        Task.FromResult(store.Users.Where(u => organizationUnit.UserIds.Contains(u.Id)).ToList());

    /// <summary>
    /// parentId is ignored, so the unit with the given code comes back with its descendants; ABP's
    /// repository leaves out the unit whose id is parentId.
    /// </summary>
    public Task<List<OrganizationUnit>> GetAllChildrenWithParentCodeAsync(string code, Guid? parentId) => Task.FromResult(store.Subtree(code));
}

public interface IIdentityUserRepository
{
    Task<List<IdentityRole>> GetRolesAsync(Guid id);
}

public class IdentityUserRepository(IdentityStore store) : IIdentityUserRepository, ITransientDependency
{
    public Task<List<IdentityRole>> GetRolesAsync(Guid id) => Task.FromResult(store.RolesOf(store.Users.First(u => u.Id == id)));
}

public interface IIdentityRoleRepository;

public class IdentityRoleRepository : IIdentityRoleRepository, ITransientDependency;

public class OrganizationUnitManager(IdentityStore store) : ITransientDependency
{
    public Task CreateAsync(OrganizationUnit organizationUnit)
    {
        // No check on sibling display names here; ABP's manager rejects a second sibling with the
        // same name.
        organizationUnit.Code = GetNextChildCode(organizationUnit.ParentId);
        store.Units.Add(organizationUnit.Id, organizationUnit);
        return Task.CompletedTask;
    }

    public Task DeleteAsync(Guid id)
    {
        store.Subtree(store.Units[id].Code).ForEach(u => store.Units.Remove(u.Id));
        return Task.CompletedTask;
    }

    public Task MoveAsync(Guid id, Guid? parentId)
    {
        var unit = store.Units[id];
        var code = GetNextChildCode(parentId);
        var length = unit.Code.Length;
        store.Subtree(unit.Code).ForEach(u => u.Code = code + u.Code[length..]);
        unit.ParentId = parentId;
        return Task.CompletedTask;
    }

    public Task AddRoleToOrganizationUnitAsync(Guid roleId, Guid ouId) => Task.FromResult(store.Units[ouId].RoleIds.Add(roleId));

    public Task RemoveRoleFromOrganizationUnitAsync(Guid roleId, Guid ouId) => Task.FromResult(store.Units[ouId].RoleIds.Remove(roleId));

    private string GetNextChildCode(Guid? parentId)
    {
        var last = store.Units.Values.Where(u => u.ParentId == parentId).Select(u => int.Parse(u.Code[^5..])).DefaultIfEmpty().Max();
        return (parentId is { } id ? store.Units[id].Code + "." : "") + (last + 1).ToString("D5");
    }
}

public class IdentityUserManager(IdentityStore store) : ITransientDependency
{
    public Task<List<OrganizationUnit>> GetOrganizationUnitsAsync(IdentityUser user) =>
        Task.FromResult(store.Units.Values.Where(u => u.UserIds.Contains(user.Id)).ToList());

    public Task AddToOrganizationUnitAsync(Guid userId, Guid ouId) => Task.FromResult(store.Units[ouId].UserIds.Add(userId));

    public Task RemoveFromOrganizationUnitAsync(Guid userId, Guid ouId) => Task.FromResult(store.Units[ouId].UserIds.Remove(userId));
}
