namespace IxveTec.Repository
{
    using DORDEBEXWCS_Core.BaseRepository;
    using IxveTec.Models;

    public class RouterRepository : RepositoryBase<Dt_Router>, IRouterRepository
    {
        public RouterRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }
    }
}
