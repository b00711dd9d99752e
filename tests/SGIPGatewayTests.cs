/*
 * Runs the SGIP gateway's workers in-process and checks both the full message flow and the rules
 * that single workers follow. SGIPGateway gives every queue its own SyncEvents and hands each pair
 * to the workers at both ends. At first it starts only the database check, and the check's first
 * success starts the reset thread, the server and the workers. SGIPGatewayMessaging shares one
 * gateway across its tests as a class fixture, SGIPGatewayExit builds its own so it can stop it,
 * and SGIPWorkerRules drives single workers against a local TcpListener or the database alone.
 * Wait.For polls each condition, and failure messages carry the gateway's collected log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TalveLia.SMS.APPSGIP;
using TalveLia.SMS.APPSGIP.MyThread;
using TalveLia.SMS.APPSGIP.MyThread.DataThread;
using TalveLia.SMS.APPSGIP.MyThread.SGIPThread;
using TalveLia.SMS.BusinessFactory;
using TalveLia.SMS.Entity;
using TalveLia.SMS.SGIP;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The SGIP gateway's workers wired as its MainForm wires them (without the window), against the SMG
    /// stand-in and the database stand-in that test.sh starts.
    /// </summary>
    public sealed class SGIPGateway : IDisposable
    {
        public readonly SGIPClient Client;
        public readonly SGIPServer Server;
        /// <summary>
        /// Collects the text of every error and worker message; Log locks the list because many
        /// threads add to it, and tests print it when an assertion fails.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        readonly DBTestThread _dbTest;
        readonly MTWaitResetThread _reset;
        readonly ThreadBase[] _workers;
        readonly ConnectThread _connect;

        public SGIPGateway()
        {
            var receiveQueue = new Queue<byte[]>();
            var sgipEvents = new SyncEvents();
            var moinfoQueue = new Queue<MOInfo>();
            var moinfoEvents = new SyncEvents();
            var reportQueue = new Queue<ReportInfo>();
            var reportEvents = new SyncEvents();
            var submitQueue = new Queue<SubmitInfo>();
            var submitEvents = new SyncEvents();
            var windowLock = new object();
            // The window of sent but unanswered submits, keyed by sequence number, guarded by
            // windowLock and shared by SubmitThread and SubmitRespThread.
            var window = new Dictionary<ulong, SubmitInfo>();
            var windowEvents = new SyncEvents();
            var okQueue = new Queue<SubmitInfo>();
            var okEvents = new SyncEvents();
            var respQueue = new Queue<byte[]>();
            var respEvents = new SyncEvents();
            var connectEvents = new SyncEvents();
            var exitEvents = new SyncEvents();
            // Settings.Load reads the gateway's app.config from the sgip folder beside the test
            // binaries.
            SysConf conf = Settings.Load(() => SysConf.Instance, "sgip");

            _dbTest = new DBTestThread(exitEvents);
            Client = new SGIPClient(receiveQueue, sgipEvents);
            // Any client or server error sets connectEvents, which wakes ConnectThread because it
            // waits on the same events.
            Client.ErrorEvent += err => { Log(err); connectEvents.NewItemEvent.Set(); };
            // The server gets a queue and events of its own that no worker shares.
            Server = new SGIPServer(new Queue<byte[]>(), new SyncEvents(), conf.LocalIP, conf.ListenPort, conf.LocalSPID, conf.LocalPASSWD, conf.SrcNodeSequence, conf.TerminateFreeInterval);
            Server.ErrorEvent += err => { Log(err); connectEvents.NewItemEvent.Set(); };
            _reset = new MTWaitResetThread(exitEvents, conf.ProgramID);
            _connect = new ConnectThread(Server, Client, connectEvents);
            _workers = new ThreadBase[]
            {
                _connect,
                new ReceiveThread(Server, Client, sgipEvents, receiveQueue, moinfoQueue, moinfoEvents, reportQueue, reportEvents, respQueue, respEvents),
                new MOInfoThread(moinfoEvents, moinfoQueue),
                new ReportThread(reportEvents, reportQueue),
                new SubmitRespThread(Client, respEvents, windowLock, window, windowEvents, okQueue, okEvents, respQueue),
                new SubmitThread(Client, submitEvents, submitQueue, windowLock, window, windowEvents, connectEvents, conf.MTLimit, conf.SlidingWindowSize, conf.ReSubmitInterval, conf.FeeMobile),
                new GetMTWaitThread(exitEvents, submitQueue, submitEvents, conf.ProgramID),
                new SubmitOKThread(okEvents, submitQueue, okQueue),
            };
            // The reset and database-check threads log too but stay out of _workers, because they
            // are started and stopped apart from the workers.
            foreach (ThreadBase t in _workers.Concat(new ThreadBase[] { _reset, _dbTest }))
            {
                t.MsgEvent += (msg, level) => Log(msg);
            }
            bool started = false;
            _dbTest.DBTestEvent += ok =>
            {
                // The flag makes any later successful result start nothing, so each worker's
                // StartRun runs only once.
                if (ok && !started)
                {
                    started = true;
                    _reset.StartRun();
                    Server.StartRun();
                    foreach (ThreadBase t in _workers) t.StartRun();
                }
            };
            _dbTest.StartRun();
        }

        void Log(string msg)
        {
            lock (Messages) Messages.Add(msg);
        }

        /// <summary>As MainForm.Stop does it.</summary>
        public void Stop()
        {
            // Terminate is sent only while the link is up; Client.Exit comes after the workers'
            // Stop calls, and _reset stops last.
            if (Client.IsConnected) Client.Terminate(1);
            _dbTest.Stop();
            Server.Stop();
            Client.StopReceive();
            foreach (ThreadBase t in _workers) t.Stop();
            Client.Exit();
            _reset.Stop();
        }

        /// <summary>As MainForm.IsAllThreadStop checks it.</summary>
        public bool AllStopped
        {
            // _reset is not among the threads checked.
            get { return Client.IsStop() && Server.IsStop() && _dbTest.IsStop() && _workers.All(t => t.IsStop()); }
        }

        public void Dispose()
        {
            Stop();
            // The result is ignored: disposal waits at most 15 seconds and then returns either
            // way.
            Wait.For(() => AllStopped, 15);
        }
    }

    static class Settings
    {
        /// <summary>
        /// A gateway reads .\app.config from the folder it runs in, once: its tests' settings are in a folder each.
        /// </summary>
        public static T Load<T>(Func<T> instance, string folder)
        {
            string cwd = Directory.GetCurrentDirectory();
            // The working directory is process-wide, so this relies on tests not running in
            // parallel; finally restores the previous directory even if the getter throws.
            Directory.SetCurrentDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder));
            try
            {
                return instance();
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
        }
    }

    static class Wait
    {
        public static bool For(Func<bool> condition, int seconds)
        {
            // Polls every 200 ms until the deadline, so 15 seconds means about 75 checks.
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
            {
                if (condition()) return true;
            }
            // One last check after the deadline, so a condition that turns true during the final
            // sleep still counts.
            return condition();
        }
    }

    public class SGIPGatewayMessaging : IClassFixture<SGIPGateway>
    {
        readonly SGIPGateway _gateway;

        public SGIPGatewayMessaging(SGIPGateway gateway)
        {
            _gateway = gateway;
            // Runs before each test and waits up to 30 seconds for the fixture's link; on a
            // timeout, the log shows why.
            Assert.True(Wait.For(() => gateway.Client.IsConnected, 30), string.Join("\n", gateway.Messages));
        }

        [Fact]
        public void WaitingRowsAreSubmittedRecordedAndReported()
        {
            string number = DataTests.NewNumber(), guid = Guid.NewGuid().ToString();
            // The wait row and its SMS_MT twin are inserted directly, so the gateway's own
            // fetching, submitting and reporting must carry them from there.
            DataTests.Exec("INSERT INTO SMS_MT_CU_WAIT (GUID, LONG_SERV_NO, SERV_CODE, MOBILE_NO, MOBILE_NO_TYPE, FEE_TYPE, FEE, SMS_CONTENT, LINK_ID, WAPURL, MSGSUM, MSGSUB)"
                + " VALUES (@p0, '10661234', 'HELP', @p1, '2', '01', '0', @p2, '', '', 1, 1)", guid, number, "联通下行");
            DataTests.Exec("INSERT INTO SMS_MT (GUID, MOBILE_NO, SMS_CONTENT, MSGSUM, MSGSUB) VALUES (@p0, @p1, @p2, 1, 1)", guid, number, "联通下行");

            // Waits up to 40 seconds for the report flag, then checks what submit and response
            // wrote and that the wait row is gone.
            Assert.True(Wait.For(() => Convert.ToInt32(DataTests.Scalar("SELECT COUNT(0) FROM SMS_MT WHERE GUID=@p0 AND REPORT=1", guid)) == 1, 40),
                string.Join("\n", _gateway.Messages));
            // The MSGID begins with the node part that a MsgID puts first, as
            // HeaderAndSequenceNumbersRoundTrip shows.
            Assert.StartsWith("3000012345", (string)DataTests.Scalar("SELECT MSGID FROM SMS_MT WHERE GUID=@p0", guid));
            Assert.Equal(0, DataTests.Scalar("SELECT SUBMIT_RESULT FROM SMS_MT WHERE GUID=@p0", guid));
            Assert.Equal("1", DataTests.Scalar("SELECT REPORT_SUCCESS FROM SMS_MT WHERE GUID=@p0", guid));
            Assert.Equal(0, DataTests.Scalar("SELECT COUNT(0) FROM SMS_MT_CU_WAIT WHERE GUID=@p0", guid));
        }

        [Fact]
        public void MOFromTheSmgIsStored()
        {
            string number = DataTests.NewNumber();
            // The file named by SMG_INPUT is opened for writing only; the single line names the
            // sender, the service number and the text that the assertions below then find in
            // sms_mo_wait.
            using (var input = new StreamWriter(new FileStream(Environment.GetEnvironmentVariable("SMG_INPUT"), FileMode.Open, FileAccess.Write)))
            {
                input.Write("mo " + number + " 10661234 上行查询\n");
            }
            Assert.True(Wait.For(() => Convert.ToInt32(DataTests.Scalar("SELECT COUNT(0) FROM sms_mo_wait WHERE MOBILE_NO=@p0", number)) == 1, 20),
                string.Join("\n", _gateway.Messages));
            Assert.Equal("上行查询", DataTests.Scalar("SELECT SMS_CONTENT FROM sms_mo_wait WHERE MOBILE_NO=@p0", number));
            Assert.Equal("SGIPTEST", DataTests.Scalar("SELECT OUT_GATEWAY_ID FROM sms_mo_wait WHERE MOBILE_NO=@p0", number));
            Assert.Equal("10661234", DataTests.Scalar("SELECT LONG_SERV_NO FROM sms_mo_wait WHERE MOBILE_NO=@p0", number));
        }
    }

    public class SGIPGatewayExit
    {
        [Fact]
        public void StopEndsEveryWorker()
        {
            // Uses a gateway of its own rather than the shared fixture, since stopping the fixture
            // would break the messaging tests.
            var gateway = new SGIPGateway();
            Assert.True(Wait.For(() => gateway.Client.IsConnected, 30), string.Join("\n", gateway.Messages));
            gateway.Stop();
            Assert.True(Wait.For(() => gateway.AllStopped, 14));
        }
    }

    /// <summary>
    /// The rules the gateway's workers rest on.
    /// </summary>
    public class SGIPWorkerRules
    {
        /// <summary>
        /// Named Wait, this helper hides the Wait class inside SGIPWorkerRules, so the tests below
        /// call Tests.Wait.For in full.
        /// </summary>
        static MTWaitInfo Wait(string number)
        {
            return new MTWaitInfo(Guid.NewGuid().ToString(), "10661234", "HELP", number, 2, "01", "0", "窗口", "", "", 1, 1);
        }

        [Fact]
        public void SubmitThreadResendsItsWindowTwiceThenDropsTheLink()
        {
            // Port 0 lets the system pick a free port; the listener acts as the peer that receives
            // the submits.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new SGIPClient(new Queue<byte[]>(), new SyncEvents());
            client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, "sp", "pw", 1, "");
            TcpClient smg = listener.AcceptTcpClient();
            var received = new List<uint>();
            var reader = new Thread(() =>
            {
                try
                {
                    for (byte[] packet; (packet = Packets.Read(smg.GetStream())) != null;)
                    {
                        // Offset 4 holds the command id and offset 16 holds Sequence_Id, the last
                        // four bytes of the header's sequence.
                        if (Codec.ReadUInt(packet, 4) == SGIP_Command_Id.SGIP_SUBMIT) lock (received) received.Add(Codec.ReadUInt(packet, 16));
                    }
                }
                catch (Exception) { }
            });
            reader.Start();
            // This peer never sends a bind response, so the link is marked connected by hand.
            client.IsConnected = true;

            var queue = new Queue<SubmitInfo>();
            foreach (uint seq in new uint[] { 101, 102, 103 }) queue.Enqueue(new SubmitInfo(Wait(DataTests.NewNumber()), seq, 1));
            var submitEvents = new SyncEvents();
            var connectEvents = new SyncEvents();
            var window = new Dictionary<ulong, SubmitInfo>();
            // By position, these set the limit (100), the window size (2), the resubmit interval
            // (1) and the fee number; only two of the three queued submits fit in the window.
            var thread = new SubmitThread(client, submitEvents, queue, new object(), window, new SyncEvents(), connectEvents, 100, 2, 1, "");
            thread.StartRun();

            // The peer never answers, so 101 and 102 go out three times each (the first send plus
            // two resends), and then the thread drops the link and sets connectEvents.
            Assert.True(connectEvents.NewItemEvent.WaitOne(8000));
            Assert.False(client.IsConnected);
            lock (received) Assert.Equal(new uint[] { 101, 102, 101, 102, 101, 102 }, received.Take(6));
            lock (received) Assert.DoesNotContain(103u, received);
            // The unanswered submits stay in the window, and 103 is never sent.
            Assert.Equal(new ulong[] { 101, 102 }, window.Keys.OrderBy(k => k));

            thread.Stop();
            client.Exit();
            smg.Close();
            listener.Stop();
        }

        [Fact]
        public void SubmitThreadEndsOnExitWhileTheLinkIsDown()
        {
            var queue = new Queue<SubmitInfo>();
            queue.Enqueue(new SubmitInfo(Wait(DataTests.NewNumber()), 301, 1));
            var submitEvents = new SyncEvents();
            var thread = new SubmitThread(new SGIPClient(new Queue<byte[]>(), new SyncEvents()), submitEvents, queue, new object(),
                new Dictionary<ulong, SubmitInfo>(), new SyncEvents(), new SyncEvents(), 100, 2, 1, "");
            thread.StartRun();
            Thread.Sleep(500);
            // The client never connected, yet setting the exit event must still end the thread
            // within 5 seconds.
            submitEvents.ExitThreadEvent.Set();
            Assert.True(Tests.Wait.For(() => thread.IsStop(), 5));
        }

        [Fact]
        public void StopEndsAWorkerSuspendedWhileWaiting()
        {
            var thread = new ReportThread(new SyncEvents(), new Queue<ReportInfo>());
            thread.StartRun();
            Thread.Sleep(500);
            // A worker suspended while waiting for work must still end when it is stopped.
            thread.Suspend();
            thread.Stop();
            Assert.True(Tests.Wait.For(() => thread.IsStop(), 5));
        }

        [Fact]
        public void ReportThreadRetriesThenParksTheReport()
        {
            var queue = new Queue<ReportInfo>();
            var events = new SyncEvents();
            var thread = new ReportThread(events, queue);
            string msgId = "PARK" + new Random().Next(1000000);
            // This message id matches no SMS_MT row, so every update attempt fails.
            queue.Enqueue(new ReportInfo(msgId, "0", true, "", DateTime.Now, DataTests.NewNumber()));
            thread.StartRun();

            Thread.Sleep(2000);
            // Two seconds in, the report is still being retried and has not been parked yet.
            Assert.Equal(0, DataTests.Scalar("SELECT COUNT(0) FROM SMS_REPORT_WAIT WHERE MSGID=@p0", msgId));
            Assert.True(Tests.Wait.For(() => Convert.ToInt32(DataTests.Scalar("SELECT COUNT(0) FROM SMS_REPORT_WAIT WHERE MSGID=@p0", msgId)) == 1, 10));
            Assert.Equal("2", DataTests.Scalar("SELECT MOBILE_NO_TYPE FROM SMS_REPORT_WAIT WHERE MSGID=@p0", msgId));
            thread.Stop();
        }

        [Fact]
        public void MOInfoThreadGivesUpAfterElevenRetries()
        {
            string guid = Guid.NewGuid().ToString();
            // Storing one MO under this GUID first makes the queued MO with the same GUID fail to
            // insert every time.
            MOBusiness.AddMOInfo(new MOInfo(guid, 1, DateTime.Now, "10661234", "", "13900000000", 2, "first", "", "SGIPTEST"));
            var queue = new Queue<MOInfo>();
            var events = new SyncEvents();
            var thread = new MOInfoThread(events, queue);
            var errors = new List<string>();
            thread.MsgEvent += (msg, level) => { lock (errors) errors.Add(msg); };
            queue.Enqueue(new MOInfo(guid, 2, DateTime.Now, "10661234", "", "13900000000", 2, "same guid", "", "SGIPTEST"));
            thread.StartRun();

            Assert.True(Tests.Wait.For(() => { lock (errors) return errors.Any(e => e.Contains("放弃数据")); }, 20));
            // Twelve messages arrive in all, one of them the give-up text, and the queue is empty
            // because the MO was dropped rather than requeued.
            lock (errors) Assert.Equal(12, errors.Count);
            Assert.Empty(queue);
            thread.Stop();
        }
    }
}
