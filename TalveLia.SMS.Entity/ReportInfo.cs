/*
 * Holds one status report: message id, status text, success flag, completion time as text, receipt
 * time and mobile number, plus two retry counters for callers. The report data is read-only after
 * construction; only the two counters can change.
 */
using System;

namespace TalveLia.SMS.Entity
{
    public class ReportInfo
    {
        // 数据库操作重试次数
        private int _dbRetry;

        // 数据库更新重试次数
        private int _updateRetry;

        // 短信ID号
        private string _msgId;

        // 状态
        private string _stat;

        // 和运营商的交互是否成功
        private bool _success;

        // 完成时间
        private string _done_time;

        // 接收到 report 回来的时间
        private DateTime _report_time;

        // 手机号码
        private string _mobile_no;


        /// <summary>
        /// The done_time argument stays a string, so no date check is made here.
        /// </summary>
        public ReportInfo(string msgId, string stat, bool success, string done_time, DateTime report_time, string mobile_no)
        {
            _msgId = msgId;
            _stat = stat;
            _success = success;
            _done_time = done_time;
            _report_time = report_time;
            _mobile_no = mobile_no;

            // Both counters start at zero. Each is separately writable, so a failed insert and a
            // failed update can be counted apart.
            _dbRetry = 0;
            _updateRetry = 0;
        }


        public int DBRetry
        {
            get { return _dbRetry; }
            set { _dbRetry = value; }
        }

        public int UpdateRetry
        {
            get { return _updateRetry; }
            set { _updateRetry = value; }
        }


        public string MSGID
        {
            get { return _msgId; }
        }


        public string STAT
        {
            get { return _stat; }
        }

        /// <summary>
        /// SUCCESS is a flag separate from STAT, so the caller sets the two independently and they
        /// need not agree.
        /// </summary>
        public bool SUCCESS
        {
            get { return _success; }
        }

        public string DONE_TIME
        {
            get { return _done_time; }
        }

        public DateTime REPORT_TIME
        {
            get { return _report_time; }
        }

        public string MOBILE_NO
        {
            get { return _mobile_no; }
        }
    }
}
