/*
 * Holds process-wide values: a fixed ISMG code used to tag MO records and report retries, and a
 * locked counter that hands out SGIP sequence numbers.
 */
using System;

namespace TalveLia.SMS.APPSGIP
{
    /// <summary>
    /// 共享数据
    /// </summary>
    class ShareData
    {
        public ShareData()
        {
        }

        private static int _currentISMG = (int)ISMG.CU;

        /// <summary>
        /// Read-only; always ISMG.CU cast to int.
        /// </summary>
        public static int CurrentISMG
        {
            get { return _currentISMG; }
        }


        // 用于唯一标识SGIP消息ID
        private static object _syncSeqIDLockObject = new object();
        private static UInt32 _seqId = 0;
        internal static UInt32 SeqID
        {
            get
            {
                lock (_syncSeqIDLockObject)
                {
                    // The wrap keeps results within 1 to UInt32.MaxValue - 1. With _seqId at
                    // MaxValue - 1, the next call resets it to 0 and returns 1, so 0 and MaxValue
                    // are never returned.
                    if ((_seqId + 1) >= UInt32.MaxValue)
                    {
                        _seqId = 0;
                    }

                    return ++_seqId;
                }
            }
        }
    }

}
