/*
 * Input and output shapes of the organization unit admin service: create and rename inputs, a flat
 * unit view and its tree form, paged requests, and batches of role or user ids for one unit.
 */
using System.ComponentModel.DataAnnotations;
using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Company.Organization.Admin.Dtos;

public class OrganizationUnitCreateDto
{
    [Required]
    public string DisplayName { get; set; }
    /// <summary>
    /// Null makes the new unit a root.
    /// </summary>
    public Guid? ParentId { get; set; }
}

public class OrganizationUnitUpdateDto
{
    [Required]
    public string DisplayName { get; set; }
}

public class OrganizationUnitWithDetailsDto
{
    public Guid Id { get; set; }
    public Guid? ParentId { get; set; }
    public string Code { get; set; }
    public string DisplayName { get; set; }
}

public class OrganizationUnitTreeDto : OrganizationUnitWithDetailsDto
{
    /// <summary>
    /// BuildTree fills this with the direct children; a leaf gets an empty list rather than null.
    /// </summary>
    public List<OrganizationUnitTreeDto> Children { get; set; }
}

public class OrganizationUnitPageRequest : PagedResultRequestDto;

public class OrganizationRolesPageRequestDto : PagedResultRequestDto
{
    /// <summary>
    /// Id of the unit whose roles are paged, not of a role.
    /// </summary>
    public Guid Id { get; set; }
}

public class OrganizationUsersPageRequestDto : PagedResultRequestDto
{
    public Guid Id { get; set; }
}

public class OrganizationUnitRoleCreateRequestDto
{
    public Guid OrganizationUnitId { get; set; }
    public List<Guid> RoleIds { get; set; }
}

public class OrganizationUnitUsersCreateRequest
{
    public Guid OrganizationUnitId { get; set; }
    public List<Guid> UserIds { get; set; }
}
