/*
 * Configuration must be assigned before Get is called. A key that is missing from the
 * configuration gives null.
 */
using Microsoft.Extensions.Configuration;

namespace DORDEBEXWCS_Core
{
    /// <summary>
    /// 读取 appsettings.json 配置（由启动程序赋值 Configuration）
    /// </summary>
    public static class AppSettings
    {
        public static IConfiguration Configuration { get; set; }

        public static string Get(string key)
        {
            return Configuration[key];
        }
    }
}
