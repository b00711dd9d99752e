/*
 * Holds one user record: identity keys, names, phone, fax and e-mail fields, login fields, a
 * priority string, a workgroup number, last-login data, online fields and free-text fields. Every
 * property is a plain get/set over its private field, with no validation. The constructor sets
 * each of the 23 properties, so no string is null and the two timestamps share one clock reading.
 * Callers then overwrite whatever they know.
 */
using System;

namespace Entities
{
    public class UserInfo
    {
        /// <summary>
        /// UUID is a string here while Wg_UUID is an int, so one cannot be assigned to the other
        /// without a conversion.
        /// </summary>
        private string _uuid;
        private int _userid;
        private string _username;
        private string _pinyin;
        private string _gender;
        private DateTime _systemtime;
        private int _unitid;
        private string _officenumber;
        private string _mobile;
        private string _fax;
        private string _email;
        private string _loginid;
        private string _passwd;
        private string _priority;
        private int _wg_uuid;
        private DateTime _lastlogintime;
        private string _lastloginip;
        private int _enabled;
        private string _onlineflag;
        private string _onlineipaddr;
        private string _validate;
        private string _license;
        private string _remark;
        /// <summary>
        /// Assignments go through the property setters. Their order matters only for SystemTime,
        /// which must come after Lastlogintime because it copies that value.
        /// </summary>
        public UserInfo()
        {
            Email = "";
            // Enabled is the only int given a non-zero default, 1, matching UnitInfo.Enabled and
            // Workgroup.Wg_Enabled.
            Enabled = 1;
            Fax = "";
            // Gender is a string that starts as "1" rather than empty. Nothing in this class
            // interprets the value.
            Gender = "1";
            Lastloginip = "";
            // DateTime.Now is read once here and SystemTime below copies it, so a new instance has
            // both timestamps exactly equal. Two separate Now calls could differ.
            Lastlogintime = DateTime.Now;
            License = "";
            LoginId = "";
            Mobile = "";
            OfficeNumber = "";
            OnlineFlag = "";
            Onlineipaddr = "";
            Passwd = "";
            PinYin = "";
            // PadLeft(100, '0') pads the one-character "0" on the left to a total width of 100,
            // giving a string of 100 '0' characters. Workgroup.Wg_Priority gets the identical
            // default.
            Priority = "0".PadLeft(100, '0');
            Remark = "";
            // DateTime is a value type, so this copies the value, and setting Lastlogintime later
            // does not change SystemTime.
            SystemTime = Lastlogintime ;
            UnitId = 0;
            UserId = 0;
            UserName = "";
            UUID = "";
            Validate = "";
            Wg_UUID = 0;
        }
        public string UUID
        {
            get
            {
                return _uuid;
            }
            set
            {
                _uuid = value;
            }
        }
        public int UserId
        {
            get
            {
                return _userid;
            }
            set
            {
                _userid = value;
            }
        }
        public string UserName
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
            }
        }
        public string PinYin
        {
            get
            {
                return _pinyin;
            }
            set
            {
                _pinyin = value;
            }
        }
        public string Gender
        {
            get
            {
                return _gender;
            }
            set
            {
                _gender = value;
            }
        }
        public DateTime SystemTime
        {
            get
            {
                return _systemtime;
            }
            set
            {
                _systemtime = value;
            }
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
        public string OfficeNumber
        {
            get
            {
                return _officenumber;
            }
            set
            {
                _officenumber = value;
            }
        }
        public string Mobile
        {
            get
            {
                return _mobile;
            }
            set
            {
                _mobile = value;
            }
        }
        public string Fax
        {
            get
            {
                return _fax;
            }
            set
            {
                _fax = value;
            }
        }
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
            }
        }
        public string LoginId
        {
            get
            {
                return _loginid;
            }
            set
            {
                _loginid = value;
            }
        }
        public string Passwd
        {
            get
            {
                return _passwd;
            }
            set
            {
                _passwd = value;
            }
        }
        /// <summary>
        /// There is no length or content check. After construction Priority is 100 characters long,
        /// but the setter accepts any string, including null or a shorter one.
        /// </summary>
        public string Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                _priority = value;
            }
        }
        public int Wg_UUID
        {
            get
            {
                return _wg_uuid;
            }
            set
            {
                _wg_uuid = value;
            }
        }
        /// <summary>
        /// Both DateTime properties here are non-nullable, unlike the times in LogonInfo, so they
        /// always hold a value. The constructor gives them the current time rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime Lastlogintime
        {
            get
            {
                return _lastlogintime;
            }
            set
            {
                _lastlogintime = value;
            }
        }
        public string Lastloginip
        {
            get
            {
                return _lastloginip;
            }
            set
            {
                _lastloginip = value;
            }
        }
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
        public string OnlineFlag
        {
            get
            {
                return _onlineflag;
            }
            set
            {
                _onlineflag = value;
            }
        }
        public string Onlineipaddr
        {
            get
            {
                return _onlineipaddr;
            }
            set
            {
                _onlineipaddr = value;
            }
        }
        public string Validate
        {
            get
            {
                return _validate;
            }
            set
            {
                _validate = value;
            }
        }
        public string License
        {
            get
            {
                return _license;
            }
            set
            {
                _license = value;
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
    }
}
