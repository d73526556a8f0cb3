/*
 * Appends timestamped lines to one text file per log type per day under the application's base
 * directory. All callers share one instance, and a static lock serializes writes from every thread
 * in the process.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Common
{
    /// <summary>
    /// 日志：每种日志类型每天一个文本文件，位于站点目录下 Log/&lt;类型&gt;/&lt;yyyyMMdd&gt;.txt
    /// </summary>
    public class Log
    {
        /// <summary>
        /// 日志类型，也是日志文件所在的文件夹名
        /// </summary>
        public enum LogType
        {
            /// <summary>
            /// Each member's name becomes a folder name, so renaming one moves its logs to a new
            /// folder.
            /// </summary>
            LogDefault,
            WRITER,
            DIAL,
            ReadMeLog,
            配料远程调用
        }

        private static readonly Log _Ins = new Log();
        private static readonly object _Lock = new object();

        /// <summary>
        /// 唯一实例
        /// </summary>
        public static Log GetIns()
        {
            return _Ins;
        }

        /// <summary>
        /// 逐行追加日志，每行前加上时间
        /// </summary>
        public void WriteReadmeLog(List<string> lines, LogType type)
        {
            // Read once, so every line of a call gets the same stamp and the file name agrees with
            // it even across midnight.
            DateTime now = DateTime.Now;
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", type.ToString());
            lock (_Lock)
            {
                // Creates missing folders and does nothing when they already exist.
                Directory.CreateDirectory(dir);
                using (StreamWriter writer = File.AppendText(Path.Combine(dir, now.ToString("yyyyMMdd") + ".txt")))
                {
                    foreach (string line in lines)
                    {
                        writer.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}", now, line));
                    }
                }
            }
        }

        /// <summary>
        /// 记录异常的消息和堆栈
        /// </summary>
        public void WriteErrorLog(Exception ex, LogType type)
        {
            // Message and stack trace are written as two lines under one timestamp.
            WriteReadmeLog(new List<string>() { ex.Message, ex.StackTrace }, type);
        }
    }
}
