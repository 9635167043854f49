/*
 * Implements the user lookup as a search of the identity store's user list: FindAsync returns the
 * first user matching the predicate, or null.
 */
using System.Linq.Expressions;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;

namespace QuaviNia.XTime.Company.User;

public interface IUsersRepository : IRepository<IdentityUser, Guid>;

public class UsersRepository(IdentityStore store) : IUsersRepository, ITransientDependency
{
    public Task<IdentityUser> FindAsync(Expression<Func<IdentityUser, bool>> predicate) =>
        Task.FromResult(store.Users.AsQueryable().FirstOrDefault(predicate));
}
