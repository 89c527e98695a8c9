/*
 * Appends timestamped lines to a per-day file under logs, in the current directory, one write at a
 * time.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Renvevo.Client.Common
{
    public enum LogType
    {
        交易日志,
        INFO
    }

    public static class LogHelper
    {
        /// <summary>
        /// One permit: writers queue and append in turn.
        /// </summary>
        private static readonly SemaphoreSlim Writing = new SemaphoreSlim(1, 1);

        /// <summary>
        /// 写入日志文件 logs/yyyyMMdd.log
        /// </summary>
        public static async Task WriteLogAsync(string message, LogType logType)
        {
            // Read before waiting, so a line stamped just before midnight still lands in that
            // day's file.
            DateTime now = DateTime.Now;
            await Writing.WaitAsync();
            try
            {
                Directory.CreateDirectory("logs");
                string file = Path.Combine("logs", now.ToString("yyyyMMdd") + ".log");
                await File.AppendAllTextAsync(file, $"{now:yyyy-MM-dd HH:mm:ss.fff} [{logType}] {message}{Environment.NewLine}");
            }
            finally
            {
                Writing.Release();
            }
        }
    }
}
