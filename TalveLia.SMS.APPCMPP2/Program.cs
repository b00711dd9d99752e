/*
 * Starts the WinForms main window after setting the NLS_LANG environment variable, and logs any
 * exception that escapes the message loop. Whether Run returns normally or throws, the process
 * then ends itself through a taskkill command run by RunCmd.
 */
using System;
using System.Windows.Forms;
using Common;

namespace TalveLia.SMS.APPCMPP2
{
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
                    SetEnv.SetEnvironmentVariable("NLS_LANG", "American_America.US7ASCII");
                    Application.Run(new MainForm());

                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, and the finally block runs afterwards
                    // either way.
                    Common.WorkLog.AddMsg("严重错误日志",ex.Message);

                }
                finally
                {

                    // Runs even after an error, forcing this process to end by its id; other copies
                    // of the program keep running.
                    RunCmd("taskkill /pid " + System.Diagnostics.Process.GetCurrentProcess().Id + " /f ");
                }
               
            
            
        }

        /// <summary>
        /// 执行cmd指令
        /// </summary>
        /// <param name="command">执行指令内容</param>
        public static string RunCmd(string command)
        {
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = "cmd.exe";
            // "/c" makes cmd.exe run the single command and then exit.
            proc.StartInfo.Arguments = "/c " + command;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardInput = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.CreateNoWindow = true;
            proc.Start();
            // ReadToEnd blocks until the command closes its standard output and then returns all
            // of it; standard error is redirected but never read or returned.
            return proc.StandardOutput.ReadToEnd();
        }
    }
}
