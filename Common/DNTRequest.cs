/*
 * Static helpers over HttpContext.Current.Request, so they only work while a web request is being
 * handled. Parameters are looked up by name, in the query string first and then in the form.
 * GetInt parses the result through Utils.StrToInt.
 */
using System.IO;
using System.Web;

namespace Common
{
    /// <summary>
    /// 读取当前请求的参数
    /// </summary>
    public class DNTRequest
    {
        public static bool IsPost()
        {
            // The method name is compared exactly, so case matters.
            return HttpContext.Current.Request.HttpMethod.Equals("POST");
        }

        public static bool IsGet()
        {
            return HttpContext.Current.Request.HttpMethod.Equals("GET");
        }

        /// <summary>
        /// 先取地址栏参数，再取表单参数；都没有时返回空字符串
        /// </summary>
        public static string GetString(string strName)
        {
            HttpRequest request = HttpContext.Current.Request;
            // When a name is in both the query string and the form, the query string value wins.
            return request.QueryString[strName] ?? request.Form[strName] ?? "";
        }

        public static int GetInt(string strName, int defValue)
        {
            // A missing or non-numeric value gives defValue: both "abc" and "" with defValue 1
            // return 1.
            return Utils.StrToInt(GetString(strName), defValue);
        }

        /// <summary>
        /// 当前页面的文件名
        /// </summary>
        public static string GetPageName()
        {
            // For example, "/admin/user.aspx" gives "user.aspx".
            return Path.GetFileName(HttpContext.Current.Request.Path);
        }
    }
}
