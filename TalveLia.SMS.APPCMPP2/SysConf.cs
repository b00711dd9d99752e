/*
 * Loads application settings from app.config into a lazily created singleton and writes changed
 * settings back. Instance reads every key on first access, converting numbers and filling
 * defaults; later accesses return that same object. Each setter except DBConnstr updates the field
 * and then calls UpdateConfValue with the same key the loader read. Values are cached, so the file
 * is not read again while the process runs.
 */
using System;
using Common;

namespace TalveLia.SMS.APPCMPP2
{
    internal class SysConf
    {
        /// <summary>
        /// Both paths are relative to the process's current directory.
        /// </summary>
        internal static readonly string AppFile = ".\\app.config";
        internal static readonly string LogFilePath = ".\\Syslog\\";

        /// <summary>
        /// Created on the first read of Instance and never replaced afterwards.
        /// </summary>
        private static SysConf _instance;
        private string _spcode;
        private string _spid;
        private string _passwd;
        private string _serverip;
        private int _serverport;
        private string _dbConnstr;
        private string _dbSource;
        private string _initialCatalog;
        private string _dbUserID;
        private string _dbPassWD;
        private int _msgListBoxMaxRow;
        private int _mtLimit;
        private int _currentMsgLevel;
        private int _slidingWindowSize;
        private int _reSubmitInterval;
        private int _activeTestInterval;
        private bool _autoConnection;
        private string _programId;

