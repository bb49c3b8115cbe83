/*
 * Status enums for devices and stacker cranes, with display text in the Description attributes.
 * The stacker crane enums carry explicit numeric codes, with -1 for unknown, so an integer read
 * from the PLC casts straight to a member.
 */
using System.ComponentModel;

namespace IxveTec.StackerCrane.Enum
{
    /// <summary>
    /// 设备状态
    /// </summary>
    public enum DeviceStatus
    {
        /// <summary>
        /// Without explicit values, these members number from 0: Fault is 0, Offline 1, Idle 2,
        /// Working 3 and Unkonw 4.
        /// </summary>
        [Description("故障")]
        Fault,
        [Description("离线")]
        Offline,
        [Description("空闲")]
        Idle,
        [Description("工作中")]
        Working,
        [Description("未知")]
        Unkonw
    }

    /// <summary>
    /// 堆垛机状态（数值为 PLC 中的代码）
    /// </summary>
    public enum StackerCraneStatus
    {
        [Description("正常")]
        Normal = 1,
        [Description("故障")]
        Fault = 2,
        [Description("未知")]
        Unkonw = -1
    }

    /// <summary>
    /// 堆垛机自动状态（数值为 PLC 中的代码）
    /// </summary>
    public enum StackerCraneAutoStatus
    {
        [Description("自动")]
        Automatic = 1,
        [Description("未知")]
        Unkonw = -1
    }

    /// <summary>
    /// 堆垛机工作状态（数值为 PLC 中的代码）
    /// </summary>
    public enum StackerCraneWorkStatus
    {
        /// <summary>
        /// The codes follow a pick-and-place cycle, so PLC code 3 casts to Putting. A code with no
        /// member, such as 6, still casts but has no Description.
        /// </summary>
        [Description("取货中")]
        PickUp = 1,
        [Description("取货完成")]
        PickUpCompleted = 2,
        [Description("放货中")]
        Putting = 3,
        [Description("放货完成")]
        PutCompleted = 4,
        [Description("工作完成")]
        WorkCompleted = 5,
        [Description("未知")]
        Unkonw = -1
    }
}
