/*
 * Carries one received message record. The constructor fills every field, and all values except
 * Guid and the retry counter are exposed read-only. Callers that store the record can change
 * DBRetry between attempts; it is the only counter kept here and starts at zero.
 */
using System;

namespace TalveLia.SMS.Entity
{
    public class MOInfo
    {

        // 数据库操作重试次数
        private int _dbRetry;

        // Guid
        private string _guid;

        // 消息ID
        private ulong _msgId;

        // 上行时间
        private DateTime _up_time;

        // 长号码
        private string _long_serv_no;

        // 接入号码
        private string _serv_code;

        // 手机号码
        private string _mobile_no;

        // 号码类型
        private int _mobile_no_type;

        // 短信内容
        private string _sms_content;

        // 下发到的网关id
        private string _out_gateway_id;

        // linkId
        private string _linkId;

        /// <summary>
        /// Parameter order differs from field order: linkId comes before out_gateway_id. Both are
        /// strings, so positional callers who swap them get no compile error and store each value
        /// in the other's field.
        /// </summary>
        public MOInfo(string guid, ulong msgId, DateTime up_time,
                        string long_serv_no, string serv_code, string mobile_no,
                        int mobile_no_type, string sms_content, string linkId,
                        string out_gateway_id)
        {
            this._guid = guid;
            this._msgId = msgId;
            this._up_time = up_time;
            this._long_serv_no = long_serv_no;
            this._serv_code = serv_code;
            this._mobile_no = mobile_no;
            this._mobile_no_type = mobile_no_type;
            this._sms_content = sms_content;
            this._out_gateway_id = out_gateway_id;
            this._linkId = linkId;

            this._dbRetry = 0;
        }

        /// <summary>
        /// No range check is made, so any int, including a negative one, is stored as given.
        /// </summary>
        public int DBRetry
        {
            get { return _dbRetry; }
            set { _dbRetry = value; }
        }

        /// <summary>
        /// Guid can be replaced after construction, unlike the message data. The setter assigns
        /// without checking, so null is accepted.
        /// </summary>
        public string Guid
        {
            set { _guid = value; }
            get { return _guid; }
        }

        public ulong MSGID
        {
            get { return _msgId; }
        }

        public DateTime UP_TIME
        {
            get { return _up_time; }
        }

        public string LONG_SERV_NO
        {
            get { return _long_serv_no; }
        }

        public string SERV_CODE
        {
            get { return _serv_code; }
        }

        public string MOBILE_NO
        {
            get { return _mobile_no; }
        }

        public int MOBILE_NO_TYPE
        {
            get { return _mobile_no_type; }
        }

        public string SMS_CONTENT
        {
            get { return _sms_content; }
        }

        public string OUT_GATEWAY_ID
        {
            get { return _out_gateway_id; }
        }

        public string LINKID
        {
            get { return _linkId; }
        }
    }
}
