/*
 * Conveyor line states. IsOccupied is the first member, so its value is 0.
 */
using System.ComponentModel;

namespace IxveTec.ConveyorLine.Enum
{
    /// <summary>
    /// 输送线状态
    /// </summary>
    public enum ConveyorLineStatus
    {
        [Description("占用")]
        IsOccupied
    }
}
