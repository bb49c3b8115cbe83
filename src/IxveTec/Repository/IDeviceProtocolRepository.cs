namespace IxveTec.Repository
{
    using DORDEBEXWCS_Core.BaseRepository;
    using IxveTec.Models;

    public class DeviceProtocolRepository : RepositoryBase<Dt_DeviceProtocol>, IDeviceProtocolRepository
    {
        public DeviceProtocolRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }
    }
}
