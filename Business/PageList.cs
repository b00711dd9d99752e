/*
 * Appends the HTML for a pager to a caller's StringBuilder. The pager shows the record count, the
 * current page out of the total, previous and next links, and a digits-only box with a jump link.
 * Each link reuses the given url and adds its query with '&' if the url already holds '?', and
 * with '?' otherwise.
 */
using System;
using System.Linq;
using System.Text;

namespace Business
{
    public class PageList
    {
        //创建用列表
        public static void SetPageInfo(StringBuilder pagersb, String url, int pagesize, int pageindex, int topiccount)
        {
            //根据页号，和共有的记录数计算出总页数
            int _pageCount = topiccount % pagesize == 0 ? topiccount / pagesize : topiccount / pagesize + 1;
            // pagesize must be nonzero because it is the divisor. Clamping applies the low bound
            // first, then the high one: with 25 records and pagesize 10 there are 3 pages, so a
            // pageindex of 5 becomes 3. With zero records there are 0 pages, and pageindex ends at
            // 0.
            if (pageindex < 1)
            {
                pageindex = 1;
            }
            if (pageindex > _pageCount)
            {
                pageindex = _pageCount;
            }

            //上一页的索引号
            int lastindex = pageindex - 1;
            // On the first page lastindex clamps to 1, so the previous link points at the current
            // page, just as next points at the last page when already there.
            if (lastindex < 1)
            {
                lastindex = 1;
            }
            if (lastindex > _pageCount)
            {
                lastindex = _pageCount;
            }
            //下一页的索引号
            int nextindex = pageindex + 1;
            if (nextindex < 1)
            {
                nextindex = 1;
            }
            if (nextindex > _pageCount)
            {
                nextindex = _pageCount;
            }

            //指向上一页的url链接
            string lasturl = url + (url.Contains("?") ? "&" : "?") + "pageindex=" + lastindex.ToString() + "&pagesize=" + pagesize.ToString();

            //指向下一页的url链接
            string nexturl = url + (url.Contains("?") ? "&" : "?") + "pageindex=" + nextindex.ToString() + "&pagesize=" + pagesize.ToString();

            pagersb.Append("<span class=\"left\">总记录数:" + topiccount.ToString() + "</span>");
            pagersb.Append("<span class=\"left\">" + pageindex.ToString() + "/" + _pageCount.ToString() + "</span>");
            pagersb.AppendLine("<div class=\"fanye\">");
            pagersb.Append("<a href=\"" + lasturl + "\" class=\"red\">上一页</a></div>");
            pagersb.AppendLine("<div class=\"fanye\">");
            pagersb.Append("<a href=\"" + nexturl + "\" class=\"red\">下一页</a></div>");
            pagersb.AppendLine("<div>");
            // The key-up and paste handlers strip non-digits, the box holds at most 4 characters,
            // and it starts at the current page number.
            pagersb.Append("&nbsp&nbsp<input id=\"skip\" style=\"IME-MODE: disabled; WIDTH: 30px; HEIGHT: 13px\"");
            pagersb.Append("    onkeyup=\"this.value=this.value.replace(/\\D/g,'')\"");
            pagersb.Append("    onafterpaste=\"this.value=this.value.replace(/\\D/g,'')\"");
            pagersb.Append("    maxlength=\"4\" size=\"10\" name=\"skip\" type=\"text\" value=\"" + pageindex + "\"/>");
            // pageurl ends in 'pageindex=' with no value and is handed as the argument of the
            // client-side gotoSkip call.
            string pageurl = url + (url.Contains("?") ? "&" : "?") + "pagesize=" + pagesize + "&" + "pageindex=";

            //跳转按钮
            pagersb.AppendLine("<a href=\"javascript:gotoSkip('" + pageurl + "') \">跳转</a>");
            pagersb.AppendLine("</div>");
        }
    }
}
