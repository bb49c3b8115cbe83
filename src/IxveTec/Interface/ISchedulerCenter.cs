using System;
using System.Threading.Tasks;
using DORDEBEXWCS_Core;
using IxveTec.DTO;

namespace IxveTec
{
    /// <summary>
    /// Every job operation takes a DispatchInfoDTO to identify the job. Most operations return a
    /// WebResponseContent. IsExistScheduleJobAsync answers with a bool, and GetTriggerState returns
    /// a plain string synchronously. PauseJob and ResumeJob are asynchronous despite lacking the
    /// Async suffix.
    /// </summary>
    public interface ISchedulerCenter
    {
        /// <summary>
        /// 启动任务调度
        /// </summary>
        Task<WebResponseContent> StartScheduleAsync();
        /// <summary>
        /// 停止任务调度
        /// </summary>
        Task<WebResponseContent> StopScheduleAsync();

        /// <summary>
        /// 添加一个工作调度
        /// </summary>
        /// <param name="sysSchedule"></param>
        Task<WebResponseContent> AddScheduleJobAsync(DispatchInfoDTO sysSchedule);

        /// <summary>
        /// 停止一个工作调度
        /// </summary>
        /// <param name="sysSchedule"></param>
        /// <returns></returns>
        Task<WebResponseContent> StopScheduleJobAsync(DispatchInfoDTO sysSchedule);
        /// <summary>
        /// 判断是否存在该调度
        /// </summary>
        /// <param name="sysSchedule"></param>
        /// <returns></returns>
        Task<bool> IsExistScheduleJobAsync(DispatchInfoDTO sysSchedule);

        /// <summary>
        /// 暂停调度
        /// </summary>
        Task<WebResponseContent> PauseJob(DispatchInfoDTO sysSchedule);

        /// <summary>
        /// 恢复调度
        /// </summary>
        Task<WebResponseContent> ResumeJob(DispatchInfoDTO sysSchedule);

        /// <summary>
        /// 按名称获取调度状态
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string GetTriggerState(String key);

        /// <summary>
        /// 根据计划任务的Id，立即执行一次任务（使用的是默认的工厂类的调度器）
        /// 其原理是：临时新建一个瞬时的触发器去运行任务，任务运行结束后，再自动注销关闭该触发器
        /// 即使该计划任务找不到，或是已经关闭（未开启），任务也会被执行
        /// </summary>
        /// <param name="tasksQz"></param>
        /// <returns></returns>
        Task<WebResponseContent> ExecuteJobAsync(DispatchInfoDTO tasksQz);
    }
}
