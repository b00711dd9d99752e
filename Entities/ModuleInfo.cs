/*
 * Plain data object for one module record. The constructor sets every string to empty and Bit to
 * zero, so no field is null when ModuleFactory turns the object into parameters.
 */
namespace Entities
{
    /// <summary>
    /// 模块：编号、名称、菜单分组、权限位、页面路径
    /// </summary>
    public class ModuleInfo
    {
        private string _id;
        private string _name;
        /// <summary>
        /// Sent as M_CAPTION, declared in ModuleFactory as VarChar with size 64.
        /// </summary>
        private string _caption;
        /// <summary>
        /// Sent as M_BIT, the column GetModuleList orders its pages by.
        /// </summary>
        private int _bit;
        private string _remark;
        public ModuleInfo()
        {
            Id = "";
            Name = "";
            Caption = "";
            Bit = 0;
            Remark = "";
        }
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }
        public int Bit
        {
            get { return _bit; }
            set { _bit = value; }
        }
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }
    }
}
