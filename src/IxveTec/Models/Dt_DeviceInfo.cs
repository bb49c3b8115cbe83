/*
 * Maps one device record to the SqlSugar table Dt_DeviceInfo and marks each column for Magicodes
 * spreadsheet import and export. Required strings carry length limits, while DispatchId and
 * DeviceRemark may be null. ProtocolList links the device to its Dt_DeviceProtocol rows through
 * the Navigate attribute, matching each protocol's DeviceId to this entity's Id. It is not a table
 * column and is skipped on both import and export, so the protocol rows are stored and loaded
 * through their own table.
 */
using Magicodes.ExporterAndImporter.Core;
using SqlSugar;
using System.Collections.Generic;
using DORDEBEXWCS_Core.DB.Models;

namespace IxveTec.Models
{
    /// <summary>
    /// 设备信息
    /// </summary>
    [SugarTable("Dt_DeviceInfo", "设备信息")]
    public class Dt_DeviceInfo : BaseEntity
    {
        /// <summary>
        /// Id is an identity primary key, so the database assigns it and imported sheets leave it
        /// out. It still appears in exports under the header 主键. The ProtocolList navigation
        /// matches Dt_DeviceProtocol.DeviceId against this value, so changing its type or meaning
        /// affects that link.
        /// </summary>
        [ImporterHeader(IsIgnore = true)]
        [ExporterHeader(DisplayName = "主键")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "主键")]
        public int Id { get; set; }

        /// <summary>
        /// 调度表主键
        /// </summary>
        [SugarColumn(IsNullable = true, ColumnDescription = "调度表主键")]
        public int? DispatchId { get; set; }


        /// <summary>
        /// 设备编号
        /// </summary>
        [ImporterHeader(Name = "设备编号")]
        [ExporterHeader(DisplayName = "设备编号")]
        [SugarColumn(IsNullable = false, Length = 20, ColumnDescription = "设备编号")]
        public string DeviceCode { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        [ImporterHeader(Name = "设备名称")]
        [ExporterHeader(DisplayName = "设备名称")]
        [SugarColumn(IsNullable = false, Length = 50, ColumnDescription = "设备名称")]
        public string DeviceName { get; set; }

        /// <summary>
        /// 设备类型
        /// 手动输入 堆垛机  WXRGV四向车 LXRGV梁式四向车 提升机 单轨四向车 机械手 二维重载车 单货位机械手
        /// </summary>
        [ImporterHeader(Name = "设备类型")]
        [ExporterHeader(DisplayName = "设备类型")]
        [SugarColumn(IsNullable = false, Length = 20, ColumnDescription = "设备类型")]
        public string DeviceType { get; set; }

        /// <summary>
        /// 设备状态
        /// 基础数据 0离线 1初始化 2正常  3异常
        /// </summary>
        [ImporterHeader(Name = "设备状态")]
        [ExporterHeader(DisplayName = "设备状态")]
        [SugarColumn(IsNullable = false, Length = 20, ColumnDescription = "设备状态")]
        public string DeviceStatus { get; set; }

        /// <summary>
        /// 设备IP
        /// </summary>
        [ImporterHeader(Name = "设备IP")]
        [ExporterHeader(DisplayName = "设备IP")]
        [SugarColumn(IsNullable = false, Length = 20, ColumnDescription = "设备IP")]
        public string DeviceIp { get; set; }

        /// <summary>
        /// 设备端口
        /// </summary>
        [ImporterHeader(Name = "设备端口")]
        [ExporterHeader(DisplayName = "设备端口")]
        [SugarColumn(IsNullable = false, ColumnDescription = "设备端口")]
        public int DevicePort { get; set; }

        /// <summary>
        /// PLC类型
        /// </summary>
        [ImporterHeader(Name = "PLC类型")]
        [ExporterHeader(DisplayName = "PLC类型")]
        [SugarColumn( IsNullable = false, Length = 50, ColumnDescription = "PLC类型")]
        public string DevicePlcType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [ImporterHeader(Name = "备注")]
        [ExporterHeader(DisplayName = "备注")]
        [SugarColumn(Length = 200, IsNullable = true, ColumnDescription = "备注")]
        public string DeviceRemark { get; set; }


        /// <summary>
        /// 导航属性
        /// 当前设备的协议列表
        /// </summary>
        [ImporterHeader(IsIgnore = true)]
        [ExporterHeader(IsIgnore = true)]
        [Navigate(NavigateType.OneToMany, nameof(Dt_DeviceProtocol.DeviceId), nameof(Id))]
        [SugarColumn(IsIgnore = true, IsNullable = true)]
        public List<Dt_DeviceProtocol> ProtocolList { get; set; }
    }
}
