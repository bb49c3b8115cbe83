/*
 * Hosted service that starts job scheduling when the application starts. On start it starts the
 * scheduler center, then hands over to QuartzNetExtension, which builds the devices and adds one
 * job per dispatch record. The device and dispatch services are injected but not used here, and
 * stopping only writes a log line.
 */
namespace IxveTec.QuartzExtensions
{
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Logging;
    using System.Threading;
    using System.Threading.Tasks;
    using DORDEBEXWCS_Communicator;
    using DORDEBEXWCS_Core.Helper;
    using IxveTec.QuartzNet;
    using IxveTec.Service;

    /// <summary>
    /// 作业调度服务
    /// </summary>
    public class QuartzJobHostedService : IHostedService
    {
        private readonly ISchedulerCenter _schedulerCenter;

        private readonly ILogger<QuartzJobHostedService> _logger;
        private readonly IDeviceInfoService _deviceInfoService;
        private readonly IDispatchInfoService _dispatchInfoService;
        private readonly IDeviceProtocolDetailService _deviceProtocolDetailService;
        private readonly QuartzNetExtension _quartzNetExtension;

        public QuartzJobHostedService(
            ILogger<QuartzJobHostedService> logger,
            IDeviceInfoService deviceInfoService,
            IDispatchInfoService dispatchInfoService,
            ISchedulerCenter schedulerCenter,
            IDeviceProtocolDetailService deviceProtocolDetailService,
            QuartzNetExtension quartzNetExtension)
        {
            _logger = logger;
            _deviceInfoService = deviceInfoService;
            _dispatchInfoService = dispatchInfoService;
            _schedulerCenter = schedulerCenter;
            _deviceProtocolDetailService = deviceProtocolDetailService;
            _quartzNetExtension = quartzNetExtension;
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            // The scheduler is started before QuartzNetExtension.StartAsync adds jobs to it.
            await _schedulerCenter.StartScheduleAsync();
            await _quartzNetExtension.StartAsync();
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            // Only logs; nothing here calls into the scheduler center to stop running jobs.
            _logger.LogInformation("Stop QuartzJob Service!");
            return Task.CompletedTask;
        }
    }
}
