/*
 * Returns the caller's user name from the current user in a one-field DTO; with no signed-in
 * caller the name is null.
 */
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.Company.Samples;

public interface ISampleAppService : IApplicationService
{
    Task<SampleDto> GetAsync();
}

public class SampleDto
{
    public string UserName { get; set; }
}

public class SampleAppService : ApplicationService, ISampleAppService
{
    public Task<SampleDto> GetAsync() => Task.FromResult(new SampleDto { UserName = CurrentUser.UserName });
}
