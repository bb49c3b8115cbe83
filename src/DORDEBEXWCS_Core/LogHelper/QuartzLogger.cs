/*
 * Appends text to one log file per name. The lock serializes directory creation and appends within
 * this process. No line break is added, so callers must include their own.
 */
namespace DORDEBEXWCS_Core.LogHelper
{
    /// <summary>
    /// 定时任务日志：追加到程序目录 Log/QuartzJob/{fileName}.log
    /// </summary>
    public static class QuartzLogger
    {
        private static readonly object _lock = new object();

        public static void WriteLogToFile(string fileName, string log)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Log", "QuartzJob");
            lock (_lock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, $"{fileName}.log"), log);
            }
        }
    }
}
