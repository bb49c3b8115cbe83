/*
 * Declares the Dt_DeviceProtocolDetail repository contract and an implementation that takes its
 * data access entirely from the generic base repository.
 */
namespace IxveTec.Repository
{
    using DORDEBEXWCS_Core.BaseRepository;
    using IxveTec.Models;

    public interface IDeviceProtocolDetailRepository : IRepository<Dt_DeviceProtocolDetail>
    {
    }

    public class DeviceProtocolDetailRepository : RepositoryBase<Dt_DeviceProtocolDetail>, IDeviceProtocolDetailRepository
    {
        public DeviceProtocolDetailRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }
    }
}
