/*
 * Holds composite format templates for scheduler failure messages, to be filled with string.Format
 * style arguments.
 */
using System;

namespace IxveTec.CustomException
{
    public class QuartzJobExceptionMessage
    {
        /// <summary>
        /// In the two-placeholder templates the bracketed {0} names the schedule plan and {1}
        /// carries the error text; the single-placeholder templates take only the error text.
        /// </summary>
        public const String StartJobException = "调度服务开启异常，错误信息:{0}";
        public const String StopJobException = "调度服务停止异常，错误信息:{0}";
        public const String AddJobException = "调度计划添加异常：【{0}】，错误信息:{1}";
        public const String JobFactoryInstanceException = "从Factory中获取Scheduler实例异常，错误信息:{0}";
        public const String StopAJobException = "调度计划【{0}】停止异常，错误信息:{1}";
        public const String ResumeJobException = "调度计划【{0}】恢复异常，错误信息:{1}";
        public const String ExecuteJobException = "立即执行调度计划：【{0}】异常，错误信息:{1}";
    }
}
