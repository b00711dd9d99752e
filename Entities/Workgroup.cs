/*
 * Holds one workgroup record (id, name, priority string, remark and enabled flag) behind unchecked
 * get/set properties, with a constructor that gives each a non-null default.
 */
namespace Entities
{
    public class Workgroup
    {
        private int _wg_id;
        private string _wg_name;
        private string _wg_priority;
        private string _wg_remark;
        private int _wg_enabled;
        public Workgroup()
        {
            Wg_Id = 0;
            Wg_Name = "";
            // This is the same default as UserInfo.Priority: "0" left-padded to 100 characters,
            // all '0'.
            Wg_Priority = "0".PadLeft(100, '0');
            Wg_Remark = "";
            // Starts enabled at 1, while Wg_Id starts at 0. The setters accept any int, so values
            // other than 0 and 1 are stored unchanged.
            Wg_Enabled = 1;
        }
        public int Wg_Id
        {
            get
            {
                return _wg_id;
            }
            set
            {
                _wg_id = value;
            }
        }
        public string Wg_Name
        {
            get
            {
                return _wg_name;
            }
            set
            {
                _wg_name = value;
            }
        }
        public string Wg_Priority
        {
            get
            {
                return _wg_priority;
            }
            set
            {
                _wg_priority = value;
            }
        }
        public string Wg_Remark
        {
            get
            {
                return _wg_remark;
            }
            set
            {
                _wg_remark = value;
            }
        }

        public int Wg_Enabled
        {
            get
            {
                return _wg_enabled;
            }
            set
            {
                _wg_enabled = value;
            }
        }
    }
        
}
