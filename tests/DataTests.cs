/*
 * Exercises the business and factory classes' database operations end to end. Each test writes
 * rows through those classes or through raw parameterised SQL, then reads them back both ways.
 * Scalar and Exec bind their values as @p0, @p1 and so on. NewNumber and the GUID-based names keep
 * each test's rows apart from rows left by other tests or by earlier runs, since every test shares
 * one database. Tests that change shared state (the SYSCONF sign row, the static connection
 * string) undo it in a finally block, and the assembly-wide attribute runs tests one at a time so
 * those changes never overlap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BaseDB;
using Business;
using Entities;
using Factory;
using TalveLia.SMS.BusinessFactory;
using TalveLia.SMS.Entity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The data operations through the project's own classes, against the database stand-in that test.sh starts.
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// Returns the first column of the first row, boxed as the database typed it, so callers
        /// compare it with an int for COUNT and a string for text columns.
        /// </summary>
        internal static object Scalar(string sql, params object[] values)
        {
            return Database.ExecuteScalar(CommandType.Text, sql, Params(values));
        }

        internal static void Exec(string sql, params object[] values)
        {
            Database.ExecuteNonQuery(CommandType.Text, sql, Params(values));
        }

        static System.Data.SqlClient.SqlParameter[] Params(object[] values)
        {
            return values.Select((v, i) => Database.MakeInParam("@p" + i, v is int ? SqlDbType.Int : SqlDbType.NVarChar, 0, v)).ToArray();
        }

        /// <summary>
        /// Builds an 11-character number: "139" plus a value from 10000000 to 99999998, which
        /// always has eight digits.
        /// </summary>
        internal static string NewNumber()
        {
            return "139" + new Random().Next(10000000, 99999999);
        }

        [Fact]
        public void AddSMSInfoStoresOneRowPerValidNumber()
        {
            string a = NewNumber(), b = NewNumber();
            // The middle number has only seven digits; the counts below show that AddSMSInfo
            // stores nothing for it but still stores a row for each of the others.
            SMSBusiness.AddSMSInfo("你好", new[] { a, "1380000", b }, "01", "", "2026-12-01 10:00:00");
            Assert.Equal(1, SMSBusiness.GetSMSInfoCount(a, "", "", ""));
            Assert.Equal(1, SMSBusiness.GetSMSInfoCount(b, "", "", ""));
            Assert.Equal(0, SMSBusiness.GetSMSInfoCount("1380000", "", "", ""));
            SMSInfo info = SMSBusiness.GetSMSInfo(10, 1, a, "", "", "").Single();
            Assert.Equal("你好", info.SmsContent);
            // MsgSum 1 marks a text short enough to go as a single message.
            Assert.Equal(1, info.MsgSum);
        }

        [Fact]
        public void AddSMSInfoSplitsLongTextAndCountsTheSign()
        {
            string a = NewNumber(), b = NewNumber();
            // The text is 77 characters long, and AddSMSInfo sends it as two parts.
            string text = new string('长', 67) + new string('信', 10);
            SMSBusiness.AddSMSInfo(text, new[] { a, b }, "02", "", "2026-12-01 10:00:00");
            var parts = SMSBusiness.GetSMSInfo(10, 1, a, "", "", "");
            Assert.Equal(2, parts.Count);
            Assert.All(parts, p => Assert.Equal(2, p.MsgSum));
            // Ordering the parts by MsgSub and joining them gives back the whole text, so no
            // character is lost or repeated at the cut.
            Assert.Equal(text, string.Concat(parts.OrderBy(p => p.MsgSub).Select(p => p.SmsContent)));
            // The second recipient gets its own copy of both parts.
            Assert.Equal(2, SMSBusiness.GetSMSInfoCount(b, "", "", ""));

            // 65 characters fit one message; with a signature of 6 they no longer do.
            Exec("INSERT INTO SYSCONF (PARAMETER, VALUE) VALUES ('sign', @p0)", "6");
            try
            {
                string c = NewNumber();
                SMSBusiness.AddSMSInfo(new string('签', 65), new[] { c }, "03", "", "2026-12-01 10:00:00");
                Assert.Equal(2, SMSBusiness.GetSMSInfoCount(c, "", "", ""));
            }
            finally
            {
                // Removing the sign row in finally keeps the signature from lengthening messages
                // that later tests add, even when the assertion above fails.
                Exec("DELETE FROM SYSCONF WHERE PARAMETER='sign'");
            }
        }

        [Fact]
        public void GetSMSInfoFiltersAndPages()
        {
            string a = NewNumber();
            // Three messages to one number on three consecutive days, two with type code 71 and
            // one with 72, give the filters below something to tell apart.
            SMSBusiness.AddSMSInfo("一", new[] { a }, "71", "", "2026-11-01 08:00:00");
            SMSBusiness.AddSMSInfo("二", new[] { a }, "71", "", "2026-11-02 08:00:00");
            SMSBusiness.AddSMSInfo("三", new[] { a }, "72", "", "2026-11-03 08:00:00");

            Assert.Equal(3, SMSBusiness.GetSMSInfoCount(a, "", "", ""));
            Assert.Equal(2, SMSBusiness.GetSMSInfoCount(a, "71", "", ""));
            // A start time alone keeps the messages sent at or after it: the second and the third.
            Assert.Equal(2, SMSBusiness.GetSMSInfoCount(a, "", "2026-11-02", ""));
            // Adding an end time at the last second of that same day leaves only the second
            // message.
            Assert.Equal(1, SMSBusiness.GetSMSInfoCount(a, "", "2026-11-02", "2026-11-02 23:59:59"));
            // Empty filters mean no filter at all; other tests' rows share the table, so the count
            // is at least three rather than exactly three.
            Assert.True(SMSBusiness.GetSMSInfoCount("", "", "", "") >= 3);

            // Pages run newest first: with a page size of 2, page 1 holds the third and second
            // messages and page 2 holds the first.
            Assert.Equal(new[] { "三", "二" }, SMSBusiness.GetSMSInfo(2, 1, a, "", "", "").Select(s => s.SmsContent));
            Assert.Equal(new[] { "一" }, SMSBusiness.GetSMSInfo(2, 2, a, "", "", "").Select(s => s.SmsContent));
            // The type filter and paging combine: the two type-71 messages come back, again newest
            // first.
            Assert.Equal(new[] { "二", "一" }, SMSBusiness.GetSMSInfo(10, 1, a, "71", "", "").Select(s => s.SmsContent));
        }

        [Fact]
        public void GetAndDeleteSMSInfoByGuid()
        {
            string a = NewNumber();
            // The WAP push address is stored with the message and read back by its GUID.
            SMSBusiness.AddSMSInfo("删除我", new[] { a }, "04", "http://wap.example/x", "2026-12-01 10:00:00");
            string guid = SMSBusiness.GetSMSInfo(1, 1, a, "", "", "").Single().Guid;
            SMSInfo info = SMSBusiness.GetSMSInfoByGuid(guid);
            Assert.Equal(a, info.PhoneNumber);
            Assert.Equal("http://wap.example/x", info.WapPushAddr);
            SMSBusiness.DeleteSMSInfoByGuid(guid);
            // After deletion the lookup returns null rather than throwing.
            Assert.Null(SMSBusiness.GetSMSInfoByGuid(guid));
        }

        [Fact]
        public void DeletedUnitLeavesListAndCount()
        {
            // A random eight-character suffix keeps the name unique across runs, so
            // GetEntityByName finds exactly this unit.
            string name = "单位" + Guid.NewGuid().ToString("N").Substring(0, 8);
            UnitInfoBusiness.AddEntity(new UnitInfo { UnitName = name, District = "110000" });
            UnitInfo unit = UnitInfoBusiness.GetEntityByName(name);
            int count = UnitInfoBusiness.Count();
            // A page size of int.MaxValue puts every listed unit on page 1.
            Assert.Contains(UnitInfoBusiness.GetEntityList(int.MaxValue, 1), u => u.UnitId == unit.UnitId);
            Assert.True(UnitInfoBusiness.IsExist(unit));

            UnitInfoBusiness.DeleteEntityByID(unit.UnitId);
            Assert.Equal(count - 1, UnitInfoBusiness.Count());
            Assert.DoesNotContain(UnitInfoBusiness.GetEntityList(int.MaxValue, 1), u => u.UnitId == unit.UnitId);
            // The unit stays reachable by ID even though the list and the count now leave it out.
            Assert.NotNull(UnitInfoBusiness.GetEntityByID(unit.UnitId));
        }

        [Fact]
        public void LogonListShowsNewestFirst()
        {
            string id = "u" + new Random().Next(100000);
            // A logon time a year ahead sorts before every real logon, so the newest-first list
            // shows this row on page 1 whatever other rows exist.
            UserInfoBusiness.AddLogonInfo(new LogonInfo { LogonId = id, LogonTime = DateTime.Now.AddYears(1), LogonIp = "127.0.0.1" });
            DataTable page = LogonInfoFactory.GetLogonList(1, 1);
            Assert.Equal(id, page.Rows[0]["logonid"]);
            // A logon added without a logout time reads back as DBNull.
            Assert.Equal(DBNull.Value, page.Rows[0]["logouttime"]);
        }

        [Fact]
        public void UserByIdCarriesItsLastLogonTime()
        {
            string uuid = Guid.NewGuid().ToString();
            // The row is inserted with raw SQL so its two time columns hold known values, which
            // GetEntityByID must map onto SystemTime and Lastlogintime.
            Exec("INSERT INTO USERINFO (UUID, LOGONID, SYSTEMTIME, LAST_LOGON_TIME, ENABLED) VALUES (@p0, @p1, '2026-01-02 03:04:05', '2026-12-01 08:00:00', 1)",
                uuid, "t" + uuid.Substring(0, 8));
            UserInfo user = UserInfoBusiness.GetEntityByID(uuid);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), user.SystemTime);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 0), user.Lastlogintime);
        }

        [Fact]
        public void ModuleLookupsGiveTheirConnectionBack()
        {
            // The connection string is static and used by every later test, so it is saved here
            // and put back in finally.
            string connectionString = AbstractDatabase.ConnectionString;
            // With a pool of one connection, a lookup that keeps its connection leaves none for the next.
            AbstractDatabase.ConnectionString = ConfigProvider.Instance().Dbconnectstring + ";Max Pool Size=1;Connect Timeout=5";
            try
            {
                // If the first lookup kept its connection, the second would wait for the single
                // pooled one and fail after the 5-second connect timeout.
                Assert.Equal("用户管理", ModuleBusiness.GetModuleByID("001").Name);
                Assert.Equal("用户管理", ModuleBusiness.GetModuleByID("001").Name);
            }
            finally
            {
                AbstractDatabase.ConnectionString = connectionString;
            }
        }

        [Fact]
        public void GetBKLawFactByIdReadsTheText()
        {
            // Id 77 gets a row; id 78 is left without one.
            Exec("INSERT INTO TB_PCCODE2 (ID_PCCODE2, PCCNT) VALUES (@p0, @p1)", 77, "并罚内容");
            Assert.Equal("并罚内容", ScoreFactory.GetBKLawFactById(77));
            // A missing id yields an empty string, not null.
            Assert.Equal("", ScoreFactory.GetBKLawFactById(78));
        }

        /// <summary>
        /// Adds one row to the wait table named by table, plus the SMS_MT row with the same GUID
        /// that later submit and report updates write to; the table name is concatenated into the
        /// SQL because a parameter cannot name a table.
        /// </summary>
        static string AddWait(string table, string number, string downTime)
        {
            string guid = Guid.NewGuid().ToString();
            Exec("INSERT INTO " + table + " (GUID, LONG_SERV_NO, SERV_CODE, MOBILE_NO, MOBILE_NO_TYPE, FEE_TYPE, FEE, SMS_CONTENT, LINK_ID, WAPURL, MSGSUM, MSGSUB, DOWN_TIME)"
                + " VALUES (@p0, '10661234', 'HELP', @p1, '2', '01', '0', @p2, '', '', 1, 1, @p3)", guid, number, "下行", downTime);
            Exec("INSERT INTO SMS_MT (GUID, MOBILE_NO, SMS_CONTENT, MSGSUM, MSGSUB) VALUES (@p0, @p1, '下行', 1, 1)", guid, number);
            return guid;
        }

        [Fact]
        public void GetMTWaitListTakesDueRowsOnceAndTagsThem()
        {
            // One row fell due a minute ago and one falls due in an hour; only rows whose
            // DOWN_TIME has passed are taken.
            string due = AddWait("SMS_MT_CU_WAIT", NewNumber(), DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss"));
            string later = AddWait("SMS_MT_CU_WAIT", NewNumber(), DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss"));

            // The second argument selects the wait table by number type: 2 reads SMS_MT_CU_WAIT
            // here, 1 reads SMS_MT_CM_WAIT in the next test, and type 9 yields nothing.
            List<MTWaitInfo> first = MTBusiness.GetMTWaitList(100, 2, "GW1");
            Assert.Contains(first, m => m.Guid == due);
            Assert.DoesNotContain(first, m => m.Guid == later);
            Assert.Equal("下行", first.Single(m => m.Guid == due).SMS_CONTENT);
            // Taking a row stamps its OUT_GATEWAY_ID with the caller's gateway id.
            Assert.Equal("GW1", Scalar("SELECT OUT_GATEWAY_ID FROM SMS_MT_CU_WAIT WHERE GUID=@p0", due));
            // Stamped rows are not handed out again, so a second call gets nothing.
            Assert.Empty(MTBusiness.GetMTWaitList(100, 2, "GW1"));
            Assert.Empty(MTBusiness.GetMTWaitList(100, 9, "GW1"));
            // A negative count fails as a plain Exception whose message starts with the method
            // name and a step tag.
            Exception error = Assert.Throws<Exception>(() => MTBusiness.GetMTWaitList(-1, 2, "GW1"));
            Assert.StartsWith("[MTBusiness.GetMTWaitList_1]", error.Message);

            // UpdateMTWait releases GW1's rows in the type-2 table, so another gateway id can take
            // the same row.
            MTBusiness.UpdateMTWait("GW1", 2);
            Assert.Contains(MTBusiness.GetMTWaitList(100, 2, "GW2"), m => m.Guid == due);

            // DeleteMTWait removes the taken row from the wait table of the given type.
            MTBusiness.DeleteMTWait(first.Single(m => m.Guid == due), 2);
            Assert.Equal(0, Scalar("SELECT COUNT(0) FROM SMS_MT_CU_WAIT WHERE GUID=@p0", due));
        }

        [Fact]
        public void UpdateMTInfoRecordsSubmitAndReport()
        {
            string number = NewNumber();
            string guid = AddWait("SMS_MT_CM_WAIT", number, DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss"));
            MTWaitInfo wait = MTBusiness.GetMTWaitList(100, 1, "CM1").Single(m => m.Guid == guid);
            // UpdateMTInfo writes the sequence number (5), the response's message id and the
            // result to SMS_MT.
            SubmitInfo submit = new SubmitInfo(wait, 5, 1) { RespMsgID = "M" + guid.Substring(0, 8), Result = 0 };
            MTBusiness.UpdateMTInfo(submit);
            Assert.Equal(submit.RespMsgID, Scalar("SELECT MSGID FROM SMS_MT WHERE GUID=@p0", guid));
            Assert.Equal(0, Scalar("SELECT SUBMIT_RESULT FROM SMS_MT WHERE GUID=@p0", guid));
            // The update itself sets the actual send time, so only its type is checked.
            Assert.IsType<DateTime>(Scalar("SELECT FACT_DOWN_TIME FROM SMS_MT WHERE GUID=@p0", guid));

            // A report is matched on its message id together with the number: a wrong number
            // updates nothing and returns false.
            Assert.False(MTBusiness.UpdateMTInfo(new ReportInfo(submit.RespMsgID, "DELIVRD", true, "2612141010", DateTime.Now, "13900000000")));
            Assert.True(MTBusiness.UpdateMTInfo(new ReportInfo(submit.RespMsgID, "DELIVRD", true, "2612141010", DateTime.Now, number)));
            Assert.Equal("DELIVRD", Scalar("SELECT REPORT_STAT FROM SMS_MT WHERE GUID=@p0", guid));
            // An empty number matches on the message id alone, and a failed delivery stores "0" in
            // REPORT_SUCCESS.
            Assert.True(MTBusiness.UpdateMTInfo(new ReportInfo(submit.RespMsgID, "UNDELIV", false, "2612141011", DateTime.Now, "")));
            Assert.Equal("0", Scalar("SELECT REPORT_SUCCESS FROM SMS_MT WHERE GUID=@p0", guid));
        }

        [Fact]
        public void AddMOInfoStoresTheMessage()
        {
            string guid = Guid.NewGuid().ToString();
            MOBusiness.AddMOInfo(new MOInfo(guid, 1234567890123UL, DateTime.Now, "10661234", "HELP", "13900000002", 2, "上行内容", "L1", "SGIP01"));
            Assert.Equal("上行内容", Scalar("SELECT SMS_CONTENT FROM sms_mo_wait WHERE GUID=@p0", guid));
            // The unsigned message id is stored as its decimal text.
            Assert.Equal("1234567890123", Scalar("SELECT MSGID FROM sms_mo_wait WHERE GUID=@p0", guid));
            Assert.Equal("SGIP01", Scalar("SELECT OUT_GATEWAY_ID FROM sms_mo_wait WHERE GUID=@p0", guid));
        }

        [Fact]
        public void TestDBReturnsTheServerTime()
        {
            // The database clock and the test's clock must agree to within a minute.
            Assert.True(Math.Abs((DBTestBusiness.TestDB() - DateTime.Now).TotalMinutes) < 1);
        }
    }
}
