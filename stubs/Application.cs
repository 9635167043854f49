// Stand-in for Volo.Abp.Ddd.Application(.Contracts), not served here: only the members this module calls.
using System.Linq.Expressions;
using System.Security.Claims;
using Mapster;
using Microsoft.AspNetCore.Http;
using Volo.Abp.DependencyInjection;
using Volo.Abp.ObjectMapping;
using Volo.Abp.Users;

namespace Volo.Abp.Application.Services
{
    public interface IApplicationService : IRemoteService;

    public abstract class ApplicationService : IApplicationService, ITransientDependency
    {
        protected CurrentUser CurrentUser { get; } = new();
        protected ObjectMapper ObjectMapper { get; } = new();
    }
}

namespace Volo.Abp.Application.Dtos
{
    public record PagedResultDto<T>(long TotalCount, IReadOnlyList<T> Items);

    /// <summary>
    /// No range check here: ABP rejects a negative SkipCount or a MaxResultCount below 1 or above
    /// its maximum.
    /// </summary>
    public class PagedResultRequestDto
    {
        public int SkipCount { get; set; }
        public int MaxResultCount { get; set; } = 10;
    }
}

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity, TKey>
    {
        Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> predicate);
    }
}

namespace Volo.Abp.Users
{
    public class CurrentUser
    {
        private static ClaimsPrincipal Principal => new HttpContextAccessor().HttpContext?.User;
        public Guid? Id => Guid.TryParse(Principal?.FindFirstValue(ClaimTypes.NameIdentifier), out var id) ? id : null;
        public string UserName => Principal?.Identity?.Name;
    }
}

namespace Volo.Abp.ObjectMapping
{
    public class ObjectMapper
    {
        public TDestination Map<TSource, TDestination>(TSource source) => source.Adapt<TDestination>();
    }
}
