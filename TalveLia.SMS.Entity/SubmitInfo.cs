/*
 * Tracks one send attempt for a message. The message object, sequence number and resend count are
 * set at construction, and the response fields are filled in later through setters.
 */
using System;


namespace TalveLia.SMS.Entity
{
    public class SubmitInfo
    {

        // server下发的MT及MO信息。
        private MTWaitInfo _mtwait;

        // 流水号
        private uint _seqID;

        // 已经下发次数
        private int _reSend;

        // 客户端返回值
        private uint _result;

        // 响应时间
        private DateTime _submitTime = DateTime.Now;

        // 响应的短信id
        private string _msgid = "";


        /// <summary>
        /// Null is not rejected, so MTWait can return null.
        /// </summary>
        public SubmitInfo(MTWaitInfo mtwait, uint seqID, int reSend)
        {
            _mtwait = mtwait;
            _seqID = seqID;
            _reSend = reSend;
        }

        public MTWaitInfo MTWait
        {
            get { return _mtwait; }
        }

        public uint SeqID
        {
            get { return _seqID; }
        }

        /// <summary>
        /// Starts as an empty string, not null, until a response id is set.
        /// </summary>
        public string RespMsgID
        {
            get { return _msgid; }
            set { _msgid = value; }
        }

        /// <summary>
        /// Defaults to DateTime.Now, in local time, taken when the object was created, until it is
        /// replaced.
        /// </summary>
        public DateTime SubmitTime
        {
            get { return _submitTime; }
            set { _submitTime = value; }
        }

        public int ReSend
        {
            get { return _reSend; }
            set { _reSend = value; }
        }

        public uint Result
        {
            get { return _result; }
            set { _result = value; }
        }
    }
}
