/*
 * Settings dialog built from a list of fields. Each AddField call adds a caption and a text box to
 * a two-column table and keeps a setter that writes the edited text back to the SysConf singleton.
 * Save runs every setter in the order the fields were added, then reports success and closes.
 * Nothing reaches SysConf before Save is clicked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Common;

namespace TalveLia.SMS.APPSGIP
{
    /// <summary>
    /// 系统设置：显示 SysConf 的各项设置，保存时经其属性写入 app.config
    /// </summary>
    public class SysForm : Form
    {
        private TableLayoutPanel _table = new TableLayoutPanel();
        /// <summary>
        /// Each text box is paired with its setter, in the order the fields were added, and Save
        /// walks the list in that order.
        /// </summary>
        private List<KeyValuePair<TextBox, Action<string>>> _fields = new List<KeyValuePair<TextBox, Action<string>>>();

        public SysForm()
        {
            SysConf c = SysConf.Instance;
            Text = "系统设置";
            Width = 420;
            Height = 640;
            _table.Dock = DockStyle.Fill;
            // With two columns, each label and its text box fill one row. The save button lands in
            // the first column of the row after the last field.
            _table.ColumnCount = 2;
            _table.AutoScroll = true;
            Controls.Add(_table);

            AddField("企业代码", c.CorpID, v => c.CorpID = v);
            AddField("服务代码", c.SpCode, v => c.SpCode = v);
            AddField("SMG登录名", c.SPID, v => c.SPID = v);
            AddField("SMG登录密码", c.PASSWD, v => c.PASSWD = v);
            AddField("本地登录名", c.LocalSPID, v => c.LocalSPID = v);
            AddField("本地登录密码", c.LocalPASSWD, v => c.LocalPASSWD = v);
            AddField("付费号码", c.FeeMobile, v => c.FeeMobile = v);
            AddField("SMG地址", c.ServerIP, v => c.ServerIP = v);
            // Numeric fields go through Utils.StrToInt, with the property's current value as the
            // second argument.
            AddField("SMG端口", c.ServerPort.ToString(), v => c.ServerPort = Utils.StrToInt(v, c.ServerPort));
            AddField("本地地址", c.LocalIP, v => c.LocalIP = v);
            AddField("本地监听端口", c.ListenPort.ToString(), v => c.ListenPort = Utils.StrToInt(v, c.ListenPort));
            // Text that is not an unsigned number, such as "-1" or an empty box, leaves
            // SrcNodeSequence unchanged.
            AddField("节点编号", c.SrcNodeSequence.ToString(), v => { uint n; if (uint.TryParse(v, out n)) c.SrcNodeSequence = n; });
            AddField("数据库服务器", c.DBSource, v => c.DBSource = v);
            AddField("数据库名", c.InitialCatalog, v => c.InitialCatalog = v);
            AddField("数据库用户", c.DBUserID, v => c.DBUserID = v);
            AddField("数据库密码", c.DBPassWD, v => c.DBPassWD = v);
            AddField("消息列表最大行数", c.MsgListBoxMaxRow.ToString(), v => c.MsgListBoxMaxRow = Utils.StrToInt(v, c.MsgListBoxMaxRow));
            AddField("每批条数", c.MTLimit.ToString(), v => c.MTLimit = Utils.StrToInt(v, c.MTLimit));
            AddField("消息级别(0-3)", c.CurrentMsgLevel.ToString(), v => c.CurrentMsgLevel = Utils.StrToInt(v, c.CurrentMsgLevel));
            AddField("滑动窗口", c.SlidingWindowSize.ToString(), v => c.SlidingWindowSize = Utils.StrToInt(v, c.SlidingWindowSize));
            AddField("重发间隔(秒)", c.ReSubmitInterval.ToString(), v => c.ReSubmitInterval = Utils.StrToInt(v, c.ReSubmitInterval));
            AddField("空闲断开(秒)", c.TerminateFreeInterval.ToString(), v => c.TerminateFreeInterval = Utils.StrToInt(v, c.TerminateFreeInterval));
            // Only "false", in any letter case, turns the option off. An empty box or "no" gives
            // true.
            AddField("自动连接", c.AutoConnection.ToString(), v => c.AutoConnection = v.ToUpper() != "FALSE");
            AddField("程序编号", c.ProgramID, v => c.ProgramID = v);

            Button save = new Button();
            save.Text = "保存";
            save.Click += Save_Click;
            _table.Controls.Add(save);
        }

        /// <summary>
        /// The setter only runs from Save_Click, so the text box can be edited freely until then.
        /// </summary>
        private void AddField(string caption, string value, Action<string> save)
        {
            Label label = new Label();
            label.Text = caption;
            label.AutoSize = true;
            TextBox box = new TextBox();
            box.Text = value;
            box.Width = 200;
            _table.Controls.Add(label);
            _table.Controls.Add(box);
            _fields.Add(new KeyValuePair<TextBox, Action<string>>(box, save));
        }

        private void Save_Click(object sender, EventArgs e)
        {
            try
            {
                // There is no rollback. If a setter throws, the setters before it have already
                // been applied, the error is shown and the window stays open.
                foreach (KeyValuePair<TextBox, Action<string>> field in _fields)
                {
                    field.Value(field.Key.Text);
                }
                MessageBox.Show("保存成功，重新启动程序后生效");
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存失败：" + ex.Message);
            }
        }
    }
}
