/*
 * Declares the Dt_Router repository contract and an implementation built on the generic base
 * repository with a unit-of-work manager.
 */
namespace IxveTec.Repository
{
    using DORDEBEXWCS_Core.BaseRepository;
    using IxveTec.Models;

    public interface IRouterRepository : IRepository<Dt_Router>
    {
    }

    public class RouterRepository : RepositoryBase<Dt_Router>, IRouterRepository
    {
        public RouterRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }
    }
}
