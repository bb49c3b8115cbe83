/*
 * Holds status and success texts for the scheduler service as a whole and for individual schedule
 * plans.
 */
using System;

namespace IxveTec.CustomException
{
    public class QuartzJobInfoMessage
    {
        /// <summary>
        /// The first four entries take no arguments; the remaining ones each expect one argument,
        /// shown in brackets as {0}, when they are formatted.
        /// </summary>
        public const String JobHasStart = "调度服务已经开启";
        public const String StartJobSuccess = "调度服务开启成功";
        public const String JobHasStop = "调度服务已经停止";
        public const String StopJobSuccess = "调度服务停止成功";
        public const String JobHasAdd = "该调度计划已经在执行：【{0}】,请勿重复启动！";
        public const String JobAddSuccess = "【{0}】调度计划添加到调度中心成功";
        public const String JobNotExist = "调度计划不存在：【{0}】";
        public const String StopAJobSuccess = "调度计划【{0}】停止成功";
        public const String ResumeJobSuccess = "调度计划【{0}】恢复成功";
        public const String ResumeJobNotExist = "未找到要恢复的调度计划：【{0}】";
        public const String PauseJobSuccess = "调度计划【{0}】暂停成功";
        public const String PauseJobNotExist = "未找到要暂停的调度计划：【{0}】";
        public const String ExecuteJobSuccess = "立即执行调度计划:【{0}】成功";
    }
}
