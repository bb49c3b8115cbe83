/*
 * Registers DBContext once and resolves IUnitOfWorkManage to that same instance, so every
 * repository shares one SqlSugarClient. AppSettings.Configuration must be set before the first
 * resolve, because that is when DBContext reads its settings.
 */
using DORDEBEXWCS_Core.BaseRepository;
using DORDEBEXWCS_Core.Seed;
using Microsoft.Extensions.DependencyInjection;

namespace DORDEBEXWCS_Core.Extensions
{
    public static class DbSetup
    {
        /// <summary>
        /// 注册数据库上下文
        /// </summary>
        public static void AddDbSetup(this IServiceCollection services)
        {
            services.AddSingleton<DBContext>();
            services.AddSingleton<IUnitOfWorkManage>(x => x.GetRequiredService<DBContext>());
        }
    }
}
