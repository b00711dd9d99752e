/*
 * Passes notice add, update, delete and count calls straight to NoticeFactory, and turns the
 * DataTable page that NoticeFactory.GetList returns into a list of Notice objects, one for each
 * row.
 */
using System;
using System.Collections.Generic;
using Entities;
using System.Data;
using Factory;
using Common;

namespace Business
{
    public class NoticeBusiness
    {
        public static bool Add(Notice notice)
        {
            return NoticeFactory.Add(notice);
        }

        public static bool Update(Notice notice)
        {
            return NoticeFactory.Update(notice);
        }

        public static bool Del(int id)
        {
            return NoticeFactory.Del(id);
        }

        public static List<Notice> GetList(int pagesize, int pageindex)
        {
            List<Notice> list = new List<Notice>();
            Notice info = null;
            DataTable dt = NoticeFactory.GetList(pagesize, pageindex);

            foreach (DataRow row in dt.Rows)
            {
                info = new Notice();
                // A missing or non-numeric id becomes 0 and does not stop the loop.
                info.Id = Utils.StrToInt(row["id"],0);
                info.Title = row["title"].ToString();
                info.Content = row["content"].ToString();
                // addtime goes through its string form, so an empty or unparseable value makes
                // Convert.ToDateTime throw a FormatException, and the whole page fails.
                info.Addtime =Convert.ToDateTime( row["addtime"].ToString());
                list.Add(info);
            }
            return list;
        }

        public static int GetListCount()
        {
            return NoticeFactory.GetListCount();
        }
    }
}
