/*
 * Manages one lazily created Quartz scheduler for WCS jobs described by DispatchInfoDTO. A
 * schedule's Id and JobGroup form its job key and trigger name. CreateJob loads its job class by
 * assembly and class name. Start and stop act on the whole scheduler, while the other methods add,
 * delete, pause, resume, fire or inspect single jobs. Most methods return failures as an error
 * WebResponseContent, but PauseJob, IsExistScheduleJobAsync and GetTriggerState let exceptions
 * reach the caller.
 */
using System.Reflection;
using DORDEBEXWCS_Core;
using IxveTec.CustomException;
using IxveTec.DTO;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using Quartz.Spi;

namespace IxveTec.QuartzNet
{
    /// <summary>
    /// 任务调度中心
    /// </summary>
    public class SchedulerCenterServer : ISchedulerCenter
    {
        private readonly IJobFactory _jobFactory;
        /// <summary>
        /// Null until the first GetSchedulerAsync. It is replaced after a shutdown.
        /// </summary>
        private IScheduler _scheduler;

        public SchedulerCenterServer(IJobFactory jobFactory)
        {
            _jobFactory = jobFactory;
        }

        private async Task<IScheduler> GetSchedulerAsync()
        {
            // A shut-down Quartz scheduler cannot be started again, so a new one is fetched. The
            // JobFactory is set on every new scheduler so that jobs always come from the
            // container.
            if (_scheduler == null || _scheduler.IsShutdown)
            {
                _scheduler = await new StdSchedulerFactory().GetScheduler();
                _scheduler.JobFactory = _jobFactory;
            }
            return _scheduler;
        }

        public async Task<WebResponseContent> StartScheduleAsync()
        {
            try
            {
                var scheduler = await GetSchedulerAsync();
                // Calling this a second time returns the JobHasStart error instead of starting the
                // scheduler again.
                if (scheduler.IsStarted)
                {
                    return WebResponseContent.Instance.Error(QuartzJobInfoMessage.JobHasStart);
                }
                await scheduler.Start();
                return WebResponseContent.Instance.OK(QuartzJobInfoMessage.StartJobSuccess);
            }
            catch (Exception ex)
            {
                return WebResponseContent.Instance.Error(string.Format(QuartzJobExceptionMessage.StartJobException, ex.Message));
            }
        }

        public async Task<WebResponseContent> StopScheduleAsync()
        {
            try
            {
                // Reads the field directly instead of calling GetSchedulerAsync, so stopping never
                // creates a scheduler just to shut it down.
                if (_scheduler == null || _scheduler.IsShutdown)
                {
                    return WebResponseContent.Instance.Error(QuartzJobInfoMessage.JobHasStop);
                }
                // The parameterless Shutdown does not wait for running jobs to finish.
                await _scheduler.Shutdown();
                return WebResponseContent.Instance.OK(QuartzJobInfoMessage.StopJobSuccess);
            }
            catch (Exception ex)
            {
                return WebResponseContent.Instance.Error(string.Format(QuartzJobExceptionMessage.StopJobException, ex.Message));
            }
        }

        public async Task<WebResponseContent> AddScheduleJobAsync(DispatchInfoDTO sysSchedule)
        {
            try
            {
                var scheduler = await GetSchedulerAsync();
                // A key that already exists returns an error and keeps the old job. Changing a
                // schedule's interval therefore needs StopScheduleJobAsync first.
                if (await scheduler.CheckExists(GetJobKey(sysSchedule)))
                {
                    return WebResponseContent.Instance.Error(string.Format(QuartzJobInfoMessage.JobHasAdd, sysSchedule.Name));
                }
                //每 IntervalSecond 秒执行一次，在开始与结束时间之内
                ITrigger trigger = TriggerBuilder.Create()
                    .WithIdentity(sysSchedule.Id.ToString(), sysSchedule.JobGroup)
                    .StartAt(sysSchedule.BeginTime ?? DateTime.Now)
                    .EndAt(sysSchedule.EndTime)
                    .WithSimpleSchedule(x => x.WithIntervalInSeconds(sysSchedule.IntervalSecond).RepeatForever())
                    .Build();
                // The trigger uses the same name and group as the job key, which is how
                // GetTriggerState finds it by Id. With IntervalSecond 5 and no BeginTime, it fires
                // now and then every 5 seconds until EndTime. A bad assembly or class name in
                // CreateJob lands in the catch below.
                await scheduler.ScheduleJob(CreateJob(sysSchedule), trigger);
                return WebResponseContent.Instance.OK(string.Format(QuartzJobInfoMessage.JobAddSuccess, sysSchedule.Name));
            }
            catch (Exception ex)
            {
                return WebResponseContent.Instance.Error(string.Format(QuartzJobExceptionMessage.AddJobException, sysSchedule.Name, ex.Message));
            }
        }

        public async Task<WebResponseContent> StopScheduleJobAsync(DispatchInfoDTO sysSchedule)
        {
            try
            {
                var scheduler = await GetSchedulerAsync();
                // DeleteJob removes the job together with its triggers, so a stopped job must be
                // added again to run. It returns false when the key is unknown.
                if (!await scheduler.DeleteJob(GetJobKey(sysSchedule)))
                {
                    return WebResponseContent.Instance.Error(string.Format(QuartzJobInfoMessage.JobNotExist, sysSchedule.Name));
                }
                return WebResponseContent.Instance.OK(string.Format(QuartzJobInfoMessage.StopAJobSuccess, sysSchedule.Name));
            }
            catch (Exception ex)
            {
                return WebResponseContent.Instance.Error(string.Format(QuartzJobExceptionMessage.StopAJobException, sysSchedule.Name, ex.Message));
            }
        }

