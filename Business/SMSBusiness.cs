/*
 * Stores, reads, counts and deletes SMS records through SMSFactory. Reading turns the factory's
 * DataTable rows into SMSInfo objects. Adding a message writes one record for each valid phone
 * number. When the text plus the configured signature length exceeds 70 characters,
 * SplitSmsContent splits the text instead, and one record is written for each part and each
 * number, each record carrying the part count and its 1-based position.
 */
using System;
using System.Collections.Generic;
using Factory;
using Entities;
using System.Data;
using Common;
using System.Linq;

namespace Business
{
    public class SMSBusiness
    {
        /// <summary>
        /// 获取短信
        /// </summary>
        /// <param name="phoneNumber">手机号码</param>
        /// <param name="subNumber">发送子号</param>
        /// <param name="sendTimeBegin">发送时间开始</param>
        /// <param name="sendTimeEnd">发送时间结束</param>
        /// <returns> IList<SMSInfo> </returns>
        public static IList<SMSInfo> GetSMSInfo(int pagesize, int pageindex, string phoneNumber, string subNumber, string sendTimeBegin, string sendTimeEnd)
        {
            IList<SMSInfo> result = new List<SMSInfo>();  // 保存查询结果列表
            DataTable dt = null;
            try
            {
                dt = SMSFactory.GetSMSInfo(pagesize, pageindex, phoneNumber, subNumber, sendTimeBegin, sendTimeEnd);//查询数据

                //如果查询结果不为空，则将查询的数据添加到result列表中
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        string id = row["GUID"].ToString();
                        string mobileNo = row["MOBILE_NO"].ToString();
                        string content = row["SMS_CONTENT"].ToString();
                        string subNumberTemp = row["SERV_NO"].ToString();
                        string url = row["WAPURL"].ToString();
                        string sendTimeTemp = row["INTO_TIME"].ToString();
                        // MSGSUM and MSGSUB read as 0 when they are empty or non-numeric.
                        int sum = Utils.StrToInt(row["MSGSUM"].ToString(), 0);
                        int sub = Utils.StrToInt(row["MSGSUB"].ToString(), 0);
                        result.Add(new SMSInfo(id, mobileNo, '1', content, subNumberTemp, url, sendTimeTemp, sum, sub));
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing column, is rethrown as a new Exception whose
                // message is prefixed with the method name. The caught exception is not attached
                // as InnerException.
                throw new Exception("[GetSMSInfo]: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// GetSMSInfoByGuid
        /// </summary>
        /// <param name="guid">guid</param>
        /// <returns>SMSInfo</returns>
        public static SMSInfo GetSMSInfoByGuid(string guid)
        {
            return SMSFactory.GetSMSInfoByGuid(guid);
        }

        /// <summary>
        /// DeleteSMSInfoByGuid
        /// </summary>
        /// <param name="id">ID</param>
        public static void DeleteSMSInfoByGuid(string id)
        {
            SMSFactory.DeleteSMSInfoByGuid(id);
        }

        /// <summary>
        /// 添加短信
        /// </summary>
        /// <param name="smsContent">短信内容</param>
        /// <param name="phoneNumberArray">手机号码</param>
        /// <param name="subNumber">子号</param>
        /// <param name="wapPushAddr">Wap地址</param>
        /// <param name="sendTime">发送时间</param>
        public static void AddSMSInfo(string smsContent, string[] phoneNumberArray, string subNumber, string wapPushAddr, string sendTime)
        {
            // The signature length comes from the 'sign' config value and is 0 when that value is
            // unset or non-numeric.
            int sign = Utils.StrToInt(SMSFactory.GetSMSConfig("sign"), 0);
            // Example: 60 characters with sign 5 gives 65, which fits, so each valid number gets
            // one record marked part 1 of 1.
            if (smsContent.Length + sign <= 70)
            {
                foreach (string phoneNumber in phoneNumberArray)
                {
                    //如果号码格式不正确则不执行添加动作
                    if (!checkPhoneNumberFormat(phoneNumber)) continue;
                    SMSInfo smsInfo = new SMSInfo(Guid.NewGuid().ToString(), phoneNumber, '1', smsContent, subNumber, wapPushAddr, sendTime, 1, 1);
                    SMSFactory.AddSMSInfo(smsInfo);
                }
            }
            else
            {
                // Example: 150 characters with sign 5 split into parts of 67, 67 and 16, so each
                // valid number gets three records with total 3 and positions 1 to 3.
                Dictionary<int,string> dict= SplitSmsContent(smsContent,67,sign);//短信切分为多条 子号:消息内容

                 foreach (string phoneNumber in phoneNumberArray)
                    {
                        //如果号码格式不正确则不执行添加动作
                        if (!checkPhoneNumberFormat(phoneNumber)) continue;                       
                        foreach (var item in dict)
                        {
                            SMSInfo smsInfo = new SMSInfo(Guid.NewGuid().ToString(), phoneNumber, '1', item.Value,subNumber, wapPushAddr, sendTime, dict.Count,item.Key);
                            SMSFactory.AddSMSInfo(smsInfo);                           
                        }
                    }
            }

        }

        /// <summary>
        /// Only null and length are checked, so any 11-character string passes, digits or not, and
        /// numbers that fail are skipped without notice.
        /// </summary>
        private static bool checkPhoneNumberFormat(string phoneNumber)
        {
            bool rightFlag = true;
            if (phoneNumber == null || phoneNumber.Length != 11)
            {
                rightFlag = false;
            }
            return rightFlag;
        }

        /// <summary>
        /// 分割短信
        ///     按每条短信的长度分割，最后一条加上签名长度超过67字符时再次分割
        /// </summary>
        /// <param name="smsContent"> 短信内容</param>
        /// <param name="eachSmsLength">每条短信的长度 仅用于分割 最后一条会减去长短信签名长度</param>
        /// <param name="sign">长短信签名长度</param>
        /// <returns>序号:短信内容</returns>
        private static Dictionary<int, string> SplitSmsContent( string smsContent, int eachSmsLength,int sign)
        {
            Dictionary<int, string> dict = new Dictionary<int, string>();
            int i = -1;
           // i starts at -1 and is raised once for each character in order, so character n falls
           // into group n / eachSmsLength, and GroupBy yields the groups in text order.
           List<String> chars= smsContent.GroupBy(s => ++i / eachSmsLength).Select(g=> { return new string(g.ToArray()); }).ToList();

            string lastStr=chars[chars.Count-1];

            // When the last part plus the signature would exceed 67, that part is cut again into
            // pieces of eachSmsLength minus sign. Example: 130 characters with sign 5 give parts
            // of 67 and 63; 63 + 5 = 68, so the 63 is cut into 62 and 1, giving 67, 62 and 1.
            if (lastStr.Length + sign > 67)
            {
                i = -1;
                List<String> charsReplace = lastStr.GroupBy(s => ++i / (eachSmsLength-sign)).Select(g => { return new string(g.ToArray()); })
                    .ToList();
                // The old last part is removed before its pieces are appended, so no text appears
                // twice.
                chars.RemoveAt(chars.Count-1);
                foreach (var c in charsReplace)
                {
                    chars.Add(c);
                }
            }

            //index为索引值
            int index = 0;
            // Keys start at 1 and follow text order; AddSMSInfo passes each key as the part's
            // position and the dictionary count as the total.
            chars.ForEach(s=> { dict.Add(++index, s); });            

            return dict;

        }

        /// <summary>
        /// 获取符合条件的短信数量
        /// </summary>
        /// <param name="phoneNumber">手机号码</param>
        /// <param name="subNumber">发送子号</param>
        /// <param name="sendTimeBegin">发送时间开始</param>
        /// <param name="sendTimeEnd">发送时间结束</param>
        /// <returns>符合条件的短信数量</returns>
        public static int GetSMSInfoCount(string phoneNumber, string subNumber, string sendTimeBegin, string sendTimeEnd)
        {
            return SMSFactory.GetSMSInfoCount(phoneNumber, subNumber, sendTimeBegin, sendTimeEnd);
        }
    }
}
