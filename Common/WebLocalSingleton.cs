/*
 * Stores and reads the logged-in user's UUID in the ASP.NET session of the given request context.
 * GetInstance returns a new wrapper on each call; all state lives in the session under a single
 * key.
 */
using System.Web;

namespace Common
{
    /// <summary>
    /// 当前会话中保存的登录用户
    /// </summary>
    public class WebLocalSingleton
    {
        private const string CurrentUserIdKey = "CurrentUserId";
        private readonly HttpContext _context;

        private WebLocalSingleton(HttpContext context)
        {
            _context = context;
        }

        public static WebLocalSingleton GetInstance(HttpContext context)
        {
            return new WebLocalSingleton(context);
        }

        /// <summary>
        /// 登录用户的UUID；未登录时为 null
        /// </summary>
        public string CurrentUserId
        {
            // The as cast yields null both when the entry is missing and when it holds something
            // other than a string.
            get { return _context.Session[CurrentUserIdKey] as string; }
            set { _context.Session[CurrentUserIdKey] = value; }
        }
    }
}
