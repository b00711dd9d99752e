/*
 * Runs the CMPP2 gateway's worker threads as a whole against an outside ISMG and database, and
 * runs SubmitThread alone against a local listener that never answers. The gateway links its
 * workers through pairs of queues and SyncEvents, and it starts them only after the first
 * successful database test. Every worker message and client error is collected in Messages, which
 * the tests read to explain failures and to count link tests. Database rows are checked through
 * DataTests, and the ISMG is driven through the path named by ISMG_INPUT.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TalveLia.SMS.APPCMPP2;
using TalveLia.SMS.APPCMPP2.MyThread;
using TalveLia.SMS.APPCMPP2.MyThread.CMPPThread;
using TalveLia.SMS.APPCMPP2.MyThread.DataThread;
using TalveLia.SMS.CMPP2;
using TalveLia.SMS.Entity;
using Xunit;
using Codec = TalveLia.SMS.SGIP.Codec;

namespace Tests
{
    /// <summary>
    /// The CMPP2 gateway's workers wired as its MainForm wires them (without the window), against the ISMG
    /// stand-in and the database stand-in that test.sh starts; link tests every second.
    /// </summary>
    public sealed class CMPPGateway : IDisposable
    {
        public readonly CMPPClient Client;
        public readonly List<string> Messages = new List<string>();
        readonly DBTestThread _dbTest;
        readonly MTWaitResetThread _reset;
        readonly ThreadBase[] _workers;

        public CMPPGateway()
        {
            // conf supplies ProgramID and the SubmitThread limits used below.
            SysConf conf = Settings.Load(() => SysConf.Instance, "cmpp");
            var receiveQueue = new Queue<byte[]>();
            var cmppEvents = new SyncEvents();
            var moinfoQueue = new Queue<MOInfo>();
            var moinfoEvents = new SyncEvents();
            var reportQueue = new Queue<ReportInfo>();
            var reportEvents = new SyncEvents();
            var submitQueue = new Queue<SubmitInfo>();
            var submitEvents = new SyncEvents();
            // window maps ulong keys to submitted messages. SubmitThread and SubmitRespThread
            // share it under this lock.
            var windowLock = new object();
            var window = new Dictionary<ulong, SubmitInfo>();
            var windowEvents = new SyncEvents();
            var okQueue = new Queue<SubmitInfo>();
            var okEvents = new SyncEvents();
            var respQueue = new Queue<byte[]>();
            var respEvents = new SyncEvents();
            // The same instance goes to ConnectThread, to SubmitThread and to the client's error
            // handler below.
            var connectEvents = new SyncEvents();
            // A single instance is shared by DBTestThread, MTWaitResetThread and GetMTWaitThread.
            var exitEvents = new SyncEvents();

            _dbTest = new DBTestThread(exitEvents);
            Client = new CMPPClient(receiveQueue, cmppEvents);
            // Every client error is logged and also signals connectEvents, the event ConnectThread
            // is built with.
            Client.ErrorEvent += err => { Log(err); connectEvents.NewItemEvent.Set(); };
            _reset = new MTWaitResetThread(exitEvents, conf.ProgramID);
            _workers = new ThreadBase[]
            {
                new ConnectThread(Client, connectEvents),
                new ReceiveThread(Client, cmppEvents, receiveQueue, moinfoQueue, moinfoEvents, reportQueue, reportEvents, respQueue, respEvents),
                new MOInfoThread(moinfoEvents, moinfoQueue),
                new ReportThread(reportEvents, reportQueue),
                new SubmitRespThread(Client, respEvents, windowLock, window, windowEvents, okQueue, okEvents, respQueue),
                new SubmitThread(Client, submitEvents, submitQueue, windowLock, window, windowEvents, connectEvents,
                    conf.MTLimit, conf.SlidingWindowSize, conf.ReSubmitInterval, conf.ActiveTestInterval),
                new GetMTWaitThread(exitEvents, submitQueue, submitEvents, conf.ProgramID),
                new SubmitOKThread(okEvents, submitQueue, okQueue),
            };
            foreach (ThreadBase t in _workers.Concat(new ThreadBase[] { _reset, _dbTest }))
            {
                t.MsgEvent += (msg, level) => Log(msg);
            }
            // DBTestEvent can fire many times. started makes the workers start once, on the first
            // successful test, so none start while the database is unreachable.
            bool started = false;
            _dbTest.DBTestEvent += ok =>
            {
                if (ok && !started)
                {
                    started = true;
                    _reset.StartRun();
                    foreach (ThreadBase t in _workers) t.StartRun();
                }
            };
            _dbTest.StartRun();
        }

        void Log(string msg)
        {
            // Worker events arrive on their own threads, so Messages is locked here and wherever
            // the tests read it.
            lock (Messages) Messages.Add(msg);
        }

        /// <summary>As MainForm.Stop does it.</summary>
        public void Stop()
        {
            // Terminate goes out first, while the link may still be up; the IsConnected check
            // keeps it off a link that is already down.
            if (Client.IsConnected) Client.Terminate(ShareData.SeqID);
            _dbTest.Stop();
            Client.Stop();
            foreach (ThreadBase t in _workers) t.Stop();
            _reset.Stop();
        }

        public bool AllStopped
        {
            // True only once the client, the database test thread and every worker report stopped.
            // Dispose polls it for up to 15 seconds.
            get { return Client.IsStop() && _dbTest.IsStop() && _workers.All(t => t.IsStop()); }
        }

        public void Dispose()
        {
            Stop();
            Wait.For(() => AllStopped, 15);
        }
    }

    public class CMPPGatewayMessaging : IClassFixture<CMPPGateway>
    {
        readonly CMPPGateway _gateway;

        public CMPPGatewayMessaging(CMPPGateway gateway)
        {
            _gateway = gateway;
            // xUnit shares one CMPPGateway across this class's tests but runs this constructor
            // before each test. Each test therefore waits up to 30 seconds for the link, and on
            // timeout the collected messages are printed.
            Assert.True(Wait.For(() => gateway.Client.IsConnected, 30), string.Join("\n", gateway.Messages));
        }

        [Fact]
        public void LinkTestsKeepTheIdleLinkUp()
        {
            // 3.5 seconds spans more than three one-second link test intervals. The count covers
            // the fixture's whole life, so responses seen during earlier tests also count.
            Thread.Sleep(3500);
            lock (_gateway.Messages) Assert.True(_gateway.Messages.Count(m => m == "收到CMPP_ACTIVE_TEST_RESP") >= 2);
            Assert.True(_gateway.Client.IsConnected);
        }

        [Fact]
        public void WaitingRowsAreSubmittedRecordedAndReported()
        {
            string number = DataTests.NewNumber(), guid = Guid.NewGuid().ToString();
            // A fresh number and GUID keep rows from other runs out of the checks. The shared GUID
            // ties the waiting row to its SMS_MT row.
            DataTests.Exec("INSERT INTO SMS_MT_CM_WAIT (GUID, LONG_SERV_NO, SERV_CODE, MOBILE_NO, MOBILE_NO_TYPE, FEE_TYPE, FEE, SMS_CONTENT, LINK_ID, WAPURL, MSGSUM, MSGSUB)"
                + " VALUES (@p0, '10657001', 'HELP', @p1, '1', '01', '0', @p2, '', '', 1, 1)", guid, number, "移动下行");
            DataTests.Exec("INSERT INTO SMS_MT (GUID, MOBILE_NO, SMS_CONTENT, MSGSUM, MSGSUB) VALUES (@p0, @p1, @p2, 1, 1)", guid, number, "移动下行");

            // REPORT=1 is the state waited for. Once it holds, the submit result, the status and
            // the removal of the waiting row are checked without further waiting.
            Assert.True(Wait.For(() => Convert.ToInt32(DataTests.Scalar("SELECT COUNT(0) FROM SMS_MT WHERE GUID=@p0 AND REPORT=1", guid)) == 1, 30),
                string.Join("\n", _gateway.Messages));
            Assert.Equal(0, DataTests.Scalar("SELECT SUBMIT_RESULT FROM SMS_MT WHERE GUID=@p0", guid));
            Assert.Equal("DELIVRD", DataTests.Scalar("SELECT REPORT_STAT FROM SMS_MT WHERE GUID=@p0", guid));
            Assert.Equal(0, DataTests.Scalar("SELECT COUNT(0) FROM SMS_MT_CM_WAIT WHERE GUID=@p0", guid));
        }

        [Fact]
        public void MOFromTheIsmgIsStored()
        {
            string number = DataTests.NewNumber();
            // FileMode.Open needs the ISMG_INPUT path to exist already. The written line asks for
            // an MO from this number to 10657001.
            using (var input = new StreamWriter(new FileStream(Environment.GetEnvironmentVariable("ISMG_INPUT"), FileMode.Open, FileAccess.Write)))
            {
                input.Write("mo " + number + " 10657001 移动上行\n");
            }
            Assert.True(Wait.For(() => Convert.ToInt32(DataTests.Scalar("SELECT COUNT(0) FROM sms_mo_wait WHERE MOBILE_NO=@p0", number)) == 1, 20),
                string.Join("\n", _gateway.Messages));
            Assert.Equal("移动上行", DataTests.Scalar("SELECT SMS_CONTENT FROM sms_mo_wait WHERE MOBILE_NO=@p0", number));
            Assert.Equal("CMPPTEST", DataTests.Scalar("SELECT OUT_GATEWAY_ID FROM sms_mo_wait WHERE MOBILE_NO=@p0", number));
            Assert.Equal("1", DataTests.Scalar("SELECT MOBILE_NO_TYPE FROM sms_mo_wait WHERE MOBILE_NO=@p0", number));
        }
    }

    public class CMPPGatewayConnectAndExit
    {
        [Fact]
        public void StopEndsEveryWorker()
        {
            // This test builds a gateway of its own rather than using the class fixture, so
            // stopping it cannot affect the messaging tests.
            var gateway = new CMPPGateway();
            Assert.True(Wait.For(() => gateway.Client.IsConnected, 30), string.Join("\n", gateway.Messages));
            gateway.Stop();
            Assert.True(Wait.For(() => gateway.AllStopped, 14));
        }

        [Fact]
        public void StopEndsAWorkerSuspendedWhileWaiting()
        {
            var thread = new ReportThread(new SyncEvents(), new Queue<ReportInfo>());
            thread.StartRun();
            Thread.Sleep(500);
            // The thread is suspended while it waits on its empty queue. Stop must still end it
            // within five seconds.
            thread.Suspend();
            thread.Stop();
            Assert.True(Wait.For(() => thread.IsStop(), 5));
        }
    }

    /// <summary>
    /// The CMPP2 gateway's SubmitThread: link tests and flow limit, against a silent ISMG.
    /// </summary>
    public class CMPPSubmitThreadRules : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        /// </summary>
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        readonly CMPPClient _client = new CMPPClient(new Queue<byte[]>(), new SyncEvents());
        /// <summary>
        /// Holds the command id and arrival time of each packet the client sends, with the id read
        /// at offset 4 of the header. It is locked because the reader thread fills it.
        /// </summary>
        readonly List<KeyValuePair<uint, DateTime>> _received = new List<KeyValuePair<uint, DateTime>>();
        readonly TcpClient _ismg;

        public CMPPSubmitThreadRules()
        {
            _listener.Start();
            _client.Connect("127.0.0.1", ((IPEndPoint)_listener.LocalEndpoint).Port, "901234", "secret", 1);
            _ismg = _listener.AcceptTcpClient();
            // Reads until the socket closes or fails. Dispose closes _ismg, which ends this loop,
            // and the exception is swallowed.
            new Thread(() =>
            {
                try
                {
                    for (byte[] packet; (packet = Packets.Read(_ismg.GetStream())) != null;)
                    {
                        lock (_received) _received.Add(new KeyValuePair<uint, DateTime>(Codec.ReadUInt(packet, 4), DateTime.Now));
                    }
                }
                catch (Exception) { }
            }).Start();
            // Set by hand because this listener never sends a connect response.
            _client.IsConnected = true;
        }

        public void Dispose()
        {
            _client.Stop();
            _ismg.Close();
            _listener.Stop();
        }

        SubmitThread Start(Queue<SubmitInfo> queue, SyncEvents connectEvents, int mtLimit)
        {
            // The arguments match the gateway's MTLimit, SlidingWindowSize, ReSubmitInterval and
            // ActiveTestInterval: a window of 10, a resubmit interval of 30 and a link test every
            // second.
            var thread = new SubmitThread(_client, new SyncEvents(), queue, new object(), new Dictionary<ulong, SubmitInfo>(), new SyncEvents(),
                connectEvents, mtLimit, 10, 30, 1);
            thread.StartRun();
            return thread;
        }

        [Fact]
        public void UnansweredLinkTestsDropTheLinkAfterSeven()
        {
            // ShareData.ActiveSeq is static and outlives a single test, so it is reset before the
            // link tests start.
            ShareData.ActiveSeq = 0;
            var connectEvents = new SyncEvents();
            SubmitThread thread = Start(new Queue<SubmitInfo>(), connectEvents, 10);

            // With a link test every second and no answers, exactly seven are sent before the
            // thread signals connectEvents and the client reports disconnected. 12 seconds leaves
            // room for that.
            Assert.True(connectEvents.NewItemEvent.WaitOne(12000));
            Assert.False(_client.IsConnected);
            lock (_received) Assert.Equal(7, _received.Count(r => r.Key == CMPP_Command_Id.CMPP_ACTIVE_TEST));
            thread.Stop();
        }

        [Fact]
        public void SubmitsGoOutInBatchesOfTheLimitPerSecond()
        {
            var queue = new Queue<SubmitInfo>();
            for (uint seq = 201; seq <= 205; seq++)
            {
                // Five one-part submits with sequence numbers 201 to 205, each to a fresh number.
                queue.Enqueue(new SubmitInfo(new MTWaitInfo(Guid.NewGuid().ToString(), "10657001", "HELP", DataTests.NewNumber(), 1, "01", "0", "限流", "", "", 1, 1), seq, 1));
            }
            // Example with a limit of 2 per second: 201 and 202 go out at once, 203 and 204 about
            // a second later, and 205 a second after that.
            SubmitThread thread = Start(queue, new SyncEvents(), 2);

            Assert.True(Wait.For(() => { lock (_received) return _received.Count(r => r.Key == CMPP_Command_Id.CMPP_SUBMIT) == 5; }, 8));
            List<DateTime> times;
            lock (_received) times = _received.Where(r => r.Key == CMPP_Command_Id.CMPP_SUBMIT).Select(r => r.Value).ToList();
            // Gaps inside a batch stay under 500 ms; gaps between batches are at least 900 ms.
            Assert.True((times[1] - times[0]).TotalMilliseconds < 500);
            Assert.True((times[2] - times[0]).TotalMilliseconds >= 900);
            Assert.True((times[4] - times[2]).TotalMilliseconds >= 900);
            thread.Stop();
        }
    }
}
