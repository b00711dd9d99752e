/*
 * Holds process-wide static values: a fixed gateway identifier, a wrapping sequence-id counter and
 * a shared active-sequence value, each guarded by its own lock where it can change.
 */
namespace TalveLia.SMS.APPCMPP2
{
    /// <summary>
    /// 共用数据类，供系统中全局变量存储
    /// </summary>
    class ShareData
    {
        /// <summary>
        /// 当前接入ISMG序列号
        /// </summary>
        private static int _currentISMG = (int)ISMG.CM;
        /// <summary>
        /// Read-only; the value comes from ISMG.CM and nothing shown changes it.
        /// </summary>
        public static int CurrentISMG
        {
            get
            {
                return ShareData._currentISMG;
            }
        }
 
        /// <summary>
        /// 同步Seqid访问的对象
        /// </summary>
        private static object _syncSeqIDLockObject = new object();
        /// <summary>
        /// seqid 不能大于unit的最大值，而且应该大于1，避免和配置的中在CMPP中的seqid冲突
        /// </summary>
        private static uint _seqId = 0;
        /// <summary>
        /// 返回唯一递增的 _seqID
        /// </summary>
        static internal uint SeqID
        {
            get
            {
                lock (_syncSeqIDLockObject)
                {
                    // Returned ids run from 1 to uint.MaxValue - 1. When _seqId is uint.MaxValue -
                    // 1, the test sees uint.MaxValue, resets to 0 and returns 1, so 0 and
                    // uint.MaxValue are never handed out and the addition cannot overflow.
                    if (_seqId + 1 >= uint.MaxValue)
                    {
                        _seqId = 0;
                    }
                    return _seqId = _seqId + 1;
                }
            }
        }


        /// <summary>
        /// 互斥访问属性
        /// </summary>
        private static object _syncActiveSeqObject = new object();
        private static int _activeSeq = 0;
        /// <summary>
        /// The lock makes each single read or write atomic, but a caller's read followed by a write
        /// is two separately locked steps.
        /// </summary>
        static internal int ActiveSeq
        {
            get
            {
                ///加互斥量
                lock (_syncActiveSeqObject)
                {
                    return _activeSeq;
                }
            }
            set
            {
                ///加互斥量
                lock (_syncActiveSeqObject)
                {
                    _activeSeq = value;
                }

            }
        }

    }
}
