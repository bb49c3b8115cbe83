/*
 * Declares the Dt_DispatchInfo repository contract and an implementation whose behaviour comes
 * entirely from the generic base repository.
 */
namespace IxveTec.Repository
{
    using DORDEBEXWCS_Core.BaseRepository;
    using IxveTec.Models;

    public interface IDispatchInfoRepository : IRepository<Dt_DispatchInfo>
    {
    }

    public class DispatchInfoRepository : RepositoryBase<Dt_DispatchInfo>, IDispatchInfoRepository
    {
        public DispatchInfoRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }
    }
}
