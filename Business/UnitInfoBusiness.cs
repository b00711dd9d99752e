/*
 * Maps unit-table rows fetched by UnitInfoFactory to UnitInfo objects, and passes count, add,
 * update, existence and delete calls through to the factory unchanged. Each of the three read
 * methods writes out the same column-to-property mapping, so a column change must be made in all
 * three.
 */
using System.Collections.Generic;
using Factory;
using Entities;
using System.Data;
using Common;

namespace Business
{
    public class UnitInfoBusiness
    {

        public static List<UnitInfo> GetEntityList(int pagesize, int pageindex)
        {
            List<UnitInfo> ret = new List<UnitInfo>();
            // pagesize and pageindex go to the factory unchanged, and the list is empty when no
            // rows come back.
            DataTable dt = UnitInfoFactory.GetUnitList(pagesize, pageindex);
            foreach (DataRow row in dt.Rows)
            {
                UnitInfo unit = new UnitInfo();
                // Numeric columns go through StrToInt with default 0, so a NULL or non-numeric
                // UNITID, SUPERID, UNITSORT, UNITLEVEL or ENABLED reads as 0.
                unit.UnitId = Utils.StrToInt(row["UNITID"].ToString(), 0);
                unit.UnitName = row["UNITNAME"].ToString();
                unit.SuperId = Utils.StrToInt(row["SUPERID"].ToString(), 0);
                unit.District = row["DISTRICT"].ToString();
                unit.UnitSort = Utils.StrToInt(row["UNITSORT"].ToString(), 0);
                unit.UnitLevel = Utils.StrToInt(row["UNITLEVEL"].ToString(), 0);
                unit.Remark = row["REMARK"].ToString();
                unit.Enabled = Utils.StrToInt(row["ENABLED"].ToString(), 0);
                ret.Add(unit);
            }
            return ret;
        }

        public static UnitInfo GetEntityByID(int id)
        {
            DataTable dt = UnitInfoFactory.GetUnitByID(id);
            UnitInfo unit = null;
            // Each row overwrites unit, so with several rows the last one wins, and with none the
            // method returns null.
            foreach (DataRow row in dt.Rows)
            {
                unit = new UnitInfo();
                unit.UnitId = Utils.StrToInt(row["UNITID"].ToString(), 0);
                unit.UnitName = row["UNITNAME"].ToString();
                unit.SuperId = Utils.StrToInt(row["SUPERID"].ToString(), 0);
                unit.District = row["DISTRICT"].ToString();
                unit.UnitSort = Utils.StrToInt(row["UNITSORT"].ToString(), 0);
                unit.UnitLevel = Utils.StrToInt(row["UNITLEVEL"].ToString(), 0);
                unit.Remark = row["REMARK"].ToString();
                unit.Enabled = Utils.StrToInt(row["ENABLED"].ToString(), 0);
            }
            return unit;
        }

        public static UnitInfo GetEntityByName(string name)
        {
            // Follows the same rule as GetEntityByID: it returns null when no row matches the name
            // and the last row when several do.
            DataTable dt = UnitInfoFactory.GetUnitByName(name);
            UnitInfo unit = null;
            foreach (DataRow row in dt.Rows)
            {
                unit = new UnitInfo();
                unit.UnitId = Utils.StrToInt(row["UNITID"].ToString(), 0);
                unit.UnitName = row["UNITNAME"].ToString();
                unit.SuperId = Utils.StrToInt(row["SUPERID"].ToString(), 0);
                unit.District = row["DISTRICT"].ToString();
                unit.UnitSort = Utils.StrToInt(row["UNITSORT"].ToString(), 0);
                unit.UnitLevel =Utils.StrToInt( row["UNITLEVEL"].ToString(), 0);
                unit.Remark = row["REMARK"].ToString();
                unit.Enabled = Utils.StrToInt(row["ENABLED"].ToString(), 0);
            }
            return unit;
        }

        public static int Count()
        {
            return UnitInfoFactory.CountUnit();
        }

        public static void AddEntity(UnitInfo unit)
        {
            UnitInfoFactory.AddUnit(unit);
        }

        public static void UpdateEntity(UnitInfo unit)
        { 
            UnitInfoFactory.UpdateUnit(unit);
        }

        /// <summary>
        /// Passes the whole UnitInfo, so UnitInfoFactory.ExistUnit decides which of its fields
        /// determine existence.
        /// </summary>
        public static bool IsExist(UnitInfo unit)
        {
            return UnitInfoFactory.ExistUnit(unit);
        }

        public static void DeleteEntityByID(int id)
        {
            UnitInfoFactory.DeleteUnitById(id);
        }
    }
}
