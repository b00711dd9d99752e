/*
 * Sets an environment variable for the current process only; a null value removes the variable.
 */
namespace Common
{
    /// <summary>
    /// 设置本进程的环境变量
    /// </summary>
    public class SetEnv
    {
        public static void SetEnvironmentVariable(string name, string value)
        {
            System.Environment.SetEnvironmentVariable(name, value);
        }
    }
}
