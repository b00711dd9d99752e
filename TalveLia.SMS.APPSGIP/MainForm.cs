/*
 * Wires an SGIP client and server to a set of worker threads through shared queues and SyncEvents,
 * and sends every status message to daily log files and an on-screen list. InitData builds the
 * objects and subscriptions once. Start launches only the database test thread; its DBTestEvent
 * result then calls ThreadAllStart, which starts every worker on a pass or suspends them all on
 * the first failure. ReceiveThread is handed the client's receive queue along with the MO, report
 * and submit-response queues. GetMTWaitThread, SmsForm and SubmitOKThread all hold _submitQueue,
 * and SubmitThread and SubmitRespThread share the sliding-window dictionary under one lock. A
 * 10-second timer reopens the logs at each day change, and exit goes through Stop and a 1-second
 * timer that waits for the workers to finish.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using TalveLia.SMS.SGIP;
using TalveLia.SMS.Entity;
using TalveLia.SMS.APPSGIP.MyThread;
using TalveLia.SMS.APPSGIP.MyThread.DataThread;
using TalveLia.SMS.APPSGIP.MyThread.SGIPThread;
using Common;

namespace TalveLia.SMS.APPSGIP
{
	/// <summary>
	/// Main window. It owns the SGIP client and server, every worker thread and the queues linking
	/// them, and writes the daily message and error logs. Workers start only once the database test
	/// passes.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components=null;

		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Splitter splitter1;
        private NotifyIcon notifyIcon;
        private ToolStripButton ShowMsgButton;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton HideMsgButton;
        private ToolStripSeparator toolStripSeparator1;
        private BindingNavigator bindingNavigator;
        private ToolStripButton SetSysButton;
        private ToolStripButton SmsButton;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton HideSystem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton toolStripButton_Explain;
        private ToolStripStatusLabel copyright;
        private ToolStripStatusLabel empty;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel mail;
        private ToolStripButton ExitButton;
        private Panel panel1;
        private Panel panel9;
        private Label ThreadSynchLable;
        private Panel panel8;
        private Label ThreadOnTimeLable;
        private Panel panel6;
        private Label ThreadScanLable;
        private Panel panel5;
        private Label ThreadServiceLable;
        private Panel panel2;
        private Label ThreadSendLable;
        private Panel panel7;
        private Label ThreadClearLable;
        private Panel panel3;
        private Label ThreadDealLable;
        private Panel panel4;
        private Label ThreadGetLable;
        private Panel panel_stat1;
        private Label label7;
        /// <summary>
        /// Each STATE_ label shows one worker's state. OnThreadState picks the label by the
        /// sender's class name, and OnSetState sets its text and colour.
        /// </summary>
        private Label STATE_SUBMITOK;
        private Label STATE_MOINFO;
        private Label STATE_GET;
        private Label STATE_SUBMITRESP;
        private Label STATE_SUBMIT;
        private Label STATE_RECEIVE;
        private Label STATE_CONNECT;
        private Label STATE_SGIP_Client;
        private Panel panel10;
        private Label STATE_DBTEST;
        private Label label2;
        private ListBox MsgListBox;
        private MyControls.VistaClock vistaClock1;
        private ToolStripButton StartButton;
        private Panel panel11;
        private Label STATE_SGIP_Server;
        private Label label3;
        private Panel panel12;
        private Label STATE_REPORT;
        private Label label4;
        /// <summary>
        /// Started only by ExitButton_Click, after Stop has run. Each one-second tick runs
        /// OnExitTime, which counts ticks in _exitWait.
        /// </summary>
        private Timer exitTimer = new Timer();

        /// <summary>
        /// Started in InitData and never stopped here, so the day-change check keeps running even
        /// while the service is stopped or exiting.
        /// </summary>
        private Timer logTimer = new Timer();
        /// <summary>
        /// Set by auto-connect or by the start button and never cleared here. A second press of the
        /// start button only shows a notice, and each daily log rotation calls Start again while
        /// this stays true.
        /// </summary>
        private bool _isStart = false;
        /// <summary>
        /// Guards the one-time start of _mtWaitResetThread in ThreadAllStart. Nothing here clears
        /// it, so the reset runs at most once per process.
        /// </summary>
        private bool _isMTWaitDataReset = false;

        /// <summary>
        /// Day of the month of the last log rotation, compared by OnLogTimer.
        /// </summary>
        private int lastLogDate = System.DateTime.Now.Day;
        /// <summary>
        /// Replaced with a fresh Utils.GetDate value each time OpenLogFile opens the message log;
        /// it forms the Log_ part of the file name.
        /// </summary>
        private string logfilename = Utils.GetDate();
        /// <summary>
        /// Opened and closed only by OpenLogFile and MainForm_FormClosing. Every write goes through
        /// AddMsgLog under _SyncMsgLogLockObject.
        /// </summary>
        private System.IO.FileStream msglogfile;
        private System.IO.StreamWriter msgwrite;
        /// <summary>
        /// Held both for each write and for the close-and-reopen in OpenLogFile, so a worker thread
        /// cannot write to a stream while it is being swapped.
        /// </summary>
        private object _SyncMsgLogLockObject = new object();

        /// <summary>
        /// Same role as logfilename, but for the Err_ file, which is opened and closed together
        /// with the message log.
        /// </summary>
        private string errfilename = Utils.GetDate();
        private System.IO.FileStream errlogfile;
        private System.IO.StreamWriter errwrite;
        private object _SyncErrLogLockObject = new object();

        /// <summary>
        /// Read from SysConf once, when the class is first used. Later changes to SysConf do not
        /// reach these fields.
        /// </summary>
        internal static int MsgListBoxMaxRow = SysConf.Instance.MsgListBoxMaxRow;
        /// <summary>
        /// The configured integer is cast straight to MsgLevel. OnMsg drops any level that compares
        /// above it, so a higher setting lets more levels through.
        /// </summary>
        internal static MsgLevel CurrentMsgLevel = (MsgLevel)SysConf.Instance.CurrentMsgLevel;
        /// <summary>
        /// Made true only by Stop or by OnExitTime. Until then MainForm_FormClosing cancels every
        /// close and hides the window instead.
        /// </summary>
        private bool _allowExit = false;
        /// <summary>
        /// Incremented on each exitTimer tick and never reset, so the tick thresholds in OnExitTime
        /// count from the first press of exit.
        /// </summary>
        private int _exitWait = 0;
        /// <summary>
        /// Controls only whether OnMsg copies messages to the list box; the two monitor buttons and
        /// HideSystem_Click change it.
        /// </summary>
        private bool _isShow = true;
        /// <summary>
        /// Starts true so that the very first failed database test is logged and suspends the
        /// workers. Repeated failures after that do nothing until a pass sets it back to true.
        /// </summary>
        private bool _dbTestLastResult = true;
        /// <summary>
        /// 1000 is only an initial capacity; Queue&lt;T&gt; grows past it.
        /// </summary>
        private Queue<byte[]> _sgipReceiveQueue = new Queue<byte[]>(1000);
        /// <summary>
        /// Handed to both SGIPClient and ReceiveThread together with _sgipReceiveQueue.
        /// </summary>
        private SyncEvents _sgipSyncEvents = new SyncEvents();
        private SGIPClient _sgipClient;

        /// <summary>
        /// Handed only to SGIPServer here. ReceiveThread gets the server object itself rather than
        /// this queue.
        /// </summary>
        private Queue<byte[]> _sgipServerReceiveQueue = new Queue<byte[]>(1000);
        private SyncEvents _sgipServerSyncEvents = new SyncEvents();
        private SGIPServer _sgipServer;

        private Queue<SGIP_DELIVER> _deliverQueue = new Queue<SGIP_DELIVER>(1000);

        /// <summary>
        /// Constructed with _exitEvents. Its DBTestEvent result is what starts or suspends every
        /// other worker.
        /// </summary>
        private DBTestThread _dbTestThread;
        private MTWaitResetThread _mtWaitResetThread;

        /// <summary>
        /// Receives the server, the client and _connectEvents, which the client and server error
        /// handlers signal.
        /// </summary>
        private ConnectThread _connectThread;
        private ReceiveThread _receiveThread;

        /// <summary>
        /// Passed to ReceiveThread and MOInfoThread together with _moinfoEvents.
        /// </summary>
        private Queue<MOInfo> _moinfoQueue = new Queue<MOInfo>(1000);
        private Queue<MOInfo> _moQueue;
        private MOInfoThread _moinfoThread;
        private SyncEvents _moinfoEvents = new SyncEvents();
        private SyncEvents _moEvents;

        /// <summary>
        /// Passed to ReceiveThread and ReportThread together with _reportEvents.
        /// </summary>
        private Queue<ReportInfo> _reportQueue = new Queue<ReportInfo>(1000);
        private ReportThread _reportThread;
        private SyncEvents _reportEvents = new SyncEvents();

        /// <summary>
        /// Handed to GetMTWaitThread, SubmitThread, SubmitOKThread and each SmsForm. All of them
        /// use the same _submitEvents except SubmitOKThread, which is given _submitOKEvents.
        /// </summary>
        private Queue<SubmitInfo> _submitQueue = new Queue<SubmitInfo>(1000);
        private SubmitThread _submitThread;
        private SyncEvents _submitEvents = new SyncEvents();

        /// <summary>
        /// The one lock for _slidingWindowDic. Both SubmitThread and SubmitRespThread receive it
        /// alongside the dictionary.
        /// </summary>
        private object _syncSlidingWindowDicObject = new object();
        /// <summary>
        /// 16 is only an initial capacity; the dictionary grows past it.
        /// </summary>
        private Dictionary<ulong, SubmitInfo> _slidingWindowDic = new Dictionary<ulong, SubmitInfo>(16);
        /// <summary>
        /// Passed to SubmitThread and SubmitRespThread along with the dictionary.
        /// </summary>
        private SyncEvents _slidingWindowEvents = new SyncEvents();

        /// <summary>
        /// Passed to SubmitRespThread and SubmitOKThread, linked by _submitOKEvents.
        /// </summary>
        private Queue<SubmitInfo> _submitOKQueue = new Queue<SubmitInfo>(1000);
        private SyncEvents _submitOKEvents = new SyncEvents();
        /// <summary>
        /// Passed to ReceiveThread and SubmitRespThread, linked by _submitRespEvents.
        /// </summary>
        private Queue<byte[]> _submitRespQueue = new Queue<byte[]>(1000);
        private SyncEvents _submitRespEvents =new  SyncEvents();
        private SubmitRespThread _submitRespThread;

        private GetMTWaitThread _getMTWaitThread;
        private SubmitOKThread _submitOKThread;

        /// <summary>
        /// Signalled by both the client and the server ErrorEvent handlers, and handed to
        /// ConnectThread and SubmitThread.
        /// </summary>
        private SyncEvents _connectEvents = new SyncEvents();
        /// <summary>
        /// Handed to DBTestThread, MTWaitResetThread and GetMTWaitThread. No code in this form
        /// signals it.
        /// </summary>
        private SyncEvents _exitEvents = new SyncEvents();

        public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must run after InitializeComponent. OpenLogFile inside InitData calls OnMsg, which
			// adds a line to MsgListBox, so the list has to exist by then.
			InitData();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only designer components are released here. The log streams are closed in
			// MainForm_FormClosing, not in Dispose.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.ShowMsgButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.HideMsgButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.bindingNavigator = new System.Windows.Forms.BindingNavigator(this.components);
            this.SetSysButton = new System.Windows.Forms.ToolStripButton();
            this.SmsButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.HideSystem = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_Explain = new System.Windows.Forms.ToolStripButton();
            this.StartButton = new System.Windows.Forms.ToolStripButton();
            this.ExitButton = new System.Windows.Forms.ToolStripButton();
            this.copyright = new System.Windows.Forms.ToolStripStatusLabel();
            this.empty = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.mail = new System.Windows.Forms.ToolStripStatusLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel12 = new System.Windows.Forms.Panel();
            this.STATE_REPORT = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.panel11 = new System.Windows.Forms.Panel();
            this.STATE_SGIP_Server = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.panel10 = new System.Windows.Forms.Panel();
            this.STATE_DBTEST = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel9 = new System.Windows.Forms.Panel();
            this.STATE_SUBMITOK = new System.Windows.Forms.Label();
            this.ThreadSynchLable = new System.Windows.Forms.Label();
            this.panel8 = new System.Windows.Forms.Panel();
            this.STATE_MOINFO = new System.Windows.Forms.Label();
            this.ThreadOnTimeLable = new System.Windows.Forms.Label();
            this.panel6 = new System.Windows.Forms.Panel();
            this.STATE_GET = new System.Windows.Forms.Label();
            this.ThreadScanLable = new System.Windows.Forms.Label();
            this.vistaClock1 = new MyControls.VistaClock();
            this.panel5 = new System.Windows.Forms.Panel();
            this.STATE_SUBMITRESP = new System.Windows.Forms.Label();
            this.ThreadServiceLable = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.STATE_SUBMIT = new System.Windows.Forms.Label();
            this.ThreadSendLable = new System.Windows.Forms.Label();
            this.panel7 = new System.Windows.Forms.Panel();
            this.STATE_RECEIVE = new System.Windows.Forms.Label();
            this.ThreadClearLable = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.STATE_CONNECT = new System.Windows.Forms.Label();
            this.ThreadDealLable = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.STATE_SGIP_Client = new System.Windows.Forms.Label();
            this.ThreadGetLable = new System.Windows.Forms.Label();
            this.panel_stat1 = new System.Windows.Forms.Panel();
            this.label7 = new System.Windows.Forms.Label();
            this.MsgListBox = new System.Windows.Forms.ListBox();
            ((System.ComponentModel.ISupportInitialize)(this.bindingNavigator)).BeginInit();
            this.bindingNavigator.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel12.SuspendLayout();
            this.panel11.SuspendLayout();
            this.panel10.SuspendLayout();
            this.panel9.SuspendLayout();
            this.panel8.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel_stat1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitter2
            // 
            this.splitter2.BackColor = System.Drawing.SystemColors.Control;
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter2.Location = new System.Drawing.Point(0, 601);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(967, 3);
            this.splitter2.TabIndex = 38;
            this.splitter2.TabStop = false;
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.Color.Lavender;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(967, 38);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 566);
            this.splitter1.TabIndex = 36;
            this.splitter1.TabStop = false;
            // 
            // notifyIcon
            // 
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "联通SGIP接口";
            this.notifyIcon.Click += new System.EventHandler(this.notifyIcon_Click);
            // 
            // ShowMsgButton
            // 
            this.ShowMsgButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.ShowMsgButton.Image = ((System.Drawing.Image)(resources.GetObject("ShowMsgButton.Image")));
            this.ShowMsgButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ShowMsgButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ShowMsgButton.Name = "ShowMsgButton";
            this.ShowMsgButton.Size = new System.Drawing.Size(122, 35);
            this.ShowMsgButton.Text = "开始监视";
            this.ShowMsgButton.Click += new System.EventHandler(this.ShowMsgButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 38);
            // 
            // HideMsgButton
            // 
            this.HideMsgButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.HideMsgButton.Image = ((System.Drawing.Image)(resources.GetObject("HideMsgButton.Image")));
            this.HideMsgButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.HideMsgButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.HideMsgButton.Name = "HideMsgButton";
            this.HideMsgButton.Size = new System.Drawing.Size(122, 35);
            this.HideMsgButton.Text = "停止监视";
            this.HideMsgButton.Click += new System.EventHandler(this.HideMsgButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 38);
            // 
            // bindingNavigator
            // 
            this.bindingNavigator.AddNewItem = null;
            this.bindingNavigator.AutoSize = false;
            this.bindingNavigator.BackColor = System.Drawing.SystemColors.Control;
            this.bindingNavigator.CountItem = null;
            this.bindingNavigator.DeleteItem = null;
            this.bindingNavigator.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SetSysButton,
            this.SmsButton,
            this.toolStripSeparator1,
            this.ShowMsgButton,
            this.toolStripSeparator2,
            this.HideMsgButton,
            this.toolStripSeparator3,
            this.HideSystem,
            this.toolStripSeparator4,
            this.toolStripButton_Explain,
            this.StartButton,
            this.ExitButton});
            this.bindingNavigator.Location = new System.Drawing.Point(0, 0);
            this.bindingNavigator.MoveFirstItem = null;
            this.bindingNavigator.MoveLastItem = null;
            this.bindingNavigator.MoveNextItem = null;
            this.bindingNavigator.MovePreviousItem = null;
            this.bindingNavigator.Name = "bindingNavigator";
            this.bindingNavigator.PositionItem = null;
            this.bindingNavigator.Size = new System.Drawing.Size(970, 38);
            this.bindingNavigator.Stretch = true;
            this.bindingNavigator.TabIndex = 33;
            this.bindingNavigator.Text = "bindingNavigator1";
            // 
            // SetSysButton
            // 
            this.SetSysButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.SetSysButton.Image = ((System.Drawing.Image)(resources.GetObject("SetSysButton.Image")));
            this.SetSysButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.SetSysButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.SetSysButton.Name = "SetSysButton";
            this.SetSysButton.Size = new System.Drawing.Size(122, 35);
            this.SetSysButton.Text = "参数设置";
            this.SetSysButton.Click += new System.EventHandler(this.SetSysButton_Click);
            // 
            // SmsButton
            // 
            this.SmsButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.SmsButton.Image = ((System.Drawing.Image)(resources.GetObject("SmsButton.Image")));
            this.SmsButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.SmsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.SmsButton.Name = "SmsButton";
            this.SmsButton.Size = new System.Drawing.Size(122, 35);
            this.SmsButton.Text = "测试短信";
            this.SmsButton.Click += new System.EventHandler(this.SmsButton_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 38);
            // 
            // HideSystem
            // 
            this.HideSystem.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.HideSystem.Image = ((System.Drawing.Image)(resources.GetObject("HideSystem.Image")));
            this.HideSystem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.HideSystem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.HideSystem.Name = "HideSystem";
            this.HideSystem.Size = new System.Drawing.Size(122, 35);
            this.HideSystem.Text = "隐藏窗口";
            this.HideSystem.Click += new System.EventHandler(this.HideSystem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 38);
            // 
            // toolStripButton_Explain
            // 
            this.toolStripButton_Explain.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.toolStripButton_Explain.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_Explain.Image")));
            this.toolStripButton_Explain.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButton_Explain.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_Explain.Name = "toolStripButton_Explain";
            this.toolStripButton_Explain.Size = new System.Drawing.Size(122, 35);
            this.toolStripButton_Explain.Text = "帮助信息";
            this.toolStripButton_Explain.Click += new System.EventHandler(this.toolStripButton_Explain_Click);
            // 
            // StartButton
            // 
            this.StartButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.StartButton.Image = ((System.Drawing.Image)(resources.GetObject("StartButton.Image")));
            this.StartButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.StartButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.StartButton.Name = "StartButton";
            this.StartButton.Size = new System.Drawing.Size(84, 35);
            this.StartButton.Text = "启动";
            this.StartButton.Click += new System.EventHandler(this.StartButton_Click);
            // 
            // ExitButton
            // 
            this.ExitButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.ExitButton.Image = ((System.Drawing.Image)(resources.GetObject("ExitButton.Image")));
            this.ExitButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ExitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ExitButton.Name = "ExitButton";
            this.ExitButton.Size = new System.Drawing.Size(84, 35);
            this.ExitButton.Text = "退出";
            this.ExitButton.Click += new System.EventHandler(this.ExitButton_Click);
            // 
            // copyright
            // 
            this.copyright.AutoToolTip = true;
            this.copyright.LinkColor = System.Drawing.Color.Black;
            this.copyright.Name = "copyright";
            this.copyright.Size = new System.Drawing.Size(216, 17);
            this.copyright.Text = "版权所有：示例公司 ";
            this.copyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // empty
            // 
            this.empty.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.empty.Name = "empty";
            this.empty.Size = new System.Drawing.Size(628, 17);
            this.empty.Spring = true;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyright,
            this.empty,
            this.mail});
            this.statusStrip.Location = new System.Drawing.Point(0, 604);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(970, 22);
            this.statusStrip.TabIndex = 34;
            this.statusStrip.Text = "statusStrip";
            // 
            // mail
            // 
            this.mail.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
            this.mail.Name = "mail";
            this.mail.Size = new System.Drawing.Size(111, 17);
            this.mail.Text = "www.vendor.example";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.panel12);
            this.panel1.Controls.Add(this.panel11);
            this.panel1.Controls.Add(this.panel10);
            this.panel1.Controls.Add(this.panel9);
            this.panel1.Controls.Add(this.panel8);
            this.panel1.Controls.Add(this.panel6);
            this.panel1.Controls.Add(this.vistaClock1);
            this.panel1.Controls.Add(this.panel5);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.panel7);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.panel4);
            this.panel1.Controls.Add(this.panel_stat1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(777, 38);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(190, 563);
            this.panel1.TabIndex = 42;
            // 
            // panel12
            // 
            this.panel12.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.panel12.BackColor = System.Drawing.Color.White;
            this.panel12.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel12.Controls.Add(this.STATE_REPORT);
            this.panel12.Controls.Add(this.label4);
            this.panel12.Location = new System.Drawing.Point(27, 526);
            this.panel12.Name = "panel12";
            this.panel12.Size = new System.Drawing.Size(158, 25);
            this.panel12.TabIndex = 36;
            // 
            // STATE_REPORT
            // 
            this.STATE_REPORT.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.STATE_REPORT.AutoSize = true;
            this.STATE_REPORT.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.STATE_REPORT.ForeColor = System.Drawing.Color.Red;
            this.STATE_REPORT.Location = new System.Drawing.Point(110, 3);
            this.STATE_REPORT.Name = "STATE_REPORT";
            this.STATE_REPORT.Size = new System.Drawing.Size(43, 15);
            this.STATE_REPORT.TabIndex = 40;
            this.STATE_REPORT.Text = "未启动";
            this.STATE_REPORT.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.label4.ForeColor = System.Drawing.Color.Blue;
            this.label4.Location = new System.Drawing.Point(2, 3);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(104, 15);
            this.label4.TabIndex = 30;
            this.label4.Text = "数据库Report维护";
            // 
            // panel11
            // 
            this.panel11.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.panel11.BackColor = System.Drawing.Color.White;
            this.panel11.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel11.Controls.Add(this.STATE_SGIP_Server);
            this.panel11.Controls.Add(this.label3);
            this.panel11.Location = new System.Drawing.Point(27, 199);
            this.panel11.Name = "panel11";
            this.panel11.Size = new System.Drawing.Size(158, 25);
            this.panel11.TabIndex = 35;
            // 
            // STATE_SGIP_Server
            // 
            this.STATE_SGIP_Server.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.STATE_SGIP_Server.AutoSize = true;
            this.STATE_SGIP_Server.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.STATE_SGIP_Server.ForeColor = System.Drawing.Color.Red;
            this.STATE_SGIP_Server.Location = new System.Drawing.Point(110, 3);
            this.STATE_SGIP_Server.Name = "STATE_SGIP_Server";
            this.STATE_SGIP_Server.Size = new System.Drawing.Size(43, 15);
            this.STATE_SGIP_Server.TabIndex = 34;
            this.STATE_SGIP_Server.Text = "未启动";
            this.STATE_SGIP_Server.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.label3.ForeColor = System.Drawing.Color.Blue;
            this.label3.Location = new System.Drawing.Point(2, 3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(95, 15);
            this.label3.TabIndex = 0;
            this.label3.Text = "SGIP服务端线程";
            // 
            // panel10
            // 
            this.panel10.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.panel10.BackColor = System.Drawing.Color.White;
            this.panel10.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel10.Controls.Add(this.STATE_DBTEST);
            this.panel10.Controls.Add(this.label2);
            this.panel10.Location = new System.Drawing.Point(27, 388);
            this.panel10.Name = "panel10";
            this.panel10.Size = new System.Drawing.Size(158, 25);
            this.panel10.TabIndex = 34;
            // 
            // STATE_DBTEST
            // 
            this.STATE_DBTEST.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.STATE_DBTEST.AutoSize = true;
            this.STATE_DBTEST.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.STATE_DBTEST.ForeColor = System.Drawing.Color.Red;
            this.STATE_DBTEST.Location = new System.Drawing.Point(110, 3);
            this.STATE_DBTEST.Name = "STATE_DBTEST";
            this.STATE_DBTEST.Size = new System.Drawing.Size(43, 15);
            this.STATE_DBTEST.TabIndex = 38;
            this.STATE_DBTEST.Text = "未启动";
            this.STATE_DBTEST.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.label2.ForeColor = System.Drawing.Color.Blue;
            this.label2.Location = new System.Drawing.Point(2, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 15);
            this.label2.TabIndex = 30;
            this.label2.Text = "数据库监视线程";
            // 
            // panel9
            // 
            this.panel9.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.panel9.BackColor = System.Drawing.Color.White;
            this.panel9.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel9.Controls.Add(this.STATE_SUBMITOK);
            this.panel9.Controls.Add(this.ThreadSynchLable);
            this.panel9.Location = new System.Drawing.Point(27, 459);
            this.panel9.Name = "panel9";
            this.panel9.Size = new System.Drawing.Size(158, 25);
            this.panel9.TabIndex = 33;
            // 
            // STATE_SUBMITOK
            // 
            this.STATE_SUBMITOK.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.STATE_SUBMITOK.AutoSize = true;
            this.STATE_SUBMITOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.STATE_SUBMITOK.ForeColor = System.Drawing.Color.Red;
            this.STATE_SUBMITOK.Location = new System.Drawing.Point(110, 3);
            this.STATE_SUBMITOK.Name = "STATE_SUBMITOK";
            this.STATE_SUBMITOK.Size = new System.Drawing.Size(43, 15);
            this.STATE_SUBMITOK.TabIndex = 39;
            this.STATE_SUBMITOK.Text = "未启动";
            this.STATE_SUBMITOK.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ThreadSynchLable
            // 
            this.ThreadSynchLable.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ThreadSynchLable.AutoSize = true;
            this.ThreadSynchLable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.ThreadSynchLable.ForeColor = System.Drawing.Color.Blue;
            this.ThreadSynchLable.Location = new System.Drawing.Point(2, 3);
            this.ThreadSynchLable.Name = "ThreadSynchLable";
            this.ThreadSynchLable.Size = new System.Drawing.Size(85, 15);
            this.ThreadSynchLable.TabIndex = 30;
            this.ThreadSynchLable.Text = "数据库MT维护";
            // 
            // panel8
            // 
            this.panel8.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.panel8.BackColor = System.Drawing.Color.White;
            this.panel8.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel8.Controls.Add(this.STATE_MOINFO);
            this.panel8.Controls.Add(this.ThreadOnTimeLable);
            this.panel8.Location = new System.Drawing.Point(27, 494);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(158, 25);
            this.panel8.TabIndex = 32;
            // 
            // STATE_MOINFO
            // 
            this.STATE_MOINFO.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.STATE_MOINFO.AutoSize = true;
            this.STATE_MOINFO.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.STATE_MOINFO.ForeColor = System.Drawing.Color.Red;
            this.STATE_MOINFO.Location = new System.Drawing.Point(110, 3);
            this.STATE_MOINFO.Name = "STATE_MOINFO";
            this.STATE_MOINFO.Size = new System.Drawing.Size(43, 15);
            this.STATE_MOINFO.TabIndex = 40;
            this.STATE_MOINFO.Text = "未启动";
            this.STATE_MOINFO.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ThreadOnTimeLable
            // 
            this.ThreadOnTimeLable.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ThreadOnTimeLable.AutoSize = true;
            this.ThreadOnTimeLable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.ThreadOnTimeLable.ForeColor = System.Drawing.Color.Blue;
            this.ThreadOnTimeLable.Location = new System.Drawing.Point(2, 3);
            this.ThreadOnTimeLable.Name = "ThreadOnTimeLable";
            this.ThreadOnTimeLable.Size = new System.Drawing.Size(87, 15);
            this.ThreadOnTimeLable.TabIndex = 30;
            this.ThreadOnTimeLable.Text = "数据库MO维护";
            // 
            // panel6
            // 
            this.panel6.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.panel6.BackColor = System.Drawing.Color.White;
            this.panel6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel6.Controls.Add(this.STATE_GET);
            this.panel6.Controls.Add(this.ThreadScanLable);
            this.panel6.Location = new System.Drawing.Point(27, 424);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(158, 25);
            this.panel6.TabIndex = 31;
            // 
            // STATE_GET
            // 
            this.STATE_GET.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.STATE_GET.AutoSize = true;
            this.STATE_GET.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.STATE_GET.ForeColor = System.Drawing.Color.Red;
            this.STATE_GET.Location = new System.Drawing.Point(110, 3);
            this.STATE_GET.Name = "STATE_GET";
            this.STATE_GET.Size = new System.Drawing.Size(43, 15);
            this.STATE_GET.TabIndex = 38;
            this.STATE_GET.Text = "未启动";
            this.STATE_GET.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ThreadScanLable
            // 
            this.ThreadScanLable.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ThreadScanLable.AutoSize = true;
            this.ThreadScanLable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.ThreadScanLable.ForeColor = System.Drawing.Color.Blue;
            this.ThreadScanLable.Location = new System.Drawing.Point(2, 3);
            this.ThreadScanLable.Name = "ThreadScanLable";
            this.ThreadScanLable.Size = new System.Drawing.Size(97, 15);
            this.ThreadScanLable.TabIndex = 30;
            this.ThreadScanLable.Text = "数据库MT数据源";
            // 
            // vistaClock1
            // 
            this.vistaClock1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.vistaClock1.BackColor = System.Drawing.Color.Transparent;
            this.vistaClock1.Location = new System.Drawing.Point(18, 4);
            this.vistaClock1.Name = "vistaClock1";
            this.vistaClock1.PositionRect = ((MyControls.CustomRectangle)(resources.GetObject("vistaClock1.PositionRect")));
            this.vistaClock1.SecondSpring = true;
            this.vistaClock1.ShowSecond = true;
            this.vistaClock1.Size = new System.Drawing.Size(150, 150);
            this.vistaClock1.Style = MyControls.VistaClock.VistaClockStyle.Dark;
            this.vistaClock1.TabIndex = 30;
            // 
            // panel5
            // 
            this.panel5.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.panel5.BackColor = System.Drawing.Color.White;
            this.panel5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel5.Controls.Add(this.STATE_SUBMITRESP);
            this.panel5.Controls.Add(this.ThreadServiceLable);
            this.panel5.Location = new System.Drawing.Point(27, 351);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(158, 25);
            this.panel5.TabIndex = 29;
            // 
            // STATE_SUBMITRESP
            // 
            this.STATE_SUBMITRESP.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.STATE_SUBMITRESP.AutoSize = true;
            this.STATE_SUBMITRESP.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.STATE_SUBMITRESP.ForeColor = System.Drawing.Color.Red;
            this.STATE_SUBMITRESP.Location = new System.Drawing.Point(110, 3);
            this.STATE_SUBMITRESP.Name = "STATE_SUBMITRESP";
            this.STATE_SUBMITRESP.Size = new System.Drawing.Size(43, 15);
            this.STATE_SUBMITRESP.TabIndex = 37;
            this.STATE_SUBMITRESP.Text = "未启动";
            this.STATE_SUBMITRESP.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ThreadServiceLable
            // 
            this.ThreadServiceLable.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ThreadServiceLable.AutoSize = true;
            this.ThreadServiceLable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.ThreadServiceLable.ForeColor = System.Drawing.Color.Blue;
            this.ThreadServiceLable.Location = new System.Drawing.Point(2, 3);
            this.ThreadServiceLable.Name = "ThreadServiceLable";
            this.ThreadServiceLable.Size = new System.Drawing.Size(101, 15);
            this.ThreadServiceLable.TabIndex = 30;
            this.ThreadServiceLable.Text = "SUBMIT确认线程";
            // 
            // panel2
            // 
            this.panel2.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.STATE_SUBMIT);
            this.panel2.Controls.Add(this.ThreadSendLable);
            this.panel2.Location = new System.Drawing.Point(27, 312);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(158, 25);
            this.panel2.TabIndex = 28;
            // 
            // STATE_SUBMIT
            // 
            this.STATE_SUBMIT.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.STATE_SUBMIT.AutoSize = true;
            this.STATE_SUBMIT.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.STATE_SUBMIT.ForeColor = System.Drawing.Color.Red;
            this.STATE_SUBMIT.Location = new System.Drawing.Point(110, 3);
            this.STATE_SUBMIT.Name = "STATE_SUBMIT";
            this.STATE_SUBMIT.Size = new System.Drawing.Size(43, 15);
            this.STATE_SUBMIT.TabIndex = 36;
            this.STATE_SUBMIT.Text = "未启动";
            this.STATE_SUBMIT.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ThreadSendLable
            // 
            this.ThreadSendLable.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ThreadSendLable.AutoSize = true;
            this.ThreadSendLable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.ThreadSendLable.ForeColor = System.Drawing.Color.Blue;
            this.ThreadSendLable.Location = new System.Drawing.Point(2, 3);
            this.ThreadSendLable.Name = "ThreadSendLable";
            this.ThreadSendLable.Size = new System.Drawing.Size(77, 15);
            this.ThreadSendLable.TabIndex = 30;
            this.ThreadSendLable.Text = "SUBMIT线程";
            // 
            // panel7
            // 
            this.panel7.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.panel7.BackColor = System.Drawing.Color.White;
            this.panel7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel7.Controls.Add(this.STATE_RECEIVE);
            this.panel7.Controls.Add(this.ThreadClearLable);
            this.panel7.Location = new System.Drawing.Point(27, 274);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(158, 25);
            this.panel7.TabIndex = 27;
            // 
            // STATE_RECEIVE
            // 
            this.STATE_RECEIVE.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.STATE_RECEIVE.AutoSize = true;
            this.STATE_RECEIVE.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.STATE_RECEIVE.ForeColor = System.Drawing.Color.Red;
            this.STATE_RECEIVE.Location = new System.Drawing.Point(110, 3);
            this.STATE_RECEIVE.Name = "STATE_RECEIVE";
            this.STATE_RECEIVE.Size = new System.Drawing.Size(43, 15);
            this.STATE_RECEIVE.TabIndex = 36;
            this.STATE_RECEIVE.Text = "未启动";
            this.STATE_RECEIVE.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ThreadClearLable
            // 
            this.ThreadClearLable.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ThreadClearLable.AutoSize = true;
            this.ThreadClearLable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.ThreadClearLable.ForeColor = System.Drawing.Color.Blue;
            this.ThreadClearLable.Location = new System.Drawing.Point(2, 3);
            this.ThreadClearLable.Name = "ThreadClearLable";
            this.ThreadClearLable.Size = new System.Drawing.Size(79, 15);
            this.ThreadClearLable.TabIndex = 30;
            this.ThreadClearLable.Text = "数据分发线程";
            // 
            // panel3
            // 
            this.panel3.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Controls.Add(this.STATE_CONNECT);
            this.panel3.Controls.Add(this.ThreadDealLable);
            this.panel3.Location = new System.Drawing.Point(27, 236);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(158, 25);
            this.panel3.TabIndex = 24;
            // 
            // STATE_CONNECT
            // 
            this.STATE_CONNECT.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.STATE_CONNECT.AutoSize = true;
            this.STATE_CONNECT.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.STATE_CONNECT.ForeColor = System.Drawing.Color.Red;
            this.STATE_CONNECT.Location = new System.Drawing.Point(110, 3);
            this.STATE_CONNECT.Name = "STATE_CONNECT";
            this.STATE_CONNECT.Size = new System.Drawing.Size(43, 15);
            this.STATE_CONNECT.TabIndex = 35;
            this.STATE_CONNECT.Text = "未启动";
            this.STATE_CONNECT.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ThreadDealLable
            // 
            this.ThreadDealLable.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ThreadDealLable.AutoSize = true;
            this.ThreadDealLable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.ThreadDealLable.ForeColor = System.Drawing.Color.Blue;
            this.ThreadDealLable.Location = new System.Drawing.Point(2, 3);
            this.ThreadDealLable.Name = "ThreadDealLable";
            this.ThreadDealLable.Size = new System.Drawing.Size(79, 15);
            this.ThreadDealLable.TabIndex = 30;
            this.ThreadDealLable.Text = "连接维护线程";
            // 
            // panel4
            // 
            this.panel4.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.panel4.BackColor = System.Drawing.Color.White;
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel4.Controls.Add(this.STATE_SGIP_Client);
            this.panel4.Controls.Add(this.ThreadGetLable);
            this.panel4.Location = new System.Drawing.Point(28, 161);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(158, 25);
            this.panel4.TabIndex = 21;
            // 
            // STATE_SGIP_Client
            // 
            this.STATE_SGIP_Client.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.STATE_SGIP_Client.AutoSize = true;
            this.STATE_SGIP_Client.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.STATE_SGIP_Client.ForeColor = System.Drawing.Color.Red;
            this.STATE_SGIP_Client.Location = new System.Drawing.Point(110, 3);
            this.STATE_SGIP_Client.Name = "STATE_SGIP_Client";
            this.STATE_SGIP_Client.Size = new System.Drawing.Size(43, 15);
            this.STATE_SGIP_Client.TabIndex = 34;
            this.STATE_SGIP_Client.Text = "未启动";
            this.STATE_SGIP_Client.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ThreadGetLable
            // 
            this.ThreadGetLable.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ThreadGetLable.AutoSize = true;
            this.ThreadGetLable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.ThreadGetLable.ForeColor = System.Drawing.Color.Blue;
            this.ThreadGetLable.Location = new System.Drawing.Point(2, 3);
            this.ThreadGetLable.Name = "ThreadGetLable";
            this.ThreadGetLable.Size = new System.Drawing.Size(95, 15);
            this.ThreadGetLable.TabIndex = 0;
            this.ThreadGetLable.Text = "SGIP客户端线程";
            // 
            // panel_stat1
            // 
            this.panel_stat1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.panel_stat1.BackColor = System.Drawing.Color.White;
            this.panel_stat1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_stat1.Controls.Add(this.label7);
            this.panel_stat1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.panel_stat1.Location = new System.Drawing.Point(2, 160);
            this.panel_stat1.Name = "panel_stat1";
            this.panel_stat1.Size = new System.Drawing.Size(24, 391);
            this.panel_stat1.TabIndex = 0;
            // 
            // label7
            // 
            this.label7.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.label7.BackColor = System.Drawing.Color.Transparent;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label7.ForeColor = System.Drawing.Color.Blue;
            this.label7.Location = new System.Drawing.Point(1, 121);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(17, 239);
            this.label7.TabIndex = 0;
            this.label7.Text = "业 务 线 程 状 态";
            // 
            // MsgListBox
            // 
            this.MsgListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MsgListBox.FormattingEnabled = true;
            this.MsgListBox.HorizontalExtent = 200;
            this.MsgListBox.ItemHeight = 12;
            this.MsgListBox.Location = new System.Drawing.Point(0, 38);
            this.MsgListBox.Name = "MsgListBox";
            this.MsgListBox.ScrollAlwaysVisible = true;
            this.MsgListBox.Size = new System.Drawing.Size(777, 556);
            this.MsgListBox.TabIndex = 43;
            this.MsgListBox.DoubleClick += new System.EventHandler(this.MsgListBox_DoubleClick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(970, 626);
            this.Controls.Add(this.MsgListBox);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.splitter2);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.bindingNavigator);
            this.Controls.Add(this.statusStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "短信平台 联通接口程序";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.bindingNavigator)).EndInit();
            this.bindingNavigator.ResumeLayout(false);
            this.bindingNavigator.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel12.ResumeLayout(false);
            this.panel12.PerformLayout();
            this.panel11.ResumeLayout(false);
            this.panel11.PerformLayout();
            this.panel10.ResumeLayout(false);
            this.panel10.PerformLayout();
            this.panel9.ResumeLayout(false);
            this.panel9.PerformLayout();
            this.panel8.ResumeLayout(false);
            this.panel8.PerformLayout();
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel7.ResumeLayout(false);
            this.panel7.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel_stat1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// The order matters. Logs come first, then the timers, then each object is built and
        /// wired. Only after every subscription is attached can Start safely run the database test.
        /// </summary>
        void InitData()
        {
            // Logs are opened before any worker exists, so the handlers attached below can write
            // from their first message.
            this.OpenLogFile();
            // The exit timer gets its interval and handler now but is started only by
            // ExitButton_Click.
            this.exitTimer.Interval = 1000;
            this.exitTimer.Tick += new EventHandler(this.OnExitTime);
            this.logTimer.Interval = 10000;
            this.logTimer.Tick += new EventHandler(this.OnLogTimer);
            this.logTimer.Start();

            _dbTestThread = new DBTestThread(_exitEvents);
            // Every test result, pass or fail, is forwarded to ThreadAllStart, which decides
            // whether to start or suspend the workers.
            _dbTestThread.DBTestEvent += (result) =>
            {
                ThreadAllStart(result);
            };

            // The client shares _sgipReceiveQueue and _sgipSyncEvents with ReceiveThread.
            _sgipClient = new SGIPClient(_sgipReceiveQueue, _sgipSyncEvents);
            _sgipClient.ErrorEvent += (err) =>
            {
                OnMsg("SGIP接口客户端错误：" + err, MsgLevel.Err);
                // Signals _connectEvents, which is also handed to ConnectThread and SubmitThread.
                _connectEvents.NewItemEvent.Set();
            };

            _sgipClient.MsgEvent += (msg) =>
            {
                OnMsg(msg, MsgLevel.Debug);
            };
            // The address, port, credentials and intervals are read from SysConf once, when
            // InitData runs, and passed as values to the server.
            _sgipServer = new SGIPServer(_sgipServerReceiveQueue, _sgipServerSyncEvents, SysConf.Instance.LocalIP, SysConf.Instance.ListenPort, SysConf.Instance.LocalSPID, SysConf.Instance.LocalPASSWD, SysConf.Instance.SrcNodeSequence, SysConf.Instance.TerminateFreeInterval);
            _sgipServer.ErrorEvent += (err) =>
            {
                OnMsg("SGIP接口服务器端错误：" + err, MsgLevel.Err);
                _connectEvents.NewItemEvent.Set();
            };
            _sgipServer.MsgEvent += (msg) =>
            {
                OnMsg(msg, MsgLevel.Debug);
            };

            // MTWaitResetThread and GetMTWaitThread are both given SysConf.Instance.ProgramID at
            // construction.
            _mtWaitResetThread = new MTWaitResetThread(_exitEvents, SysConf.Instance.ProgramID);
            _connectThread = new ConnectThread(_sgipServer, _sgipClient, _connectEvents);
            _receiveThread = new ReceiveThread(_sgipServer, _sgipClient, _sgipSyncEvents, _sgipReceiveQueue, _moinfoQueue, _moinfoEvents, _reportQueue, _reportEvents, _submitRespQueue, _submitRespEvents);
            // _slidingWindowDic and its lock object are handed to both this thread and
            // SubmitThread, so both must use the same lock.
            _submitRespThread = new SubmitRespThread(_sgipClient, _submitRespEvents, _syncSlidingWindowDicObject, _slidingWindowDic, _slidingWindowEvents, _submitOKQueue, _submitOKEvents, _submitRespQueue);
            // The MT limit, window size, resubmit interval and fee mobile values are read from
            // SysConf once here and passed to SubmitThread.
            _submitThread = new SubmitThread(_sgipClient, _submitEvents, _submitQueue, _syncSlidingWindowDicObject, _slidingWindowDic, _slidingWindowEvents, _connectEvents, SysConf.Instance.MTLimit, SysConf.Instance.SlidingWindowSize, SysConf.Instance.ReSubmitInterval, SysConf.Instance.FeeMobile);

            // _submitQueue is shared by GetMTWaitThread, SubmitThread, SubmitOKThread and SmsForm.
            _getMTWaitThread = new GetMTWaitThread(_exitEvents, _submitQueue, _submitEvents, SysConf.Instance.ProgramID);
            _moinfoThread = new MOInfoThread(_moinfoEvents, _moinfoQueue);
            _reportThread = new ReportThread(_reportEvents, _reportQueue);
            _submitOKThread = new SubmitOKThread(_submitOKEvents, _submitQueue, _submitOKQueue);

            // Nine workers report through OnMsg. The client and server use the lambdas above
            // instead, and DBTestThread has no MsgEvent subscription here.
            _mtWaitResetThread.MsgEvent += new MsgEventDelegate(OnMsg);
            _connectThread.MsgEvent += new MsgEventDelegate(OnMsg);
            _receiveThread.MsgEvent += new MsgEventDelegate(OnMsg);
            _moinfoThread.MsgEvent += new MsgEventDelegate(OnMsg);
            _reportThread.MsgEvent += new MsgEventDelegate(OnMsg);
            _submitRespThread.MsgEvent += new MsgEventDelegate(OnMsg);
            _submitThread.MsgEvent += new MsgEventDelegate(OnMsg);
            _getMTWaitThread.MsgEvent += new MsgEventDelegate(OnMsg);
            _submitOKThread.MsgEvent += new MsgEventDelegate(OnMsg);

            // Eleven sources report state changes to OnThreadState. MTWaitResetThread is not among
            // them and has no status label.
            _connectThread.ThreadStateEvent += new ThreadStateDelegate(OnThreadState);
            _receiveThread.ThreadStateEvent += new ThreadStateDelegate(OnThreadState);
            _moinfoThread.ThreadStateEvent += new ThreadStateDelegate(OnThreadState);
            _reportThread.ThreadStateEvent += new ThreadStateDelegate(OnThreadState);
            _submitRespThread.ThreadStateEvent += new ThreadStateDelegate(OnThreadState);
            _submitThread.ThreadStateEvent += new ThreadStateDelegate(OnThreadState);
            _getMTWaitThread.ThreadStateEvent += new ThreadStateDelegate(OnThreadState);
            _submitOKThread.ThreadStateEvent += new ThreadStateDelegate(OnThreadState);
            _sgipClient.ThreadStateEvent += new SGIPBase.ThreadStateDelegate(OnThreadState);
            _sgipServer.ThreadStateEvent += new SGIPBase.ThreadStateDelegate(OnThreadState);
            _dbTestThread.ThreadStateEvent += new ThreadStateDelegate(OnThreadState);
        }

        private void MainForm_Load(object sender, System.EventArgs e)
        {
            this.Show();
            // Lets the window paint before the service is started.
            System.Windows.Forms.Application.DoEvents();

            // With auto-connect off, the service waits for StartButton_Click.
            if (SysConf.Instance.AutoConnection)
            {
                Start();
                _isStart = true;
            }
        }

        /// <summary>
        /// 消息处理
        /// </summary>
        void OnMsg(string msg, MsgLevel level)
        {
            // Messages whose level compares above CurrentMsgLevel are dropped before logging as
            // well as before display.
            if (level > CurrentMsgLevel)
            {
                return;
            }

            // Every level is timestamped with Utils.GetDateTime and given a marker, so the log
            // line and the displayed line are the same text.
            switch (level)
            {
                case MsgLevel.Debug:
                    msg = string.Format("{0} *Debug*：{1}", Utils.GetDateTime(), msg);
                    AddMsgLog(msg);
                    break;
                case MsgLevel.Msg:
                    msg = string.Format("{0} ：{1}", Utils.GetDateTime(), msg);
                    AddMsgLog(msg);
                    break;
                case MsgLevel.Sys:
                    msg = string.Format("{0} ~Sys~：{1}", Utils.GetDateTime(), msg);
                    AddMsgLog(msg);
                    break;
                // Errors and unknown levels go to the error log; all other levels go to the
                // message log.
                case MsgLevel.Err:
                    msg = string.Format("{0} !Error!：{1}", Utils.GetDateTime(), msg);
                    AddErrLog(msg);
                    break;
                default:
                    msg = string.Format("{0} ?Unknow?：{1}", Utils.GetDateTime(), msg);
                    AddErrLog(msg);
                    break;
            }
            // Hiding the monitor only stops the display; logging continues.
            if (_isShow)
            {
                ShowMsg(msg);
            }
        }

        /// <summary>
        /// Called from any worker thread through OnMsg, so the lock serializes writers to the
        /// shared StreamWriter.
        /// </summary>
        void AddMsgLog(string msg)
        {
            try
            {
                lock (_SyncMsgLogLockObject)
                {
                    // AutoFlush is not set, so lines may wait in the buffer until it fills or the
                    // writer is closed. Any exception, including one from a null writer, drops the
                    // line silently.
                    msgwrite.WriteLine(msg);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Uses its own lock, so error writes and message writes never wait on each other.
        /// </summary>
        void AddErrLog(string msg)
        {
            try
            {
                lock (_SyncErrLogLockObject)
                {
                    errwrite.WriteLine(msg);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Calls from workers are passed to the UI thread with a blocking Invoke.
        /// </summary>
        void ShowMsg(string msg)
        {
            // When called from a worker, the call re-enters itself on the UI thread through Invoke
            // and then returns. The worker blocks until the list is updated.
            if (this.InvokeRequired)
            {
                this.Invoke(new ShowMessageDelegate(ShowMsg), new object[] { msg });
                return;
            }
            // count is taken before the add. With MsgListBoxMaxRow = 500, the list grows to 501
            // lines. The next message sees count 501, clears the list, adds itself as the only
            // line and selects index 0.
            int count = MsgListBox.Items.Count;
            if (count > MsgListBoxMaxRow)
            {
                MsgListBox.Items.Clear();
            }
            MsgListBox.Items.Add(msg);
            if (count > MsgListBoxMaxRow)
            {
                MsgListBox.SelectedIndex = 0;
            }
            else
            {
                // count is the index of the line just added, so selecting it keeps the newest
                // message in view.
                MsgListBox.SelectedIndex = count;
            }
            // Lets the list repaint at once. It also runs any other pending window messages inside
            // this call.
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Stops all workers first, then swaps both log files. It runs from the constructor and
        /// from the day-change timer.
        /// </summary>
        void OpenLogFile()
        {
            try
            {
                //关闭已经启动的线程
                while (!IsAllThreadStop())
                {
                    // Repeats until IsAllThreadStop is true. From the constructor every worker is
                    // still null, so the loop exits at once.
                    StopAllThreadImmediately();
                }
                // The path is relative to the process's current working directory, not to the
                // executable's folder.
                string logdir = @".\Syslog\";
                if (!System.IO.Directory.Exists(logdir))
                {
                    System.IO.Directory.CreateDirectory(logdir);
                }
                // The lock is held across closing and reopening, so AddMsgLog waits instead of
                // writing to a closed stream.
                lock (_SyncMsgLogLockObject)
                {
                    try
                    {
                        // On the first call the writers are null. The resulting exception is
                        // swallowed so the open below still runs.
                        msgwrite.Close();
                        msglogfile.Close();
                        msgwrite = null;
                        msglogfile = null;
                    }
                    catch (System.Exception)
                    {

                    }
                    // Utils.GetDate supplies the date part of the name, so a new day gives a new
                    // file.
                    logfilename = Utils.GetDate();
                    string logfile = string.Format(@"{0}Log_{1}.log", logdir, logfilename);
                    // Append mode keeps earlier lines when the program restarts on the same day
                    // and reopens the same file.
                    msglogfile = System.IO.File.Open(logfile, System.IO.FileMode.Append, System.IO.FileAccess.Write);
                    msgwrite = new System.IO.StreamWriter(msglogfile);
                }
                lock (_SyncErrLogLockObject)
                {
                    try
                    {
                        errwrite.Close();
                        errlogfile.Close();
                        errwrite = null;
                        errlogfile = null;
                    }
                    catch (System.Exception)
                    {

                    }
                    errfilename = Utils.GetDate();
                    string logfile = string.Format(@"{0}Err_{1}.log", logdir, errfilename);
                    errlogfile = System.IO.File.Open(logfile, System.IO.FileMode.Append, System.IO.FileAccess.Write);
                    errwrite = new System.IO.StreamWriter(errlogfile);
                }
                // Logged only after both writers exist. This Sys message goes to the new message
                // log and to the list.
                OnMsg("日志维护成功!", MsgLevel.Sys);
            }
            catch (System.Exception e)
            {
                // Any failure propagates out. When called from the constructor, it stops the form
                // from being created.
                throw new System.Exception(@"打开日志文件错误！" + e.Message);
            }
        }

        /// <summary>
        /// Runs on the UI thread, so the stop-and-restart in OpenLogFile blocks the window while it
        /// runs.
        /// </summary>
        void OnLogTimer(object sender, System.EventArgs e)
        {
            // Checked every 10 seconds on the UI thread. Comparing only the day of the month is
            // enough, because two consecutive dates never share it (31 then 1).
            if (lastLogDate != System.DateTime.Now.Day)
            {
                // Updated before OpenLogFile runs, so a failure inside it is not retried on the
                // next tick.
                lastLogDate = System.DateTime.Now.Day;
                OpenLogFile();
                // OpenLogFile stopped every worker, so Start brings them back through the database
                // check, if the service had been started and is not exiting.
                if (_isStart && !_allowExit)
                {
                    Start();
                }
            }
        }

        /// <summary>
        /// 开始
        /// </summary>
        void Start()
        {
            // Only the database test thread is started here. The other workers wait for its first
            // result.
            _dbTestThread.StartRun();
            // The database test drives every other worker through DBTestEvent, so it runs at the
            // highest priority.
            _dbTestThread.SetThreadPriority(System.Threading.ThreadPriority.Highest);
            OnMsg("启动....", MsgLevel.Sys);
        }

        /// <summary>
        /// 启动所有线程
        /// </summary>
        void ThreadAllStart(bool flag)
        {
            // On a pass, StartRun is called on every worker each time, not only after a failure.
            // The client itself is not started here; ConnectThread holds it.
            if (flag)
            {
                // The MT wait reset thread runs only once per process, on the first passing
                // database test. Later passes and daily restarts skip it.
                if (!_isMTWaitDataReset)
                {
                    _mtWaitResetThread.StartRun();
                    _isMTWaitDataReset = true;
                }

                // Re-arms failure handling, so the next failed test logs the error and suspends
                // the workers again.
                _dbTestLastResult = true;

                _sgipServer.StartRun();
                _connectThread.StartRun();
                _receiveThread.StartRun();

                _moinfoThread.StartRun();
                _reportThread.StartRun();
                _submitRespThread.StartRun();
                _submitThread.StartRun();
                _getMTWaitThread.StartRun();
                _submitOKThread.StartRun();
            }
            else
            {

                //数据库连接异常
                if (flag == false && _dbTestLastResult == true)
                {
                    _dbTestLastResult = false;
                    OnMsg("数据库连接错误！请检查网络或数据库设置", MsgLevel.Err);
                    _sgipServer.Suspend();
                    _sgipClient.Suspend();
                    _receiveThread.Suspend();
                    _submitRespThread.Suspend();
                    _submitThread.Suspend();
                    _getMTWaitThread.Suspend();
                    _submitOKThread.Suspend();
                    _moinfoThread.Suspend();
                    _reportThread.Suspend();
                    _connectThread.Suspend();
                    // Marks the client as disconnected along with the suspension.
                    _sgipClient.IsConnected = false;
                }
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        void Stop()
        {
            // Logged at Sys level, so it appears whenever Sys messages pass the CurrentMsgLevel
            // filter.
            OnMsg("退出等待......", MsgLevel.Sys);
            // Terminate is sent only while the client is connected.
            if(_sgipClient.IsConnected)
            {
                _sgipClient.Terminate(1);
            }
            // The database test thread is stopped first because each passing test calls
            // ThreadAllStart, which would start the workers again during shutdown.
            _dbTestThread.Stop();
            // After the test thread, the server, the client's receiving side and the workers are
            // told to stop. The client is exited near the end.
            _sgipServer.Stop();
            _sgipClient.StopReceive();
            _connectThread.Stop();
            _getMTWaitThread.Stop();
            _submitThread.Stop();
            _receiveThread.Stop();
            _submitRespThread.Stop();
            _submitOKThread.Stop();
            _moinfoThread.Stop();
            _reportThread.Stop();
            _sgipClient.Exit();
            _mtWaitResetThread.Stop();
            // This is set before the workers have actually finished, so closing the window now
            // goes through and closes the log files while OnExitTime may still be waiting.
            _allowExit = true;
        }

        /// <summary>
        /// 停止所有线程
        /// </summary>
        void StopAllThreadImmediately()
        {
            // The null checks let this run from OpenLogFile before InitData has created the
            // workers.
            if (_sgipClient != null && !_sgipClient.IsStop())
            {
                // Each object is stopped only if it reports that it is not yet stopped. Null
                // entries are skipped.
                _sgipClient.StopImmediately();
            }
            if (_sgipServer != null && !_sgipServer.IsStop())
            {
                _sgipServer.StopImmediately();
            }
            if (_connectThread != null && !_connectThread.IsStop())
            {
                _connectThread.StopImmediately();
            }
            if (_receiveThread != null && !_receiveThread.IsStop())
            {
                _receiveThread.StopImmediately();
            }
            if (_moinfoThread != null && !_moinfoThread.IsStop())
            {
                _moinfoThread.StopImmediately();
            }
            if (_reportThread != null && !_reportThread.IsStop())
            {
                _reportThread.StopImmediately();
            }
            if (_submitThread != null && !_submitThread.IsStop())
            {
                _submitThread.StopImmediately();
            }
            if (_submitRespThread != null && !_submitRespThread.IsStop())
            {
                _submitRespThread.StopImmediately();
            }
            if (_getMTWaitThread != null && !_getMTWaitThread.IsStop())
            {
                _getMTWaitThread.StopImmediately();
            }
            if (_submitOKThread != null && !_submitOKThread.IsStop())
            {
                _submitOKThread.StopImmediately();
            }
            // MTWaitResetThread is not in this list, nor in IsAllThreadStop, so neither method
            // waits for it.
            if (_dbTestThread != null && !_dbTestThread.IsStop())
            {
                _dbTestThread.StopImmediately();
            }
        }

        /// <summary>
        /// 检查所有线程是否都已经停止
        /// </summary>
        bool IsAllThreadStop()
        {
            // A null worker counts as stopped. Before InitData has built anything, this method
            // returns true.
            if (_sgipClient != null && !_sgipClient.IsStop())
            {
                return false;
            }
            if (_sgipServer != null && !_sgipServer.IsStop())
            {
                return false;
            }
            if (_connectThread != null && !_connectThread.IsStop())
            {
                return false;
            }
            if (_receiveThread != null && !_receiveThread.IsStop())
            {
                return false;
            }
            if (_moinfoThread != null && !_moinfoThread.IsStop())
            {
                return false;
            }
            if (_reportThread != null && !_reportThread.IsStop())
            {
                return false;
            }
            if (_submitThread != null && !_submitThread.IsStop())
            {
                return false;
            }
            if (_submitRespThread != null && !_submitRespThread.IsStop())
            {
                return false;
            }
            if (_getMTWaitThread != null && !_getMTWaitThread.IsStop())
            {
                return false;
            }
            if (_submitOKThread != null && !_submitOKThread.IsStop())
            {
                return false;
            }
            if (_dbTestThread != null && !_dbTestThread.IsStop())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 线程状态改变的处理
        /// </summary>
        void OnThreadState(object sender, System.Threading.ThreadState state)
        {
            // Dispatch is by the runtime class name, so renaming or subclassing a worker class
            // leaves its status label unchanged without any error.
            switch (sender.GetType().Name)
            {
                // Each case maps one worker's class name to its status label. A name with no case
                // falls to default and is ignored.
                case "ConnectThread":
                    OnSetState(STATE_CONNECT, state);
                    break;
                case "ReceiveThread":
                    OnSetState(STATE_RECEIVE, state);
                    break;
                case "SubmitRespThread":
                    OnSetState(STATE_SUBMITRESP, state);
                    break;
                case "SubmitThread":
                    OnSetState(STATE_SUBMIT, state);
                    break;
                case "GetMTWaitThread":
                    OnSetState(STATE_GET, state);
                    break;
                case "MOInfoThread":
                    OnSetState(STATE_MOINFO, state);
                    break;
                case "ReportThread":
                    OnSetState(STATE_REPORT, state);
                    break;
                case "SubmitOKThread":
                    OnSetState(STATE_SUBMITOK, state);
                    break;
                case "SGIPClient":
                    OnSetState(STATE_SGIP_Client, state);
                    break;
                case "SGIPServer":
                    OnSetState(STATE_SGIP_Server, state);
                    break;
                case "DBTestThread":
                    OnSetState(STATE_DBTEST, state);
                    break;
                default:break;
            }
        }

        /// <summary>
        /// Used by OnSetState to marshal a label update from a worker onto the UI thread through
        /// Invoke.
        /// </summary>
        private delegate void SetStateDelegate(Label label, System.Threading.ThreadState state);
        /// <summary>
        /// Called from worker threads through OnThreadState. Like ShowMsg, it re-enters itself on
        /// the UI thread and blocks the caller until the label is changed.
        /// </summary>
        void OnSetState(Label label, System.Threading.ThreadState state)
        {
            if (this.InvokeRequired)
            { 
                //在非创建线程中修改label
                this.Invoke(new SetStateDelegate(OnSetState), new object[] { label,state });
                return;
            }
            // Only Running, Stopped and Suspended change the label; any other ThreadState leaves
            // the previous text.
            switch (state)
            {
                case System.Threading.ThreadState.Running:
                    label.Text = "运行中...";
                    label.ForeColor = Color.Blue;
                    break;
                case System.Threading.ThreadState.Stopped:
                    label.Text = "停止！";
                    label.ForeColor = Color.Red;
                    break;
                case System.Threading.ThreadState.Suspended:
                    label.Text = "挂起";
                    label.ForeColor = Color.Yellow;
                    break;
            }
            // Repaints the changed label immediately rather than waiting for the next idle cycle.
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Opens a new, non-modal settings window on each click. Values already read into
        /// MainForm's static fields and the workers do not change until restart.
        /// </summary>
        private void SetSysButton_Click(object sender, System.EventArgs e)
        {
            SysForm f = new SysForm();
            f.Show();
        }

        /// <summary>
        /// Each click opens a separate SmsForm sharing the same queue and event.
        /// </summary>
        private void SmsButton_Click(object sender, System.EventArgs e)
        {
            // Test messages enter the same _submitQueue that GetMTWaitThread fills.
            SmsForm f = new SmsForm(_submitQueue, _submitEvents);
            f.Show();
        }

        private void MsgListBox_DoubleClick(object sender, System.EventArgs e)
        {
            // SelectedIndex is -1 with no selection.
            if (MsgListBox.SelectedIndex < 0)
            {
                return;
            }
            // Shows the full selected line, which may be wider than the list box.
            System.Windows.Forms.MessageBox.Show(MsgListBox.Items[MsgListBox.SelectedIndex].ToString(), "信息");
        }

        private delegate void ShowMessageDelegate(string msg);

        /// <summary>
        /// The line is shown before _isShow becomes true. This makes no difference, because ShowMsg
        /// ignores the flag.
        /// </summary>
        private void ShowMsgButton_Click(object sender, System.EventArgs e)
        {
            if (!_isShow)
            {
                string msg = string.Format("{0} ：开始监视", Utils.GetDateTime());
                ShowMsg(msg);
                _isShow = true;
            }
        }

        private void HideMsgButton_Click(object sender, System.EventArgs e)
        {
            if (_isShow)
            {
                _isShow = false;
                string msg = string.Format("{0} ：停止监视", Utils.GetDateTime());
                // ShowMsg does not check _isShow, so this line still appears. Lines from these
                // buttons go to the list only, not to the log.
                ShowMsg(msg);
            }
        }

        /// <summary>
        /// Brings the window back from the tray and hides the tray icon. Monitoring stays off until
        /// ShowMsgButton is pressed.
        /// </summary>
        private void notifyIcon_Click(object sender, System.EventArgs e)
        {
            this.Visible = true;
            this.WindowState = FormWindowState.Normal;
            notifyIcon.Visible = false;
        }

        private void HideSystem_Click(object sender, System.EventArgs e)
        {
            this.Hide();
            notifyIcon.Visible = true;
            // Hiding also stops the on-screen monitor; restoring from the tray does not turn it
            // back on.
            HideMsgButton_Click(sender, e);
        }

        /// <summary>
        /// Answering No leaves everything running. Answering Yes stops the workers and starts the
        /// exit wait.
        /// </summary>
        private void ExitButton_Click(object sender, System.EventArgs e)
        {
            DialogResult dr = MessageBox.Show(this, "您确定要退出吗？", "提示", MessageBoxButtons.YesNo);
            if (dr == DialogResult.No)
            {
                return;
            }
            // Stop sets _allowExit, so from here a close request closes the logs instead of hiding
            // the window.
            Stop();
            exitTimer.Start();
        }

        /// <summary>
        /// Start can be triggered only once per process, either here or by auto-connect, because
        /// _isStart is never reset.
        /// </summary>
        private void StartButton_Click(object sender, System.EventArgs e)
        {
            if (_isStart)
            {
                MessageBox.Show("连接已经启动！");
                return;
            }
            Start();
            _isStart = true;
        }

        /// <summary>
        /// Opens a new, non-modal help window on each click.
        /// </summary>
        private void toolStripButton_Explain_Click(object sender, System.EventArgs e)
        {
            AboutForm f = new AboutForm();
            f.Show();
        }

        private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Closing the window before Stop has run hides it to the tray instead, so the workers
            // keep running. The log files are closed below only once Stop or a forced exit has set
            // _allowExit.
            if (!_allowExit)
            {
                e.Cancel = true;
                this.HideSystem_Click(sender, e);
                return;
            }
            // Each writer is closed before its file stream. One exception ends the block, so any
            // streams after it stay open.
            try
            {
                msgwrite.Close();
                msglogfile.Close();
                errwrite.Close();
                errlogfile.Close();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Ticks are counted from the first exitTimer tick. The loop ends only when
        /// Application.Exit closes the application.
        /// </summary>
        private void OnExitTime(object sender, System.EventArgs e)
        {
            _exitWait += 1;
            // Ticks come once a second after Stop. Ticks 1–14 and 16–29 only check whether every
            // worker has stopped. Tick 15 forces every worker to stop. From tick 30 on nothing is
            // checked, and the user is asked at ticks 30, 60, 90 and so on whether to quit anyway.
            if (_exitWait < 15 || (_exitWait > 15 && _exitWait < 30))
            {
                if (IsAllThreadStop())
                {
                    // _allowExit must be true before Application.Exit, otherwise the FormClosing
                    // handler cancels the close and only hides the window.
                    _allowExit = true;
                    // Application.Exit raises FormClosing. Since _allowExit is already true, the
                    // handler closes the log files instead of cancelling.
                    System.Windows.Forms.Application.Exit();
                }
            }
            else if (_exitWait == 15)
            {
                StopAllThreadImmediately();
            }
            else if (_exitWait % 30 == 0)
            {
                // Asked only at multiples of 30 ticks. Answering No keeps the timer running until
                // the next multiple.
                DialogResult dr = MessageBox.Show(this, "超时！是否强制退出软件？", "提示", MessageBoxButtons.YesNo);
                if (dr == DialogResult.Yes)
                {
                    _allowExit = true;
                    System.Windows.Forms.Application.Exit();
                }
            }
        }

	}
}