        internal static SysConf Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SysConf();
                    _instance._spcode = Common.AppConfiguration.GetConfValue(AppFile, "SPCODE");
                    _instance._spid = Common.AppConfiguration.GetConfValue(AppFile, "SPID");
                    _instance._passwd = Common.AppConfiguration.GetConfValue(AppFile, "PASSWD");
                    _instance._serverip = Common.AppConfiguration.GetConfValue(AppFile, "ServerIP");
                    // Numeric keys go through StrToInt with a default as the second argument: 0
                    // for the port, 100 rows, 10 for MTLimit and SlidingWindowSize, Msg (2) for
                    // the level, and 30 seconds for both intervals.
                    _instance._serverport = Common.Utils.StrToInt(Common.AppConfiguration.GetConfValue(AppFile, "ServerPort"), 0);
                    _instance._dbSource = Common.AppConfiguration.GetConfValue(AppFile, "DBSource");
                    _instance._initialCatalog = Common.AppConfiguration.GetConfValue(AppFile, "InitialCatalog");
                    _instance._dbUserID = Common.AppConfiguration.GetConfValue(AppFile, "DBUserID");
                    _instance._dbPassWD = Common.AppConfiguration.GetConfValue(AppFile, "DBPassWD");
                    _instance._msgListBoxMaxRow = Common.Utils.StrToInt(Common.AppConfiguration.GetConfValue(AppFile, "MsgListBoxMaxRow"), 100);
                    _instance._mtLimit = Common.Utils.StrToInt(Common.AppConfiguration.GetConfValue(AppFile, "MTLimit"), 10);
                    _instance._currentMsgLevel = Common.Utils.StrToInt(Common.AppConfiguration.GetConfValue(AppFile, "CurrentMsgLevel"), (int)MsgLevel.Msg);
                    _instance._slidingWindowSize = Common.Utils.StrToInt(Common.AppConfiguration.GetConfValue(AppFile, "SlidingWindowSize"), 10);
                    _instance._reSubmitInterval = Common.Utils.StrToInt(Common.AppConfiguration.GetConfValue(AppFile, "ReSubmitInterval"), 30);
                    _instance._activeTestInterval = Common.Utils.StrToInt(Common.AppConfiguration.GetConfValue(AppFile, "ActiveTestInterval"), 30);
                    // AutoConnection starts as true. Only a value that upper-cases to "FALSE"
                    // turns it off, so an empty or misspelled entry leaves it on.
                    _instance._autoConnection = true;
                    if (Common.AppConfiguration.GetConfValue(AppFile, "AutoConnection").ToUpper() == "FALSE")
                    {
                        _instance._autoConnection = false;
                    }
                    _instance._programId = Common.AppConfiguration.GetConfValue(AppFile, "ProgramID");
                    // An empty ProgramID becomes "1" in memory; the file is left unchanged.
                    if (_instance._programId.Length <= 0)
                    {
                        _instance._programId = "1";
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 服务代码
        /// </summary>
        internal string SpCode
        {
            get { return _spcode; }
            set
            {
                _spcode = value;
                // Every assignment costs a config-file write, even when the value is unchanged.
                Common.AppConfiguration.UpdateConfValue(AppFile, "SPCODE", _spcode);
            }
        }

        /// <summary>
        /// 企业代码
        /// </summary>
        internal string SPID
        {
            get { return _spid; }
            set
            {
                _spid = value;
                Common.AppConfiguration.UpdateConfValue(AppFile, "SPID", _spid);
            }
        }

        /// <summary>
        /// 密码
        /// </summary>
        internal string PASSWD
        {
            get { return _passwd; }
            set
            {
                _passwd = value;
                Common.AppConfiguration.UpdateConfValue(AppFile, "PASSWD", _passwd);
            }
        }

        /// <summary>
        ///ibp服务器IP
        /// </summary>
        internal string ServerIP
        {
            get { return _serverip; }
            set
            {
                _serverip = value;
                Common.AppConfiguration.UpdateConfValue(AppFile, "ServerIP", _serverip);
            }
        }

        /// <summary>
        /// ibp服务器端口
        /// </summary>
        internal int ServerPort
        {
            get { return _serverport; }
            set
            {
                _serverport = value;
                // Numbers are written with ToString and read back through StrToInt on the next
                // load.
                Common.AppConfiguration.UpdateConfValue(AppFile, "ServerPort", _serverport.ToString());
            }
        }

        /// <summary>
        /// Database DataSource
        /// </summary>
        internal string DBConnstr
        {
            // Neither loaded nor saved: it stays null until assigned and exists only in memory.
            get { return _dbConnstr; }
            set
            {
                _dbConnstr = value;
            }
        }

        internal string DBSource
        {
            get { return _dbSource; }
            set
            {
                _dbSource = value;
                // Assigning null stores it and then throws NullReferenceException from ToString
                // before the file is written; the same holds for the three DB setters below.
                AppConfiguration.UpdateConfValue(AppFile, "DBSource", _dbSource.ToString());
            }
        }

        internal string InitialCatalog
        {
            get { return _initialCatalog; }
            set
            {
                _initialCatalog = value;
                AppConfiguration.UpdateConfValue(AppFile, "InitialCatalog", _initialCatalog.ToString());
            }
        }

        internal string DBUserID
        {
            get { return _dbUserID; }
            set
            {
                _dbUserID = value;
                AppConfiguration.UpdateConfValue(AppFile, "DBUserID", _dbUserID.ToString());
            }
        }

        internal string DBPassWD
        {
            get { return _dbPassWD; }
            set
            {
                _dbPassWD = value;
                AppConfiguration.UpdateConfValue(AppFile, "DBPassWD", _dbPassWD.ToString());
            }
        }

        /// <summary>
        /// 消息列表最大数
        /// </summary>
        internal int MsgListBoxMaxRow
        {
            get { return _msgListBoxMaxRow; }
            set
            {
                _msgListBoxMaxRow = value;
                // No range is checked, so 0 or a negative count is persisted as given.
                Common.AppConfiguration.UpdateConfValue(AppFile, "MsgListBoxMaxRow", _msgListBoxMaxRow.ToString());
            }
        }

        /// <summary>
        /// 流控限制
        /// </summary>
        internal int MTLimit
        {
            get { return _mtLimit; }
            set
            {
                _mtLimit = value;
                // The value is read only when a SubmitThread is built from it; changing it here
                // doesn't alter a thread that already exists.
                Common.AppConfiguration.UpdateConfValue(AppFile, "MTLimit", _mtLimit.ToString());
            }
        }

        /// <summary>
        /// 当前日志等级
        /// </summary>
        internal int CurrentMsgLevel
        {
            get { return _currentMsgLevel; }
            set
            {
                _currentMsgLevel = value;
                // Stored as the int of a MsgLevel value, for example 3 for Debug; any int is
                // accepted.
                Common.AppConfiguration.UpdateConfValue(AppFile, "CurrentMsgLevel", _currentMsgLevel.ToString());
            }
        }

        /// <summary>
        /// 滑动窗口大小
        /// </summary>
        internal int SlidingWindowSize
        {
            get { return _slidingWindowSize; }
            set
            {
                _slidingWindowSize = value;
                // Written as given, with no lower bound. A size no larger than the number of
                // outstanding messages leaves SubmitThread with no free slots.
                Common.AppConfiguration.UpdateConfValue(AppFile, "SlidingWindowSize", _slidingWindowSize.ToString());
            }
        }

        /// <summary>
        /// 重发间隔(单位秒)
        /// </summary>
        internal int ReSubmitInterval
        {
            get { return _reSubmitInterval; }
            set
            {
                _reSubmitInterval = value;
                // Kept in seconds; SubmitThread converts the value it receives to milliseconds.
                Common.AppConfiguration.UpdateConfValue(AppFile, "ReSubmitInterval", _reSubmitInterval.ToString());
            }
        }

        /// <summary>
        /// 链路检测间隔(单位秒)
        /// </summary>
        internal int ActiveTestInterval
        {
            get { return _activeTestInterval; }
            set
            {
                _activeTestInterval = value;
                // Kept in seconds, like ReSubmitInterval.
                Common.AppConfiguration.UpdateConfValue(AppFile, "ActiveTestInterval", _activeTestInterval.ToString());
            }
        }

        /// <summary>
        /// 是否自动连接
        /// </summary>
        internal bool AutoConnection
        {
            get { return _autoConnection; }
            set
            {
                _autoConnection = value;
                // bool.ToString writes "True" or "False", and the loader's upper-case comparison
                // reads "False" back as false.
                Common.AppConfiguration.UpdateConfValue(AppFile, "AutoConnection", _autoConnection.ToString());
            }
        }

        /// <summary>
        /// 程序ID
        /// </summary>
        internal string ProgramID
        {
            get { return _programId; }
            set
            {
                _programId = value;
                // Unlike the loader, this setter keeps an empty value, so an empty ID is saved and
                // becomes "1" only on the next load.
                Common.AppConfiguration.UpdateConfValue(AppFile, "ProgramID", _programId);
            }
        }
    }
}
