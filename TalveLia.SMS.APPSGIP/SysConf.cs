/*
 * Holds the program's settings in one lazily built object. The first read of Instance pulls each
 * key from AppFile through AppConfiguration.GetConfValue and converts numbers with Utils.StrToInt
 * or uint.TryParse, using fallbacks. Later reads return the stored fields. Each setter except
 * DBConnstr's assigns the field first and then passes the key constant and the value as text to
 * UpdateConfValue, so the in-memory value has already changed if that call throws. The key
 * constants at the end are shared by loading and saving, which keeps each property tied to one
 * entry in the file.
 */
using System;
using Common;

namespace TalveLia.SMS.APPSGIP
{
    /// <summary>
    /// Process-wide settings loaded from AppFile; every setter writes its value straight back to
    /// that file.
    /// </summary>
    class SysConf
    {
        #region 单例对象

        /// <summary>
        /// Null until Instance is first read. Nothing here reloads the values afterwards, so later
        /// edits to AppFile made by other means are not seen by this object.
        /// </summary>
        private static SysConf _instance;
        internal static SysConf Instance
        {
            get
            {
                // Lazy creation with no lock: two threads reaching this together could each build
                // and fill an instance.
                if (_instance == null)
                {
                    // _instance is set before its fields are filled. If any read below throws, it
                    // stays set with only the fields filled so far, and later calls return it
                    // without loading again. A thread that sees it non-null early can also read
                    // fields still at null, 0 or false.
                    _instance = new SysConf();

                    // String settings are taken as returned, so a missing key gives whatever
                    // GetConfValue returns for it.
                    _instance._spcode = AppConfiguration.GetConfValue(AppFile, SGIPSPCODE);
					_instance._spid = AppConfiguration.GetConfValue(AppFile, SGIPSPID);
					_instance._passwd = AppConfiguration.GetConfValue(AppFile, SGIPPASSWD);
                    _instance._localspid = AppConfiguration.GetConfValue(AppFile, SGIPLOCALSPID);
                    _instance._localpasswd = AppConfiguration.GetConfValue(AppFile, SGIPLOCALPASSWD);
                    _instance._feeMobile = AppConfiguration.GetConfValue(AppFile, SGIPFEEMOBILE);
                    
                    // Both addresses are kept as raw text with no parsing here, so a malformed
                    // value only shows up where it is used.
                    _instance._serverip = AppConfiguration.GetConfValue(AppFile, SGIPSERVERIP);
                    _instance._localip = AppConfiguration.GetConfValue(AppFile, SGIPLOCALIP);
                    // A port that is missing or not numeric becomes 0.
                    _instance._serverport = Utils.StrToInt(AppConfiguration.GetConfValue(AppFile, SGIPSERVERPORT), 0);
                    _instance._listenPort = Utils.StrToInt(AppConfiguration.GetConfValue(AppFile, SGIPLISTENPORT), 0);

                    _instance._dbSource = AppConfiguration.GetConfValue(AppFile, SGIPDBSOURCE);
                    _instance._initialCatalog = AppConfiguration.GetConfValue(AppFile, SGIPINITIALCATALOG);
                    _instance._dbUserID = AppConfiguration.GetConfValue(AppFile, SGIPDBUSERID);
                    _instance._dbPassWD = AppConfiguration.GetConfValue(AppFile, SGIPDBPASSWD);

                    // Numeric fallbacks: 100 list rows, 10 messages per batch and message level Msg.
                    _instance._msgListBoxMaxRow = Utils.StrToInt(AppConfiguration.GetConfValue(AppFile, SGIPMSGLISTBOXMAXROW), 100);
                    _instance._mtLimit = Utils.StrToInt(AppConfiguration.GetConfValue(AppFile, SGIPMTLIMIT), 10);
                    _instance._currentMsgLevel = Utils.StrToInt(AppConfiguration.GetConfValue(AppFile, SGIPCURRENTMSGLEVEL), (int)MsgLevel.Msg);

                    // Window size falls back to 10; both intervals fall back to 30 and are read as
                    // seconds by SubmitThread.
                    _instance._slidingWindowSize = Utils.StrToInt(AppConfiguration.GetConfValue(AppFile, SGIPSLIDINGWINDOWSIZE), 10);
                    _instance._reSubmitInterval = Utils.StrToInt(AppConfiguration.GetConfValue(AppFile, SGIPRESUBMITINTERVAL), 30);
                    _instance._terminateFreeInterval = Utils.StrToInt(AppConfiguration.GetConfValue(AppFile, SGIPTERMINATEFREEINTERVAL), 30);

					// A missing or bad value gives 1.
					uint srcNodeSequence;
					// uint.TryParse fails on null, empty, negative or non-numeric text. For
					// example, "12" gives 12, while "-5" or "abc" give 1. The text "0" parses and
					// is kept as 0, so the fallback covers only unparsable text, not zero.
					if (!uint.TryParse(AppConfiguration.GetConfValue(AppFile, SGIPSRCNODESEQUENCE), out srcNodeSequence))
					{
						srcNodeSequence = 1;
					}
					_instance._srcNodeSequence = srcNodeSequence;                                       

                    _instance._corpId = AppConfiguration.GetConfValue(AppFile, SGIPCORPID);
                    // Only the text "false" in any letter case turns auto-connection off; anything
                    // else leaves it on.
                    _instance._autoConnection = true;
                    // For example, "False", "FALSE" and "false" turn it off, while "0", "no" and
                    // an empty value leave it on.
                    if (AppConfiguration.GetConfValue(AppFile, SGIPAUTOCONNECTION).ToUpper() == "FALSE")
                    {
                        _instance._autoConnection = false;
                    }
                    _instance._programId = AppConfiguration.GetConfValue(AppFile, PROGRAMID);
                    // An empty program ID is replaced with "1".
                    if (_instance._programId.Length <= 0)
                    {
                        _instance._programId = "1";
                    }
                }

                // The same object goes to every caller, so a value set through one reference is
                // seen by all other code that reads Instance.
                return _instance;
            }
        }

