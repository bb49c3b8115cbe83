using Magicodes.ExporterAndImporter.Core;
using SqlSugar;
using DORDEBEXWCS_Core.DB.Models;

namespace IxveTec.Models
{
    /// <summary>
    /// 设备协议明细
    /// </summary>
    [SugarTable("Dt_DeviceProtocolDetail", "设备协议明细")]
    public class Dt_DeviceProtocolDetail : BaseEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        [ImporterHeader(Name = "主键")]
        [ExporterHeader(DisplayName = "主键")]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "主键")]
        public int Id { get; set; }

        /// <summary>
        /// 设备类型
        /// 手动输入 堆垛机  WXRGV四向车 LXRGV梁式四向车 提升机 单轨四向车 机械手 二维重载车 单货位机械手
        /// </summary>
        [ImporterHeader(Name = "设备类型")]
        [ExporterHeader(DisplayName = "设备类型")]
        [SugarColumn(IsNullable = false, Length = 20, ColumnDescription = "设备类型")]
        public string DeviceType { get; set; }

        /// <summary>
        /// 协议参数名称
        /// </summary>
        [ImporterHeader(Name = "设备协议参数名称")]
        [ExporterHeader(DisplayName = "设备协议参数名称")]
        [SugarColumn(Length = 50, IsNullable = false, ColumnDescription = "设备协议参数名称")]
        public string DeviceProParamName { get; set; }

        /// <summary>
        /// 协议类型
        /// 下发：任务号、起点站台、终点站台、托盘号、行列层、命令、在库命令、行列满异常、回库重复操作、异常状态
        /// 接收：承接托盘、PLC状态、获取数据、异常报警、写入成功、交接状态
        /// </summary>
        [ImporterHeader(Name = "设备协议明细类型")]
        [ExporterHeader(DisplayName = "设备协议明细类型")]
        [SugarColumn(Length = 50, ColumnDescription = "设备协议明细类型")]
        public string ProtocolDetailType { get; set; }

        /// <summary>
        /// 协议值
        /// 用' #'分割
        /// </summary>
        [ImporterHeader(Name = "设备协议明细取值")]
        [ExporterHeader(DisplayName = "设备协议明细取值")]
        [SugarColumn(Length = 50, IsNullable = false, ColumnDescription = "设备协议明细取值")]
        public string ProtocalDetailValue { get; set; }


        /// <summary>
        /// 协议值说明
        /// 多个用#分割
        /// </summary>
        [ImporterHeader(Name = "设备协议明细说明")]
        [ExporterHeader(DisplayName = "设备协议明细说明")]
        [SugarColumn(IsNullable = true, Length = 500, ColumnDescription = "设备协议明细说明")]
        public string ProtocolDetailDes { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [ImporterHeader(Name = "备注")]
        [ExporterHeader(DisplayName = "备注")]
        [SugarColumn(IsNullable = true, Length = 200, ColumnDescription = "备注")]
        public string Remark { get; set; }
    }
}
