/*
 * Sample endpoints under api/Company/sample that implement ISampleAppService by forwarding to the
 * injected service.
 */
using QuaviNia.XTime.Company.Permissions;
using QuaviNia.XTime.Company;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;

namespace QuaviNia.XTime.Company.Samples;

[Area("company")]
[RemoteService(Name = "Company")]
[Route("api/Company/sample")]
public class SampleController : CompanyController, ISampleAppService
{
    private readonly ISampleAppService _sampleAppService;

    public SampleController(ISampleAppService sampleAppService)
    {
        _sampleAppService = sampleAppService;
    }

    /// <summary>
    /// No authorization attribute is set here or on the class.
    /// </summary>
    [HttpGet]
    public async Task<SampleDto> GetAsync()
    {
        return await _sampleAppService.GetAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Calls the same GetAsync as the public route; the only difference is that the Authorize
    /// attribute requires an authenticated caller.
    /// </summary>
    [HttpGet]
    [Authorize]
    [Route("authorized")]
    public async Task<SampleDto> GetAuthorizedAsync()
    {
        return await _sampleAppService.GetAsync().ConfigureAwait(false);
    }
}
