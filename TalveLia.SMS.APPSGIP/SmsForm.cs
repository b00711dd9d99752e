/*
 * Lets an operator fill in one downlink message and pass it to a shared submit queue, then signal
 * an event so whatever waits on it can process the new item. The constructor receives the queue
 * and event bundle, and the click handler validates the fields, builds an MTWaitInfo and wraps it
 * in a SubmitInfo with the current ShareData.SeqID. Every queue access goes through properties
 * that lock the queue's SyncRoot, so other code sharing the queue must lock that same object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalveLia.SMS.Entity;
using Common;
using TalveLia.SMS.BusinessFactory;

namespace TalveLia.SMS.APPSGIP
{
    public partial class SmsForm : Form
    {
        /// <summary>
        ///构造函数需要传入：提交缓冲队列，提交事件
        /// </summary>
        /// <param name="submitQueue">入参（必须）：提交缓冲队列</param>
        /// <param name="submitEvents">入参（必须）：提交事件</param>
        public SmsForm(Queue<SubmitInfo> submitQueue, SMS.SGIP.SyncEvents submitEvents)
        {
            // Both arguments are required up front; without this check a null would surface only
            // on the first click.
            if (submitQueue == null || submitEvents == null)
            {
                throw new System.Exception("SmsForm参数不能为空");
            }

            InitializeComponent();

            this._submitQueue = submitQueue;
            this._submitEvents = submitEvents;
        }

        private void SendSms_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the number and content fields are checked. SERVCODE and WAPURL may be
                // empty, and whitespace-only text passes.
                if (MOBILE_NO.Text.Length <= 0 || SMS_CONTENT.Text.Length <= 0 || LONG_SERV_NO.Text.Length <= 0)
                {
                    MessageBox.Show("参数不能为空");
                    return;
                }

                //等待上行队列类
                MTWaitInfo mtWaitInfo = new MTWaitInfo(Guid.NewGuid().ToString(),
                    LONG_SERV_NO.Text ,   //  长号码
                    SERVCODE.Text,        //  业务代码  这个值必须正确
                    MOBILE_NO.Text,       //  目标手机号
                    1,                    //  是否上行：0上行，1下行
                    "01",                 //  信息类别
                    "0",                  //  是否要状态报告（送达报告）:0要，1不要
                    SMS_CONTENT.Text,     //  内容 
                    "",                   //  op业务代码
                    WAPURL.Text,          //  wap链接
                    1,                    //  优先级
                    1                     //  源类型
                );


                //待提交数据类
                // Assigning enqueues under the lock. It does not replace anything, so each click
                // adds one more item.
                _submitData = new SubmitInfo(mtWaitInfo, ShareData.SeqID, 1);
                // Set only after the enqueue, so the item is already in the queue when a waiter
                // wakes.
                _submitEvents.NewItemEvent.Set();
            }
            catch (Exception ex)
            {
                // Errors from building or queuing the message are shown here instead of escaping
                // the click handler.
                MessageBox.Show("错误：" + ex.Message);
            }
        }




        //submit队列，本身是FIFO先进先出队列
        private Queue<SubmitInfo> _submitQueue;

        //submit操作事件
        private SMS.SGIP.SyncEvents _submitEvents;

        private SubmitInfo _submitData
        {
            get

            {
                // Queue<T> is not thread-safe, so reads and writes share this lock.
                lock (((System.Collections.ICollection)_submitQueue).SyncRoot)
                {
                    // Reading removes an item and returns null when the queue is empty, instead of
                    // throwing.
                    if (_submitQueue.Count > 0)
                    {
                        return _submitQueue.Dequeue();
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            set
            {
                lock (((System.Collections.ICollection)_submitQueue).SyncRoot)
                {
                    _submitQueue.Enqueue(value);
                }
            }
        }

        private Int32 _submitCount
        {
            get
            {
                lock (((System.Collections.ICollection)_submitQueue).SyncRoot)
                {
                    // The count can change as soon as the lock is released.
                    return _submitQueue.Count;
                }
            }
        }
    }
}
