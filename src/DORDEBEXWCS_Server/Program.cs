/*
 * Builds the WCS web host. It uses an Autofac container that loads the Quartz job module, sets the
 * shared configuration, and registers the database context, an AutoMapper map and the job setup.
 * Two hosted services drive the scheduling once Run starts the host.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.Extensions;
using IxveTec.DTO;
using IxveTec.Models;
using IxveTec.QuartzExtensions;

namespace DORDEBEXWCS_Server
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHost(args).Run();
        }

        /// <summary>
        /// 创建 WCS 调度服务：建表与种子数据，连接设备，添加调度任务
        /// </summary>
        public static WebApplication CreateHost(string[] args)
        {
            // Setting the content root to the program folder makes appsettings.json load from
            // beside the executable, whatever the working directory is.
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory())
                .ConfigureContainer<ContainerBuilder>(x => x.RegisterModule<QuartzJobAutofacModuleRegister>());
            // Must come before anything resolves DBContext, because DBContext reads DBType and
            // ConnectionString through AppSettings.
            AppSettings.Configuration = builder.Configuration;
            builder.Services.AddDbSetup();
            builder.Services.AddAutoMapper(x => x.CreateMap<Dt_DeviceInfo, DeviceInfoDTO>());
            builder.Services.AddJobSetup();
            // Hosted services start in registration order, so this one starts before
            // QuartzJobHostedService.
            builder.Services.AddHostedService<QuartzJobDataTableHostedService>();
            builder.Services.AddHostedService<QuartzJobHostedService>();
            return builder.Build();
        }
    }
}
