/*
 * Declares the Dt_DeviceInfo repository contract and an implementation that passes the
 * unit-of-work manager to the generic base repository.
 */
namespace IxveTec.Repository
{
    using DORDEBEXWCS_Core.BaseRepository;
    using IxveTec.Models;

    public interface IDeviceInfoRepository : IRepository<Dt_DeviceInfo>
    {
    }

    public class DeviceInfoRepository : RepositoryBase<Dt_DeviceInfo>, IDeviceInfoRepository
    {
        public DeviceInfoRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }
    }
}
