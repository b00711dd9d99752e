/*
 * Static layer between callers and ModuleFactory that holds no state. The list and single-record
 * reads copy the M_ID, M_NAME, M_CAPTION, M_BIT and M_REMARK columns by name from the factory's
 * DataTable or IDataReader into ModuleInfo objects. The add, update, existence and delete calls
 * are passed to the factory unchanged.
 */
using System.Collections.Generic;
using Entities;
using System.Data;
using Factory;
using Common;

namespace Business
{
    public class ModuleBusiness
    {
        /// <summary>
        /// Maps one page of modules; a missing or non-numeric bit value becomes -1.
        /// </summary>
        public static List<ModuleInfo> GetEntityList(int pagesize, int pageindex)
        {
            List<ModuleInfo> ret = new List<ModuleInfo>();
            // Paging is left to the factory; this method only maps whatever rows the table holds.
            DataTable dt = ModuleFactory.GetModuleList(pagesize, pageindex);
            foreach (DataRow row in dt.Rows)
            {
                ModuleInfo module = new ModuleInfo();
                module.Id=row["M_ID"].ToString();
                module.Name=row["M_NAME"].ToString();
                module.Caption=row["M_CAPTION"].ToString();
                module.Bit=Utils.StrToInt(row["M_BIT"].ToString(), -1);
                module.Remark = row["M_REMARK"].ToString();
                ret.Add(module);
            }
            return ret;
        }

        public static void AddEntity(ModuleInfo module)
        {
            ModuleFactory.AddModule(module);
        }

        public static void UpdateEntity(ModuleInfo module)
        {
            ModuleFactory.UpdateModule(module);
        }

        /// <summary>
        /// The whole entity is passed, so ModuleFactory.ExistModule decides which fields count for
        /// existence.
        /// </summary>
        public static bool IsExist(ModuleInfo module)
        {
            return ModuleFactory.ExistModule(module);
        }

        public static void DeleteEntityByID(string id)
        {
            ModuleFactory.DeleteModuleByID(id);
        }


        public static ModuleInfo GetModuleByID(string id)
        {
            // Stays null when the reader yields no row, so callers must check for null before use.
            ModuleInfo module = null;
            // Only the first row is read; closing the reader closes its connection.
            using (IDataReader dr= ModuleFactory.GetModuleByID(id))
            {
                if (dr.Read())
                {
                    module = new ModuleInfo();
                    // Column names must stay the same as in GetEntityList, or the two reads return
                    // differently filled entities.
                    module.Id = dr["M_ID"].ToString();
                    module.Name = dr["M_NAME"].ToString();
                    module.Caption = dr["M_CAPTION"].ToString();
                    module.Bit = Utils.StrToInt(dr["M_BIT"].ToString(), -1);
                    module.Remark = dr["M_REMARK"].ToString();
                }
            }
            return module;
        }
    }
}
