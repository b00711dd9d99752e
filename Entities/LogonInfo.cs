/*
 * Holds one logon record as a plain data object: an integer key, an identifier, logon and logout
 * times, the client address, machine name, session string and two further text fields. Each member
 * is a private field behind a get/set property with no checks. Nothing is validated, converted or
 * kept consistent between members, so any rule such as logout coming after logon must be enforced
 * by callers.
 */
using System;

namespace Entities
{
    public class LogonInfo
    {
        private int _uuid;
        private string _logonid;
        /// <summary>
        /// Both times are nullable, so an instance can carry a logon with no logout, or neither.
        /// With no constructor declared, each time starts as null.
        /// </summary>
        private DateTime? _logontime;
        private DateTime? _logouttime;
        private string _logonip;
        private string _logon_pcname;
        private string _logon_sessionid;
        private string _active_info;
        private string _online_path;
        /// <summary>
        /// Uuid starts at the language default of 0. The string members start as null rather than
        /// empty, unlike the strings set by the constructors of UnitInfo and UserInfo.
        /// </summary>
        public int Uuid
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
        public string LogonId
        {
            get
            {
                return _logonid;
            }
            set
            {
                _logonid = value;
            }
        }
        public DateTime? LogonTime
        {
            get
            {
                return _logontime;
            }
            set
            {
                _logontime = value;
            }
        }
        public DateTime? LogoutTime
        {
            get
            {
                return _logouttime;
            }
            set
            {
                _logouttime = value;
            }
        }
        public string Logon_Pcname
        {
            get
            {
                return _logon_pcname;
            }
            set
            {
                _logon_pcname = value;
            }
        }
        public string LogonIp
        {
            get
            {
                return _logonip;
            }
            set
            {
                _logonip = value;
            }
        }
        public string Logon_Sessionid
        {
            get
            {
                return _logon_sessionid;
            }
            set
            {
                _logon_sessionid = value;
            }
        }
        public string Active_Info
        {
            get
            {
                return _active_info;
            }
            set
            {
                _active_info = value;
            }
        }
        public string Online_Path
        {
            get
            {
                return _online_path;
            }
            set
            {
                _online_path = value;
            }
        }
    }
}
