/*
 * Builds the HTML for a scrolling admin side menu on the first load of the page. Page_Load walks
 * the inherited priority string one flag at a time, looks up each enabled module and appends a
 * link item into one of four group builders chosen by tokens in the module's Caption. Groups two
 * and three, when they got items, are then wrapped in titled menu blocks held in public builders.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Entities;
using Common;

/// <summary>
/// scrollmenu_menu 的摘要说明
/// </summary>
public class scrollmenu_menu : Business.AdminPageBase, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Raw &lt;li&gt; lines for each group, keyed by the caption tokens item01 to item04.
    /// </summary>
    private StringBuilder menu1sb = new StringBuilder();
    private StringBuilder menu2sb = new StringBuilder();
    private StringBuilder menu3sb = new StringBuilder();
    private StringBuilder menu4sb = new StringBuilder();

    /// <summary>
    /// Finished menu blocks; each stays empty unless the code below fills it.
    /// </summary>
    public StringBuilder menuheader1sb = new StringBuilder();
    public StringBuilder menuheader2sb = new StringBuilder();
    public StringBuilder menuheader3sb = new StringBuilder();
    public StringBuilder menuheader4sb = new StringBuilder();

    /// <summary>
    /// A direct cast, so it throws InvalidCastException if Context.Profile holds another profile
    /// type.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected global::System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// 封装Load方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Menus are built only on the first request; on a postback every builder stays empty.
        if (!IsPostBack)
        {
            // Each character of the trimmed priority string is one flag; position i (1-based) maps
            // to module ID i padded to three digits, e.g. position 7 → "007".
            for (int i = 1; i <= priority.Trim().Length; i++)
            {

                // Only a flag that converts to exactly 1 enables the module; e.g. "0110" enables
                // modules 002 and 003.
                int j = Utils.StrToInt(priority.Trim().Substring(i - 1, 1), 0);
                if (j == 1)
                {
                    ModuleInfo m = Business.ModuleBusiness.GetModuleByID(i.ToString().PadLeft(3, '0'));
                    // An ID with no module behind it is skipped without output.
                    if (m != null)
                    {
                        // These are separate ifs, not else-if, so a caption containing both item01
                        // and item03 puts the same link in both groups.
                        if (m.Caption.Contains("item01"))
                        {
                            // Remark is taken as a path relative to the parent folder and the link
                            // opens in the frame named main; Name is inserted as it stands.
                            menu1sb.AppendLine("<li><img src=\"../images/img.jpg\" /><a href=\"../" + m.Remark + "\" class=\"h\" target=\"main\">" + m.Name + "</a></li>");
                        }

                        if (m.Caption.Contains("item02"))
                        {
                            menu2sb.AppendLine("<li><img src=\"../images/img.jpg\" /><a href=\"../" + m.Remark + "\" class=\"h\" target=\"main\">" + m.Name + "</a></li>");

                        }

                        if (m.Caption.Contains("item03"))
                        {
                            menu3sb.AppendLine("<li><img src=\"../images/img.jpg\" /><a href=\"../" + m.Remark + "\" class=\"h\" target=\"main\">" + m.Name + "</a></li>");

                        }
                        if (m.Caption.Contains("item04"))
                        {
                            menu4sb.AppendLine("<li><img src=\"../images/img.jpg\" /><a href=\"../" + m.Remark + "\" class=\"h\" target=\"main\">" + m.Name + "</a></li>");

                        }
                    }
                }
            }
            // The Trim means a builder holding only whitespace counts as empty, so a group with no
            // links gets no header block.
            if (menu2sb.ToString().Trim().Length > 0)
            {
                menuheader2sb.AppendLine("  <div class=\"menu\">");
                // The group title links to "#", so clicking it does not leave the page; the items
                // follow inside the menu2 list.
                menuheader2sb.AppendLine("    <div class=\"menu1\"><a href=\"#\" class=\"s\">信息管理</a></div>");
                menuheader2sb.AppendLine("        <div class=\"menu2\">");
                menuheader2sb.AppendLine("         <ul>");
                menuheader2sb.AppendLine(menu2sb.ToString());
                menuheader2sb.AppendLine("         </ul>");
                menuheader2sb.AppendLine("        </div>");
                menuheader2sb.AppendLine("  </div>");
            }
            // Group three is wrapped the same way, under its own fixed title.
            if (menu3sb.ToString().Trim().Length > 0)
            {
                menuheader3sb.AppendLine("  <div class=\"menu\">");
                menuheader3sb.AppendLine("    <div class=\"menu1\"><a href=\"#\" class=\"s\">系统管理</a></div>");
                menuheader3sb.AppendLine("        <div class=\"menu2\">");
                menuheader3sb.AppendLine("         <ul>");
                menuheader3sb.AppendLine(menu3sb.ToString());
                menuheader3sb.AppendLine("         </ul>");
                menuheader3sb.AppendLine("        </div>");
                menuheader3sb.AppendLine("  </div>");
            }
        }
    }
}
