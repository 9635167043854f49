/*
 * Exposes admin HTTP endpoints for organization units under api/admin/organization-unit. Each
 * action passes its bound input straight to IOrganizationUnitAdminAppService and returns that
 * service's result unchanged. Access is split across three permissions: ManageUnit covers
 * creating, editing, moving, reading and listing units, ManageRoles covers role assignments and
 * ManageUsers covers membership. The controller keeps no state beyond the injected service, so
 * what each call changes is decided by that service.
 */
using QuaviNia.XTime.Company.Organization.Admin.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Identity;

namespace QuaviNia.XTime.Company.Organization;

[RemoteService(Name = "Company")]
[Area("company")]
[Route("api/admin/organization-unit")]
public class OrganizationUnitAdminController : ApplicationService
{
    /// <summary>
    /// Injected application service that performs the work of every action below.
    /// </summary>
    private readonly IOrganizationUnitAdminAppService _organizationUnitAdminAppService;

    public OrganizationUnitAdminController(IOrganizationUnitAdminAppService organizationUnitAdminAppService)
    {
        _organizationUnitAdminAppService = organizationUnitAdminAppService;
    }

    /// <summary>
    /// Create进行插入
    /// </summary>
    /// <param name="input"><see cref="OrganizationUnitCreateDto">OrganizationUnitCreateDto</see></param>
    /// <returns>Task</returns>
    [HttpPost]
    [Authorize("Company.Admin.OrganizationUnits.ManageUnit")]
    public virtual async Task InsertAsync(OrganizationUnitCreateDto input)
    {
        await _organizationUnitAdminAppService.InsertAsync(input).ConfigureAwait(false);
    }

    /// <summary>
    /// Delete进行更删除
    /// </summary>
    /// <param name="id">Unique identifier for the object.</param>
    /// <returns>Task</returns>
    [Route("{id}")]
    [Authorize("Company.Admin.OrganizationUnits.ManageUnit")]
    [HttpDelete]
    public virtual async Task DeleteAsync([Required(ErrorMessage = "{0}不能为空。")] Guid id)
    {
        await _organizationUnitAdminAppService.DeleteAsync(id).ConfigureAwait(false);
    }

    /// <summary>
    /// 修改信息
    /// </summary>
    /// <param name="id">Unique identifier for the object.</param>
    /// <param name="input"><see cref="OrganizationUnitUpdateDto">OrganizationUnitUpdateDto</see></param>
    /// <returns>Task</returns>
    [Route("{id}")]
    [Authorize("Company.Admin.OrganizationUnits.ManageUnit")]
    [HttpPut]
    public virtual async Task<OrganizationUnitWithDetailsDto> UpdateAsync(Guid id, OrganizationUnitUpdateDto input)
    {
        // The route id names the unit and input carries the new values; the service's updated view
        // of the unit is returned to the caller.
        return await _organizationUnitAdminAppService.UpdateAsync(id, input).ConfigureAwait(false);
    }

    /// <summary>
    /// 根据 id 获取信息
    /// </summary>
    /// <param name="id">Unique identifier for the object.</param>
    /// <returns><see cref="OrganizationUnitWithDetailsDto">OrganizationUnitWithDetailsDto</see></returns>
    [Route("{id}")]
    [Authorize("Company.Admin.OrganizationUnits.ManageUnit")]
    [HttpGet]
    public virtual async Task<OrganizationUnitWithDetailsDto> GetAsync([Required(ErrorMessage = "{0}不能为空。")] Guid id)
    {
        return await _organizationUnitAdminAppService.GetAsync(id).ConfigureAwait(false);
    }