        #endregion

        #region 属性

        private string _corpId;
        /// <summary>
        /// 企业编码
        /// </summary>
        internal string CorpID
        {
            get { return _corpId; }
            set
            {
                _corpId = value;
                // UpdateConfValue is called on every assignment, even when the new value equals
                // the current one.
                AppConfiguration.UpdateConfValue(AppFile, SGIPCORPID, _corpId);
            }
        }


        private string _spcode;
        /// <summary>
        /// 服务代码
        /// </summary>
        internal string SpCode
        {
            get { return _spcode; }
            set
            {
                _spcode = value;
                // String setters pass the value straight through, so a null assignment reaches
                // UpdateConfValue as null. The database setters call ToString first and throw
                // before that call instead.
                AppConfiguration.UpdateConfValue(AppFile, SGIPSPCODE, _spcode);
            }
        }

        private string _spid;
        internal string SPID
        {
            get { return _spid; }
            set
            {
                _spid = value;
                AppConfiguration.UpdateConfValue(AppFile, SGIPSPID, _spid);
            }
        }
        

        private string _passwd;
        /// <summary>
        /// 密码
        /// </summary>
        internal string PASSWD
        {
            get { return _passwd; }
            set
            {
                _passwd = value;
                AppConfiguration.UpdateConfValue(AppFile, SGIPPASSWD, _passwd);
            }
        }

        private string _localspid;
        internal string LocalSPID
        {
            get { return _localspid; }
            set
            {
                _localspid = value;
                AppConfiguration.UpdateConfValue(AppFile, SGIPLOCALSPID, _localspid);
            }
        }

        private string _localpasswd;
        internal string LocalPASSWD
        {
            get { return _localpasswd; }
            set
            {
                _localpasswd = value;
                AppConfiguration.UpdateConfValue(AppFile, SGIPLOCALPASSWD, _localpasswd);
            }
        }

        private string _serverip;
        /// <summary>
        /// 服务器IP
        /// </summary>
        internal string ServerIP
        {
            get { return _serverip; }
            set
            {
                _serverip = value;
                AppConfiguration.UpdateConfValue(AppFile, SGIPSERVERIP, _serverip);
            }
        }

        private string _localip;
        /// <summary>
        /// 本地IP
        /// </summary>
        internal string LocalIP
        {
            get { return _localip; }
            set
            {
                _localip = value;
                AppConfiguration.UpdateConfValue(AppFile, SGIPLOCALIP, _localip);
            }
        }

        
        private int _serverport;
        /// <summary>
        /// 服务器端口
        /// </summary>
        internal int ServerPort
        {
            get { return _serverport; }
            set
            {
                _serverport = value;
                // No range check is done. A value such as 70000 or -1 is stored and saved as
                // given. A port that failed to parse at load is 0, and assigning 0 here saves "0".
                AppConfiguration.UpdateConfValue(AppFile, SGIPSERVERPORT, _serverport.ToString());
            }
        }

        private int _listenPort;
        /// <summary>
        /// 监听端口
        /// </summary>
        internal int ListenPort
        {
            get { return _listenPort; }
            set
            {
                _listenPort = value;
                // Same path as ServerPort. A missing ListenPort entry loads as 0, and that 0 stays
                // until a value is assigned.
                AppConfiguration.UpdateConfValue(AppFile, SGIPLISTENPORT, _listenPort.ToString());
            }
        }

