/*
 * Stateless helpers for parsing integers with a fallback, splitting strings, reading the client IP
 * and formatting the local date and time. DateDiffMilliseconds works like a stopwatch that
 * advances a timestamp held by the caller.
 */
using System;
using System.Web;

namespace Common
{
    /// <summary>
    /// 通用工具方法
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// 转换为整数；为空或不是整数时返回缺省值
        /// </summary>
        public static int StrToInt(object expression, int defValue)
        {
            int value;
            // The value is converted with ToString and trimmed, so " 42 " gives 42, while "4.2",
            // "" or a number beyond the int range gives defValue.
            if (expression != null && int.TryParse(expression.ToString().Trim(), out value))
            {
                return value;
            }
            return defValue;
        }

        /// <summary>
        /// 按分隔符拆分字符串；空字符串得到空数组
        /// </summary>
        public static string[] SplitString(string strContent, string strSplit)
        {
            if (string.IsNullOrEmpty(strContent))
            {
                return new string[0];
            }
            // StringSplitOptions.None keeps empty pieces: "a,,b" split on "," gives three items,
            // the middle one empty.
            return strContent.Split(new string[] { strSplit }, StringSplitOptions.None);
        }

        /// <summary>
        /// 当前请求的客户端IP
        /// </summary>
        public static string GetRealIP()
        {
            // Gives an empty string when no address is available.
            return HttpContext.Current.Request.UserHostAddress ?? "";
        }

        /// <summary>
        /// 当前日期 yyyy-MM-dd
        /// </summary>
        public static string GetDate()
        {
            return DateTime.Now.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// 当前时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        public static string GetDateTime()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 距标记时间的毫秒数，并把标记移到现在
        /// </summary>
        public static int DateDiffMilliseconds(ref DateTime lastTime)
        {
            DateTime now = DateTime.Now;
            // The cast drops fractional milliseconds, so 1500.7 ms gives 1500.
            int diff = (int)(now - lastTime).TotalMilliseconds;
            // Moving the marker to now makes successive calls measure consecutive intervals.
            lastTime = now;
            return diff;
        }
    }
}
