/*
 * Returns the caller's organization units as a tree to any authenticated user by forwarding to
 * IUsersAdminAppService. It uses the api/company/admin/users prefix, which the Organization
 * namespace's UsersAdminController also uses with a different sub-route.
 */
using QuaviNia.XTime.Company.Organization.Admin.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;

namespace QuaviNia.XTime.Company.User
{
    [RemoteService(Name = "Company")]
    [Area("company")]
    [Authorize]
    [Route("api/company/admin/users")]
    public class UsersAdminController : CompanyController
    {
        private readonly IUsersAdminAppService _usersAdminAppService;

        public UsersAdminController(IUsersAdminAppService usersAdminAppService)
        {
            _usersAdminAppService = usersAdminAppService;
        }

        [Route("my-organization")]
        [HttpGet]
        public virtual async Task<List<OrganizationUnitTreeDto>> GetCurrentUserOrganizationAsync()
        {
            // Takes no input, so which user's units are returned is decided by the service, not by
            // request parameters.
            return await _usersAdminAppService.GetCurrentUserOrganizationAsync().ConfigureAwait(false);
        }
    }
}
