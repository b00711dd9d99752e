/*
 * A polling producer reads waiting outgoing messages for the current ISMG and the given out
 * gateway id, up to 300 per poll. It wraps each one in a SubmitInfo, queues it on a queue shared
 * with a consumer, and signals the consumer once per batch. Every queue access locks the queue's
 * SyncRoot, so any other user of the queue must lock the same object. Before each poll it blocks
 * while 5000 or more items are queued.
 */
using System;
using System.Collections.Generic;
using TalveLia.SMS.Entity;
using TalveLia.SMS.SGIP;
using TalveLia.SMS.APPSGIP.MyThread;
using TalveLia.SMS.BusinessFactory;

namespace TalveLia.SMS.APPSGIP.MyThread.DataThread
{
    public class GetMTWaitThread : ThreadBase
    {
        private Queue<SubmitInfo> _submitQueue;
        private SyncEvents _submitEvents;
        private string _out_gateway_id;
        /// <summary>
        /// Seconds between polls after an empty or failed poll, and between size checks while the
        /// queue is full.
        /// </summary>
        private readonly int _waitlong = 5;
        /// <summary>
        /// Never assigned, so it stays zero and the next poll after a non-empty batch starts at
        /// once.
        /// </summary>
        private readonly int _waitshort;

        /// <summary>
        /// Each get removes and returns the head item, or null when the queue is empty.
        /// </summary>
        private SubmitInfo _submitData
        {
            get
            {
                lock (((System.Collections.ICollection)_submitQueue).SyncRoot)
                {
                    if (_submitQueue.Count > 0)
                    {
                        return _submitQueue.Dequeue();
                    }
                }
                return null;
            }
            set
            {
                lock (((System.Collections.ICollection)_submitQueue).SyncRoot)
                {
                    _submitQueue.Enqueue(value);
                }
            }
        }

        private int _submitCount
        {
            get
            {
                lock (((System.Collections.ICollection)_submitQueue).SyncRoot)
                {
                    return _submitQueue.Count;
                }
            }
        }

        /// <summary>
        /// Throws when the queue or its events are null, while out_gateway_id is passed to the
        /// query unchecked.
        /// </summary>
        public GetMTWaitThread(SyncEvents syncEvents, Queue<SubmitInfo> submitQueue, SyncEvents submitEvents, string out_gateway_id)
            : base( syncEvents)
        {
            if (submitQueue != null && submitEvents != null)
            {
                _submitQueue = submitQueue;
                _submitEvents = submitEvents;
                _out_gateway_id = out_gateway_id;
            }
            else
            {
                throw new Exception("GetMTWaitThread参数不能为空！");
            }
        }

        protected override void Run()
        {
            List<MTWaitInfo> list = null;
            int wait = _waitlong;
            do
            {
                lock (_syncSuspendLogLockObject)
                {
                    CheckFull();
                    list = GetMTWaitList();
                    if (list != null && list.Count > 0)
                    {
                        wait = _waitshort;
                        foreach (MTWaitInfo waitInfo in list)
                        {
                            _submitData = new SubmitInfo(waitInfo, ShareData.SeqID, 1);
                        }
                        // Set once after the whole batch is queued, so the consumer wakes to all
                        // of it.
                        _submitEvents.NewItemEvent.Set();
                    }
                    else
                    {
                        wait = _waitlong;
                    }
                }
            } while (!_syncEvents.ExitThreadEvent.WaitOne(1000 * wait, false)); //结束线程信号

            base.Stop();
        }

        /// <summary>
        /// Returns once the queue holds fewer than 5000 items or the exit event is set, rechecking
        /// every 5 seconds.
        /// </summary>
        protected void CheckFull()
        {
            do
            {
                if (_submitCount < 5000) return;
            } while (!_syncEvents.ExitThreadEvent.WaitOne(1000 * _waitlong, false)); //结束线程信号

        }


        private List<MTWaitInfo> GetMTWaitList()
        {
            List<MTWaitInfo> result = null;
            try
            {
                result = MTBusiness.GetMTWaitList(300,ShareData.CurrentISMG, _out_gateway_id);
            }
            catch (Exception ex)
            {
                // The error is reported instead of thrown, so Run gets null and waits the long
                // interval.
                OnMsg("[GetMTWaitList] " + ex.Message, MsgLevel.Err);
            }
            return result;
        }
    }
}
