/*
 * Reads workgroups from WorkGroupFactory DataTables into Workgroup objects, and forwards count,
 * add, name-check, delete and update calls to the factory as they are.
 */
using System.Collections.Generic;
using System.Data;
using Entities;
using Factory;
using Common;

namespace Business
{
    public class  WorkGroupBusiness
    {
        public static List<Workgroup> GetEntityList(int pagesize, int pageindex)
        {
            List<Workgroup> ret = new List<Workgroup>();
            // The paging values pass to the factory unchanged, and an empty table yields an empty
            // list.
            DataTable dt = WorkGroupFactory.GetWorkGroupList(pagesize,pageindex);
            foreach(DataRow row in dt.Rows)
            {
                Workgroup wg = new Workgroup();
                wg.Wg_Id=Utils.StrToInt( row["WG_ID"].ToString(),0);
                wg.Wg_Name=row["WG_NAME"].ToString();
                // WG_PRIORITY is kept as a string, while WG_ID and WG_ENABLED fall back to 0 when
                // they are not numeric.
                wg.Wg_Priority=row["WG_PRIORITY"].ToString();
                wg.Wg_Remark=row["WG_REMARK"].ToString();
                wg.Wg_Enabled=Utils.StrToInt( row["WG_ENABLED"].ToString(), 0);
                ret.Add(wg);
            }
            return ret;
        }

        public static Workgroup GetEntityByID(int id)
        {
            DataTable dt = WorkGroupFactory.GetWorkGroupByID(id);
            Workgroup wg=null;
            // Every row replaces wg, so the result is null for no rows and the last row when there
            // are several.
            foreach (DataRow row in dt.Rows)
            {
                wg = new Workgroup();
                wg.Wg_Id = Utils.StrToInt(row["WG_ID"].ToString(), 0);
                wg.Wg_Name = row["WG_NAME"].ToString();
                wg.Wg_Priority = row["WG_PRIORITY"].ToString();
                wg.Wg_Remark = row["WG_REMARK"].ToString();
                wg.Wg_Enabled = Utils.StrToInt(row["WG_ENABLED"].ToString(), 0);
            }
            return wg;
        }

        public static int Count()
        {
          return WorkGroupFactory.CountWorkGroup();
        }

        public static void AddEntity( Workgroup wg)
        {
            WorkGroupFactory.AddWorkGroup(wg);
        }

        /// <summary>
        /// Unlike UnitInfoBusiness.IsExist, which takes a whole entity, this checks by name alone.
        /// </summary>
        public static bool IsExist(string name)
        {
            return WorkGroupFactory.ExistWorkGroupByName(name);
        }

        /// <summary>
        /// Nothing is returned here, so callers cannot tell whether a row was removed.
        /// </summary>
        public static void DeleteEntityByID(int id)
        {
            WorkGroupFactory.DeleteWorkGroupByID(id);
        }

        public static void UpdateEntity(Workgroup wg)
        { 
            WorkGroupFactory.UpdateWorkGroup(wg);
        }
    }
}
