/*
 * Consumes the raw packets that CMPPClient places in the receive queue and routes each one by its
 * command id. Run sleeps on the shared SyncEvents, and on each wake it drains the whole queue
 * before waiting again. Each queue is locked through its SyncRoot, the same lock the other threads
 * use. Put signals the target queue's NewItemEvent so the consuming thread wakes. An error in one
 * packet is logged and only that packet is lost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using TalveLia.SMS.CMPP2;
using TalveLia.SMS.Entity;

namespace TalveLia.SMS.APPCMPP2.MyThread.CMPPThread
{
    /// <summary>
    /// 分发ISMG发来的数据：CONNECT_RESP 置连接状态；SUBMIT_RESP 交提交应答线程；DELIVER 应答后，
    /// 状态报告交报告线程，上行短信交MO线程；应答链路检测；ACTIVE_TEST_RESP 清零检测计数；应答TERMINATE并断开
    /// </summary>
    public class ReceiveThread : CMPPThreadBase
    {
        private Queue<byte[]> _receiveQueue;
        private Queue<MOInfo> _moinfoQueue;
        private SyncEvents _moinfoEvents;
        private Queue<ReportInfo> _reportQueue;
        private SyncEvents _reportEvents;
        private Queue<byte[]> _submitRespQueue;
        private SyncEvents _submitRespEvents;

        public ReceiveThread(CMPPClient cmppClient, SyncEvents syncEvents, Queue<byte[]> receiveQueue,
            Queue<MOInfo> moinfoQueue, SyncEvents moinfoEvents, Queue<ReportInfo> reportQueue, SyncEvents reportEvents,
            Queue<byte[]> submitRespQueue, SyncEvents submitRespEvents)
            : base(cmppClient, syncEvents)
        {
            // The client and the sync events are left for the base constructor to handle.
            if (receiveQueue == null || moinfoQueue == null || moinfoEvents == null || reportQueue == null || reportEvents == null
                || submitRespQueue == null || submitRespEvents == null)
            {
                throw new Exception("ReceiveThread参数不能为空！");
            }
            _receiveQueue = receiveQueue;
            _moinfoQueue = moinfoQueue;
            _moinfoEvents = moinfoEvents;
            _reportQueue = reportQueue;
            _reportEvents = reportEvents;
            _submitRespQueue = submitRespQueue;
            _submitRespEvents = submitRespEvents;
        }

        public override void Stop()
        {
            // This delegates to the base exit helper; Run calls base.Stop itself once the exit
            // event ends its loop.
            StopByExitEvent();
        }

        protected override void Run()
        {
            byte[] data;
            // Index 1 ends the loop; any other signalled index drains the queue. Packets still
            // queued at exit are not processed.
            while (WaitHandle.WaitAny(_syncEvents.EventArray) != 1)
            {
                // Take returns null on an empty queue, so the drain ends at the first null.
                while ((data = Take(_receiveQueue)) != null)
                {
                    DistributeData(data);
                }
            }

            base.Stop();
        }

        private static T Take<T>(Queue<T> queue) where T : class
        {
            lock (((ICollection)queue).SyncRoot)
            {
                // The count check and the dequeue share one lock, so another consumer cannot empty
                // the queue between them.
                return queue.Count > 0 ? queue.Dequeue() : null;
            }
        }

        private static void Put<T>(Queue<T> queue, T item, SyncEvents events)
        {
            lock (((ICollection)queue).SyncRoot)
            {
                queue.Enqueue(item);
            }
            // The event is set after the lock is released, so a consumer it wakes finds the item
            // already queued.
            events.NewItemEvent.Set();
        }

        private void DistributeData(byte[] data)
        {
            try
            {
                // Only the header is decoded here to choose a case; each case parses the full
                // packet again.
                MessageHeader header = new MessageEventArgs(data).Header;
                switch (header.Command_Id)
                {
                    case CMPP_Command_Id.CMPP_CONNECT_RESP:
                        CMPP_CONNECT_RESP resp = new CMPP_CONNECT_RESP(data);
                        // Any non-zero status marks the link as down and is logged as an error.
                        _cmppClient.IsConnected = resp.Status == 0;
                        OnMsg("CMPP_CONNECT_RESP：" + CMPP_CONNECT_RESP.StatusText(resp.Status), resp.Status == 0 ? MsgLevel.Msg : MsgLevel.Err);
                        break;
                    case CMPP_Command_Id.CMPP_SUBMIT_RESP:
                        // The raw bytes are forwarded unchanged; SubmitRespThread parses them.
                        Put(_submitRespQueue, data, _submitRespEvents);
                        break;
                    case CMPP_Command_Id.CMPP_DELIVER:
                        DealDeliver(new CMPP_DELIVER(data));
                        break;
                    case CMPP_Command_Id.CMPP_ACTIVE_TEST:
                        // The reply reuses the request's sequence id.
                        _cmppClient.ActiveTestResp(header.Sequence_Id);
                        break;
                    case CMPP_Command_Id.CMPP_ACTIVE_TEST_RESP:
                        ShareData.ActiveSeq = 0;
                        OnMsg("收到CMPP_ACTIVE_TEST_RESP", MsgLevel.Debug);
                        break;
                    case CMPP_Command_Id.CMPP_TERMINATE:
                        // The reply is sent before the link is marked as down.
                        _cmppClient.TerminateResp(header.Sequence_Id);
                        _cmppClient.IsConnected = false;
                        OnMsg("服务器主动断开连接", MsgLevel.Msg);
                        break;
                    default:
                        // Unknown command ids are dropped silently.
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged and the packet is discarded; the loop goes on with
                // the next one.
                OnMsg(ex.Message, MsgLevel.Err);
            }
        }

        private void DealDeliver(CMPP_DELIVER deliver)
        {
            // 先应答，再交给入库线程
            _cmppClient.DeliverResp(deliver.MsgIdValue, 0, deliver.Header.Sequence_Id);
            if (deliver.Registered_Delivery == 1)
            {
                // A Stat of "DELIVRD" sets the success flag; any other status text is stored as a
                // failure.
                ReportInfo report = new ReportInfo(deliver.Report_Msg_Id, deliver.Stat, deliver.Stat == "DELIVRD", deliver.Done_time, DateTime.Now, deliver.Dest_terminal_Id);
                Put(_reportQueue, report, _reportEvents);
                OnMsg(string.Format("收到Report信息 MsgID={0} State={1} mobile={2}", report.MSGID, report.STAT, report.MOBILE_NO), MsgLevel.Debug);
            }
            else
            {
                // Each MO gets a new GUID, the local receive time, the current ISMG and this
                // program's id.
                MOInfo moinfo = new MOInfo(Guid.NewGuid().ToString(), deliver.MsgIdValue, DateTime.Now, deliver.Dest_Id, deliver.Service_Id,
                    deliver.Src_terminal_Id, ShareData.CurrentISMG, deliver.Msg_Content, deliver.LinkID, SysConf.Instance.ProgramID);
                Put(_moinfoQueue, moinfo, _moinfoEvents);
                OnMsg(string.Format("收到MO信息  手机号码=[{0}] 目的号码=[{1}] 内容=[{2}]", moinfo.MOBILE_NO, moinfo.LONG_SERV_NO, moinfo.SMS_CONTENT), MsgLevel.Msg);
            }
        }
    }
}
