/*
 * Carries the data for one SMS: a GUID string, target number, a one-character number type,
 * content, sub-number, WAP push address, send time, and a part count with a part index. The
 * properties expose each private field unchanged. The nine-argument constructor fills all of them
 * at once, while the empty one leaves them at language defaults.
 */
using System;


namespace Entities
{
    public class SMSInfo
    {
        private string guid;

        public string Guid
        {
            get { return guid; }
            set { guid = value; }
        }
        private string phoneNumber;

        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { phoneNumber = value; }
        }
        /// <summary>
        /// This is a char rather than a string, so with the parameterless constructor it stays
        /// '\0'.
        /// </summary>
        private char mobileNoType;

        public char MobileNoType
        {
            get { return mobileNoType; }
            set { mobileNoType = value; }
        }
        private string smsContent;

        public string SmsContent
        {
            get { return smsContent; }
            set { smsContent = value; }
        }
        private string subNumber;

        public string SubNumber
        {
            get { return subNumber; }
            set { subNumber = value; }
        }
        private string wapPushAddr;

        public string WapPushAddr
        {
            get { return wapPushAddr; }
            set { wapPushAddr = value; }
        }
        /// <summary>
        /// The send time is kept as text and never parsed here, so its format is whatever the
        /// producer supplies.
        /// </summary>
        private string sendTime;

        public string SendTime
        {
            get { return sendTime; }
            set { sendTime = value; }
        }
        /// <summary>
        /// MsgSum and MsgSub are never checked against each other. A part index of 3 with a total
        /// of 2 is stored as given, and both are 0 after the parameterless constructor.
        /// </summary>
        private int msgSum;

        public int MsgSum
        {
            get { return msgSum; }
            set { msgSum = value; }
        }
        private int msgSub;

        public int MsgSub
        {
            get { return msgSub; }
            set { msgSub = value; }
        }


    #region SMS 构造函数

        /// <summary>
        /// Leaves every string null, both counters at 0 and the char at '\0', so callers must set
        /// each field they later read.
        /// </summary>
        public SMSInfo()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="guid">指令GUID</param>
        /// <param name="phoneNumber">手机号码</param>
        /// <param name="mobileNoType">手机标识</param>
        /// <param name="smsContent">短信内容</param>
        /// <param name="subNumber">短信端口</param>
        /// <param name="wapPushAddr">WAPPUSH地址</param>
        /// <param name="sendTime">发送短信时间</param>
        /// <param name="msgSum">短信总数</param>
        /// <param name="msgSub">短信包序号</param>
        public SMSInfo(string guid, string phoneNumber, char mobileNoType,string smsContent,string subNumber,string wapPushAddr,string sendTime,int msgSum,int msgSub)
        {
            // Each argument is stored as passed, with no null, range or format check, so an
            // SMSInfo built here can hold an empty number or content.
            this.guid = guid;
            this.phoneNumber = phoneNumber;
            this.mobileNoType = mobileNoType;
            this.smsContent = smsContent;
            this.subNumber = subNumber;
            this.wapPushAddr = wapPushAddr;
            this.sendTime = sendTime;
            this.msgSum = msgSum;
            this.msgSub = msgSub;
        }

    #endregion
    }
}
