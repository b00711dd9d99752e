/*
 * Holds one message's delivery data: numbers, billing strings, content, link id, push link and
 * part counters. All values come in through the constructor, and every property has only a getter,
 * so an instance's data cannot change once it is built.
 */
using System;

namespace TalveLia.SMS.Entity
{
    public class MTWaitInfo
    {

        /// <summary>
        ///  wap推送链接地址
        /// </summary>
        private string _wapurl;

        /// <summary>
        ///  GUID
        /// </summary>
        private string _guid;

        /// <summary>
        ///  长号码
        /// </summary>
        private string _long_serv_no;

        /// <summary>
        ///  服务代码
        /// </summary>
        private string _serv_code;

        /// <summary>
        ///  手机号码
        /// </summary>
        private string _mobile_no;

        /// <summary>
        ///  号码类型
        /// </summary>
        private int _mobile_no_type;

        /// <summary>
        ///  计费类别
        /// </summary>
        private string _fee_type;

        /// <summary>
        ///  计费
        /// </summary>
        private string _fee;

        /// <summary>
        ///  短信内容
        /// </summary>
        private string _sms_content;

        /// <summary>
        /// 下发到的网关id
        /// </summary>
        private string _out_gateway_id;

        /// <summary>
        ///  LINKID
        /// </summary>
        private string _linkId;

        /// <summary>
        ///  短信总数
        /// </summary>
        private uint _msgSum = 1;

        /// <summary>
        ///  短信序号
        /// </summary>
        private uint _msgSub;

        /// <summary>
        /// All twelve parameters are stored without validation, so null strings pass straight
        /// through to the matching properties.
        /// </summary>
        public MTWaitInfo(string guid, string long_serv_no, string serv_code,
            string mobile_no, int mobile_no_type, string fee_type, string fee,
            string sms_content, string linkId, string wapurl,
            uint msgSum, uint msgSub)
        {
            _guid = guid;
            _long_serv_no = long_serv_no;
            _serv_code = serv_code;
            _mobile_no = mobile_no;
            _mobile_no_type = mobile_no_type;
            _fee_type = fee_type;
            _fee = fee;
            _sms_content = sms_content;
            _linkId = linkId;

            _wapurl = wapurl;

            // The constructor overwrites the field default of 1, so MSG_SUM is whatever the caller
            // passes, including 0. Nothing checks that msgSub stays within msgSum.
            _msgSum = msgSum;
            _msgSub = msgSub;
        }


        public string WapURL
        {
            get { return _wapurl; }
        }

        public string Guid
        {
            get { return _guid; }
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

        /// <summary>
        /// Fee type and fee are kept as strings, so no numeric parsing or format check happens
        /// here; a value such as "10" is returned exactly as it was passed.
        /// </summary>
        public string FEE_TYPE
        {
            get { return _fee_type; }
        }

        public string FEE
        {
            get { return _fee; }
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

        /// <summary>
        /// MSG_SUM and MSG_SUB are unsigned 32-bit values, ranging from 0 to 4294967295, so they
        /// cannot hold a negative count.
        /// </summary>
        public uint MSG_SUM
        {
            get { return _msgSum; }
        }

        public uint MSG_SUB
        {
            get { return _msgSub; }
        }
    }
}
