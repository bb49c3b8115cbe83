/*
 * Hosted service that creates and seeds the scheduling database tables at host startup. It
 * resolves a DBContext in its constructor and keeps the web root path. StartAsync then awaits
 * QuartzJobCreateDataTabel.SeedAsync with both values. Errors are logged and rethrown, and
 * StopAsync only logs.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using IxveTec.Seed;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Hosting;
using DORDEBEXWCS_Core.Seed;

namespace IxveTec.QuartzExtensions
{
    public sealed class QuartzJobDataTableHostedService : IHostedService
    {
        private readonly ILogger<QuartzJobDataTableHostedService> _logger;
        private readonly IServiceProvider _serviceProvider;
        private readonly DBContext _dbContext;
        private readonly string _webRootPath;
        public QuartzJobDataTableHostedService(IServiceProvider serviceProvider, IWebHostEnvironment webHostEnvironment,ILogger<QuartzJobDataTableHostedService> logger)
        {
            _serviceProvider = serviceProvider;
            _logger = logger;
            _webRootPath = webHostEnvironment.WebRootPath;
            // The scope is disposed when the constructor returns, but _dbContext keeps the
            // instance resolved from it for the later call in StartAsync.
            using var scope = _serviceProvider.CreateScope();
            var dbContext = scope.ServiceProvider.GetService<DBContext>();
            _dbContext = dbContext;
        }
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            // 在应用程序启动时添加您的启动逻辑，这里是预留位置
            _logger.LogInformation($"开始创建定时器调度数据表");
            // Awaited, so this hosted service does not finish starting until all missing tables
            // exist.
            await DoWork();
        }

        private async Task DoWork()
        {
            try
            {

                await QuartzJobCreateDataTabel.SeedAsync(_dbContext, _webRootPath);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "定时器调度数据表创建错误");
                // Rethrown after logging, so a seeding failure propagates out of StartAsync to the
                // host.
                throw;
            }
        }
        public Task StopAsync(CancellationToken cancellationToken)
        {
            // 在应用程序结束时添加您的清理逻辑，这里是预留位置
            _logger.LogInformation($"定时器调度数据表结束");
            return Task.CompletedTask;
        }
    }
}
