/*
 * Declares the Dt_DeviceProtocol repository contract and an implementation that hands the
 * unit-of-work manager to the generic base repository.
 */
namespace IxveTec.Repository
{
    using DORDEBEXWCS_Core.BaseRepository;
    using IxveTec.Models;

    public interface IDeviceProtocolRepository : IRepository<Dt_DeviceProtocol>
    {
    }

    public class DeviceProtocolRepository : RepositoryBase<Dt_DeviceProtocol>, IDeviceProtocolRepository
    {
        public DeviceProtocolRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }
    }
}