        public async Task<bool> IsExistScheduleJobAsync(DispatchInfoDTO sysSchedule)
        {
            // Creates a scheduler if none exists, so it answers false on a fresh instance instead
            // of throwing.
            return await (await GetSchedulerAsync()).CheckExists(GetJobKey(sysSchedule));
        }

        public async Task<WebResponseContent> PauseJob(DispatchInfoDTO sysSchedule)
        {
            // Unlike the other job methods, this one has no try/catch, so scheduler failures reach
            // the caller as exceptions.
            var scheduler = await GetSchedulerAsync();
            JobKey jobKey = GetJobKey(sysSchedule);
            if (!await scheduler.CheckExists(jobKey))
            {
                return WebResponseContent.Instance.Error(string.Format(QuartzJobInfoMessage.PauseJobNotExist, sysSchedule.Name));
            }
            // Pausing the job pauses all of its triggers. ResumeJob resumes them.
            await scheduler.PauseJob(jobKey);
            return WebResponseContent.Instance.OK(string.Format(QuartzJobInfoMessage.PauseJobSuccess, sysSchedule.Name));
        }

        public async Task<WebResponseContent> ResumeJob(DispatchInfoDTO sysSchedule)
        {
            try
            {
                var scheduler = await GetSchedulerAsync();
                JobKey jobKey = GetJobKey(sysSchedule);
                if (!await scheduler.CheckExists(jobKey))
                {
                    return WebResponseContent.Instance.Error(string.Format(QuartzJobInfoMessage.ResumeJobNotExist, sysSchedule.Name));
                }
                await scheduler.ResumeJob(jobKey);
                return WebResponseContent.Instance.OK(string.Format(QuartzJobInfoMessage.ResumeJobSuccess, sysSchedule.Name));
            }
            catch (Exception ex)
            {
                return WebResponseContent.Instance.Error(string.Format(QuartzJobExceptionMessage.ResumeJobException, sysSchedule.Name, ex.Message));
            }
        }

        public string GetTriggerState(string key)
        {
            // Blocks on .Result, so the calling thread waits for the scheduler lookup, and this
            // call may create the scheduler.
            var scheduler = GetSchedulerAsync().Result;
            // Matches on the trigger name alone across all groups, taking the first match if two
            // groups share an Id. No match gives "None", for example after a one-off run from
            // ExecuteJobAsync has finished.
            var triggerKey = scheduler.GetTriggerKeys(GroupMatcher<TriggerKey>.AnyGroup()).Result.FirstOrDefault(x => x.Name == key);
            return triggerKey == null ? TriggerState.None.ToString() : scheduler.GetTriggerState(triggerKey).Result.ToString();
        }

        public async Task<WebResponseContent> ExecuteJobAsync(DispatchInfoDTO tasksQz)
        {
            try
            {
                var scheduler = await GetSchedulerAsync();
                JobKey jobKey = GetJobKey(tasksQz);
                // An existing job fires once now, in addition to its regular trigger.
                if (await scheduler.CheckExists(jobKey))
                {
                    await scheduler.TriggerJob(jobKey);
                }
                else
                {
                    //临时的瞬时触发器，执行一次后随任务一起注销
                    await scheduler.ScheduleJob(CreateJob(tasksQz), TriggerBuilder.Create().StartNow().Build());
                }
                return WebResponseContent.Instance.OK(string.Format(QuartzJobInfoMessage.ExecuteJobSuccess, tasksQz.Name));
            }
            catch (Exception ex)
            {
                return WebResponseContent.Instance.Error(string.Format(QuartzJobExceptionMessage.ExecuteJobException, tasksQz.Name, ex.Message));
            }
        }

        /// <summary>
        /// 任务键：名称为调度 Id，组为任务分组
        /// </summary>
        private static JobKey GetJobKey(DispatchInfoDTO sysSchedule)
        {
            // The same schedule always gives the same key, which the existence checks, deletion,
            // pause and resume all rely on.
            return new JobKey(sysSchedule.Id.ToString(), sysSchedule.JobGroup);
        }

        /// <summary>
        /// 任务类型取自程序集名称 + 类名，JobParams 放入任务数据
        /// </summary>
        private static IJobDetail CreateJob(DispatchInfoDTO sysSchedule)
        {
            // The full type name is the assembly name, a dot and the class name: AssemblyName "A"
            // with ClassName "Jobs.MyJob" gives "A.Jobs.MyJob". throwOnError true makes an unknown
            // type throw instead of returning null.
            Type jobType = Assembly.Load(sysSchedule.AssemblyName).GetType($"{sysSchedule.AssemblyName}.{sysSchedule.ClassName}", true);
            IJobDetail job = JobBuilder.Create(jobType).WithIdentity(GetJobKey(sysSchedule)).Build();
            // The job reads its parameters from its JobDataMap under the key "JobParams".
            job.JobDataMap.Put("JobParams", sysSchedule.JobParams);
            return job;
        }
    }
}
