/*
 * Quartz job that, on each run, reads the stacker crane from the job's data map and writes one
 * info log line with its device, crane, auto and work status and current task number;
 * DisallowConcurrentExecution stops runs of the same job from overlapping.
 */
using IxveTec;
using Quartz;

namespace DORDEBEXWCS_Tasks
{
    /// <summary>
    /// 堆垛机调度任务：记录堆垛机状态
    /// </summary>
    [DisallowConcurrentExecution]
    public class CommonStackerCraneJob : JobBase, IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            return ExecuteJob(context, () =>
            {
                // The crane is stored under JobParams when the job is built, and the cast fails if
                // another type is stored there.
                CommonStackerCrane commonStackerCrane = (CommonStackerCrane)context.JobDetail.JobDataMap.Get("JobParams");
                WriteInfo(commonStackerCrane.DeviceCode, $"【{DateTime.Now:yyyy-MM-dd HH:mm:ss}】设备状态：{commonStackerCrane.Status}，堆垛机状态：{commonStackerCrane.StackerCraneStatusDes}，" +
                    $"自动状态：{commonStackerCrane.StackerCraneAutoStatusDes}，工作状态：{commonStackerCrane.StackerCraneWorkStatusDes}，当前任务号：{commonStackerCrane.CurrentTaskNum}");
                return Task.CompletedTask;
            });
        }
    }
}
