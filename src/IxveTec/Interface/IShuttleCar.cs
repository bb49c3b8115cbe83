using System;
using System.Collections.Generic;
using HslCommunication;
using DORDEBEXWCS_Communicator;
using IxveTec.DTO;

namespace IxveTec
{
    /// <summary>
    /// Same shape as IOtherDevice: no Heartbeat, IsOccupied or SendCommand. GetValue and SetValue
    /// come with and without a child code, and passing a child code selects the two-argument read
    /// or three-argument write overload. SetValue returns a bool, not the written value.
    /// </summary>
    public interface IShuttleCar : IDevice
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
        /// 向设备获取一个值
        /// </summary>
        /// <typeparam name="TEnum">枚举类型</typeparam>
        /// <typeparam name="TResult">返回值类型</typeparam>
        /// <param name="value">读取的值</param>
        /// <returns>返回查询到的值</returns>
        TResult GetValue<TEnum, TResult>(TEnum value) where TEnum : System.Enum;

        /// <summary>
        /// 设置设备里面的信息
        /// </summary>
        /// <typeparam name="TEnum">枚举类型</typeparam>
        /// <typeparam name="TValue">要改变的值类型</typeparam>
        /// <param name="enum">枚举类型</param>
        /// <param name="value">要改变的值</param>
        /// <returns>返回最终值</returns>
        bool SetValue<TEnum, TValue>(TEnum @enum, TValue value) where TEnum : System.Enum;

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
    }
}
