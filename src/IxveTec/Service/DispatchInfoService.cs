/*
 * Reads dispatch job records left-joined to their device records and returns them as DTOs, keeping
 * only rows whose device status counts as enabled. The query goes through the base class's Db
 * client; the constructor also stores a unit-of-work manager and a device repository.
 */
using System.Collections.Generic;
using System.Linq;
using DORDEBEXWCS_Core.BaseServices;
using IxveTec.DTO;
using IxveTec.Models;
using IxveTec.Repository;
using DORDEBEXWCS_Core.BaseRepository;

namespace IxveTec.Service
{
    public class DispatchInfoService : ServiceBase<Dt_DispatchInfo, IDispatchInfoRepository>, IDispatchInfoService
    {
        private readonly IUnitOfWorkManage _unitOfWorkManage;
        private readonly IDeviceInfoRepository _deviceInfoRepository;
        public DispatchInfoService(IDispatchInfoRepository BaseDal, IUnitOfWorkManage unitOfWorkManage, IDeviceInfoRepository deviceInfoRepository) : base(BaseDal)
        {
            _unitOfWorkManage = unitOfWorkManage;
            _deviceInfoRepository = deviceInfoRepository;
        }

        public List<DispatchInfoDTO> QueryDispatchInfos()
        {
            // Each row's Id comes from the device record, and CycleHasRunTimes is always 0. A null
            // DeviceStatus, including a dispatch with no matching device, falls back to "1" and
            // passes the filter. The filter runs in memory after the first ToList: a device with
            // status "0" is dropped, while one with a null status is kept.
            var query = Db.Queryable<Dt_DispatchInfo>().LeftJoin<Dt_DeviceInfo>((a, b) => a.Id == b.DispatchId).Select((a, b) => new DispatchInfoDTO
            {
                JobGroup = a.JobGroup,
                AssemblyName = a.AssemblyName,
                BeginTime = a.BeginTime,
                ClassName = a.ClassName,
                CreateDate = a.CreateDate,
                Creater = a.Creater,
                CycleHasRunTimes = 0,
                EndTime = a.EndTime,
                Id = b.Id,
                IntervalSecond = a.IntervalSecond,
                Modifier = a.Modifier,
                ModifyDate = a.ModifyDate,
                Name = a.Name,
                Remark = a.Remark,
                DeviceType = b.DeviceType,
                Enable = b.DeviceStatus ?? 1.ToString()
            }).ToList().Where(b => b.Enable == 1.ToString()).ToList();
            // Returns an empty list when no row qualifies.
            return query;
        }
    }
}
