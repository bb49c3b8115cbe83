/*
 * Looks up the protocol detail rows for one device type and projects them into DTOs. These detail
 * values are the ones that status reads compare PLC values against. No mapper is used here; each
 * field is copied by hand.
 */
using System.Collections.Generic;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseProvider;
using DORDEBEXWCS_Core.BaseRepository;
using DORDEBEXWCS_Core.BaseServices;
using IxveTec.DTO;
using IxveTec.Models;
using IxveTec.Repository;
using AutoMapper;
using System.Linq;

namespace IxveTec.Service
{
    public class DeviceProtocolDetailService : ServiceBase<Dt_DeviceProtocolDetail, IDeviceProtocolDetailRepository>, IDeviceProtocolDetailService, IDependency
    {
        readonly IUnitOfWorkManage _unitOfWorkManage;
        readonly IMapper _mapper;
        public DeviceProtocolDetailService(IDeviceProtocolDetailRepository BaseDal, IUnitOfWorkManage unitOfWorkManage, IMapper mapper) : base(BaseDal)
        {
            _unitOfWorkManage = unitOfWorkManage;
            _mapper = mapper;
        }

        /// <summary>
        /// 根据DeviceType获取协议详细信息
        /// </summary>
        /// <param name="deviceType"></param>
        /// <returns></returns>
        public List<DeviceProtocolDetailDTO> GetDeviceProtocolDetailsByDeviceType(string deviceType)
        {
            // The device type must match exactly, and no match gives an empty list. Only the five
            // listed fields are copied, so any other column of Dt_DeviceProtocolDetail is left at
            // its default in the DTO.
            return BaseDal.QueryData(x => x.DeviceType == deviceType).Select(x => new DeviceProtocolDetailDTO()
            {
                DeviceType = x.DeviceType,
                DeviceProParamName = x.DeviceProParamName,
                ProtocalDetailValue = x.ProtocalDetailValue,
                ProtocolDetailDes = x.ProtocolDetailDes,
                ProtocolDetailType = x.ProtocolDetailType
            }).ToList();
        }
    }
}