        /// <summary>
        /// Never loaded from or saved to the configuration file, unlike the other database
        /// settings.
        /// </summary>
        private string _dbConnstr;
        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        internal string DBConnstr
        {
            get { return _dbConnstr; }
            set
            {
                // This class never builds this value from DBSource, InitialCatalog, DBUserID or
                // DBPassWD. It stays null until some caller assigns it, and its setter makes no
                // UpdateConfValue call.
                _dbConnstr = value;
            }
        }

        private string _initialCatalog;
        /// <summary>
        /// 数据库名
        /// </summary>
        internal string InitialCatalog
        {
            get { return _initialCatalog; }
            set
            {
                _initialCatalog = value;
                // ToString on a string gives the same value but throws if the value assigned was
                // null.
                AppConfiguration.UpdateConfValue(AppFile, SGIPINITIALCATALOG, _initialCatalog.ToString());
            }
        }

        private string _dbSource;
        /// <summary>
        /// 数据库源
        /// </summary>
        internal string DBSource
        {
            get { return _dbSource; }
            set
            {
                _dbSource = value;
                // Same pattern as InitialCatalog: the field is updated first, so a null assignment
                // leaves the field null and then throws inside the ToString call.
                AppConfiguration.UpdateConfValue(AppFile, SGIPDBSOURCE, _dbSource.ToString());
            }
        }

        private string _dbUserID;
        /// <summary>
        /// 数据库用户
        /// </summary>
        internal string DBUserID
        {
            get { return _dbUserID; }
            set
            {
                _dbUserID = value;
                AppConfiguration.UpdateConfValue(AppFile, SGIPDBUSERID, _dbUserID.ToString());
            }
        }

        private string _dbPassWD;
        /// <summary>
        /// 数据库密码
        /// </summary>
        internal string DBPassWD
        {
            get { return _dbPassWD; }
            set
            {
                _dbPassWD = value;
                // The password field holds exactly the text assigned and is passed unchanged to
                // UpdateConfValue.
                AppConfiguration.UpdateConfValue(AppFile, SGIPDBPASSWD, _dbPassWD.ToString());
            }
        }


        private int _msgListBoxMaxRow;
        /// <summary>
        /// 消息列表的最大行
        /// </summary>
        internal int MsgListBoxMaxRow
        {
            get { return _msgListBoxMaxRow; }
            set
            {
                // Any int is accepted here, including zero or negative values. The fallback of 100
                // applies only when Instance loads a value that Utils.StrToInt cannot parse.
                _msgListBoxMaxRow = value;
                AppConfiguration.UpdateConfValue(AppFile, SGIPMSGLISTBOXMAXROW, _msgListBoxMaxRow.ToString());
            }
        }

        private int _mtLimit;
        /// <summary>
        /// MT限制
        /// </summary>
        internal int MTLimit
        {
            get { return _mtLimit; }
            set
            {
                // No lower or upper bound is checked. A stored 0 or negative value comes back at
                // the next load as that same number, not as the fallback of 10.
                _mtLimit = value;
                AppConfiguration.UpdateConfValue(AppFile, SGIPMTLIMIT, _mtLimit.ToString());
            }
        }

        private int _currentMsgLevel;
        /// <summary>
        /// 当前消息级别
        /// </summary>
        internal int CurrentMsgLevel
        {
            get { return _currentMsgLevel; }
            set
            {
                // Any int is accepted, even one that matches no MsgLevel member. The number is
                // saved as written and read back unchanged.
                _currentMsgLevel = value;
                AppConfiguration.UpdateConfValue(AppFile, SGIPCURRENTMSGLEVEL, _currentMsgLevel.ToString());
            }
        }

        private int _slidingWindowSize;
        /// <summary>
        /// 滑动窗口尺寸
        /// </summary>
        internal int SlidingWindowSize
        {
            get { return _slidingWindowSize; }
            set
            {
                // The value is stored as given. The fallback of 10 applies only at load time, when
                // the saved text does not parse.
                _slidingWindowSize = value;
                AppConfiguration.UpdateConfValue(AppFile, SGIPSLIDINGWINDOWSIZE, _slidingWindowSize.ToString());
            }
        }

        private int _reSubmitInterval;
        /// <summary>
        /// 重发间隔
        /// </summary>
        internal int ReSubmitInterval
        {
            get { return _reSubmitInterval; }
            set
            {
                // As with the other int settings, a value of 0 or below is kept and saved. It is
                // not replaced with the load fallback of 30.
                _reSubmitInterval = value;
                AppConfiguration.UpdateConfValue(AppFile, SGIPRESUBMITINTERVAL, _reSubmitInterval.ToString());
            }
        }

