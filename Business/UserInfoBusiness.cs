/*
 * Turns user records from UserInfoFactory into UserInfo entities and passes logon checks, online
 * updates, adds, updates, existence tests, deletes and counts to that factory. AddLogonInfo
 * instead hands a LogonInfo to LogonInfoFactory. The list and single reads copy each column of a
 * DataTable row by name. They parse numbers with Utils.StrToInt and dates with DateTime.TryParse.
 * No state is kept, so the static methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using Factory;
using Entities;
using System.Data;
using Common;

namespace Business
{
    public class UserInfoBusiness
    {
        /// <summary>
        /// Returns the string from UserInfoFactory.CheckUser unchanged; what its value means is
        /// decided there.
        /// </summary>
        public static string CheckUser(string logonid, string password)
        {
            return UserInfoFactory.CheckUser(logonid, password); 
        }

        /// <summary>
        /// The bool result comes straight from the factory, with no mapping here.
        /// </summary>
        public static bool UpdateOnline(UserInfo ui)
        {
            return UserInfoFactory.UpdateOnline(ui);
        }
        /// <summary>
        /// Maps one page of user rows to entities; an empty table gives an empty list.
        /// </summary>
        public static List<UserInfo> GetEntityList(int pagesize, int pageindex)
        {
            List<UserInfo> ret = new List<UserInfo>();
            DataTable dt = UserInfoFactory.GetUserList(pagesize, pageindex);
            foreach (DataRow row in dt.Rows)
            {
                UserInfo ui = new UserInfo();
                ui.UUID = row["UUID"].ToString();
                ui.UserId=Utils.StrToInt(row["USERID"].ToString(), 0);
                ui.UserName=row["USERNAME"].ToString();
                ui.PinYin = row["PINYIN"].ToString();
                ui.Gender=row["GENDER"].ToString();

                // nTime is shared by both date columns. TryParse always assigns it, giving
                // DateTime.MinValue for unparseable text. A DBNull column gives an empty string
                // through ToString, so a null SYSTEMTIME becomes MinValue rather than throwing.
                DateTime nTime;
                DateTime.TryParse(row["SYSTEMTIME"].ToString(), out nTime);
                ui.SystemTime = nTime;
                ui.UnitId = Utils.StrToInt(row["UNITID"].ToString(), 0);
                ui.OfficeNumber = row["OFFICENUMBER"].ToString();
                ui.Mobile=row["MOBILE"].ToString();
                ui.Fax=row["FAX"].ToString();
                ui.Email=row["EMAIL"].ToString();
                ui.LoginId= row["LOGONID"].ToString();
                ui.Passwd= row["PASSWD"].ToString();
                ui.Priority= row["PRIORITY"].ToString();
                // A missing or non-numeric work group id becomes -1; the other numeric fields fall
                // back to 0.
                ui.Wg_UUID = Utils.StrToInt(row["WG_UUID"].ToString(), -1);
                // This overwrites the SYSTEMTIME value held in nTime even when the parse fails.
                // That is safe only because SystemTime was already copied out.
                DateTime.TryParse(row["LAST_LOGON_TIME"].ToString(), out nTime);
                ui.Lastlogintime = nTime;
                ui.Lastloginip= row["LAST_LOGON_IP"].ToString();
                ui.Enabled= Utils.StrToInt(row["ENABLED"].ToString(), 0);
                ui.OnlineFlag= row["ONLINE_FLAG"].ToString();
                ui.Onlineipaddr= row["ONLINE_IPADDR"].ToString();
                ui.Validate= row["VALIDATE"].ToString();
                ui.License= row["LICENSE"].ToString();
                ui.Remark= row["REMARK"].ToString();
                ret.Add(ui);
            }
            return ret;
        }

        /// <summary>
        /// Returns null when no row matches; with several rows the last one wins.
        /// </summary>
        public static UserInfo GetEntityByID(string id)
        {
            DataTable dt = UserInfoFactory.GetUserByUUID(id);
            UserInfo ui = null;
            foreach (DataRow row in dt.Rows)
            {
                ui = new UserInfo();
                // The fields are mapped the same way as in GetEntityList, so a column added to one
                // method has to be added to the other to keep both results alike.
                ui.UUID = row["UUID"].ToString();
                ui.UserId = Utils.StrToInt(row["USERID"].ToString(), 0);
                ui.UserName = row["USERNAME"].ToString();
                ui.PinYin = row["PINYIN"].ToString();
                ui.Gender = row["GENDER"].ToString();

                // TryParse sets nTime to DateTime.MinValue when the text does not parse, so the
                // DateTime.Now default does not survive a failed parse.
                DateTime nTime = DateTime.Now;
                DateTime.TryParse(row["SYSTEMTIME"].ToString(), out nTime);
                ui.SystemTime = nTime;
                ui.UnitId = Utils.StrToInt(row["UNITID"].ToString(), 0);
                ui.OfficeNumber = row["OFFICENUMBER"].ToString();
                ui.Mobile = row["MOBILE"].ToString();
                ui.Fax = row["FAX"].ToString();
                ui.Email = row["EMAIL"].ToString();
                ui.LoginId = row["LOGONID"].ToString();
                ui.Passwd = row["PASSWD"].ToString();
                ui.Priority = row["PRIORITY"].ToString();
                ui.Wg_UUID = Utils.StrToInt(row["WG_UUID"].ToString(), -1);
                nTime = DateTime.Now;
                DateTime.TryParse(row["LAST_LOGON_TIME"].ToString(), out nTime);
                ui.Lastlogintime = nTime;
                ui.Lastloginip = row["LAST_LOGON_IP"].ToString();
                ui.Enabled = Utils.StrToInt(row["ENABLED"].ToString(), 0);
                ui.OnlineFlag = row["ONLINE_FLAG"].ToString();
                ui.Onlineipaddr = row["ONLINE_IPADDR"].ToString();
                ui.Validate = row["VALIDATE"].ToString();
                ui.License = row["LICENSE"].ToString();
                ui.Remark = row["REMARK"].ToString();
            }
            return ui;
        }

        public static void AddEntity(UserInfo user)
        {
            UserInfoFactory.AddUser(user);
        }

        public static void UpdateUser(UserInfo user)
        {
            UserInfoFactory.UpdateUser(user);
        }

        /// <summary>
        /// Existence is tested by logon id alone, unlike ModuleBusiness.IsExist, which passes a
        /// whole entity.
        /// </summary>
        public static bool IsExist(string logonid)
        {
            return UserInfoFactory.ExistUserByLogonid(logonid);
        }

        public static void DeleteEntityByID(string id)
        {
            // Takes the same string id that GetEntityByID accepts.
            UserInfoFactory.DeleteUserByUUID(id);
        }

        /// <summary>
        /// The total does not depend on page size, so it can be set against GetEntityList's pages.
        /// For example, 45 users at page size 20 fill 3 pages.
        /// </summary>
        public static int Count()
        {
            return UserInfoFactory.CountUser();
        }

        /// <summary>
        /// This is the one call in the class that goes to LogonInfoFactory rather than
        /// UserInfoFactory.
        /// </summary>
        public static void AddLogonInfo(LogonInfo logoninfo)
        {
            LogonInfoFactory.AddLogonInfo(logoninfo);
        }

    }
}
