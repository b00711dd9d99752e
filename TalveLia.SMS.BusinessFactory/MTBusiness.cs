/*
 * Moves outgoing messages through per-carrier wait queues, where ismg 1, 2 or 3 picks the queue on
 * each call. GetMTWaitList reads up to rows pending entries into MTWaitInfo objects, then updates
 * every fetched entry with out_gateway_id. DeleteMTWait removes one entry by Guid. The other
 * methods hand submit and report records straight to the data layer. Failures are rethrown as new
 * Exceptions that keep a bracketed stage tag and only the original message.
 */
using TalveLia.SMS.Entity;
using Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TalveLia.SMS.BusinessFactory
{
	public class MTBusiness
	{
		/// <param name="ismg">1移动 2联通 3电信 </param>
        public static List<MTWaitInfo> GetMTWaitList(int rows, int ismg, string out_gateway_id)
        {
			List<MTWaitInfo> result = null;
			DataTable dt = null;
			try
			{
				// An ismg other than 1, 2 or 3 leaves dt null, so the method returns an empty list
				// and updates nothing.
				switch (ismg) //1移动 2联通 3电信 
				{
					case 1:
						dt = DBFactory.MTFactory.GetItemList_MTWait_CM(rows);
						break;
					case 2:
						dt = DBFactory.MTFactory.GetItemList_MTWait_CU(rows);
						break;
					case 3:
						dt = DBFactory.MTFactory.GetItemList_MTWait_TEL(rows);
						break;
				}

			}
			catch (Exception ex)
			{
				throw new Exception("[MTBusiness.GetMTWaitList_1] " + ex.Message);
			}
			result = dt == null ? new List<MTWaitInfo>() : new List<MTWaitInfo>(dt.Rows.Count);
			if (dt != null)
			{
				foreach (DataRow row in dt.Rows)
				{
					// A row that fails to convert throws out of the whole method before the update
					// loop runs, so no entry is updated.
					try
					{
						// Every field except SMS_CONTENT is trimmed, so the message text keeps its
						// leading and trailing spaces.
						string guid = row["GUID"].ToString().Trim();
						string long_serv_no = row["LONG_SERV_NO"].ToString().Trim();
						string serv_code = row["SERV_CODE"].ToString().Trim();
						string mobileNo = row["MOBILE_NO"].ToString().Trim();
						int mobileNoType = Utils.StrToInt(row["MOBILE_NO_TYPE"].ToString().Trim(), 1);
						string feeType = row["FEE_TYPE"].ToString().Trim();
						string fee = row["FEE"].ToString().Trim();
						string smsContent = row["SMS_CONTENT"].ToString();
						string linkId = row["LINK_ID"].ToString().Trim();
						string wapurl = row["WAPURL"].ToString().Trim();
						uint msgsum = (uint)Utils.StrToInt(row["MSGSUM"].ToString().Trim(), 1);
						uint msgsub = (uint)Utils.StrToInt(row["MSGSUB"].ToString().Trim(), 1);
						MTWaitInfo item = new MTWaitInfo(guid, long_serv_no, serv_code, mobileNo, mobileNoType, feeType, fee, smsContent, linkId, wapurl, msgsum, msgsub);
						result.Add(item);
					}
					catch (Exception ex)
					{
						throw new Exception("[MTBusiness.GetMTWaitList_2] " + ex.Message);
					}
				}
			}
			// Updates start only after every row has converted. If one update fails partway, the
			// earlier updates stay applied and the list is not returned.
			try
			{

				switch (ismg) //1移动 2联通 3电信 
				{
					case 1:
						foreach (MTWaitInfo item in result) //更新移动等待发送队列
							DBFactory.MTFactory.Update_MTWait_CM(item.Guid, out_gateway_id);
						break;
					case 2:
						foreach (MTWaitInfo item in result) //更新联通等待发送队列
							DBFactory.MTFactory.Update_MTWait_CU(item.Guid, out_gateway_id);
						break;
					case 3:
						foreach (MTWaitInfo item in result) //更新电信等待发送队列
							DBFactory.MTFactory.Update_MTWait_TEL(item.Guid, out_gateway_id);
						break;
				}
			}
			catch (Exception ex)
			{
				throw new Exception("[MTBusiness.GetMTWaitList_3] " + ex.Message);
			}
			return result;
		}
		/// <param name="ismg">1移动 2联通 3电信</param>
		public static void DeleteMTWait(MTWaitInfo mtwait, int ismg)
		{
			try
			{
				switch (ismg)
				{
					case 1:
						DBFactory.MTFactory.Delete_MTWait_CM(mtwait.Guid);
						break;
					case 2:
						DBFactory.MTFactory.Delete_MTWait_CU(mtwait.Guid);
						break;
					case 3:
						DBFactory.MTFactory.Delete_MTWait_TEL(mtwait.Guid);
						break;
				}
			}
			catch (Exception ex)
			{
				throw new Exception("[MTBusiness.DeleteMTWait] " + ex.Message);
			}
		}
		/// <param name="ismg">1移动 2联通 3电信 </param>
		public static void UpdateMTWait(string out_gateway_id, int ismg)
		{
			try
			{
				switch (ismg) //1移动 2联通 3电信 
				{
					case 1:
						DBFactory.MTFactory.Update_MTWait_CM_REPLACE(out_gateway_id, "");
						break;
					case 2:
						DBFactory.MTFactory.Update_MTWait_CU_REPLACE(out_gateway_id, "");
						break;
					case 3:
						DBFactory.MTFactory.Update_MTWait_TEL_REPLACE(out_gateway_id, "");
						break;
				}
			}
			catch (Exception ex)
			{
				throw new Exception("[MTBusiness.UpdateMTWait] " + ex.Message);
			}
		}
		public static void UpdateMTInfo(SubmitInfo submit)
		{
			try
			{
				DBFactory.MTFactory.UpdateMTInfo(submit);
			}
			catch (Exception ex)
			{
				throw new Exception("[MTBusiness.UpdateMTInfo1] " + ex.Message);
			}
		}

		public static bool UpdateMTInfo(ReportInfo report)
		{
			try
			{
				// Returns true only when the count from the data layer is above zero.
				return DBFactory.MTFactory.UpdateMTInfo(report) > 0;
			}
			catch (Exception ex)
			{
				throw new Exception("[MTBusiness.UpdateMTInfo2] " + ex.Message);
			}
		}

		public static void AddReportWait(ReportInfo report, int ismg)
		{
			try
			{
				DBFactory.MTFactory.AddReportWait(report, ismg);
			}
			catch (Exception ex)
			{
				throw new Exception("[MTBusiness.UpdateMTInfo2] " + ex.Message);
			}
		}

		public static Dictionary<int, string> SplitSmsIfOverLength(string smsContent)
		{
			Dictionary<int, string> retDict = new Dictionary<int, string>();

			// A text of up to 70 characters becomes one part under key 1.
			if (smsContent != null && smsContent.Length <= 70)
			{
				retDict.Add(1, smsContent);
				return retDict;
			}

			int i = -1, index = 0;
			// A null input skips both branches and yields an empty dictionary.
			if (smsContent != null)
			{
				// i is pre-incremented for each character, so the first character gets 0 and
				// character n falls in group n / 70. GroupBy keeps first-seen order, so the chunks
				// stay in sequence. For example, 150 characters give parts of 70, 70 and 10
				// characters under keys 1, 2 and 3.
				List<string> li = smsContent.GroupBy(x => ++i / 70).Select(g => new string(g.ToArray())).ToList();
				li.ForEach(s => retDict.Add(++index, s));
			}
			return retDict;
		}
	}
}
