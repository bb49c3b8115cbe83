/*
 * Autofac module that loads IxveTec.dll from the application base directory and registers every
 * non-abstract type assignable to IDependency, as itself and as all its interfaces.
 */
using Autofac;
using System;
using System.IO;
using System.Reflection;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseServices;

namespace IxveTec.QuartzExtensions
{
    public class QuartzJobAutofacModuleRegister : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            var basePath = AppContext.BaseDirectory;

            var servicesDllFile = Path.Combine(basePath, "IxveTec.dll");
            // Startup fails here with an exception if the DLL is not in the output folder.
            if (!(File.Exists(servicesDllFile)))
            {
                throw new Exception("IxveTec.dll 丢失，因为项目解耦了，所以需要先F6编译，再F5运行，请检查 bin 文件夹，并拷贝。");

            }
            var baseType = typeof(IDependency);
            // 获取程序集服务，并注册
            var assemblysServices = Assembly.LoadFrom(servicesDllFile);
            builder.RegisterAssemblyTypes(assemblysServices)
                .Where(type => baseType.IsAssignableFrom(type) && !type.IsAbstract)
                .AsSelf().AsImplementedInterfaces().InstancePerLifetimeScope();
        }
    }
}
