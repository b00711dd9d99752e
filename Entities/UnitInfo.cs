/*
 * Holds one unit record: ids, name, district, sort order, level, remark and two integer flags, all
 * behind unchecked get/set properties. The constructor gives every member a non-null starting
 * value, so a new instance can be used or stored before any property is set.
 */
namespace Entities
{
    public class UnitInfo
    {
        private int _unitid;
        private string _unitname;
        private int _superid;
        private string _district;
        private int _unitsort;
        private int _unitlevel;
        private string _remark;
        private int _enabled;
        private int _status;
        /// <summary>
        /// Strings start as "" rather than null, so string operations on a fresh instance do not
        /// fail. All ints start at 0 except Enabled, which starts at 1.
        /// </summary>
        public UnitInfo()
        {
            Enabled = 1;
            District = "";
            Remark = "";
            SuperId = 0;
            UnitId = 0;
            UnitLevel = 0;
            UnitName = "";
            UnitSort = 0;
            // Status is set through its field instead of its setter, while the other assignments
            // go through their properties. Any logic later added to the Status setter would
            // therefore not run here.
            _status = 0;
        }
        public int UnitId
        {
            get
            {
                return _unitid;
            }
            set
            {
                _unitid = value;
            }
        }
        public string UnitName
        {
            get
            {
                return _unitname;
            }
            set
            {
                _unitname = value;
            }
        }
        public int SuperId
        {
            get
            {
                return _superid;
            }
            set
            {
                _superid = value;
            }
        }
        public string District
        {
            get
            {
                return _district;
            }
            set
            {
                _district = value;
            }
        }
        public int UnitSort
        {
            get
            {
                return _unitsort;
            }
            set
            {
                _unitsort = value;
            }
        }
        public int UnitLevel
        {
            get
            {
                return _unitlevel;
            }
            set
            {
                _unitlevel = value;
            }
        }
        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                _remark = value;
            }
        }
        /// <summary>
        /// The setter takes any int, so Enabled is not limited to 0 and 1 even though the
        /// constructor uses 1.
        /// </summary>
        public int Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }
        public int Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }
    }
}
