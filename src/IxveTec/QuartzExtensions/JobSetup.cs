/*
 * Registers the scheduling services in the DI container. It first activates the HslCommunication
 * library, then adds singletons for device storage, the scheduling extension, the job factory and
 * the scheduler center. Finally it loads the tasks assembly from disk and registers every concrete
 * IJob class found there as a transient service.
 */
using System;
using System.IO;
using System.Linq;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.Helper;
using IxveTec.QuartzNet;

namespace IxveTec.QuartzExtensions
{
    using Microsoft.Extensions.DependencyInjection;
    using Quartz;
    using Quartz.Spi;
    using System.Reflection;
    using HslCommunication;

    public static class JobSetup
    {
        public static void AddJobSetup(this IServiceCollection services)
        {
            if (services == null) throw new ArgumentNullException(nameof(services));

            // If activation fails, the message is printed and startup blocks on a console read
            // until a line is entered; registration then carries on.
            if (!HslCommunication.Authorization.SetAuthorizationCode("YOUR_HSL_AUTHORIZATION_CODE"))
            {
                Console.WriteLine("hslcommunication active failed");
                Console.ReadLine();
            }

            //注册获取当前存储
            services.AddSingleton<Storage>();

            //注册调度服务
            services.AddSingleton<QuartzNetExtension>();

            services.AddSingleton<IJobFactory, JobFactory>();
            services.AddSingleton<ISchedulerCenter, SchedulerCenterServer>();

            // 从程序集中，寻找继承自 IJob 的类，否则 Quartz启动报错
            var baseType = typeof(IJob);
            // Only this one file name is searched for; if it is absent the array is empty and no
            // job types are registered.
            var assemblys = Directory.GetFiles(AppDomain.CurrentDomain.RelativeSearchPath ?? AppDomain.CurrentDomain.BaseDirectory, "DORDEBEXWCS_Tasks.dll");
            var types = assemblys.Select(Assembly.LoadFrom).ToArray().SelectMany(a => a.DefinedTypes)
                        .Select(type => type.AsType())
                        .Where(x => x.IsClass && baseType.IsAssignableFrom(x) && x != baseType).ToArray();
            foreach (var implementType in types)
            {
                // Transient, so each resolution of a job type yields a new instance.
                services.AddTransient(implementType);
            }
        }
    }
}
