using System;
using System.Collections.Generic;
using HslCommunication;
using DORDEBEXWCS_Communicator;
using IxveTec.DTO;

namespace IxveTec
{
    /// <summary>
    /// Roasting-device contract with the same member set as the conveyor and AGV contracts. Values
    /// are addressed by enum member name and child code. SendCommand transfers a whole
    /// IDataTransfer object and reports success as a bool. IsOccupied takes only a child code, and
    /// SetValue returns a bool despite documenting a final value.
    /// </summary>
    public interface IRoast : IDevice
    {
        /// <summary>
        /// 通讯连接类
        /// </summary>
        BaseCommunicator Communicator { get; }

        /// <summary>
        /// 判断设备是不是连接了
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// 设备协议相关信息
        /// </summary>
        List<DeviceProDTO> DeviceProDTOs { get; }

        /// <summary>
        /// 设备协议参数信息
        /// </summary>
        List<DeviceProtocolDetailDTO> DeviceProtocolDetailDTOs { get; }

        /// <summary>
        /// 心跳方法
        /// </summary>
        void Heartbeat();

        /// <summary>
        /// 向设备获取一个值
        /// </summary>
        /// <typeparam name="TEnum">枚举类型</typeparam>
        /// <typeparam name="TResult">返回值类型</typeparam>
        /// <param name="value">读取的值</param>
        /// <param name="deviceChildCode">设备子系统编码</param>
        /// <returns>返回查询到的值</returns>
        TResult GetValue<TEnum, TResult>(TEnum value, string deviceChildCode) where TEnum : System.Enum;

        /// <summary>
        /// 设置设备里面的信息
        /// </summary>
        /// <typeparam name="TEnum">枚举类型</typeparam>
        /// <typeparam name="TValue">要改变的值类型</typeparam>
        /// <param name="enum">枚举类型</param>
        /// <param name="value">要改变的值</param>
        /// <param name="deviceChildCode">设备子系统编码</param>
        /// <returns>返回最终值</returns>
        bool SetValue<TEnum, TValue>(TEnum @enum, TValue value, string deviceChildCode) where TEnum : System.Enum;

        /// <summary>
        /// 设备是否占用
        /// </summary>
        /// <param name="deviceChildCode">设备子系统编码</param>
        /// <returns>返回设备是否占用</returns>
        bool IsOccupied(string deviceChildCode);

        /// <summary>
        /// 设备下发指令
        /// </summary>
        /// <typeparam name="T">指令类型</typeparam>
        /// <param name="command">指令内容</param>
        /// <param name="deviceChildCode">设备子系统编码</param>
        /// <returns>返回值bool类型(等于true说明写入成功，其余情况写入失败)</returns>
        bool SendCommand<T>(T command, string deviceChildCode) where T : IDataTransfer, new();
    }
}