    /// <summary>
    /// 获取分页列表
    /// </summary>
    /// <param name="input"><see cref="OrganizationUnitPageRequest">OrganizationUnitPageRequest</see></param>
    /// <returns><see cref="OrganizationUnitWithDetailsDto">OrganizationUnitWithDetailsDto</see></returns>
    [Route("page")]
    [HttpGet]
    [Authorize("Company.Admin.OrganizationUnits.ManageUnit")]
    public virtual async Task<PagedResultDto<OrganizationUnitWithDetailsDto>> GetListAsync(OrganizationUnitPageRequest input)
    {
        return await _organizationUnitAdminAppService.GetListAsync(input).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Takes no input, so no paging or filter values reach the service, unlike the page route
    /// above.
    /// </summary>
    [Route("list")]
    [HttpGet]
    [Authorize("Company.Admin.OrganizationUnits.ManageUnit")]
    public virtual async Task<List<OrganizationUnitWithDetailsDto>> GetListAllAsync()
    {
        return await _organizationUnitAdminAppService.GetListAllAsync().ConfigureAwait(false);
    }
    /// <summary>
    /// Same parameterless call pattern as the flat list, but the result is shaped as
    /// OrganizationUnitTreeDto nodes.
    /// </summary>
    [Route("tree-list")]
    [HttpGet]
    [Authorize("Company.Admin.OrganizationUnits.ManageUnit")]
    public virtual async Task<List<OrganizationUnitTreeDto>> GetTreeListAllAsync()
    {
        return await _organizationUnitAdminAppService.GetTreeListAllAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Guarded by ManageRoles rather than ManageUnit; paging and unit selection come from
    /// OrganizationRolesPageRequestDto.
    /// </summary>
    [Route("roles-page")]
    [HttpGet]
    [Authorize("Company.Admin.OrganizationUnits.ManageRoles")]
    public virtual async Task<PagedResultDto<IdentityRoleDto>> GetRolesAsync(OrganizationRolesPageRequestDto input)
    {
        return await _organizationUnitAdminAppService.GetRolesAsync(input).ConfigureAwait(false);
    }

    /// <summary>
    /// Guarded by ManageUsers; paging and unit selection come from OrganizationUsersPageRequestDto.
    /// </summary>
    [Route("users-page")]
    [HttpGet]
    [Authorize("Company.Admin.OrganizationUnits.ManageUsers")]
    public virtual async Task<PagedResultDto<IdentityUserDto>> GetMembersAsync(OrganizationUsersPageRequestDto input)
    {
        return await _organizationUnitAdminAppService.GetMembersAsync(input).ConfigureAwait(false);
    }
    /// <summary>
    /// Adds the role links described by input; ManageRoles guards both this route and the matching
    /// remove route.
    /// </summary>
    [Route("roles")]
    [Authorize("Company.Admin.OrganizationUnits.ManageRoles")]
    [HttpPost]
    public virtual async Task AddRolesAsync(OrganizationUnitRoleCreateRequestDto input)
    {
        await _organizationUnitAdminAppService.AddRolesAsync(input).ConfigureAwait(false);
    }

    /// <summary>
    /// Adds the user links described by input; ManageUsers guards both this route and the matching
    /// remove route.
    /// </summary>
    [Route("users")]
    [HttpPost]
    [Authorize("Company.Admin.OrganizationUnits.ManageUsers")]
    public virtual async Task AddMembersAsync(OrganizationUnitUsersCreateRequest input)
    {
        await _organizationUnitAdminAppService.AddMembersAsync(input).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Moves unit id under parentId. The parentId is nullable and is not part of the route
    /// template, so it may be omitted, and the service decides what a null parent means.
    /// </summary>
    [Route("parent/{id}")]
    [HttpPut]
    [Authorize("Company.Admin.OrganizationUnits.ManageUnit")]
    public virtual async Task UpdateParentIdAsync(Guid id, Guid? parentId)
    {
        await _organizationUnitAdminAppService.UpdateParentIdAsync(id, parentId).ConfigureAwait(false);
    }

    /// <summary>
    /// The route id names the unit; userId is not in the template, so it is bound from the other
    /// request values, such as the query string.
    /// </summary>
    [Route("users/{id}")]
    [HttpDelete]
    [Authorize("Company.Admin.OrganizationUnits.ManageUsers")]
    public virtual async Task RemoveMemberAsync(Guid id, Guid userId)
    {
        await _organizationUnitAdminAppService.RemoveMemberAsync(id, userId).ConfigureAwait(false);
    }

    /// <summary>
    /// The route id names the unit; roleId is not in the template, so it is bound from the other
    /// request values, such as the query string.
    /// </summary>
    [Route("roles/{id}")]
    [HttpDelete]
    [Authorize("Company.Admin.OrganizationUnits.ManageRoles")]
    public virtual async Task RemoveRoleAsync(Guid id, Guid roleId)
    {
        await _organizationUnitAdminAppService.RemoveRoleAsync(id, roleId).ConfigureAwait(false);
    }
}
