using System;
using TalveLia.SMS.BusinessFactory;
using TalveLia.SMS.SGIP;

namespace TalveLia.SMS.APPSGIP.MyThread.DataThread
{
    /// <summary>
    /// Tests the database every 10 seconds and reports each result through DBTestEvent.
    /// </summary>
    public class DBTestThread : ThreadBase
    {
        public delegate void DBTestDelegate(bool result);
        public DBTestDelegate DBTestEvent;

        private void OnDBTest(bool result)
        {
            if (DBTestEvent != null)
            {
                DBTestEvent(result);
            }
        }

        public DBTestThread(SyncEvents syncEvents):base(syncEvents)
        {
        }

        protected override void Run()
        {
            // The first test runs at once; the 10 s wait comes after it.
            do
            {
                try
                {
                    lock (_syncSuspendLogLockObject)
                    {
                        DBTestBusiness.TestDB();
                    }
                    OnDBTest(true);
                }
                catch(Exception)
                {
                    OnDBTest(false);
                    // In a do-while, continue jumps to the condition, so a failure still waits 10
                    // s before the next test.
                    continue;
                }
            } while (!_syncEvents.ExitThreadEvent.WaitOne(10000, false));
            base.Stop();
        }
    }
}
