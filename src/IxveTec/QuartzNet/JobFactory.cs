/*
 * Quartz job factory. It resolves each fired job's type from the DI container, so every job class
 * must be registered or GetRequiredService throws. After a run, ReturnJob disposes jobs that
 * implement IDisposable.
 */
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Quartz.Spi;

namespace IxveTec.QuartzNet
{
    /// <summary>
    /// 从容器中创建 JobSetup 注册的任务
    /// </summary>
    public class JobFactory : IJobFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public JobFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            return (IJob)_serviceProvider.GetRequiredService(bundle.JobDetail.JobType);
        }

        public void ReturnJob(IJob job)
        {
            (job as IDisposable)?.Dispose();
        }
    }
}
