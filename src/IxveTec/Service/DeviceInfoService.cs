/*
 * Service for device records. AddData passes straight to the base service. QueryDeviceProInfos
 * loads the enabled devices together with their protocol lists and maps them to DTOs with
 * AutoMapper.
 */
using IxveTec.DTO;
using IxveTec.Models;
using IxveTec.Repository;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseProvider;
using DORDEBEXWCS_Core.BaseRepository;
using DORDEBEXWCS_Core.BaseServices;
using AutoMapper;
using DORDEBEXWCS_Core.Extensions;

namespace IxveTec.Service
{
    public class DeviceInfoService : ServiceBase<Dt_DeviceInfo, IDeviceInfoRepository>, IDeviceInfoService, IDependency
    {
        readonly IUnitOfWorkManage _unitOfWorkManage;
        readonly IMapper _mapper;
        public DeviceInfoService(IDeviceInfoRepository BaseDal, IUnitOfWorkManage unitOfWorkManage, IMapper mapper) : base(BaseDal)
        {
            _unitOfWorkManage = unitOfWorkManage;
            _mapper = mapper;
        }

        public override WebResponseContent AddData(SaveModel saveModel)
        {
            return base.AddData(saveModel);
        }

        /// <summary>
        /// 获取设备信息
        /// </summary>
        /// <returns></returns>
        public async Task<List<DeviceInfoDTO>> QueryDeviceProInfos()
        {

            // Only rows with DeviceStatus "1" are returned. Includes eagerly loads ProtocolList,
            // so each mapped DTO carries its protocols without further queries.
            List<Dt_DeviceInfo> deviceInfos = await Db.Queryable<Dt_DeviceInfo>().Where(x => x.DeviceStatus == "1").Includes(x => x.ProtocolList).ToListAsync();
            return _mapper.Map<List<DeviceInfoDTO>>(deviceInfos);
        }
    }
}
