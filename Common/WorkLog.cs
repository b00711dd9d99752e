/*
 * Appends one line per message to WorkLog.log in the application's base directory, written as
 * timestamp, title, a full-width colon, then the message.
 */
using System;
using System.IO;

namespace Common
{
    /// <summary>
    /// 工作日志：追加到程序目录下的 WorkLog.log
    /// </summary>
    public class WorkLog
    {
        public static void AddMsg(string title, string message)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WorkLog.log");
            // AppendAllText creates the file when it is missing.
            File.AppendAllText(file, string.Format("{0} {1}：{2}{3}", Utils.GetDateTime(), title, message, Environment.NewLine));
        }
    }
}