        private int _terminateFreeInterval;
        /// <summary>
        /// Loaded with a fallback of 30 like ReSubmitInterval, and saved with int ToString through
        /// the same setter pattern.
        /// </summary>
        internal int TerminateFreeInterval
        {
            get { return _terminateFreeInterval; }
            set
            {
                _terminateFreeInterval = value;
                AppConfiguration.UpdateConfValue(AppFile, SGIPTERMINATEFREEINTERVAL, _terminateFreeInterval.ToString());
            }
        }


        private uint _srcNodeSequence;
        /// <summary>
        /// 源节点编号
        /// </summary>
        internal uint SrcNodeSequence
        {
            get { return _srcNodeSequence; }
            set
            {
                // The full uint range is accepted. uint.ToString writes plain digits with no sign,
                // so any value set here parses again on the next load. That includes 0, which is
                // kept rather than turned into 1.
                _srcNodeSequence = value;
                // Saved as decimal text so the TryParse in Instance reads it back.
                AppConfiguration.UpdateConfValue(AppFile, SGIPSRCNODESEQUENCE, _srcNodeSequence.ToString());
            }
        }

        private bool _autoConnection;
        /// <summary>
        /// 自动连接
        /// </summary>
        internal bool AutoConnection
        {
            get { return _autoConnection; }
            set
            {
                _autoConnection = value;
                // Saved as bool.ToString, "True" or "False"; Instance compares in upper case, so
                // both round-trip.
                AppConfiguration.UpdateConfValue(AppFile, SGIPAUTOCONNECTION, _autoConnection.ToString());
            }
        }

        private string _programId;
        /// <summary>
        /// 应用程序ID
        /// </summary>
        internal string ProgramID
        {
            get { return _programId; }
            set
            {
                // An empty string is accepted and saved. The "1" replacement happens only at load,
                // so after setting "" this process keeps "" while the next start reads "1".
                _programId = value;
                AppConfiguration.UpdateConfValue(AppFile, PROGRAMID, _programId);
            }
        }

        private string _feeMobile;
        internal string FeeMobile
        {
            get { return _feeMobile; }
            set
            {
                // Loaded as plain text with no checks, and saved unchanged like the other string
                // settings.
                _feeMobile = value;
                AppConfiguration.UpdateConfValue(AppFile, SGIPFEEMOBILE, _feeMobile);
            }
        }
        #endregion

        /// <summary>
        /// Both paths are relative to the current working directory, not to the executable's
        /// folder.
        /// </summary>
        internal static readonly string AppFile = @".\app.config";
        /// <summary>
        /// Ends in a backslash, so a file name added directly to it gives a path inside the Syslog
        /// folder.
        /// </summary>
        internal static readonly string LogFilePath = @".\Syslog\";


        /// <summary>
        /// Each key string is passed to both GetConfValue and UpdateConfValue. Changing one moves
        /// load and save to a new entry together, and the old entry is no longer read. The keys are
        /// internal, so other code can reach the same entries.
        /// </summary>
        internal const string SGIPCORPID = "CorpID";
        internal const string SGIPSPCODE = "SPCODE";
        internal const string SGIPSPID = "SPID";
		internal const string SGIPPASSWD = "PASSWD";
        internal const string SGIPLOCALSPID = "LocalSPID";
        internal const string SGIPLOCALPASSWD = "LocalPASSWD";
        internal const string SGIPFEEMOBILE = "FeeMobile";

        internal const string SGIPSERVERIP = "ServerIP";
        internal const string SGIPLOCALIP = "LocalIP";
        internal const string SGIPSERVERPORT = "ServerPort";
        internal const string SGIPLISTENPORT = "ListenPort";

        internal const string SGIPDBSOURCE = "DBSource";
        internal const string SGIPINITIALCATALOG = "InitialCatalog";
        internal const string SGIPDBUSERID = "DBUserID";
        internal const string SGIPDBPASSWD = "DBPassWD";

        internal const string SGIPMSGLISTBOXMAXROW = "MsgListBoxMaxRow";
        internal const string SGIPMTLIMIT = "MTLimit";
        internal const string SGIPCURRENTMSGLEVEL = "CurrentMsgLevel";

        internal const string SGIPSLIDINGWINDOWSIZE = "SlidingWindowSize";
        internal const string SGIPRESUBMITINTERVAL = "ReSubmitInterval";
        internal const string SGIPTERMINATEFREEINTERVAL = "TerminateFreeInterval";

		/// <summary>
		/// Its value is saved as decimal digits by the SrcNodeSequence setter and parsed with
		/// uint.TryParse at load.
		/// </summary>
		internal const string SGIPSRCNODESEQUENCE = "SrcNodeSequence";       
        internal const string SGIPAUTOCONNECTION = "AutoConnection";

        /// <summary>
        /// Unlike the other keys it has no SGIP prefix, but it is read from and written to the same
        /// AppFile as all the others.
        /// </summary>
        internal const string PROGRAMID = "ProgramID";

    }
}
