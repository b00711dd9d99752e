/*
 * Wires a CMPP client and ten worker threads together through shared queues, each paired with a
 * SyncEvents object: a producer enqueues under the queue's SyncRoot and sets NewItemEvent, and the
 * consumer wakes on it. The database test thread drives everything: each result it raises goes to
 * ThreadAllStart, which starts the workers on success and suspends them after the first failure.
 * Messages from the client and from every thread pass through OnMsg, which filters them by level
 * and hands them to ShowMsg to be shown on the UI thread. Exit is a two-step path: Stop signals
 * everything, then a one-second timer polls until all stop or time runs out. Closing the window is
 * redirected into that same path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Common;
using TalveLia.SMS.CMPP2;
using TalveLia.SMS.Entity;
using TalveLia.SMS.APPCMPP2.MyThread;
using TalveLia.SMS.APPCMPP2.MyThread.CMPPThread;
using TalveLia.SMS.APPCMPP2.MyThread.DataThread;

namespace TalveLia.SMS.APPCMPP2
{
    /// <summary>
    /// 主窗口：建立CMPP连接和各工作线程及其间的队列；数据库测试通过时启动（AutoConnection 为真时在载入时，
    /// 否则由“启动”按钮），失败时挂起；列出线程消息；打开测试短信窗口；“退出”时拆除连接并停止所有线程
    /// </summary>
    public class MainForm : Form
    {
        private ToolStrip _toolStrip = new ToolStrip();
        private ListBox MsgListBox = new ListBox();
        private Timer _exitTimer = new Timer();
        private int _exitWait = 0;
        private bool _isStart = false;
        private bool _allowExit = false;
        private bool _isMTWaitDataReset = false;
        private bool _dbTestLastResult = true;

        /// <summary>
        /// Static values read from SysConf once, when the class is first used, and shared by every
        /// instance.
        /// </summary>
        internal static int MsgListBoxMaxRow = SysConf.Instance.MsgListBoxMaxRow;
        /// <summary>
        /// OnMsg drops any message whose level compares greater than this one.
        /// </summary>
        internal static MsgLevel CurrentMsgLevel = (MsgLevel)SysConf.Instance.CurrentMsgLevel;

        /// <summary>
        /// The number 1000 is only the queue's starting capacity, not a limit, and the same holds
        /// for the other queues.
        /// </summary>
        private Queue<byte[]> _cmppReceiveQueue = new Queue<byte[]>(1000);
        private SyncEvents _cmppSyncEvents = new SyncEvents();
        private CMPPClient _cmppClient;

        private Queue<MOInfo> _moinfoQueue = new Queue<MOInfo>(1000);
        private SyncEvents _moinfoEvents = new SyncEvents();
        private Queue<ReportInfo> _reportQueue = new Queue<ReportInfo>(1000);
        private SyncEvents _reportEvents = new SyncEvents();
        private Queue<SubmitInfo> _submitQueue = new Queue<SubmitInfo>(1000);
        private SyncEvents _submitEvents = new SyncEvents();
        private object _syncSlidingWindowDicObject = new object();
        /// <summary>
        /// Keyed by the submit sequence id and shared by SubmitThread and SubmitRespThread; both
        /// take _syncSlidingWindowDicObject before touching it.
        /// </summary>
        private Dictionary<ulong, SubmitInfo> _slidingWindowDic = new Dictionary<ulong, SubmitInfo>(16);
        private SyncEvents _slidingWindowEvents = new SyncEvents();
        private Queue<SubmitInfo> _submitOKQueue = new Queue<SubmitInfo>(1000);
        private SyncEvents _submitOKEvents = new SyncEvents();
        private Queue<byte[]> _submitRespQueue = new Queue<byte[]>(1000);
        private SyncEvents _submitRespEvents = new SyncEvents();
        /// <summary>
        /// Passed to ConnectThread and SubmitThread, and also set by the client's error handler
        /// below.
        /// </summary>
        private SyncEvents _connectEvents = new SyncEvents();
        /// <summary>
        /// One instance shared by the database test, MT reset and GetMTWait threads.
        /// </summary>
        private SyncEvents _exitEvents = new SyncEvents();

        private DBTestThread _dbTestThread;
        private MTWaitResetThread _mtWaitResetThread;
        private ThreadBase[] _workers;

        public MainForm()
        {
            Text = "移动CMPP2.0接口";
            Size = new Size(900, 600);
            _toolStrip.Items.Add("启动", null, StartButton_Click);
            _toolStrip.Items.Add("测试短信", null, SmsButton_Click);
            _toolStrip.Items.Add("退出", null, ExitButton_Click);
            MsgListBox.Dock = DockStyle.Fill;
            MsgListBox.HorizontalScrollbar = true;
            Controls.Add(MsgListBox);
            Controls.Add(_toolStrip);
            Load += MainForm_Load;
            FormClosing += MainForm_FormClosing;
            _exitTimer.Interval = 1000;
            _exitTimer.Tick += OnExitTime;
            // Runs in the constructor so that every thread exists before Load can call Start.
            InitData();
        }

        void InitData()
        {
            _dbTestThread = new DBTestThread(_exitEvents);
            _dbTestThread.DBTestEvent += ThreadAllStart;

            _cmppClient = new CMPPClient(_cmppReceiveQueue, _cmppSyncEvents);
            _cmppClient.ErrorEvent += (err) =>
            {
                OnMsg("CMPP接口错误：" + err, MsgLevel.Err);
                // A client error also signals the event that ConnectThread and SubmitThread were
                // given.
                _connectEvents.NewItemEvent.Set();
            };
            _cmppClient.MsgEvent += (msg) => OnMsg(msg, MsgLevel.Debug);
            _cmppClient.ThreadStateEvent += (sender, state) => OnThreadState(sender, state);

            _mtWaitResetThread = new MTWaitResetThread(_exitEvents, SysConf.Instance.ProgramID);
            // StartRun, Suspend and Stop walk the workers in this array order.
            _workers = new ThreadBase[]
            {
                new ConnectThread(_cmppClient, _connectEvents),
                new ReceiveThread(_cmppClient, _cmppSyncEvents, _cmppReceiveQueue, _moinfoQueue, _moinfoEvents, _reportQueue, _reportEvents, _submitRespQueue, _submitRespEvents),
                new MOInfoThread(_moinfoEvents, _moinfoQueue),
                new ReportThread(_reportEvents, _reportQueue),
                new SubmitRespThread(_cmppClient, _submitRespEvents, _syncSlidingWindowDicObject, _slidingWindowDic, _slidingWindowEvents, _submitOKQueue, _submitOKEvents, _submitRespQueue),
                new SubmitThread(_cmppClient, _submitEvents, _submitQueue, _syncSlidingWindowDicObject, _slidingWindowDic, _slidingWindowEvents, _connectEvents,
                    SysConf.Instance.MTLimit, SysConf.Instance.SlidingWindowSize, SysConf.Instance.ReSubmitInterval, SysConf.Instance.ActiveTestInterval),
                new GetMTWaitThread(_exitEvents, _submitQueue, _submitEvents, SysConf.Instance.ProgramID),
                new SubmitOKThread(_submitOKEvents, _submitQueue, _submitOKQueue),
            };
            // Subscribes all ten threads; the client's own events are wired separately above.
            foreach (ThreadBase thread in _workers.Concat(new ThreadBase[] { _mtWaitResetThread, _dbTestThread }))
            {
                thread.MsgEvent += new MsgEventDelegate(OnMsg);
                thread.ThreadStateEvent += new ThreadStateDelegate(OnThreadState);
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            if (SysConf.Instance.AutoConnection)
            {
                Start();
            }
        }

        void Start()
        {
            // This flag is only ever set to true, so once started, later clicks on the start
            // button are refused.
            _isStart = true;
            _dbTestThread.StartRun();
            _dbTestThread.SetThreadPriority(System.Threading.ThreadPriority.Highest);
            OnMsg("启动....", MsgLevel.Sys);
        }

        /// <summary>
        /// 数据库测试通过时启动所有线程（第一次时先清除本程序的待发标记），失败时挂起它们
        /// </summary>
        void ThreadAllStart(bool flag)
        {
            if (flag)
            {
                if (!_isMTWaitDataReset)
                {
                    _mtWaitResetThread.StartRun();
                    _isMTWaitDataReset = true;
                }
                // The flag makes a later failure act only once. For results true, false, false,
                // true: the first false suspends and logs, the second does nothing, and the last
                // true restarts the workers.
                _dbTestLastResult = true;
                foreach (ThreadBase thread in _workers)
                {
                    // StartRun is called on every passing test, not only after a failure.
                    thread.StartRun();
                }
            }
            else if (_dbTestLastResult)
            {
                _dbTestLastResult = false;
                OnMsg("数据库连接错误！请检查网络或数据库设置", MsgLevel.Err);
                // The client is suspended before the workers, and only then is it marked as
                // disconnected.
                _cmppClient.Suspend();
                foreach (ThreadBase thread in _workers)
                {
                    thread.Suspend();
                }
                _cmppClient.IsConnected = false;
            }
        }

        void Stop()
        {
            OnMsg("退出等待......", MsgLevel.Sys);
            if (_cmppClient.IsConnected)
            {
                // A terminate request is sent only while connected; after a failure, IsConnected
                // is already false.
                _cmppClient.Terminate(ShareData.SeqID);
            }
            _dbTestThread.Stop();
            _cmppClient.Stop();
            foreach (ThreadBase thread in _workers)
            {
                thread.Stop();
            }
            _mtWaitResetThread.Stop();
        }

        bool IsAllThreadStop()
        {
            // The MT reset thread is stopped in Stop but is not part of this check.
            return _cmppClient.IsStop() && _dbTestThread.IsStop() && _workers.All(thread => thread.IsStop());
        }

        /// <summary>
        /// 退出后每秒检查一次，所有线程都停止或等满15秒时结束程序
        /// </summary>
        private void OnExitTime(object sender, EventArgs e)
        {
            _exitWait += 1;
            // With the 1000 ms interval, the 15th tick comes about 15 seconds after the exit
            // click, even if some thread is still running.
            if (IsAllThreadStop() || _exitWait >= 15)
            {
                _exitTimer.Stop();
                // This is set before Application.Exit so that MainForm_FormClosing lets the close
                // go through.
                _allowExit = true;
                Application.Exit();
            }
        }

        void OnMsg(string msg, MsgLevel level)
        {
            if (level > CurrentMsgLevel)
            {
                return;
            }
            // Error, Sys and Debug each get their own prefix; every other level gets a bare colon.
            string prefix = level == MsgLevel.Err ? " !Error!：" : level == MsgLevel.Sys ? " ~Sys~：" : level == MsgLevel.Debug ? " *Debug*：" : " ：";
            ShowMsg(Utils.GetDateTime() + prefix + msg);
        }

        private void ShowMsg(string msg)
        {
            if (InvokeRequired)
            {
                // BeginInvoke posts the call without waiting, so worker threads never block on the
                // UI; the call comes back here on the UI thread.
                BeginInvoke(new Action<string>(ShowMsg), msg);
                return;
            }
            // Oldest rows are dropped first. For example, with a limit of 500 and 500 rows
            // present, one row is removed and the new one makes 500 again.
            while (MsgListBox.Items.Count >= MsgListBoxMaxRow)
            {
                MsgListBox.Items.RemoveAt(0);
            }
            // Selecting the row just added keeps the newest message in view.
            MsgListBox.SelectedIndex = MsgListBox.Items.Add(msg);
        }

        void OnThreadState(object sender, System.Threading.ThreadState state)
        {
            // Any state other than exactly Running or Suspended is shown as stopped.
            string text = state == System.Threading.ThreadState.Running ? "运行中" : state == System.Threading.ThreadState.Suspended ? "挂起" : "停止";
            OnMsg(sender.GetType().Name + " " + text, MsgLevel.Sys);
        }

        private void StartButton_Click(object sender, EventArgs e)
        {
            if (_isStart)
            {
                MessageBox.Show("连接已经启动！");
                return;
            }
            Start();
        }

        private void SmsButton_Click(object sender, EventArgs e)
        {
            // Test messages go into the same submit queue that GetMTWaitThread fills, so they
            // follow the normal send path.
            new SmsForm(_submitQueue, _submitEvents).Show();
        }

        private void ExitButton_Click(object sender, EventArgs e)
        {
            // A running timer means exit is already under way, so repeated clicks are ignored.
            if (_exitTimer.Enabled)
            {
                return;
            }
            Stop();
            _exitTimer.Start();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!_allowExit)
            {
                // The first close is cancelled and turned into the exit sequence; OnExitTime later
                // closes the form with _allowExit set.
                e.Cancel = true;
                ExitButton_Click(sender, e);
            }
        }
    }
}
