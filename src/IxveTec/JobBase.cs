/*
 * Base for Quartz jobs that wraps a job body with file logging through QuartzLogger. ExecuteJob
 * builds a timestamped start line from the job key, awaits the supplied delegate, then writes an
 * Info_ log on success. On failure it writes an Error_ log and throws a JobExecutionException. The
 * job group name is used as the log file suffix. Each Write method adds two line breaks and
 * prefixes the file name with Debug_, Info_ or Error_, and WriteDebug writes only when its setting
 * converts to true.
 */
using HslCommunication;
using Quartz;
using Quartz.Impl;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.Helper;
using DORDEBEXWCS_Core.LogHelper;

namespace IxveTec
{
    public class JobBase
    {
        /// <summary>
        /// 写入执行日志
        /// </summary>
        public async Task ExecuteJob(IJobExecutionContext context, Func<Task> func)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The job name is converted with ObjToInt and used only in the log text; the group
            // names the log file.
            var taskId = context.JobDetail.Key.Name.ObjToInt();
            string taskGroup = context.JobDetail.Key.Group;
            stringBuilder.AppendLine($"【{System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}】【执行开始】【Id：{taskId}，组别：{taskGroup}】");

            try
            {
                //这里才是开始执行数据
                await func.Invoke();
                stringBuilder.AppendLine($"【{System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}】【执行成功】");
                // The ?. keeps a null JobParams entry from throwing; a null value just adds an
                // empty line.
                stringBuilder.AppendLine(context.JobDetail.JobDataMap.Get("JobParams")?.ToString());
                WriteInfo(taskGroup, stringBuilder.ToString());
            }
            catch (System.Exception ex)
            {
                //失败时立即重新执行一次，再失败则等下次触发
                JobExecutionException jobExecutionException = new JobExecutionException(ex) { RefireImmediately = context.RefireCount == 0 };
                stringBuilder.AppendLine($"【{System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}】【执行失败:{ex.Message}】");
                stringBuilder.AppendLine($"【堆栈信息:{ex.StackTrace}】");
                // The log is written before throwing so the failure text is on file regardless of
                // how the scheduler handles the exception.
                WriteError(taskGroup, stringBuilder.ToString());
                // Throwing the Quartz exception rather than ex is what carries the refire flag to
                // the scheduler.
                throw jobExecutionException;
            }
        }

        /// <summary>
        /// 打印【调试记录】日志
        /// </summary>
        public void WriteDebug(string fileName, string msg)
        {
            // Debug output is skipped entirely unless the LogDeubgEnable setting converts to true.
            if (AppSettings.Get("LogDeubgEnable").ObjToBool())
            {
                StringBuilder builder = new StringBuilder(msg);
                // Two line breaks leave a blank line between consecutive entries in the same file.
                builder.Append(Environment.NewLine);
                builder.Append(Environment.NewLine);
                QuartzLogger.WriteLogToFile($"Debug_{fileName}", builder.ToString());
            }
        }

        /// <summary>
        /// 打印【运行日志】日志
        /// </summary>
        public void WriteInfo(string fileName, string msg)
        {
            StringBuilder builder = new StringBuilder(msg);
            builder.Append(Environment.NewLine);
            builder.Append(Environment.NewLine);
            QuartzLogger.WriteLogToFile($"Info_{fileName}", builder.ToString());
        }

        /// <summary>
        /// 打印【异常日志】日志
        /// </summary>
        public void WriteError(string fileName, string msg)
        {
            StringBuilder builder = new StringBuilder(msg);
            builder.Append(Environment.NewLine);
            builder.Append(Environment.NewLine);
            QuartzLogger.WriteLogToFile($"Error_{fileName}", builder.ToString());
        }

        /// <summary>
        /// 打印【异常日志】日志
        /// </summary>
        public void WriteError(string fileName, string msg, Exception ex)
        {
            StringBuilder builder = new StringBuilder(msg);
            builder.Append(Environment.NewLine);
            // Labels come from HslCommunication's localized string resources, and each exception
            // field goes on its own line.
            builder.Append(StringResources.Language.ExceptionMessage);
            builder.Append(ex.Message);
            builder.Append(Environment.NewLine);
            builder.Append(StringResources.Language.ExceptionSource);
            builder.Append(ex.Source);
            builder.Append(Environment.NewLine);
            builder.Append(StringResources.Language.ExceptionStackTrace);
            builder.Append(ex.StackTrace);
            builder.Append(Environment.NewLine);
            builder.Append(StringResources.Language.ExceptionType);
            builder.Append(ex.GetType().ToString());
            builder.Append(Environment.NewLine);
            builder.Append(StringResources.Language.ExceptionTargetSite);
            // TargetSite can be null, so ?. avoids a NullReferenceException and leaves that field
            // empty.
            builder.Append(ex.TargetSite?.ToString());
            builder.Append(Environment.NewLine);
            builder.Append(Environment.NewLine);
            QuartzLogger.WriteLogToFile($"Error_{fileName}", builder.ToString());
        }

    }
}
