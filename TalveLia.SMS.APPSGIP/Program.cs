/*
 * Starts the WinForms app with NLS_LANG set for the process and runs MainForm. Any exception that
 * escapes the form loop is logged through WorkLog, and then in every case the app kills its own
 * process with taskkill run through cmd.exe.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using Common;
namespace TalveLia.SMS.APPSGIP
{
    /// <summary>
    /// Entry class; whatever way the form loop ends, the finally block force-kills this process by
    /// its id.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                // Set before the form is created, so code started from MainForm runs with it in
                // place.
                SetEnv.SetEnvironmentVariable("NLS_LANG", "American_America.US7ASCII");
                Application.Run(new MainForm());
            }
            catch (Exception ex)
            {
                //记录错误日志
                WorkLog.AddMsg("严重错误日志", ex.Message);
            }
            finally
            {

                // The /f flag forces the kill of the current process id.
                RunCmd("taskkill /pid " + Process.GetCurrentProcess().Id + " /f ");
            }
        }


        /// <summary>
        /// 执行DOC命令
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public static string RunCmd(string command)
        {
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.Arguments = "/c " + command;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            // Blocks until cmd closes its standard output; standard error is redirected but never
            // read.
            return p.StandardOutput.ReadToEnd();
        }       

    }
}
