/*
 * Small window that shows Application.ProductName and ProductVersion in one centred label filling
 * the form.
 */
using System.Windows.Forms;

namespace TalveLia.SMS.APPSGIP
{
    /// <summary>
    /// 关于：程序名称与版本
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            Text = "关于";
            Width = 320;
            Height = 140;
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // The newline puts the name and the version on separate lines.
            label.Text = Application.ProductName + "\n版本 " + Application.ProductVersion;
            Controls.Add(label);
        }
    }
}
