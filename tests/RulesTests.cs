/*
 * Checks three rules that need no database or network: the connection string that ConfigProvider
 * derives, the HTML the pager writes, and how a long text is split into 70-character parts.
 */
using System.Text;
using BaseDB;
using Business;
using TalveLia.SMS.BusinessFactory;
using Xunit;

namespace Tests
{
    public class RulesTests
    {
        [Fact]
        public void ConfigProviderBuildsConnectionStringFromBaseConfig()
        {
            Assert.Equal("Data Source=127.0.0.1,14330;User ID=sa;Password=sa;Initial Catalog=SMS;Pooling=true",
                ConfigProvider.GetRealConfig().Dbconnectstring);
        }

        [Fact]
        public void PageListClampsPageAndLinksNeighbours()
        {
            StringBuilder sb = new StringBuilder();
            // 45 records at 20 per page make 3 pages; the requested page 9 is clamped to 3, with
            // links to page 2 before it and to page 3 itself.
            PageList.SetPageInfo(sb, "userList.aspx", 20, 9, 45);
            string html = sb.ToString();
            Assert.Contains("总记录数:45", html);
            Assert.Contains("3/3", html);
            Assert.Contains("userList.aspx?pageindex=2&pagesize=20", html);
            Assert.Contains("userList.aspx?pageindex=3&pagesize=20", html);
            Assert.Contains("gotoSkip('userList.aspx?pagesize=20&pageindex=')", html);

            sb.Clear();
            // Page 0 clamps up to page 1, and a URL that already holds a query string gets its
            // paging parameters appended after &.
            PageList.SetPageInfo(sb, "unitList.aspx?a=1", 10, 0, 25);
            Assert.Contains("1/3", sb.ToString());
            Assert.Contains("unitList.aspx?a=1&pageindex=1&pagesize=10", sb.ToString());
        }

        [Fact]
        public void SplitSmsIfOverLengthCutsSeventyCharacterParts()
        {
            Assert.Equal(new[] { "短信" }, MTBusiness.SplitSmsIfOverLength("短信").Values);
            Assert.Empty(MTBusiness.SplitSmsIfOverLength(null));
            // 143 characters give parts keyed 1, 2 and 3 holding 70, 70 and 3 characters; null
            // gives an empty dictionary.
            var parts = MTBusiness.SplitSmsIfOverLength(new string('a', 70) + new string('b', 70) + "ccc");
            Assert.Equal(new[] { 1, 2, 3 }, parts.Keys);
            Assert.Equal(new string('b', 70), parts[2]);
            Assert.Equal("ccc", parts[3]);
        }
    }
}
